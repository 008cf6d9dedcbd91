/*
 * Coordinates the Setup and Download pages around one configuration and one file location. Every
 * open, save or new goes through SetPages, which points both pages at the same file and device,
 * takes a clone as the unchanged state that isDirty compares against, and records the file in the
 * recent list. File errors are shown in a message box and leave the pages as they were. Start
 * creates one Preferences object, and both pages share it.
 */
using CANIO_Setup.Flash_Patterns;
using CANIO_Setup.GUI;
using CANIO_Setup.GUI.About;
using CANIO_Setup.GUI.Preferences;
using CANIO_Setup.Properties;
using CANIOData;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Tools;
using XML_Editor;

namespace GUI
{
    /// <summary>
    /// The editor window: the Setup and Download pages, the file, edit and help menus and the recent files.
    /// </summary>
    public class CANIOViewModel : INotifyPropertyChanged
    {
        const string FileFilter = "CANIO Setup File (*.cio)|*.cio";

        SetupViewModel _Setup;
        DownloadViewModel _Download;
        CANIO_Setup.Preferences.Preferences _Preferences;
        mru.MRU _MRU;
        string[] _RecentFiles;

        /// <summary>
        /// The configuration as it was last opened, saved or newly made.
        /// </summary>
        CANIODevice _Saved;

        /// <summary>
        /// Holds Setup first, then Download; Start fills it, and SetPages and Dispose walk it.
        /// </summary>
        public List<IViewPage> Pages { get; private set; }

        public string Title
        {
            // With no location, as for a new configuration, the title has no file part.
            get { return "BRANELOR CANIO Configuration Editor" + (_Setup.Location == null ? "" : " - " + _Setup.Location); }
        }

        public bool isDirty
        {
            // True once the live configuration no longer equals the copy taken by the last
            // SetPages.
            get { return !_Setup.Device.Equals(_Saved); }
        }

        public bool isFirmwareEnabled
        {
            get { return _Download.isFirmwareEnabled; }
            set
            {
                _Download.isFirmwareEnabled = value;
                OnPropertyChanged(nameof(isFirmwareEnabled));
            }
        }

        public string[] RecentFiles
        {
            get { return _RecentFiles; }
            private set
            {
                _RecentFiles = value;
                OnPropertyChanged(nameof(RecentFiles));
            }
        }

        public ICommand NewCMD { get; private set; }
        public ICommand OpenCMD { get; private set; }
        public ICommand SaveCMD { get; private set; }
        public ICommand SaveAsCMD { get; private set; }
        public ICommand OpenRecentCMD { get; private set; }
        public ICommand PreferencesCMD { get; private set; }
        public ICommand AboutCMD { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public CANIOViewModel()
        {
            _Setup = new SetupViewModel(this);
            _Download = new DownloadViewModel(this);
            Start(null);
        }

        /// <summary>
        /// Both pages are given the file. Start then takes the Setup page's device as the unchanged
        /// state and adds the file to the recent list.
        /// </summary>
        public CANIOViewModel(string File)
        {
            _Setup = new SetupViewModel(this, File);
            _Download = new DownloadViewModel(this, File);
            Start(File);
        }

        void Start(string File)
        {
            Pages = new List<IViewPage>() { _Setup, _Download };
            _Preferences = new CANIO_Setup.Preferences.Preferences();
            foreach (var page in Pages)
            {
                page.Preferences = _Preferences;
            }
            // Setting through the property raises its change notice as well as updating the
            // Download page.
            isFirmwareEnabled = true;

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALLATRO", "BRANELOR CANIO Configuration Editor");
            // Keeps up to 10 recent paths in mru.xml under the user's local application data
            // folder, and its change event keeps RecentFiles current.
            _MRU = new mru.MRU(Path.Combine(folder, "mru.xml"), 10);
            _MRU.PathsListChanged += (sender, e) => RecentFiles = e.Paths;

            NewCMD = new ExecuteCommand(e => SetPages(null, new CANIODevice()), e => true);
            OpenCMD = new ExecuteCommand(OpenCMDHandler, e => true);
            SaveCMD = new ExecuteCommand(SaveCMDHandler, e => true);
            SaveAsCMD = new ExecuteCommand(SaveAsCMDHandler, e => true);
            OpenRecentCMD = new ExecuteCommand(OpenRecentCMDHandler, e => true);
            PreferencesCMD = new ExecuteCommand(PreferencesCMDHandler, e => true);
            AboutCMD = new ExecuteCommand(e => ShowDialog(new AboutViewInfrastructure().View), e => true);

            // Needs Pages and _MRU set above; a null file leaves the recent list untouched.
            SetPages(File, _Setup.Device);
        }

        void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }

        /// <summary>
        /// Puts every page on this file and configuration, and takes it as the unchanged state.
        /// </summary>
        void SetPages(string File, CANIODevice Device)
        {
            foreach (var page in Pages)
            {
                page.Location = File;
                // A device is assigned only when it is a different object, so a page that already
                // holds this device is not set again.
                if (page.Device != Device)
                {
                    page.Device = Device;
                }
            }
            // Takes a clone rather than the live object, so that later edits show up as a
            // difference in isDirty.
            _Saved = _Setup.Device.Clone();
            if (File != null)
            {
                _MRU.addPath(File);
            }
            OnPropertyChanged(nameof(Title));
        }

        void OpenFile(string File)
        {
            CANIODevice device;
            try
            {
                // Only visible devices, the loaded CAN library and the flash pattern list are
                // passed to the reader. CANLib.Build must have run first, because its list is read
                // here.
                device = XML_Editor.XMLReader.ReadXML(File, WelroDex.WelroDex.Devices.Where(x => x.Visible).ToArray(), CANLib.CANLib.ConnectionPoints.ToArray(), Patterns.PatternList.ToArray());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
            // The reader returns null for a file revision it does not handle, and that case is
            // reported apart from read errors.
            if (device == null)
            {
                MessageBox.Show("Error: This file's version is not supported");
                return;
            }
            SetPages(File, device);
        }

        void SaveFile(string File)
        {
            try
            {
                XMLWriter.WriteXML(File, _Setup.Device);
            }
            catch (Exception ex)
            {
                // The location and the saved copy stay as they were, so the configuration still
                // counts as changed.
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
            SetPages(File, _Setup.Device);
        }

        void OpenCMDHandler(object obj)
        {
            var dialog = new OpenFileDialog() { Filter = FileFilter, InitialDirectory = Settings.Default.OpenDirectory };
            if (dialog.ShowDialog() != true) return;
            // The chosen folder is stored and saved before the file is read, so it is kept even
            // when opening fails.
            Settings.Default.OpenDirectory = Path.GetDirectoryName(dialog.FileName);
            Settings.Default.Save();
            OpenFile(dialog.FileName);
        }

        void SaveCMDHandler(object obj)
        {
            // A configuration that has never been saved has no location, so Save falls back to
            // Save As.
            if (_Setup.Location == null)
                SaveAsCMDHandler(obj);
            else
                SaveFile(_Setup.Location);
        }

        void SaveAsCMDHandler(object obj)
        {
            // Suggests the current file's name; a new configuration gets an empty name.
            var dialog = new SaveFileDialog() { Filter = FileFilter, InitialDirectory = Settings.Default.SaveDirectory, FileName = Path.GetFileName(_Setup.Location ?? "") };
            if (dialog.ShowDialog() != true) return;
            Settings.Default.SaveDirectory = Path.GetDirectoryName(dialog.FileName);
            Settings.Default.Save();
            SaveFile(dialog.FileName);
        }

        void OpenRecentCMDHandler(object obj)
        {
            string File = (string)obj;
            // A recent path whose file no longer exists is removed, and RecentFiles is reloaded
            // from the trimmed list.
            if (!System.IO.File.Exists(File))
            {
                MessageBox.Show("This file does not exist");
                _MRU.deletePath(File);
                RecentFiles = _MRU.Paths;
                return;
            }
            OpenFile(File);
        }

        void PreferencesCMDHandler(object obj)
        {
            ShowDialog(new PreferencesViewInfrastructure(_Preferences).View);
        }

        void ShowDialog(Window Dialog)
        {
            // The main window owns the dialog, so the dialog stays above that window and blocks it
            // until it closes.
            Dialog.Owner = Application.Current.MainWindow;
            Dialog.ShowDialog();
        }

        /// <summary>
        /// Releases each page, called when the window closes.
        /// </summary>
        public void Dispose()
        {
            foreach (var page in Pages)
            {
                page.Dispose();
            }
        }
    }
}
