namespace SerialPortTools
{
    /// <summary>
    /// Types of possible monitoring operations
    /// </summary>
    public enum MonitorType
    {
        /// <summary>
        /// Monitor for COM ports being open/closed
        /// </summary>
        COM = 0,

        /// <summary>
        /// Monitor for serial port insertion/removal
        /// </summary>
        PNPDeviceID = 1,

        /// <summary>
        /// Monitor a specific device description
        /// </summary>
        BusReportedDeviceDescription = 2
    }
}
