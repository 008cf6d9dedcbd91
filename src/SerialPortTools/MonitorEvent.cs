namespace SerialPortTools
{
    public enum MonitorEvent
    {
        /// <summary>
        /// Monitored insertion event
        /// </summary>
        Insertion = 0,

        /// <summary>
        /// Monitored removal event
        /// </summary>
        Removal = 1
    }
}
