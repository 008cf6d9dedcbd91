/*
 * Tests picking the newest firmware file for a client and product, deciding whether it is newer
 * than a device's version, and the About page's firmware and version text.
 */
using System.IO;
using System.Linq;
using EHex;
using Xunit;
using Version = CANIO_Setup.Downloader.Version;

namespace CANIO_Setup.Tests
{
    public class FirmwareTests
    {
        static string FirmwareFile(string folder, string name, int client, int product, string version)
        {
            string path = Path.Combine(folder, name + ".eHex");
            // Header lines carry the client (ACID), product (APID) and version (VER, such as
            // 1V25), followed by one 16-byte record at 00008000.
            File.WriteAllText(path, ";ACID:\t" + client + "\n;APID:\t" + product + "\n;VER:\t" + version + "\n[E] 00008000 : 00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F\n");
            return path;
        }

        [Fact]
        public void NewestFirmwareForTheProductIsChosen()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // Only the first two files match client 0 and product 172. The other two differ in
            // product or in client.
            string[] files =
            {
                FirmwareFile(folder, "old", 0, 172, "1V9"),
                FirmwareFile(folder, "new", 0, 172, "1V25"),
                FirmwareFile(folder, "other product", 0, 177, "9V0"),
                FirmwareFile(folder, "other client", 3, 172, "9V0"),
            };

            // 1V25 must win over 1V9, so versions compare by number, part by part (25 > 9), not as
            // text. The chosen file's Description is its name without the extension.
            eHex.SourceInfo latest = Update.getLatest(0, 172, files);
            Assert.Equal("new", latest.Description);
            // No file is for product 0xE7, so the result is null.
            Assert.Null(Update.getLatest(0, 0xE7, files));

            // An update is offered only when the file is newer than the device: 1.24 gets one,
            // while the equal 1.25 and the newer 2.0 do not.
            Assert.True(Update.IsAvailable(latest, new Version(1, 24)));
            Assert.False(Update.IsAvailable(latest, new Version(1, 25)));
            Assert.False(Update.IsAvailable(latest, new Version(2, 0)));
        }

        [Fact]
        public void AboutListsTheShippedFirmware()
        {
            var about = new GUI.About.AboutViewModel();
            Assert.Equal("BRANELOR LBC CAN Input/Output Controller: \tBRANELOR-LBC-CANIO_1V25.ehex\n", about.AvailableFirmwares);
            // The expected version is the highest Major, then the highest Minor, in the version
            // history, with build and revision 0.
            var newest = AssemblyVersionHistory.VersionHistory.OrderByDescending(x => x.Major).ThenByDescending(x => x.Minor).First();
            Assert.EndsWith("Version: " + new System.Version(newest.Major, newest.Minor, 0, 0), about.Version);

            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under ja-JP the text stamp 16MAY24 must still parse to 16 May 2024. The culture is
            // restored in finally so later tests on this thread are unaffected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ja-JP");
            try
            {
                Assert.Equal(new System.DateTime(2024, 5, 16), new AssemblyVersionInformation(1, 78, "16MAY24", "MNTP", new string[0]).Stamp);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
