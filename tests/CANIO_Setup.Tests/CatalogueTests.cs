/*
 * Checks the device catalogue, the storage locations tied to bootloader versions, the CAN library
 * and the flash pattern list as loaded from their files.
 */
using System.Linq;
using CANIO_Setup.Flash_Patterns;
using Xunit;
using Version = CANIO_Setup.Downloader.Version;

namespace CANIO_Setup.Tests
{
    public class CatalogueTests
    {
        [Fact]
        public void DevicesAreNamedFromSysinfoAndHiddenOnesCanBeLeftOut()
        {
            // Building with true leaves out device 0xE7, and rebuilding with false brings it back,
            // so the checks below run on the full list.
            WelroDex.WelroDex.Build(true);
            Assert.DoesNotContain(WelroDex.WelroDex.Devices, x => x.ProductNumber == 0xE7);
            WelroDex.WelroDex.Build(false);

            var device = WelroDex.WelroDex.Devices.Single(x => x.ProductNumber == 0xAC);
            // The expected name is the one sysinfo lists for 0xAC.
            Assert.Equal("BRANELOR-LBC-CANIO", device.Name);
            Assert.Equal(500, device.Outputs.Single(x => x.ID == 0).MaximumFrequency);
            Assert.False(device.Outputs.Single(x => x.ID == 2).CurrentSupported);
            Assert.NotNull(Catalogues.Device(0xB1).Screen);
            Assert.Contains(WelroDex.WelroDex.Devices, x => x.ProductNumber == 0xE7);
        }

        [Fact]
        public void StoreLocationFollowsTheBootloaderVersion()
        {
            var device = Catalogues.Device(0xAC);
            Assert.Equal(0x10000, device.GetLocation(new Version(1, 9)).MemoryStoreStart);
            // Versions compare by number, so 1.10 ranks above 1.9 and moves the store to 0x20000,
            // while 0.9 has no location at all.
            Assert.Equal(0x20000, device.GetLocation(new Version(1, 10)).MemoryStoreStart);
            Assert.True(device.GetLocation(new Version(2, 0)).StoreUpdate);
            Assert.Null(device.GetLocation(new Version(0, 9)));
        }

        [Fact]
        public void CanLibraryAndFlashPatternsAreRead()
        {
            var speed = Catalogues.Point(1).Filters.Single(x => x.ID == 0x41);
            Assert.Equal("Speed", speed.Name);
            Assert.True(speed.IsAnalog);
            Assert.False(Catalogues.Point(1).Filters.Single(x => x.ID == 0x10).IsAnalog);
            // Binary holds Base64 text, which decodes to these seven bytes.
            Assert.Equal(new byte[] { 1, 5, 0x10, 0x11, 0x12, 0x41, 0x42 }, System.Convert.FromBase64String(Catalogues.Point(1).Binary));

            var single = Patterns.PatternList.Single(x => x.ID == 1);
            Assert.Equal(new[] { "Slow", "Fast" }, single.Options.Select(x => x.Name));
            Assert.Equal(2, single.Channels.Count);
        }
    }
}
