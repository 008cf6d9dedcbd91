namespace CANIO_Setup.CANIOData
{
    /// <summary>
    /// Source interface for CANIO sources
    /// </summary>
    public interface ISource
    {
        /// <summary>
        /// ID value of a source
        /// </summary>
        int SourceID { get; }
    }
}
