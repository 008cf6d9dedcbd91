/*
 * Wraps a CANLib filter as a CANIO source with source ID 0x01, notifying PropertyChanged listeners
 * when a different filter is assigned.
 */
using System.ComponentModel;

using CANLib;

namespace CANIO_Setup.CANIOData.CANIOSource
{
    class CANIOSourceVehicleCAN : ISource, INotifyPropertyChanged
    {
        public int SourceID => 0x01;

        private CANLib.Filter _Filter;

        public CANLib.Filter Filter
        {
            get { return _Filter; }
            set
            {
                // Filters are compared with !=, so reassigning one that compares equal raises no
                // event.
                if(_Filter != value)
                {
                    _Filter = value;
                    OnPropertyChanged("Filter");
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public CANIOSourceVehicleCAN(CANLib.Filter Filter)
        {
            // Notifies nobody, as no handler is attached during construction.
            this.Filter = Filter;
        }

        private void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }
        #endregion
    }
}
