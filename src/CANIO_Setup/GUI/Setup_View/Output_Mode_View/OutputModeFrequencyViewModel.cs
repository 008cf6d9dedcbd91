/*
 * View model for the frequency output mode. It reads and writes the multiplier and divisor
 * directly on the given CANIOFrequencyOutputMode object, raising PropertyChanged only when a value
 * actually changes. The maximum frequency comes read-only from the device output.
 */
using CANIOData;
using WelroDex;

namespace CANIO_Setup.GUI.Setup_View.Output_Mode_View
{
    class OutputModeFrequencyViewModel : IOutputModeView, System.ComponentModel.INotifyPropertyChanged
    {
        public string Name { get { return "Frequency"; } }
        private Device_Output _Output;
        private CANIOFrequencyOutputMode _CANIOFrequency;

        public int MaximumFreqency
        {
            get
            {
                // Returns 0 when no output was given.
                return _Output?.MaximumFrequency ?? 0;
            }
        }

        public uint FreqencyMultiplier
        {
            // Reads and writes go straight to the frequency data object, so changes land there at
            // once, with no commit step.
            get { return _CANIOFrequency.Muliplier; }
            set
            {
                if (_CANIOFrequency.Muliplier != value)
                {
                    _CANIOFrequency.Muliplier = value;
                    OnPropertyChanged("FreqencyMultiplier");
                }
            }
        }
        public uint FreqencyDivisor
        {
            get { return _CANIOFrequency.Divisor; }
            set
            {
                if (_CANIOFrequency.Divisor != value)
                {
                    _CANIOFrequency.Divisor = value;
                    OnPropertyChanged("FreqencyDivisor");
                }
            }
        }




        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public OutputModeFrequencyViewModel()
        {
        }

        public OutputModeFrequencyViewModel(Device_Output Output, CANIOFrequencyOutputMode CANIOFrequency)
        {
            _Output = Output;
            _CANIOFrequency = CANIOFrequency;
        }

        void OnPropertyChanged(string Property)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(Property));
            }
        }
    }
}
