using System;


namespace CANIO_Setup.Downloader
{
    /// <summary>
    /// Container for Device Information obtained through the SysInfo Packet
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Serial number of the connected device
        /// </summary>
        public int SerialNumber { get; set; }

        /// <summary>
        /// Firmware information of the Primary Bootloader
        /// </summary>
        public Firmware PrimaryBootloader { get; set; }

        /// <summary>
        /// Firmware information of the Secondary Bootloader
        /// </summary>
        public Firmware SecondaryBootloader { get; set; }

        /// <summary>
        /// Firmware information of the Application
        /// </summary>
        public Firmware Application { get; set; }

        /// <summary>
        /// Container for the raw SysInfo packet data
        /// </summary>
        public byte[] sysInfoPacketData {get; set; }
    }

    /// <summary>
    /// Container class for information relative to a particular firmware file revision on a GALLATRO Technologies device
    /// </summary>
    public class Firmware
    {
        /// <summary>
        /// Version of firmware file
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Product information of the firmware file
        /// </summary>
        public ProductInfo Product { get; set; }

        /// <summary>
        /// Literally does nothing
        /// </summary>
        public Firmware() { }

        /// <summary>
        /// Initiation Method for the firmware container class
        /// </summary>
        /// <param name="Version">Firmware Version</param>
        /// <param name="Product">Product Information</param>
        public Firmware(Version Version, ProductInfo Product)
        {
            this.Version = Version;
            this.Product = Product;
        }
    }
}
