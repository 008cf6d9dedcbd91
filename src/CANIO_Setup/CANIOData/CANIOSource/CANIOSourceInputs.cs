/*
 * Wraps a device input as a CANIO source with source ID 0x00, raising PropertyChanged when a
 * different input is assigned so bound views can update.
 */
using System.ComponentModel;

using WelroDex;

namespace CANIO_Setup.CANIOData.CANIOSource
{
    /// <summary>
    /// Container class for a CANIO source input
    /// </summary>
    /// <seealso cref="CANIO_Setup.CANIOData.ISource" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    class CANIOSourceInputs : ISource, INotifyPropertyChanged
    {
        public int SourceID => 0x00;

        private Device_Input _Input;

        public Device_Input Input
        {
            get { return _Input; }
            set
            {
                // Assigning an input that compares equal to the current one by != raises no
                // PropertyChanged event.
                if(_Input != value)
                {
                    _Input = value;
                    OnPropertyChanged("Input");
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public CANIOSourceInputs(Device_Input Input)
        {
            // Going through the property stores the input, but no handler can be attached yet
            // during construction, so nobody is notified.
            this.Input = Input;
        }

        private void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }
        #endregion
    }
}
