using System;


namespace CANIO_Setup.Downloader
{
    /// <summary>
    /// DownloadInformation event args
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class DownloadInformationEventArgs : EventArgs
    {
        /// <summary>
        /// Information being sent
        /// </summary>
        public string Information { get; internal set; }
        /// <summary>
        /// Initialization method
        /// </summary>
        /// <param name="Information">Information that is to be passed to the event listener</param>
        public DownloadInformationEventArgs(string Information)
        {
            this.Information = Information;
        }
    }

}
