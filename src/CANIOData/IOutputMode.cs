namespace CANIOData
{
    public interface IOutputMode
    {
        int OutputMode { get; }

        string OutputModeString { get; }

        IOutputMode Clone();

        /// <summary>
        /// Equality comparer for output modes
        /// </summary>
        /// <param name="other">Other <see cref="IOutputMode"/> to compare</param>
        /// <returns>True if equal otherwise false</returns>
        bool Equals(IOutputMode other);


    }
}
