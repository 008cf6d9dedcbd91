/*
 * View model for the flash-pattern output mode. Every value it edits lives in the
 * CANIOFlashPatternOutputMode object it is given. The pattern choices come from the shared list
 * that Patterns.Build loads. Choosing a pattern rebuilds the option and channel collections from
 * that pattern. It also picks a first entry when none is selected and enables each chooser only
 * when it offers more than one entry. The drop-out voltage is entered as text, then clamped and
 * rounded before it is stored.
 */
using CANIOData;
using CANIO_Setup.Flash_Patterns;
using WelroDex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CANIO_Setup.GUI.Setup_View.Output_Mode_View
{
    class OutputModeFlashPatternViewModel : IOutputModeView, System.ComponentModel.INotifyPropertyChanged
    {
        public string Name { get { return "Flash Pattern"; } }

        private CANIOFlashPatternOutputMode FlashPatternData;

        private List<Pattern> _Patterns;

        public ObservableCollection<Pattern> FlashPatterns { get; set; }
        /// <summary>
        /// Each set writes the pattern to the data object and rebuilds the option and channel
        /// lists, even when the same pattern is assigned again.
        /// </summary>
        public Pattern FlashPattern
        {
            get
            {
                return FlashPatternData.FlashPattern;
            }
            set
            {
                FlashPatternData.FlashPattern = value;
                OnPropertyChanged("FlashPattern");
                SetPattern();
            }
        }

        public ObservableCollection<Option> FlashOptions { get; set; }
        public Option FlashOption
        {
            get { return FlashPatternData.FlashPatternOption; }
            set
            {
                // Option does not overload the != operator, so this compares references, not the
                // ID-based Equals. Channel below behaves the same way.
                if (FlashPatternData.FlashPatternOption != value)
                {
                    FlashPatternData.FlashPatternOption = value;
                    OnPropertyChanged("FlashOption");
                }
            }
        }

        private bool _FlashOptionEnabled;
        /// <summary>
        /// SetPattern sets this true only when the pattern offers more than one option.
        /// </summary>
        public bool FlashOptionEnabled
        {
            get { return _FlashOptionEnabled; }
            set
            {
                if (_FlashOptionEnabled != value)
                {
                    _FlashOptionEnabled = value;
                    OnPropertyChanged("FlashOptionEnabled");
                }
            }
        }

        public ObservableCollection<Channel> FlashChannels { get; set; }
        public Channel FlashChannel
        {
            get { return FlashPatternData.FlashPatternChannel; }
            set
            {
                if (FlashPatternData.FlashPatternChannel != value)
                {
                    FlashPatternData.FlashPatternChannel = value;
                    OnPropertyChanged("FlashChannel");
                }
            }
        }

        private bool _FlashChannelEnabled;
        public bool FlashChannelEnabled
        {
            get { return _FlashChannelEnabled; }
            set
            {
                if (_FlashChannelEnabled != value)
                {
                    _FlashChannelEnabled = value;
                    OnPropertyChanged("FlashChannelEnabled");
                }
            }
        }

        public string DropOutVoltage
        {
            // Shown with one decimal place, so 9 reads as "9.0".
            get { return FlashPatternData.DropOutVoltage.ToString("0.0"); }
            set
            {
                decimal Voltage = 0;
                // Text that does not parse is ignored and raises no notification.
                if (decimal.TryParse(value, out Voltage))
                {
                    // The value is clamped to the output's maximum first and to 8 last, so 8 wins
                    // if the maximum is below 8. It is then rounded to one decimal, so "12.35"
                    // becomes 12.4 when the maximum allows it.
                    if (Voltage > _Output.MaximumVoltage) Voltage = _Output.MaximumVoltage;
                    if (Voltage < 8) Voltage = 8;
                    Voltage = Math.Round(Voltage, 1, MidpointRounding.AwayFromZero);
                    if (FlashPatternData.DropOutVoltage != Voltage)
                    {
                        FlashPatternData.DropOutVoltage = Voltage;
                        OnPropertyChanged("DropOutVoltage");
                    }

                }
            }
        }

        public bool IsInverted
        {
            get { return FlashPatternData.isInverted; }
            set
            {
                if (FlashPatternData.isInverted != value)
                {
                    FlashPatternData.isInverted = value;
                    OnPropertyChanged("IsInverted");
                }
            }
        }

        /// <summary>
        /// Supplies MaximumVoltage for the drop-out clamp.
        /// </summary>
        private Device_Output _Output;


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



        public OutputModeFlashPatternViewModel()
        {
        }

        public OutputModeFlashPatternViewModel(CANIOFlashPatternOutputMode FlashPatternData, Device_Output Output)
        {
            this.FlashPatternData = FlashPatternData;
            // Patterns.Build must run first. A null PatternList makes the ObservableCollection
            // constructor throw ArgumentNullException.
            _Patterns = Patterns.PatternList;
            _Output = Output;

            FlashPatterns = new ObservableCollection<Pattern>(_Patterns);
            // Assigning the stored pattern to itself runs SetPattern, which fills both lists and
            // may pick their first entries. The next two lines then reassign whatever the data
            // object now holds.
            FlashPattern = this.FlashPatternData.FlashPattern;
            FlashOption = this.FlashPatternData.FlashPatternOption;
            FlashChannel = this.FlashPatternData.FlashPatternChannel;
        }

        void OnPropertyChanged(string Property)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(Property));
            }
        }


        void SetPattern()
        {
            // Each list has four cases. With no pattern, the list is created empty or cleared.
            // With a pattern, it is created from the pattern's items, or cleared and refilled with
            // them. Refilling keeps the same collection the view is bound to, because replacing
            // FlashOptions raises no notification.
            if (FlashOptions == null && FlashPattern == null)
            {
                FlashOptions = new ObservableCollection<Option>();
            }
            else if (FlashPattern is null)
            {
                FlashOptions.Clear();
            }
            else if (FlashOptions == null)
            {
                FlashOptions = new ObservableCollection<Option>(FlashPatternData.FlashPattern?.Options);
            }
            else
            {
                FlashOptions.Clear();
                FlashPatternData.FlashPattern?.Options.ForEach(x => FlashOptions.Add(x));
            }

            // A first entry is chosen only when nothing is selected yet.
            if (FlashOptions.Count > 0 && FlashOption == null)
            {
                FlashOption = FlashOptions[0];
            }

            if (FlashChannels == null && FlashPattern == null)
            {
                FlashChannels = new ObservableCollection<CANIO_Setup.Flash_Patterns.Channel>();
            }
            else if (FlashPattern == null)
            {
                FlashChannels.Clear();
            }
            else if (FlashChannels == null)
            {
                FlashChannels = new ObservableCollection<CANIO_Setup.Flash_Patterns.Channel>(FlashPatternData.FlashPattern?.Channels);
            }
            else
            {
                FlashChannels.Clear();
                FlashPatternData.FlashPattern?.Channels.ForEach(x => FlashChannels.Add(x));
            }

            if (FlashChannels.Count > 0 && FlashChannel == null)
            {
                FlashChannel = FlashChannels[0];
            }

            // A single choice is selected automatically and its chooser stays disabled, so one
            // channel gives FlashChannelEnabled false.
            FlashOptionEnabled = FlashOptions.Count > 1;
            FlashChannelEnabled = FlashChannels.Count > 1;
        }





    }
}
