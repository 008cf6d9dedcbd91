namespace CANIOData
{
    /// <summary>
    /// Container class containing specific codes for drop out action operations
    /// </summary>
    public enum CANDropOutAction
    {
        /// <summary>
        /// Drop out action operation low
        /// </summary>
        Low = 0x00,

        /// <summary>
        /// Drop out action operation high
        /// </summary>
        High = 0x01,

        /// <summary>
        /// Drop out action operation hold
        /// </summary>
        Hold = 0x02
    }
}
