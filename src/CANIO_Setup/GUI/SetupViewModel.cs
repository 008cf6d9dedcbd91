/*
 * Backs the setup page by holding one CANIODevice and exposing its product, connection point,
 * sleep timer, mode and acknowledgement settings to bindings, raising PropertyChanged as they
 * change. Loading a file or assigning Device goes through UpdateSystem. UpdateSystem matches the
 * incoming product and connection point against the in-app catalogues, rebuilds one
 * CANIOOutputFilterUI per product output, and then applies product, mode and acknowledgement
 * through their setters. Changing the product runs ChangeGALLATRODevice, which reconciles the
 * output entries by output ID and rebuilds tabs and modes. Changing the connection point runs
 * ChangeConnectionPoint, which refreshes each output's filter choices. The view-side OutputFilters
 * wrappers and the CANIOOutput items in _Device.OutputFilters are added and removed together.
 */
using CANIO_Setup.CANIOData;
using CANIO_Setup.Flash_Patterns;
using CANIO_Setup.GUI;
using CANIO_Setup.Preferences;
using CANIOData;
using CANLib;
using GUI;
using WelroDex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security.Policy;
using System.Windows;

namespace CANIO_Setup.GUI
{
    class SetupViewModel : IViewPage, INotifyPropertyChanged
    {
        /// <summary>
        /// The configuration being edited; most properties read and write straight through it, and
        /// both constructors create it before anything else touches it.
        /// </summary>
        CANIODevice _Device;
        /// <summary>
        /// Pattern list that loaded flash patterns, options and channels are resolved against by
        /// ID.
        /// </summary>
        List<Pattern> _Patterns;

        bool _isOverCurrentEnabled;

        CANIO_Setup.Preferences.Preferences _Preferences;

        CANIOOutputFilterUI _SelectedOutputFilter;
        ObservableCollection<CANIOOutputFilterUI> _OutputFilters;
        /// <summary>
        /// Both possible tabs, created once per view model; SetupTabs shows a subset of these same
        /// instances depending on the chosen product.
        /// </summary>
        List<ISetupTabViewModel> _SetupTabs;
        ISetupTabViewModel _SelectedTab;
        GALLATRODeviceMode _SelectedGALLATRODeviceMode;

        #region Public Properties

        #region Interface Properties

        #region Required 
        public string Name
        {
            get { return "Setup"; }
        }
        public string Location { get; set; }
        #endregion

        #endregion

        /// <summary>
        /// Assigning runs UpdateSystem, which copies the settings it handles into the existing
        /// _Device rather than replacing it, so the getter keeps returning the same instance.
        /// </summary>
        public CANIODevice Device
        {
            get { return _Device; }
            set { 
                UpdateSystem(value);
            
            }
        }
        /// <summary>
        /// Products offered for selection: only catalogue entries marked Visible, filled by the
        /// constructors before any file is applied.
        /// </summary>
        public ObservableCollection<WelroDex.GALLATRO_Device> WelroDex { get; set; }
        /// <summary>
        /// A different product is written to _Device, then ChangeGALLATRODevice reconciles outputs,
        /// tabs and modes before notifying. The availability and over-current properties are
        /// notified too, because they read from the product.
        /// </summary>
        public WelroDex.GALLATRO_Device GALLATRODevice
        {
            get { return _Device.GALLATRODevice; }
            set {
                if(_Device.GALLATRODevice != value)
                {
                    _Device.GALLATRODevice = value;
                    ChangeGALLATRODevice();
                    
                    OnPropertyChanged(nameof(GALLATRODevice));
                    OnPropertyChanged(nameof(isOverCurrentEnabled));
                    OnPropertyChanged(nameof(IsOutputsAvailable));
                    OnPropertyChanged(nameof(IsInputsAvailable));
                    OnPropertyChanged(nameof(IsScreenAvailable));

                }
            }
        }

        public ObservableCollection<ConnectionPoint> ConnectionPoints { get; set; }
        /// <summary>
        /// A different connection point is stored first, so ChangeConnectionPoint sees the new
        /// point when it rebuilds every output's filter choices.
        /// </summary>
        public ConnectionPoint ConnectionPoint
        {
            get { return _Device.ConnectionPoint; }
            set { 
                if(_Device.ConnectionPoint != value)
                {
                    _Device.ConnectionPoint = value;
                    ChangeConnectionPoint();

                    OnPropertyChanged(nameof(ConnectionPoint));
                }
            }
        }
        /// <summary>
        /// The filter-changed handler is moved from the old collection's items to the new ones, so
        /// editing any item selects it through CANIOFilterModifiedHandler. The value must be
        /// non-null, since CollectionChanged is subscribed on it afterwards.
        /// </summary>
        public ObservableCollection<CANIOOutputFilterUI> OutputFilters 
        { 
            get { return _OutputFilters; }
            set { 
                if(_OutputFilters != value)
                {
                    if(_OutputFilters != null)
                    {
                        foreach (var item in _OutputFilters)
                        {
                            item.PropertyChanged -= CANIOFilterModifiedHandler;
                        }
                    }
                    _OutputFilters = value;
                    
                    if(_OutputFilters != null)
                    {
                        foreach (var item in _OutputFilters)
                        {
                            item.PropertyChanged += CANIOFilterModifiedHandler;
                        }
                    }
                    OnPropertyChanged(nameof(OutputFilters));


                    // Items added later, as UpdateSystem and ChangeGALLATRODevice do, get the
                    // handler here, and removed items listed in OldItems lose it.
                    _OutputFilters.CollectionChanged += (sender, e) =>
                  {
                      if (e.NewItems != null)
                      {
                          foreach (var item in e.NewItems)
                          {
                              ((CANIOOutputFilterUI)item).PropertyChanged += CANIOFilterModifiedHandler;
                          }
                      }
                      if (e.OldItems != null)
                      {
                          foreach (var item in e.OldItems)
                          {
                              ((CANIOOutputFilterUI)item).PropertyChanged -= CANIOFilterModifiedHandler;
                          }
                      }
                  };
                }

            }
        }
        public CANIOOutputFilterUI SelectedOutputFilter
        {
            get { return _SelectedOutputFilter; }
            set { 
                if(_SelectedOutputFilter != value)
                {
                    _SelectedOutputFilter = value;

                    OnPropertyChanged(nameof(SelectedOutputFilter));
                }
            }
        }

        /// <summary>
        /// Reports the product's hasCurrent flag, or true when no product is chosen; setting it
        /// needs a product, since the setter dereferences it directly.
        /// </summary>
        public bool isOverCurrentEnabled
        {
            get { return _Device.GALLATRODevice?.hasCurrent ?? true; }
            set
            {
              if(_Device.GALLATRODevice.hasCurrent != value)
                {
                    _Device.GALLATRODevice.hasCurrent = value;
                    OnPropertyChanged(nameof(isOverCurrentEnabled));
                }
            }
        }


        /// <summary>
        /// Tabs currently shown; it stays empty until ChangeGALLATRODevice fills it from
        /// _SetupTabs.
        /// </summary>
        public ObservableCollection<ISetupTabViewModel> SetupTabs { get; set; }
        public ISetupTabViewModel SelectedTab
        {
            get { return _SelectedTab; }
            set
            {
                if (_SelectedTab != value)
                {
                    _SelectedTab = value;

                    OnPropertyChanged(nameof(SelectedTab));
                }
            }
        }
        #endregion

        #region PropertyChanged Event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Sleep Tmer Stuff

        /// <summary>
        /// Shows the raw seconds followed by a breakdown in which Minutes holds whole hours and
        /// Minutes2 the leftover minutes. Example: 3725 gives Minutes 1, remainder 125, Minutes2 2,
        /// Seconds2 5, so the result is "3725 (1h2m5s)"; 65 gives "65 (1m5s)".
        /// </summary>
        public string SleepTimer
        {
            get
            {             
                int Minutes = Device.SleepTimer / 3600;
                int Seconds = Device.SleepTimer % 3600;

                int Minutes2 = Seconds / 60;
                int Seconds2 = Seconds % 60;

                string tmpstr = " (";
                if (Minutes > 0)
                    tmpstr += Minutes.ToString() + "h";
                if (Minutes > 0 || Minutes2 > 0)
                    tmpstr += Minutes2.ToString() + "m";
                // For a non-negative timer this condition always holds, so zero still renders as
                // "0 (0s)".
                if (Minutes > 0 || Minutes2 > 0 || Seconds2 >= 0)
                    tmpstr += Seconds2.ToString() + "s)";
                
                return Device.SleepTimer.ToString() + tmpstr;
            }
            // Text that does not parse as an integer leaves the timer unchanged, and only the
            // upper bound is clamped, so 70000 becomes 60000.
            set
            {
                int tmpint = 0;
                if(int.TryParse(value, out tmpint))
                {
                    if (tmpint > 60000)
                        tmpint = 60000;

                    if(Device.SleepTimer != tmpint)
                    {
                        Device.SleepTimer = tmpint;
                        OnPropertyChanged(nameof(SleepTimer));
                    }
                }
                // Raised even when nothing changed, so bindings re-read the formatted text in
                // place of what was typed.
                OnPropertyChanged(nameof(SleepTimer));
            }
        }
        #endregion

        #region Has Properties
        /// <summary>
        /// The null-propagated comparison yields false when no product is chosen; the other two
        /// availability properties behave the same way.
        /// </summary>
        public bool IsOutputsAvailable
        {
            get
            {
                return GALLATRODevice?.Outputs.Count > 0;
            }
        }
        public bool IsInputsAvailable
        {
            get
            {
                return GALLATRODevice?.Inputs.Count > 0;
            }
        }
        public bool IsScreenAvailable
        {
            get
            {
                return GALLATRODevice?.Screen != null;
            }
        }
        #endregion

        /// <summary>
        /// Write-only; the value is only stored in _Preferences.
        /// </summary>
        public CANIO_Setup.Preferences.Preferences Preferences { set { _Preferences = value; } }

        #region Modes Stuff 

        public ObservableCollection<GALLATRODeviceMode> GALLATRODeviceModes { get; set; }

        /// <summary>
        /// Keeps isSelected true on the current mode only, clearing the previous mode's flag before
        /// setting the new one. ShowMode is notified because it depends on this value.
        /// </summary>
        public GALLATRODeviceMode SelectedGALLATRODeviceMode
        {
            get { return _Device.GALLATRODeviceMode; }

            set
            {
                if(_Device.GALLATRODeviceMode != value)
                {
                    if(_Device.GALLATRODeviceMode != null)
                        _Device.GALLATRODeviceMode.isSelected = false;
                    _Device.GALLATRODeviceMode = value;
                    if(_Device.GALLATRODeviceMode != null)
                        _Device.GALLATRODeviceMode.isSelected = true;


                    OnPropertyChanged(nameof(SelectedGALLATRODeviceMode));
                    OnPropertyChanged(nameof(this.ShowMode));

                } 
            }
        }

        /// <summary>
        /// Collapsed both when no mode is chosen and for the mode with ID 0.
        /// </summary>
        public Visibility ShowMode
        {
            get
            {
                if(SelectedGALLATRODeviceMode == null)
                    return Visibility.Collapsed;

                //Used to make sure it's not empty mode that is occupying index 0 of Modes
                if (SelectedGALLATRODeviceMode.ID == 0)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        #endregion
        #region Acknowledgement Stuff

        public bool isAcknowledgeEnabled 
        { 
            get { return Device.isAcknowledgeEnabled; }
            set
            {
                if(Device.isAcknowledgeEnabled != value)
                {
                    Device.isAcknowledgeEnabled = value;
                    OnPropertyChanged(nameof(isAcknowledgeEnabled));
                }
            }
        }
        #endregion

        public CANIOViewModel Parent { get; private set; }
        #region Constructors

        /// <summary>
        /// Builds a blank configuration: lists and catalogues are created, then UpdateOutputFilters
        /// builds entries for whatever product the new device holds. SetupTabs stays empty here
        /// because only ChangeGALLATRODevice fills it.
        /// </summary>
        public SetupViewModel(CANIOViewModel parent)
        {
            Parent = parent;

            #region Lists
            
            GALLATRODeviceModes = new ObservableCollection<GALLATRODeviceMode>();

            SetupTabs = new ObservableCollection<ISetupTabViewModel>();
            _SetupTabs = new List<ISetupTabViewModel>()
            {
                new SetupTabOutputViewModel(this),
                new SetupTabScreenViewModel(this)
            };

            ((SetupTabOutputViewModel)_SetupTabs[0]).Parent = this;


            _Device = new CANIODevice();
            _Patterns = Patterns.PatternList;
            
            WelroDex = new ObservableCollection<WelroDex.GALLATRO_Device>(global::WelroDex.WelroDex.Devices.Where(x=>x.Visible));
            ConnectionPoints = new ObservableCollection<ConnectionPoint>(CANLib.CANLib.ConnectionPoints);
            // Assigned through the property so handlers are wired. It also has to exist before
            // UpdateOutputFilters or UpdateSystem call Clear on it.
            OutputFilters = new ObservableCollection<CANIOOutputFilterUI>();



            #endregion

            UpdateOutputFilters();

        }
        

        /// <summary>
        /// Same setup as the other constructor, except the saved file supplies the settings.
        /// </summary>
        public SetupViewModel(CANIOViewModel parent, string File)
        {
            Parent = parent;

            #region Lists

            GALLATRODeviceModes = new ObservableCollection<GALLATRODeviceMode>();

            SetupTabs = new ObservableCollection<ISetupTabViewModel>();
            _SetupTabs = new List<ISetupTabViewModel>()
            {
                new SetupTabOutputViewModel(this),
                new SetupTabScreenViewModel(this)

            };
            _Device = new CANIODevice();
            _Patterns = Patterns.PatternList;

            WelroDex = new ObservableCollection<WelroDex.GALLATRO_Device>(global::WelroDex.WelroDex.Devices.Where(x => x.Visible));
            ConnectionPoints = new ObservableCollection<ConnectionPoint>(CANLib.CANLib.ConnectionPoints);
            OutputFilters = new ObservableCollection<CANIOOutputFilterUI>();

            #endregion

            // WelroDex, ConnectionPoints and _Patterns are filled above because XMLReader resolves
            // the file against them and UpdateSystem matches against WelroDex and ConnectionPoints
            // again.
            UpdateSystem(XML_Editor.XMLReader.ReadXML(File, WelroDex.ToArray(), ConnectionPoints.ToArray(), _Patterns.ToArray()));
        }

        #endregion

        #region Helper Functions

        void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }

        /// <summary>
        /// Rebuilds both filter lists from scratch with one new CANIOOutput per product output,
        /// each wrapped in a CANIOOutputFilterUI whose choices come from the connection point via
        /// OrderFilters. With no product both lists end empty; with no connection point each entry
        /// has no choices.
        /// </summary>
        void UpdateOutputFilters()
        {

            OutputFilters.Clear();
            _Device.OutputFilters.Clear();

            if (GALLATRODevice != null)
            {
                foreach (var item in GALLATRODevice.Outputs)
                {
                    CANIOOutput tmpoutputfilter = new CANIOOutput();
                    tmpoutputfilter.Output = item;

                    CANIOOutputFilterUI tmpfiltersui = new CANIOOutputFilterUI(tmpoutputfilter, CANIO_Setup.Flash_Patterns.Patterns.PatternList);
                    // The wrapper's own list is emptied first so its choices come only from the
                    // connection point.
                    tmpfiltersui.Filters.Clear();

                    if (ConnectionPoint != null)
                    {
                        foreach (var filt in OrderFilters(ConnectionPoint.Filters, item.FreqencySupported))
                        {
                            tmpfiltersui.Filters.Add(filt);
                        }
                    }

                    OutputFilters.Add(tmpfiltersui);
                    _Device.OutputFilters.Add(tmpoutputfilter);

                }
            }
        }

        /// <summary>
        /// Applies an incoming configuration to _Device. The product must match exactly one visible
        /// product by ProductNumber, and the connection point exactly one entry by ID. Otherwise a
        /// message is shown and the method returns before the sleep timer, outputs, product or mode
        /// are applied. Outputs are rebuilt per catalogue output, reusing saved settings where the
        /// incoming device has an entry with that output ID.
        /// </summary>
        void UpdateSystem(CANIODevice device)
        {
            WelroDex.GALLATRO_Device tmpdevice;
            #region Validate Inputs / Revert to defaults if not
            try
            {
                if(device.GALLATRODevice == null)
                {
                    tmpdevice = null;
                }
                else
                {
                    // Single throws on zero or several matches, which sends control to the catch.
                    // A null device also lands there, since reading device.GALLATRODevice throws.
                    tmpdevice = WelroDex.Single(x => x.ProductNumber == device.GALLATRODevice.ProductNumber);
                }
            }
            catch(Exception ex)
            {
                // The report lists the exception, every offered product numbered from 1, and the
                // product number from the incoming device.
                string error = "EXCEPTION\n";
                error += ex.ToString() + "\n\n";
                error += "SUPPORTED DEVICES\n";
                if (WelroDex == null)
                {
                    error += "WelroDex == null\n";
                }
                else
                {
                    for (int i = 0; i < WelroDex.Count; i++)
                    {
                        error += (i + 1).ToString() + ". " + WelroDex[i].ProductNumber + "\n";
                    }
                }
                error += "\nOPENED DEVICE\n";
                if(device == null)
                {
                    error += "device == null\n";
                }
                else
                {
                    error += device.GALLATRODevice.ProductNumber.ToString();
                }
                MessageBoxAndText.MessageBoxAndText windows = new MessageBoxAndText.MessageBoxAndText("File device is unsupported", error, "Unsupported File");
                windows.Show();
                return;
            }

            try
            {
                // Setting through the property runs ChangeConnectionPoint on the current output
                // entries, before those entries are rebuilt below.
                if (device.ConnectionPoint == null)
                {
                    ConnectionPoint = null;
                }
                else
                {
                    ConnectionPoint = ConnectionPoints.Single(x => x.ID == device.ConnectionPoint.ID);
                }
            }
            catch
            {
                // No setting has been applied yet when an unmatched connection point stops the
                // load here.
                MessageBox.Show("Connection Point is unsupported");
                return;
            }
            #endregion
            #region Setting Up Filters / Outputs
            // The sleep timer is copied into _Device directly rather than through its property, so
            // it is notified on its own.
            _Device.SleepTimer = device.SleepTimer;
            OnPropertyChanged(nameof(SleepTimer));
            // Both lists are refilled together below, one entry per output of the matched
            // catalogue product, in catalogue order.
            OutputFilters.Clear();
            _Device.OutputFilters.Clear();
            if (tmpdevice != null)
            {
                foreach (var output in tmpdevice.Outputs)
                {
                    CANIOOutput tmpoutputfilter = new CANIOOutput();
                    CANIOFlashPatternOutputMode tmpopfp = (CANIOFlashPatternOutputMode)tmpoutputfilter.OutputModes[0]; //index 0 is the flasher mode.
                    try
                    {
                        // Takes the incoming entry for this output ID and re-points its pattern,
                        // option and channel to the instances in _Patterns by ID. Any exception,
                        // such as no match or a duplicate, drops to the catch, and the output gets
                        // fresh default settings.
                        tmpoutputfilter = device.OutputFilters.Single(x => x.Output.ID == output.ID);
                        tmpopfp = (CANIOFlashPatternOutputMode)tmpoutputfilter.OutputModes[0];

                        tmpopfp.FlashPattern = tmpopfp.FlashPattern == null ? null : _Patterns.Single(x => x.ID == tmpopfp.FlashPattern.ID);

                        // The option is resolved only when the pattern has options; otherwise the
                        // loaded option object is kept as it is.
                        if (tmpopfp.FlashPattern != null && tmpopfp.FlashPattern.Options.Count > 0)
                            tmpopfp.FlashPatternOption = tmpopfp.FlashPatternOption == null ? null : tmpopfp.FlashPattern.Options.Single(x => x.ID == tmpopfp.FlashPatternOption.ID);

                        tmpopfp.FlashPatternChannel = tmpopfp.FlashPatternChannel == null ? null : tmpopfp.FlashPattern.Channels.Single(x => x.ID == tmpopfp.FlashPatternChannel.ID);
                        // The entry's output is replaced by the catalogue's instance of that
                        // output.
                        tmpoutputfilter.Output = output;


                    }
                    catch
                    {
                        tmpoutputfilter = new CANIOOutput();

                        tmpoutputfilter.Output = output;
                    }

                    CANIOOutputFilterUI tmpfiltersui = new CANIOOutputFilterUI(tmpoutputfilter, _Patterns);
                    tmpfiltersui.Filters.Clear();
                    // Choices come from OrderFilters, but the choice whose ID equals the saved
                    // filter's ID is replaced by the saved filter object itself. Example: choices
                    // None(255), A(3), B(7) with a saved filter of ID 7 give None, A and the saved
                    // ID 7 object.
                    if (ConnectionPoint != null)
                    {
                        foreach (var filt in OrderFilters(ConnectionPoint.Filters, tmpoutputfilter.Output.FreqencySupported))
                        {
                            if (filt == null)
                            {
                                tmpfiltersui.Filters.Add(filt);
                            }
                            else
                            {
                                if(tmpoutputfilter.Filter != null)
                                {
                                    if (filt.ID == tmpoutputfilter.Filter.ID)
                                    {
                                        tmpfiltersui.Filters.Add(tmpoutputfilter.Filter);
                                    }
                                    else
                                    {
                                        tmpfiltersui.Filters.Add(filt);
                                    }
                                }
                                else
                                {
                                    tmpfiltersui.Filters.Add(filt);
                                }

                            }


                            
                        }
                    }

                    OutputFilters.Add(tmpfiltersui);
                    _Device.OutputFilters.Add(tmpoutputfilter);

                }
            }
            #endregion
            // The product is assigned last, through its setter; when it differs from the current
            // one, ChangeGALLATRODevice matches the entries just built by output ID and rebuilds
            // tabs and modes. The mode is set after that because ChangeGALLATRODevice resets the
            // selected mode.
            GALLATRODevice = tmpdevice;
            SelectedGALLATRODeviceMode = device.GALLATRODeviceMode;

            isAcknowledgeEnabled = device.isAcknowledgeEnabled;
            
        }

        /// <summary>
        /// Each output's choices are rebuilt for the current connection point, and its selected
        /// filter is kept only if a choice with the same ID exists, otherwise it becomes null. With
        /// no connection point the choices are left empty and the selection untouched. Vehicle-CAN
        /// screen text items get their filter re-resolved by ID, or set to null.
        /// </summary>
        void ChangeConnectionPoint()
        {
            foreach (var item in OutputFilters)
            {

                // The selection is captured before the choices are cleared so its ID can be looked
                // up among the new choices.
                CANLib.Filter tmpfilt = item.Filter;

                item.Filters.Clear();


                if (ConnectionPoint != null)
                {
                    item.Filters.AddRange(OrderFilters(ConnectionPoint.Filters, item.Output.FreqencySupported));

                    if (tmpfilt != null)
                    {
                        // A saved ID of 255 resolves to the leading "-- None --" entry, because
                        // FirstOrDefault takes the first of the two entries with that ID.
                        item.Filter = item.Filters.FirstOrDefault(x => x.ID == tmpfilt.ID);
                    }
                    else
                    {
                        item.Filter = null;
                    }
                }
            }

            #region Screen Text Items
            // Text item sources that are not vehicle CAN keep their settings.
            foreach (var item in Device.TextItems)
            {
                if (item.Source is CANIOData.CANIOSource.CANIOSourceVehicleCAN)
                {
                    CANIOData.CANIOSource.CANIOSourceVehicleCAN tmpsrc = item.Source as CANIOData.CANIOSource.CANIOSourceVehicleCAN;
                    tmpsrc.Filter = ConnectionPoint?.Filters.SingleOrDefault(x => x.ID == tmpsrc.Filter?.ID);
                }
            }
            #endregion
        }


        /// <summary>
        /// Aligns the output entries with the newly chosen product, then rebuilds the visible tabs
        /// and the mode list.
        /// </summary>
        void ChangeGALLATRODevice()
        {
            #region Update Outputfilters
            //Sorting to make life easier when comparing the lists
            GALLATRODevice?.Outputs.Sort((x, y) => x.ID.CompareTo(y.ID)); 


            // Both lists are walked by position after sorting by ID, like a merge. Equal IDs keep
            // the existing entry with the new output object. A smaller existing ID is dropped from
            // both lists and i steps back to retry the same product output. A larger one gets a
            // fresh entry, inserted at i to keep positions aligned. Entries past the product's
            // output count are removed from _Device afterwards. Example: existing 1,2,4 against
            // product 1,3,4 keep 1, drop 2, add 3, keep 4.
            var tmpoutputfilter = new List<CANIOOutputFilterUI>(OutputFilters);
            tmpoutputfilter.Sort((x, y) => x.Output.ID.CompareTo(y.Output.ID));

            // Clearing the view collection leaves _Device.OutputFilters untouched; entries leave
            // it only through the explicit Remove calls.
            OutputFilters.Clear();

            if (GALLATRODevice != null)
            {
                for (int i = 0; i < GALLATRODevice.Outputs.Count; i++)
                {
                    bool AddNew = false;
                    if (i < tmpoutputfilter.Count)
                    {
                        if (tmpoutputfilter[i].Output.ID == GALLATRODevice.Outputs[i].ID)
                        {
                            tmpoutputfilter[i].Output = GALLATRODevice.Outputs[i];
                            OutputFilters.Add(tmpoutputfilter[i]);
                        }
                        else if (tmpoutputfilter[i].Output.ID < GALLATRODevice.Outputs[i].ID)
                        {
                            _Device.OutputFilters.Remove(tmpoutputfilter[i].OutputFilter);
                            tmpoutputfilter.RemoveAt(i);
                            i--;
                        }
                        else if (tmpoutputfilter[i].Output.ID > GALLATRODevice.Outputs[i].ID)
                        {
                            AddNew = true;
                        }


                    }
                    else
                    {
                        AddNew = true;
                    }



                    if (AddNew)
                    {
                        CANIOOutput tmpoutputfilter1 = new CANIOOutput();
                        tmpoutputfilter1.Output = GALLATRODevice.Outputs[i];

                        _Device.OutputFilters.Add(tmpoutputfilter1);
                        CANIOOutputFilterUI tmpfiltersui = new CANIOOutputFilterUI(tmpoutputfilter1, Patterns.PatternList);
                        tmpfiltersui.Filters.Clear();

                        if (ConnectionPoint != null)
                        {
                            foreach (var filt in OrderFilters(ConnectionPoint.Filters, tmpoutputfilter1.Output.FreqencySupported))
                            {
                                tmpfiltersui.Filters.Add(filt);
                            }
                        }
                        OutputFilters.Add(tmpfiltersui);
                        tmpoutputfilter.Insert(i, tmpfiltersui);
                    }
                }

            }
            // Outputs the new device does not have leave the configuration.
            for (int i = GALLATRODevice?.Outputs.Count ?? 0; i < tmpoutputfilter.Count; i++)
                _Device.OutputFilters.Remove(tmpoutputfilter[i].OutputFilter);
            #endregion

            #region Update Tab
            // The tab selected before the rebuild is remembered by type so the same tab can be
            // reselected. Example: with Screen selected and a new product that has outputs but no
            // screen, Single throws, SelectedTab becomes null, and finally picks the Output tab.
            // With no tabs at all, SelectedTab keeps its old value.
            ISetupTabViewModel _SemiSelected = null;
            if (SetupTabs == null)
                SetupTabs = new ObservableCollection<ISetupTabViewModel>();
            else
            {
                _SemiSelected = SelectedTab;
                SetupTabs.Clear();
            }


            if (IsOutputsAvailable)
                SetupTabs.Add(_SetupTabs.Single(x => x is SetupTabOutputViewModel));
            
            if (IsScreenAvailable)
                SetupTabs.Add(_SetupTabs.Single(x => x is SetupTabScreenViewModel));


            #region Change Semiselect to new 
            if (SetupTabs.Count > 0)
            {
                try
                {
                    if (_SemiSelected is SetupTabOutputViewModel)
                        SelectedTab = SetupTabs.Single(x => x is SetupTabOutputViewModel);
                    else if (_SemiSelected is SetupTabScreenViewModel)
                        SelectedTab = SetupTabs.Single(x => x is SetupTabScreenViewModel);
                }
                catch
                {
                    SelectedTab = null;
                }
                finally
                {
                    if (SelectedTab == null)
                        SelectedTab = SetupTabs[0];
                }

            }
            #endregion

            #endregion

            #region Update Modes
            // The old mode's ID is kept so a mode with the same ID on the new product is
            // reselected; with no prior mode this is 0, so a mode with ID 0 gets selected if
            // present.
            int tmpmodeid = SelectedGALLATRODeviceMode?.ID ?? 0;

            // Clearing the selection first also resets isSelected on the old mode, and detaching
            // handlers stops the old product's modes from driving selection.
            SelectedGALLATRODeviceMode = null;
            foreach (var item in GALLATRODeviceModes)
            {
                item.SelectRequested -= ModeSelectRequestHandler;
            }

            GALLATRODeviceModes.Clear();
            if (GALLATRODevice != null)
            {
                foreach (var item in GALLATRODevice.Modes)
                {
                    GALLATRODeviceModes.Add(item);
                    item.SelectRequested += ModeSelectRequestHandler;

                    if (item.ID == tmpmodeid)
                        SelectedGALLATRODeviceMode = item;
                }
            }
            #endregion

        }

        /// <summary>
        /// Any property change on an output entry makes that entry the selected one; a sender of
        /// another type clears the selection.
        /// </summary>
        void CANIOFilterModifiedHandler(object sender, PropertyChangedEventArgs e)
        {
            SelectedOutputFilter = sender as CANIOOutputFilterUI; //done to stop any crashes.

        }

        /// <summary>
        /// Raised by a mode's SelectRequested; going through the setter moves isSelected to that
        /// mode.
        /// </summary>
        void ModeSelectRequestHandler(object sender, EventArgs e)
        {
            SelectedGALLATRODeviceMode = sender as GALLATRODeviceMode;

        }

        #endregion

        #region Functions

        public void Dispose()
        {
            

        }

        #endregion

        /// <summary>
        /// Returns a leading "-- None --" entry, the non-analog filters by name, and, when
        /// ShowAnalog is true, a "-" separator and then the analog filters by name. Both extra
        /// entries are new objects sharing ID 255; callers pass the output's FreqencySupported flag
        /// as ShowAnalog. Example: digital B, A and analog C give "-- None --", A, B, "-", C, or
        /// only the first three when ShowAnalog is false.
        /// </summary>
        List<CANLib.Filter> OrderFilters(List<CANLib.Filter> Filters, bool ShowAnalog)
        {
            List<CANLib.Filter> AnalogFilters = new List<CANLib.Filter>(Filters.Where(x => x.IsAnalog).OrderBy(x => x.Name));
            List<CANLib.Filter> NonAnalogFilters = new List<CANLib.Filter>(Filters.Where(x => !x.IsAnalog).OrderBy(x => x.Name));

            List<CANLib.Filter> AppendedFilters = new List<CANLib.Filter>();

            AppendedFilters.Add(new CANLib.Filter() { Name = "-- None --", ID = 255 });

            AppendedFilters.AddRange(NonAnalogFilters);

            if (ShowAnalog)
            {
                AppendedFilters.Add(new CANLib.Filter() { Name = "-", ID = 255 });
                AppendedFilters.AddRange(AnalogFilters);
            }

            return AppendedFilters;

        }
    }
}
