/*
 * View model for the preferences dialog. At construction it copies the selected update option, the
 * update interval and the verbose flag into working fields. Edits stay in those fields until the
 * OK command writes them back; Cancel closes without writing anything. The three date labels read
 * Preferences directly and append a humanized elapsed time. A DatesChanged subscription re-raises
 * their change notifications, so the labels refresh while the dialog is open.
 */
using Humanizer;
using System;
using System.Collections.Generic;

namespace CANIO_Setup.GUI.Preferences
{
    class PreferencesViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private CANIO_Setup.Preferences.Preferences _Preferences;

        public string LastAttempt
        {
            get
            {
                // Dates not after 1 January 2000 count as never set and show as an empty string.
                // LastChecked and LastUpdated use the same cut-off.
                if (_Preferences.LastAttempt > new DateTime(2000, 1, 1))
                {
                    return "Last Attempt: " + _Preferences.LastAttempt.ToString() +
                        show_days_since(_Preferences.LastAttempt);
                }
                else 
                {
                    return "";
                }
            }
        }
        public string LastChecked
        {
            get
            {
                if (_Preferences.LastChecked > new DateTime(2000, 1, 1))
                {
                    return "Last Checked: " + _Preferences.LastChecked.ToString() +
                        show_days_since(_Preferences.LastChecked);
                }
                else
                {
                    return "";
                }
            }
        }
        public string LastUpdated
        {
            get
            {
                if (_Preferences.LastUpdated > new DateTime(2000, 1, 1))
                {
                    return "Last Updated: " + _Preferences.LastUpdated.ToString() +
                        show_days_since(_Preferences.LastUpdated);
                }
                else
                {
                    return "";
                }
            }
        }       

        /// <summary>
        /// Both choice lists come straight from Preferences. Only the selected keys are buffered
        /// here.
        /// </summary>
        public Dictionary<int, string> UpdateOptions
        {
            get
            {
                return _Preferences.UpdateOptions;
            }
        }

        private int _SelectedUpdateOption;
        public int SelectedUpdateOption 
        { 
            get
            {
                return _SelectedUpdateOption;
            }
            set
            {
                // PropertyChanged is raised only on a real change, so re-selecting the same key
                // sends no notification. The other working-copy setters work the same way.
                if (_SelectedUpdateOption != value)
                {
                    _SelectedUpdateOption = value;
                    OnPropertyChanged("SelectedUpdateOption");
                }
            }
        }

        public Dictionary<int, string> UpdateIntervals
        {
            get
            {
                return _Preferences.UpdateIntervals;
            }
        }

        private int _SelectedUpdateInterval;
        public int SelectedUpdateInterval 
        {
            get
            {
                return _SelectedUpdateInterval;
            }
            set
            {
                if (_SelectedUpdateInterval != value)
                {
                    _SelectedUpdateInterval = value;
                    OnPropertyChanged("SelectedUpdateInterval");
                }
            }
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private bool _DownloadVerbose;
        public bool DownloadVerbose
        {
            get { return _DownloadVerbose; }
            set 
            { 
                if (_DownloadVerbose != value)
                {
                    _DownloadVerbose = value;
                    OnPropertyChanged("DownloadVerbose");
                }
            }
        }


        public System.Windows.Input.ICommand OKCMD { get; set; }
        public System.Windows.Input.ICommand CancelCMD { get; set; }

        public PreferencesViewModel(CANIO_Setup.Preferences.Preferences Preferences)
        {
            _Preferences = Preferences;
            // Lets the date labels refresh through DatesChangedEventHandler whenever Preferences
            // reports new dates.
            _Preferences.DatesChanged += new EventHandler(DatesChangedEventHandler);

            // These are working copies, so Cancel can leave Preferences untouched.
            _SelectedUpdateOption = _Preferences.SelectedUpdateOption;
            _SelectedUpdateInterval = _Preferences.SelectedUpdateInterval;
            _DownloadVerbose = _Preferences.DownloadVerbose;

            OKCMD = new Tools.ExecuteCommand(new Action<object>(OKCMDHandler), new Predicate<object>((e) => { return true; }));
            CancelCMD = new Tools.ExecuteCommand(new Action<object>(CancelCMDHandler), new Predicate<object>((e) => { return true; }));
        }

        void OnPropertyChanged(string Property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(Property));
            }
        }

        /// <summary>
        /// Commits all three working copies to Preferences, then closes the window passed as the
        /// command parameter with DialogResult true.
        /// </summary>
        void OKCMDHandler(object obj)
        {
            _Preferences.SelectedUpdateOption = _SelectedUpdateOption;
            _Preferences.SelectedUpdateInterval = _SelectedUpdateInterval;

            _Preferences.DownloadVerbose = _DownloadVerbose;

            ((PreferencesView)obj).DialogResult = true;
            ((PreferencesView)obj).Close();
        }

        /// <summary>
        /// Closes with DialogResult false and discards the working copies.
        /// </summary>
        void CancelCMDHandler(object obj)
        {
            ((PreferencesView)obj).DialogResult = false;
            ((PreferencesView)obj).Close();
        }

        /// <summary>
        /// Formats the time since the given date as one humanized unit between week and
        /// millisecond. For example, a date 10 days ago gives " (1 week)". A DateTime with zero
        /// ticks gives an empty string.
        /// </summary>
        private string show_days_since(DateTime Since)
        {
            long ElapsedTime = DateTime.Now.Ticks - Since.Ticks;
            var ElapsedSpan = new TimeSpan(ElapsedTime);
            if (Since.Ticks > 0)
            {
                return " (" + ElapsedSpan.Humanize(1, null, Humanizer.Localisation.TimeUnit.Week, Humanizer.Localisation.TimeUnit.Millisecond, ", ") + ")";
            }
            else 
            {
                return "";
            }
        }

        /// <summary>
        /// Raises notifications for all three date labels, so bindings re-read them and recompute
        /// the elapsed text.
        /// </summary>
        private void DatesChangedEventHandler(object sender, EventArgs e)
        {
            OnPropertyChanged("LastAttempt");
            OnPropertyChanged("LastChecked");
            OnPropertyChanged("LastUpdated");
        }
    }
}
