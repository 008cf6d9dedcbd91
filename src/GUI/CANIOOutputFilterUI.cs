/*
 * Wraps a CANIOOutput for data binding, passing each property through to it and raising
 * PropertyChanged only when a stored value changes. Setting Filter rebuilds the list of
 * output-mode view models from the filter's analog flag and the output's frequency support, then
 * selects the first one, which in turn writes the matching IOutputMode back into the wrapped
 * output. The constructor goes through the Filter setter, so the mode list is already built before
 * construction finishes.
 */
using CANIO_Setup.Flash_Patterns;
using CANIO_Setup.GUI.Setup_View.Output_Mode_View;
using CANIOData;
using CANLib;
using WelroDex;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace GUI
{
    class CANIOOutputFilterUI:System.ComponentModel.INotifyPropertyChanged
    {
        private CANIOOutput _OutputFilter;
        private System.Collections.Generic.List<Pattern> _Patterns;
        
        public Device_Output Output { get { return _OutputFilter.Output; }
            set {
                if (_OutputFilter.Output != value)
                {
                    _OutputFilter.Output = value;
                    OnPropertyChanged("Output");
                }
            } }
        public Filter Filter { get { return _OutputFilter.Filter; }
            set {
                // The "-- None --" entry stands for no filter and is stored as null; the setter
                // rebuilds modes and notifies even when the value is unchanged.
                if (value?.Name == "-- None --")
                    _OutputFilter.Filter = null;
                else
                    _OutputFilter.Filter = value;
                SetupOutputModes();
                OnPropertyChanged("Filter");
            } }
        public ObservableCollection<Filter> Filters { get; set; }
        public ObservableCollection<CANDropOutAction> DropOutTypes { get; set; }
        public CANDropOutAction DropOutType
        {
            get { return _OutputFilter.CANDropOut; }
            set { if(_OutputFilter.CANDropOut != value)
                {
                    _OutputFilter.CANDropOut = value;
                    OnPropertyChanged("DropOutType");
                } }
        }

        public string OverCurrent
        {
            // One decimal place, so 7.25 shows as "7.3" with the rounding of ToString.
            get { return _OutputFilter.OverCurrent.ToString("0.0"); }
            set
            {
                decimal temp = 0;
                // Text that does not parse is ignored and raises no notification. Needs Output
                // set, since MaximumCurrent is read from it.
                if (Decimal.TryParse(value, out temp))
                {
                    if (temp > Output.MaximumCurrent)
                        temp = Output.MaximumCurrent;
                    // The lower bound is applied after the upper one, so it wins when
                    // MaximumCurrent is below 1; with a maximum of 10, "0.4" becomes 1 and "12"
                    // becomes 10.
                    if (temp < 1)
                        temp = 1;
                    // "7.25" is stored as 7.3 and "7.35" as 7.4, since midpoints round away from
                    // zero.
                    temp = Math.Round(temp, 1, MidpointRounding.AwayFromZero);
                    if (_OutputFilter.OverCurrent != temp)
                    {
                        _OutputFilter.OverCurrent = temp;
                        OnPropertyChanged("OverCurrent");
                    }
                }
            }
        }


        public CANIOOutput OutputFilter { get { return _OutputFilter; } }

        public bool IsFlashPatternEnabled { get { return _IsFlashPatternEnabled; }
            set {
                if(_IsFlashPatternEnabled != value)
                {
                    _IsFlashPatternEnabled = value;
                    OnPropertyChanged("IsFlashPatternEnabled");
                }
            }
        }

        private bool _IsFlashPatternEnabled;
        private bool _IsDropOutEnabled;
        private CANIO_Setup.GUI.Setup_View.IOutputModeView _SelectedOutputMode;

        public ObservableCollection<CANIO_Setup.GUI.Setup_View.IOutputModeView> OutputModes { get; set; }


        public CANIO_Setup.GUI.Setup_View.IOutputModeView SelectedOutputMode
        {
            get {
                // Single throws when no view model, or more than one, matches the stored mode
                // type; the catch turns that into null, as does an unknown mode type.
                try {
                    if (OutputFilter.OutputMode is CANIOFlashPatternOutputMode)
                        return OutputModes.Single(x=>x is OutputModeFlashPatternViewModel);
                    else if (OutputFilter.OutputMode is CANIOFrequencyOutputMode)
                        return OutputModes.Single(x => x is OutputModeFrequencyViewModel);
                    else
                        return null;
                }
                catch {
                    return null;
                }

            }
            set
            {
                // The reverse of the getter: the chosen view model's type picks the one matching
                // entry in OutputFilter.OutputModes, and any lookup failure clears the mode.
                IOutputMode temp = null;
                try
                {
                    if (value == null)
                        temp = null;
                    else if(value is OutputModeFlashPatternViewModel)
                        temp = OutputFilter.OutputModes.Single(x => x is CANIOFlashPatternOutputMode);
                    else if(value is OutputModeFrequencyViewModel)
                        temp = OutputFilter.OutputModes.Single(x => x is CANIOFrequencyOutputMode);
                }
                catch {
                    temp = null;
                }
                if(OutputFilter.OutputMode != temp)
                {
                    OutputFilter.OutputMode = temp;
                    OnPropertyChanged("SelectedOutputMode");
                }
            }
        }

        public bool IsTimerSupported { get {
                // Without an output, no frequency support can be read, so the timer is reported as
                // unsupported.
                if (Output == null)
                    return false;
                return Output.MaximumFrequency > 0;
            } }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public bool IsOverCurrentSupported { get { return Output.CurrentSupported; } }

        public UInt16 CANDropOutTime { get { return _OutputFilter.CANDropOutTime; }
            set {
                if(_OutputFilter.CANDropOutTime != value)
                {
                    _OutputFilter.CANDropOutTime = value;
                    OnPropertyChanged("CANDropOutTime");
                }
            } }
        /// <summary>
        /// Any nonzero delay reads as true; setting true writes 5000 only when the delay is
        /// currently zero, so an existing nonzero value is kept.
        /// </summary>
        public bool DelayOff { get { return _OutputFilter.DelayOffTime>0; }
            set {
                if ((_OutputFilter.DelayOffTime>0) != value)
                {
                    _OutputFilter.DelayOffTime = (UInt16)(value ? 5000 : 0);
                    OnPropertyChanged("DelayOff");
                }
            } }

        public CANIOOutputFilterUI(CANIOOutput output,System.Collections.Generic.List<Pattern> Patterns)
        {
            _OutputFilter = output;
            Filters = new ObservableCollection<Filter>();
            // Offers every CANDropOutAction value for selection.
            DropOutTypes = new ObservableCollection<CANDropOutAction>(Enum.GetValues(typeof(CANDropOutAction)).Cast<CANDropOutAction>());

            // Runs SetupOutputModes, which creates and fills OutputModes; the null check below
            // only matters if that has not happened.
            Filter = output.Filter;
            _Patterns = Patterns;
            if (OutputModes == null)
                OutputModes = new System.Collections.ObjectModel.ObservableCollection<CANIO_Setup.GUI.Setup_View.IOutputModeView>();
        }

        

        private void OnPropertyChanged(string Property)
        {
            // No subscribers leaves the event null, so nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(Property));
        }

        private void SetupOutputModes()
        {
            if(OutputModes == null)
                OutputModes = new System.Collections.ObjectModel.ObservableCollection<CANIO_Setup.GUI.Setup_View.IOutputModeView>();
            // The list is cleared rather than replaced, so bindings to the existing collection
            // still see the new items.
            OutputModes.Clear();
            // A null filter fails this test and the next one, leaving the list empty.
            if(OutputFilter.Filter?.IsAnalog ?? false)
            {
                // Analog filter: the frequency mode is built from OutputModes[1] only when the
                // output has a maximum frequency above zero; otherwise no mode is offered.
                if (Output?.MaximumFrequency > 0)
                    OutputModes.Add(new CANIO_Setup.GUI.Setup_View.Output_Mode_View.OutputModeFrequencyViewModel(Output, (CANIOFrequencyOutputMode)OutputFilter.OutputModes[1]));
            }

            if(OutputFilter.Filter?.IsAnalog == false)
            {
                // Digital filter: the flash pattern mode is built from OutputModes[0].
                OutputModes.Add(new OutputModeFlashPatternViewModel((CANIOFlashPatternOutputMode)OutputFilter.OutputModes[0], Output));
            }
            // Selecting the first mode, or null when the list is empty, writes the matching
            // IOutputMode into the wrapped output.
            if (OutputModes.Count > 0)
                SelectedOutputMode = OutputModes[0];
            else
                SelectedOutputMode = null;
        }

    }
}
