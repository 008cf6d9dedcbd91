using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.IO;

namespace CANIO_Setup.Preferences
{

    /// <summary>
    /// Holds all of the information from the preference file(Excluding the style information) used by the application.
    /// </summary>
    public class Preferences
    {
        /// <summary>
        /// This holds all of the settings in a file.
        /// </summary>
        private MCSC3.xmlset _Settings;

        #region CONSTANTS

        private const string cUpdInt = "UPDATE_INTERVAL";
        private const string cUpdOpt = "UPDATE_OPTION";
        private const string cUpdAttempt = "UPDATE_LAST_ATTEMPTED";
        private const string cUpdCheck = "UPDATE_LAST_CHECKED";
        private const string cUpdUpd = "UPDATE_LAST_UPDATED";
        private const string cUpdSet = "UPDATE_SET";
        private const string cDwnVerb = "DOWNLOAD_VERBOSE";

        #endregion

        #region PROPERTIES

        #region Last 

        /// <summary>
        /// The time this application tried requesting the latest application update.
        /// </summary>
        public DateTime LastAttempt { get; set; }

        /// <summary>
        /// The time this application was last successful in checking for the latest release information.
        /// </summary>
        public DateTime LastChecked { get; set; }

        /// <summary>
        /// The time this application last updated itself.
        /// </summary>
        public DateTime LastUpdated { get; set; }

        #endregion

        #region Update Options

        /// <summary>
        /// Stores all of the possible Update options for updating the application and their values. Binds to itself in the GUI.
        /// </summary>
        public Dictionary<Int32, String> UpdateOptions { get; set; }

        private Int32 _SelectedUpdateOption;
        /// <summary>
        /// The current selected options from UpdateOptions. Binds to itself in the GUI.
        /// </summary>
        public Int32 SelectedUpdateOption
        {
            get
            {
                return _SelectedUpdateOption;
            }
            set
            {
                if (_SelectedUpdateOption != value)
                {
                    _SelectedUpdateOption = value;
                    _Settings.Set(cUpdOpt, (Int16)_SelectedUpdateOption);
                }
            }
        }

        #endregion

        #region Update Intervals

        /// <summary>
        /// Stores all of the possible Update Intervals for updating the preferenes and their values. Binds to itself in the GUI.
        /// </summary>
        public Dictionary<Int32, String> UpdateIntervals { get; set; }

        private Int32 _SelectedUpdateInterval;
        /// <summary>
        /// The current selected interval from UpdateIntervals. Binds to itself in the GUI.
        /// </summary>
        public Int32 SelectedUpdateInterval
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
                    _Settings.Set(cUpdInt, (Int16)_SelectedUpdateInterval);
                }
            }
        }

        #endregion

        /// <summary>
        /// Occurs where there has been a change in any of the date values stored here and in the preferenes. Used to trigger the refresh the in-application show of the dates.
        /// </summary>
        public event EventHandler DatesChanged;

        /// <summary>
        /// Should the download be verbose.
        /// </summary>
        private bool _DownloadVerbose;

        /// <summary>
        /// Should the download be verbose.
        /// </summary>
        public bool DownloadVerbose
        {
            get { return _DownloadVerbose; }
            set
            {
                if (_DownloadVerbose != value)
                {
                    _DownloadVerbose = value;
                    _Settings.Set(cDwnVerb, _DownloadVerbose);
                }
            }
        }


        #endregion

        public Preferences()
        {
            string SaveLocation = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALLATRO");
            SaveLocation = System.IO.Path.Combine(SaveLocation, "BRANELOR CANIO Configuration Editor");
            _Settings = new MCSC3.xmlset(System.IO.Path.Combine(SaveLocation, "pref.xml"));
            SelectedUpdateOption = _Settings.GetInt16(cUpdOpt, 0);
            SelectedUpdateInterval = _Settings.GetInt16(cUpdInt, 0);
            LastAttempt = _Settings.GetDateTime(cUpdAttempt, 0);
            LastChecked = _Settings.GetDateTime(cUpdCheck, 0);
            LastUpdated = _Settings.GetDateTime(cUpdUpd, 0);
            DownloadVerbose = _Settings.GetBool(cDwnVerb, false);

            // define options for how updates should be handled
            UpdateOptions = new Dictionary<Int32, String>();
            UpdateOptions.Add(0, "Do not check for updates.");
            UpdateOptions.Add(1, "Check for updates and prompt if new update is available.");
            UpdateOptions.Add(2, "Check for updates and automatically download.");

            // define options for how often updates should be checked
            UpdateIntervals = new Dictionary<Int32, String>();
            UpdateIntervals.Add(0, "Everytime application starts");
        }

        /// <summary>
        /// Updates the "last checked" time to now.
        /// </summary>
        public void update_checked()
        {
            LastChecked = DateTime.Now;
            _Settings.Set(cUpdCheck, LastChecked);
            DatesChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Updates the "last attempt" time to now.
        /// </summary>
        public void update_attempt()
        {
            LastAttempt = DateTime.Now;
            _Settings.Set(cUpdAttempt, LastAttempt);
            DatesChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Updates the "last updated" time to now.
        /// </summary>
        public void update_updated()
        {
            LastUpdated = DateTime.Now;
            _Settings.Set(cUpdUpd, LastUpdated);
            DatesChanged?.Invoke(this, new EventArgs());
        }

        void prefs_Shown(object sender, EventArgs e)
        {
            // update these dates shown in the GUI
            DatesChanged?.Invoke(this, new EventArgs());

            hasBeenSet = true;
        }

        private bool hasBeenSet;
    }
}
