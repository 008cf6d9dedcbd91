/*
 * Describes one memory store region of a device for a range of bootloader versions, read from the
 * device XML and chosen by GALLATRO_Device.GetLocation.
 */
using CANIOData;
using CANIO_Setup.Downloader;

namespace WelroDex
{
    public class StoreLocation : ICloneable<StoreLocation>
    {
        public Version  BootloaderVersionMin { get; set; }
        /// <summary>
        /// Null means the range has no upper bound.
        /// </summary>
        public Version? BootloaderVersionMax { get; set; }

        /// <summary>
        /// Start and end are read from the XML as hexadecimal text.
        /// </summary>
        public int MemoryStoreStart { get; set; }

        public int MemoryStoreEnd { get; set; }

        public bool StoreUpdate { get; set; }

        public bool ExternalFlash { get; set; }

        public StoreLocation Clone()
        {
            return new StoreLocation()
            {
                BootloaderVersionMin = BootloaderVersionMin,
                BootloaderVersionMax = BootloaderVersionMax,

                MemoryStoreStart = MemoryStoreStart,
                MemoryStoreEnd = MemoryStoreEnd,

                StoreUpdate = StoreUpdate,
                ExternalFlash = ExternalFlash
            };
        }
    }
}
