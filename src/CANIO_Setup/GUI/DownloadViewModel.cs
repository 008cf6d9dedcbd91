/*
 * View model for the download page. It wraps a Downloader, keeps Ports in step with the serial
 * ports the downloader reports, and copies its log text and two progress values onto bindable
 * properties. Downloader events are marshalled onto the application dispatcher before they touch
 * bound state. Download is enabled only while a port is selected. Before handing the port name,
 * file and firmware flag to the downloader, the command checks that the saved setup file exists
 * and that the parent has no unsaved changes. Preferences must be assigned before a download,
 * because the verbose flag is read from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GUI;
using CANIO_Setup.Preferences;
using Microsoft.Win32;
using CANIO_Setup.Downloader;
using SerialPortTools;
using Tools;

namespace CANIO_Setup.GUI
{
    class DownloadViewModel : IViewPage, INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Created in DownloadViewModel_Common and disposed in Dispose. Its events drive every
        /// handler below.
        /// </summary>
        CANIO_Setup.Downloader.Downloader Downloader;
       

        #region Accessors
        /// <summary>
        /// Accumulates one line per information event and is cleared at the start of each download.
        /// </summary>
        private string _Log;

        private int _OverAllPercentage;

        private int _OperationPercentage;

        private Brush _OperationColour;
        private AdvancedPortInfo _Port;
        private bool _DownloadEN;
        #endregion
        private byte[] LBC_Flash;

        /// <summary>
        /// This can only be set through the write-only Preferences property. DownloadCommand reads
        /// it for the verbose flag.
        /// </summary>
        private CANIO_Setup.Preferences.Preferences _Preferences;

        /// <summary>
        /// Whether the firmware is sent along with the setup file.
        /// </summary>
        public bool isFirmwareEnabled;
        #endregion
        #region Properties
        /// <summary>
        /// This is the View Page Name
        /// </summary>
        public string Name
        {
            get
            {
                return "Download";
            }
        }
        /// <summary>
        /// This is the location of the saved file
        /// </summary>
        public string Location
        {
            // DownloadCommand refuses to run unless a file exists at this path.
            get;
            set;
        }
        /// <summary>
        /// This is the file to downloaded to the CANIO
        /// </summary>
        public global::CANIOData.CANIODevice Device
        {
            get;
            set;
        }


        public string Log
        {
            get { return _Log; }
            // Unlike the other setters, this one raises PropertyChanged even when the value has
            // not changed.
            set
            {
                _Log = value;
                OnPropertyChanged("Log");
            }
        }
        public int OverAllPercentage
        {
            get
            {
                return _OverAllPercentage;
            }
            set
            {
                // The equality check stops redundant change notifications while progress events
                // repeat the same value.
                if (_OverAllPercentage != value)
                {
                    _OverAllPercentage = value;
                    OnPropertyChanged("OverAllPercentage");
                }
            }
        }
        public int OperationPercentage
        {
            get
            {
                return _OperationPercentage;
            }
            set
            {
                if (_OperationPercentage != value)
                {
                    _OperationPercentage = value;
                    OnPropertyChanged("OperationPercentage");
                }
            }
        }
        public Brush OperationColour
        {
            get
            {
                return _OperationColour;
            }
            set
            {
                if (_OperationColour != value)
                {
                    _OperationColour = value;
                    OnPropertyChanged("OperationColour");
                }
            }
        }
        private ObservableCollection<AdvancedPortInfo> _Ports;
        public ObservableCollection<AdvancedPortInfo> Ports
        {
            get
            {
                return _Ports;
            }

            set
            {
                if (_Ports != value)
                {
                    _Ports = value;

                    OnPropertyChanged("Ports");
                    // Every collection assigned here gets a handler that re-raises PortsAvailable
                    // on each add or remove, so the computed property stays current.
                    _Ports.CollectionChanged += (sender, e) =>
                    {
                        OnPropertyChanged("PortsAvailable");
                    };


                }
            }
        }
        public AdvancedPortInfo Port
        {
            get
            {
                return _Port;
            }
            set
            {
                if (_Port != value)
                {
                    _Port = value;

                    OnPropertyChanged("Port");

                }
                // DownloadEN is recomputed on every assignment, even when the port is unchanged. A
                // null port disables download.
                if (_Port != null)
                {
                    DownloadEN = true;

                }
                else
                {
                    DownloadEN = false;
                }


            }
        }
        public ICommand DownloadCMD { get; set; }
        public bool DownloadEN
        {
            get
            {
                return _DownloadEN;
            }
            set
            {
                if (_DownloadEN != value)
                {
                    _DownloadEN = value;

                    OnPropertyChanged("DownloadEN");

                }
            }
        }
        #endregion
        /// <summary>
        /// Sets the preferences object when the downloadview is being shown.
        /// </summary>
        public CANIO_Setup.Preferences.Preferences Preferences
        {
            set
            {
                _Preferences = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        public ICommand SaveAs { get; set; }
        public ICommand Copy { get; set; }
        public bool PortsAvailable
        {
            // A null collection gives a null comparison, which counts as false.
            get { return Ports?.Count > 0; }
        }

        public CANIOViewModel Parent { get; private set; }

        /// <summary>
        /// The common region that is called from all of the constructors.
        /// </summary>
        private void DownloadViewModel_Common()
        {
            // Handlers are attached before the initial port snapshot is copied. Later changes
            // arrive through PortsChangedHandler.
            Downloader = new CANIO_Setup.Downloader.Downloader();
            Downloader.PortsChanged += PortsChangedHandler;
            Downloader.Information += InformationReceivedHandler;
            Downloader.MajorProgressChanged += OverAllPercentageChangedHandler;
            Downloader.MinorProgressChanged += OperationPercentageChangedHandler;
            Ports = new ObservableCollection<AdvancedPortInfo>(Downloader.PortInfos.ToAdvancedPortInfos());
            Copy = new ExecuteCommand(CopyToClipboardHandler, (object e) => true);

            SaveAs = new ExecuteCommand(SaveAsCommandHandler, e => true);
            DownloadCMD = new ExecuteCommand(DownloadCommand, e => true);
            // Download stays disabled until a port is chosen.
            DownloadEN = false;

            OperationColour = Brushes.Green;
        }


        #region CONSTRUCTORS
        public DownloadViewModel(CANIOViewModel parent)
        {
            Parent = parent;
            DownloadViewModel_Common();

        }

        public DownloadViewModel(CANIOViewModel parent, string File)
        {

            Parent = parent;
            Location = File;
            DownloadViewModel_Common();


        }
        #endregion CONSTRUCTORS

        #region METHODS
        private void OnPropertyChanged(string Property)
        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }
        private void DownloadCommand(object obj)
        {
            // The log is cleared before the checks, so a refused download leaves the log empty.
            Log = "";
            if (!System.IO.File.Exists(Location))
            {
                MessageBox.Show("Please open a valid Setup File");
                return;
            }
            // This refuses to run while the editor has unsaved edits, so the file sent to the
            // device matches what is shown.
            if (Parent.isDirty)
            {
                MessageBox.Show("Unsaved changes. Please save before continuing");
                return;
            }
            // The verbose setting is read at each download, so a changed preference applies to the
            // next run.
            Downloader.Verbose = _Preferences.DownloadVerbose;
            Downloader.Download(Port.Info.PortName, Location, isFirmwareEnabled);
        }

        #region Event Handlers

        private void PortsChangedHandler(object sender, PortsChangedArgs e)
        {

            // Invoke is synchronous: the thread raising the event waits until Ports has been
            // updated.
            Application.Current.Dispatcher.Invoke(() =>
            {

                foreach (var inf in e.AllPorts)
                {
                    //This port doesnt exist... yet?
                    try
                    {
                        // Single throws when no listed entry has this port name, and the catch
                        // then adds the port.
                        Ports.Single(x => x.Info.PortName == inf.PortName);


                    }
                    catch
                    {
                        Ports.Add(inf.ToAdvancedPortInfo());
                    }

                }

                // Second pass: entries whose names are no longer reported are removed. A removed
                // port that was selected is deselected first, which disables download. The i--
                // keeps the index on the item that shifts into the emptied slot.
                for (int i = 0; i < Ports.Count; i++)
                {
                    try
                    {
                        e.AllPorts.Single(x => x.PortName == Ports[i].Info.PortName);


                    }
                    catch
                    {
                        if (Port == Ports[i])
                        {
                            Port = null;
                        }
                        Ports.Remove(Ports[i]);
                        i--;

                    }

                }
            });
        }


        private void InformationReceivedHandler(object sender, DownloadInformationEventArgs e)
        {
            // BeginInvoke does not block the sender. Each message is appended with a newline.
            Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    Log += e.Information + "\n";
                }
            );

        }

        private void OverAllPercentageChangedHandler(object sender, ProgressChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
          {

              OverAllPercentage = e.ProgressPercentage;

              ProgressBarState d = (ProgressBarState)e.UserState;
          });
        }

        private void OperationPercentageChangedHandler(object sender, ProgressChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {

                OperationPercentage = e.ProgressPercentage;
                ProgressBarState d = (ProgressBarState)e.UserState;
                // The progress colour comes from UserState, so the event's UserState has to be a
                // ProgressBarState.
                OperationColour = d.Colour;
            });
        }

        private void SaveAsCommandHandler(object obj)
        {
            // Has to be a logfile,
            if (!(obj is null))
            {
                // The command parameter carries the log text and must be a string. A null
                // parameter does nothing.
                string LogFile = (string)obj;
                SaveFileDialog saveFile = new SaveFileDialog();
                if (saveFile.ShowDialog() == true)
                {
                    // The whole log is written as one line to the chosen file. Cancelling the
                    // dialog writes nothing.
                    StreamWriter LogStreamer = new StreamWriter(saveFile.FileName);
                    LogStreamer.WriteLine(LogFile);
                    LogStreamer.Close();
                }
            }
        }
        private void CopyToClipboardHandler(object obj)
        {
            if (!(obj is null))
            {
                // The parameter is cast to string, as in SaveAsCommandHandler.
                Clipboard.SetText((string)obj);
            }
        }
        public void SetDevice(global::CANIOData.CANIODevice device)
        {
        }

        #endregion
        #endregion METHODS
        public void Dispose()
        {
            // Disposes the downloader created in DownloadViewModel_Common.
            Downloader.Dispose();
        }
    }

    /// <summary>
    /// Pairs a PortInfo with a display label for the port list.
    /// </summary>
    class AdvancedPortInfo
    {
        public PortInfo Info { get; set; }
        public string MCSCOMName
        {
            get
            {
                // For example, port name "COM3" and description "USB Serial" give "COM3: USB
                // Serial".
                return Info.PortName + ": " + Info.BusReportedDeviceDescription;
            }
        }
        public AdvancedPortInfo(PortInfo info)
        {
            Info = info;

        }
    }
}
