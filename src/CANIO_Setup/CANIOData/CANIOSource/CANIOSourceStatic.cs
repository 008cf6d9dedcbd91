/*
 * Holds a fixed integer value as a CANIO source with source ID 0x02, raising PropertyChanged only
 * when Value actually changes.
 */
using System.ComponentModel;

namespace CANIO_Setup.CANIOData.CANIOSource
{
    class CANIOSourceStatic : ISource, INotifyPropertyChanged
    {
        public int SourceID => 0x02;

        private int _Value;

        public int Value
        {
            get { return _Value; }
            set
            {
                // Writing the current value again, for example 5 over 5, raises no event.
                if(_Value != value)
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        

        public CANIOSourceStatic(int Value)
        {
            // No subscriber can exist yet, so this assignment notifies nobody.
            this.Value = Value;
        }

        private void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }
        #endregion
    }
}
