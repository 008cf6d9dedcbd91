using System.Windows.Media;

namespace CANIO_Setup.Downloader
{
    /// <summary>
    /// State of progressbar
    /// </summary>
    public class ProgressBarState
    {
        /// <summary>
        /// ID of progressbar
        /// </summary>
        public int BarID { get; set; }

        /// <summary>
        /// Information displayed under the progessbar
        /// </summary>
        public string Details { get; set; }

        /// <summary>
        /// Colour of progressbar
        /// </summary>
        public Brush Colour { get; set; }

        /// <summary>
        /// Initialization method
        /// </summary>
        /// <param name="iD">ID of progressbar</param>
        /// <param name="details">Information displayed under the progressbar</param>
        /// <param name="colour">Colour of the progressbar</param>
        public ProgressBarState(int ID, string Details, Brush Colour)
        {
            this.BarID = ID;
            this.Details = Details;
            this.Colour = Colour;
        }

        /// <summary>
        /// Initialization method
        /// </summary>
        /// <param name="iD">ID of progressbar</param>
        /// <param name="details">Information displayed under the progressbar</param>
        public ProgressBarState(int ID, string Details)
        {
            this.BarID = ID;
            this.Details = Details;
            this.Colour = Brushes.Green;
        }

        /// <summary>
        /// Initialization method
        /// </summary>
        /// <param name="iD">ID of progressbar</param>
        public ProgressBarState(int ID)
        {
            this.BarID = ID;
            this.Colour = Brushes.Green;
        }
        
        /// <summary>
        /// Initialization method
        /// </summary>
        /// <param name="iD">ID of progressbar</param>
        /// <param name="colour">Colour of the progressbar</param>
        public ProgressBarState(int ID, Brush Colour)
        {
            this.BarID = ID;
            this.Colour = Colour;
        }
    }
}
