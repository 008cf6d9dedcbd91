namespace CANIO_Setup.Downloader
{
    /// <summary>
    /// Container class for GALLATRO product information
    /// </summary>
    public struct ProductInfo
    {
        /// <summary>
        /// Product type of the Device
        /// </summary>
        public int ProductID { get; set; }

        /// <summary>
        /// Client ID relative to a specific customer
        /// </summary>
        public int ClientID { get; set; }

        /// <summary>
        /// Complete ID of the Device / Firmware
        /// </summary>
        public int FullID { get { return (ClientID << 8) | ProductID; } }


        /// <summary>
        /// Initialize the container class
        /// </summary>
        /// <param name="ProductID">Product type of the firmware</param>
        /// <param name="ClientID">Client ID of the firmware</param>
        public ProductInfo(int ProductID, int ClientID)
        {
            this.ProductID = ProductID;
            this.ClientID = ClientID;

        }



    }
}
