/*
 * Keeps a snapshot of one class of PnP devices read through WMI, and raises events when that set
 * changes or when one chosen device appears or disappears. Arrival and removal watchers share one
 * handler that restarts a 100 ms one-shot timer, so a burst of device events collapses into one
 * rescan. When the timer fires, the stored snapshot is swapped for a fresh query and the old and
 * new arrays are diffed both ways with PortInfo.isEqual. PortsChanged and MonitoredPortChanged are
 * then raised for the added and removed entries. The chosen device is matched by COM name, PnP
 * device ID or bus-reported description, as set by SearchType and SearchPort.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Timers;

namespace SerialPortTools
{
    public class SerialPortMonitor
    {
        /// <summary>
        /// The last scanned ports, used as the baseline that the next rescan is diffed against.
        /// </summary>
        private PortInfo[] SerialPorts;
        private readonly object SerialPortsLock = new object();

        /// <summary>
        /// Compared with ordinal, case-sensitive string equality to the port field chosen by
        /// SearchType, so "com3" does not match "COM3".
        /// </summary>
        private string SearchPort;
        private MonitorType SearchType;

        ManagementEventWatcher arrival;
        ManagementEventWatcher removal;
        /// <summary>
        /// One-shot debounce timer. It is created after the watchers start, so events arriving
        /// before that are dropped by the null check in the handler.
        /// </summary>
        Timer ArrRemTimer;
        int counter;

        public event EventHandler<PortsChangedArgs> PortsChanged
        {
            add
            {
                this._PortsChanged += value;
                // The new handler alone is called, labelled Insertion, with the full current list as
                // both the changed and the all-ports array, so it gets the initial state.
                PortInfo[] Port = GetAvailableSerialPorts();
                value?.Invoke(this, new PortsChangedArgs(MonitorEvent.Insertion, Port, Port));
            }
            remove
            {
                this._PortsChanged -= value;
            }
        }

        public event EventHandler<MonitoredPortChangedArgs> MonitoredPortChanged;

        /// <summary>
        /// Backing delegate for the custom accessors. The timer handler raises this field directly,
        /// so rescans do not repeat the initial-state call.
        /// </summary>
        private event EventHandler<PortsChangedArgs> _PortsChanged;


        public SerialPortMonitor()
        {
            SerialPorts = GetAvailableSerialPorts();
            MonitorDeviceChanges();
        }

        public SerialPortMonitor(string SearchBy, MonitorType monitortype)
        {
            // No one can have subscribed yet inside the constructor, so the event raised by
            // SetDeviceMonitor here reaches no handler. In practice only the search settings are
            // recorded.
            SetDeviceMonitor(SearchBy, monitortype);
            SerialPorts = GetAvailableSerialPorts();
            MonitorDeviceChanges();
        }

        public void CleanUp()
        {
            arrival?.Stop();
            removal?.Stop();
            arrival?.Dispose();
            removal?.Dispose();
            ArrRemTimer?.Dispose();
        }

        public void SetDeviceMonitor(string SearchBy, MonitorType Monitortype)
        {
            SearchPort = SearchBy;
            SearchType = Monitortype;
            // Reports the present state of the new target straight away. That is one Insertion per
            // matching port, or a single Removal with a null port if none match.
            CheckMonitoredPortandFireEvent();
        }



        /// <summary>
        /// Get list of currently available Serial Ports
        /// </summary>
        /// <returns>Array of Port Info</returns>
        public static PortInfo[] GetAvailableSerialPorts()
        {
            // The query keeps only entities of one device setup class, given by the fixed
            // ClassGuid. Each result becomes one PortInfo.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ClassGuid = '{4d36e978-e325-11ce-bfc1-08002be10318}'");
            ManagementObjectCollection ports = searcher.Get();
            List<PortInfo> availablePort = new List<PortInfo>();

            foreach (ManagementObject port in ports)
            {
                var info = new PortInfo();
                info.Caption = (string)port["Caption"];
                info.Description = (string)port["Description"];
                info.DeviceID = (string)port["DeviceID"];
                info.Name = (string)port["Name"];

                string Caption = info.Caption;
                // The port name is the text inside the first parentheses. "USB Serial Device
                // (COM3)" splits into "USB Serial Device ", "COM3" and "", and index 1 gives COM3.
                // A device whose caption has none has no port name to open and is left out.
                string[] CaptionParts = Caption.Split('(', ')');
                if (CaptionParts.Length < 2) { port.Dispose(); continue; }
                info.PortName = CaptionParts[1];

                info.PNPDeviceID = (string)port["PNPDeviceID"];
                // The description call relies on a SetupAPI property function that needs Vista or
                // later, so older systems get a fixed placeholder text.
                if (SerialPortDeviceInfo.IsOSVistaOrHiger)
                {
                    info.BusReportedDeviceDescription = SerialPortDeviceInfo.GetBusReportedDescription(info.PNPDeviceID);
                }
                else
                {
                    info.BusReportedDeviceDescription = "Windows version error";
                }
                availablePort.Add(info);
                port.Dispose();
            }
            ports.Dispose();
            searcher.Dispose();
            return availablePort.ToArray();
        }

        /// <summary>
        /// Monitors DeviceChange events from Windows. Events:  Arrival (DeviceEventChangeType = 2), Removal (DeviceEventChangeType = 3), Other
        /// </summary>
        private void MonitorDeviceChanges()
        {
            try
            {
                //DeviceChangeEvent WMI event occurs when a device on the computer is added, removed, or reconfigured (http://msdn.microsoft.com/en-us/library/aa394124(v=VS.85).aspx)
                //Needed to monitor arrival and removal types of device changes (http://msdn.microsoft.com/en-us/library/aa394486(v=VS.85).aspx)
                var ArrivalQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
                // A one-second WITHIN interval is set on the arrival query only.
                ArrivalQuery.WithinInterval = TimeSpan.FromSeconds(1);
                var RemovalQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");

                arrival = new ManagementEventWatcher(ArrivalQuery);
                removal = new ManagementEventWatcher(RemovalQuery);

                //w32systemdevicechangeeventhandler fired when a device has been insertion and removed
                arrival.EventArrived += new EventArrivedEventHandler(ArrivedRemovedEventHandler);
                removal.EventArrived += new EventArrivedEventHandler(ArrivedRemovedEventHandler);
                arrival.Start();
                removal.Start();

                ArrRemTimer = new Timer();
                ArrRemTimer.Elapsed += new ElapsedEventHandler(ArrivedRemovedTimerHandler);
                ArrRemTimer.Interval = 100;
                // AutoReset false makes the timer fire once per Start. With the Stop/Start in the
                // event handler, a rescan happens 100 ms after the last device event.
                ArrRemTimer.AutoReset = false;


            }
            catch (ManagementException)
            {
                // Without the watchers the ports are still listed, but changes are not followed.
            }
        }

        /// <summary>
        /// Rescans now and raises Insertion once for every matching port, so two ports with the
        /// same description give two events. Removal is raised only when nothing matches. This
        /// reports the current state rather than a change, so it fires even when nothing changed.
        /// </summary>
        public void CheckMonitoredPortandFireEvent()
        {
            PortInfo[] ports = GetAvailableSerialPorts();
            Boolean MonitoredPortFound = false;
            foreach (var port in ports)
            {
                if (SearchType == MonitorType.BusReportedDeviceDescription && port.BusReportedDeviceDescription == SearchPort)
                {
                    MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Insertion, port));
                    MonitoredPortFound = true;
                }
                else if (SearchType == MonitorType.COM && port.PortName == SearchPort)
                {
                    MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Insertion, port));
                    MonitoredPortFound = true;
                }
                else if (SearchType == MonitorType.PNPDeviceID && port.PNPDeviceID == SearchPort)
                {
                    MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Insertion, port));
                    MonitoredPortFound = true;
                }
            }

            if (!MonitoredPortFound)
            {
                MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Removal, null));
            }
        }

        #region ArrivalandRemoval Handler and Processor
        private void ArrivedRemovedEventHandler(object sender, EventArrivedEventArgs e)
        {
            // Device events can arrive after the watchers start but before the timer exists. Those
            // are ignored.
            if(ArrRemTimer == null)
            {
                return;
            }

            // Stop followed by Start restarts the countdown. Three events 40 ms apart push the
            // rescan to 100 ms after the third, giving one rescan instead of three.
            ArrRemTimer.Stop();
            ArrRemTimer.Interval = 100;//kind of a processing buffer
            ArrRemTimer.Start();
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so both events below are raised off the thread
        /// that created the monitor.
        /// </summary>
        private void ArrivedRemovedTimerHandler(object sender, ElapsedEventArgs e)
        {
            counter++;

            PortInfo[] OldPortInfo, NewPortInfo;

            lock (SerialPortsLock)
            {
                NewPortInfo = GetAvailableSerialPorts();
                OldPortInfo = SerialPorts;
                // The snapshot is replaced before the diff, so AllPorts in both events below is
                // the new list.
                SerialPorts = NewPortInfo;
            }

            //new ports added (insertion)
            PortInfo[] newports = GetNewPortInfos(OldPortInfo, NewPortInfo);

            //ports removed
            PortInfo[] removedports = GetRemovedPortInfos(OldPortInfo, NewPortInfo);

            //fire event with changed ports
            if (newports.Length != 0)
            {
                // Insertion is raised before Removal. If one burst swapped a device, subscribers
                // see the new entry first. Only the first monitored match in each direction is
                // reported.
                _PortsChanged?.Invoke(this, new PortsChangedArgs(MonitorEvent.Insertion, newports, SerialPorts));
                PortInfo port = CheckForMonitoredPort(newports);
                if (port != null)
                {
                    MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Insertion, port));
                }

            }

            //fire event with changed ports
            if (removedports.Length != 0)
            {
                _PortsChanged?.Invoke(this, new PortsChangedArgs(MonitorEvent.Removal, removedports, SerialPorts));
                PortInfo port = CheckForMonitoredPort(removedports);
                if (port != null)
                {
                    MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Removal, port));
                }
            }
        }

        /// <summary>
        /// Returns the first changed port whose field, as chosen by SearchType, equals SearchPort,
        /// or null. A SearchType value not listed in the switch matches nothing.
        /// </summary>
        private PortInfo CheckForMonitoredPort(PortInfo[] changedports)
        {
            foreach (PortInfo port in changedports)
            {
                switch (SearchType)
                {
                    case MonitorType.COM:
                        if (port.PortName == SearchPort)
                        {
                            return port;
                        }
                        break;
                    case MonitorType.PNPDeviceID:
                        if (port.PNPDeviceID == SearchPort)
                        {
                            return port;
                        }
                        break;
                    case MonitorType.BusReportedDeviceDescription:
                        if (port.BusReportedDeviceDescription == SearchPort)
                        {
                            return port;
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the entries of newinfo that have no isEqual match in oldinfo. For example, old
        /// {COM1, COM3} and new {COM1, COM4} give {COM4}.
        /// </summary>
        private PortInfo[] GetNewPortInfos(PortInfo[] oldinfo, PortInfo[] newinfo)
        {
            List<PortInfo> differences = new List<PortInfo>();
            foreach (PortInfo item in newinfo)
            { // for every item in the newinfo, check if it is present in the oldinfo
                bool foundItem = false;
                foreach (PortInfo oldItem in oldinfo)
                {
                    if (item.isEqual(oldItem))
                    {
                        foundItem = true;
                        break;
                    }
                }
                if (!foundItem)
                { //if not found on old info, then it is a difference
                    differences.Add(item);
                }
            }
            return differences.ToArray();
        }
        /// <summary>
        /// Mirror of the added-ports check. With old {COM1, COM3} and new {COM1, COM4} it gives
        /// {COM3}. An entry whose caption text changed shows up here and also as added.
        /// </summary>
        private PortInfo[] GetRemovedPortInfos(PortInfo[] oldinfo, PortInfo[] newinfo)
        {
            List<PortInfo> differences = new List<PortInfo>();
            foreach (PortInfo item in oldinfo)
            { // for every item in the oldinfo, check if it is present in the newinfo
                bool foundItem = false;
                foreach (PortInfo newItem in newinfo)
                {
                    if (item.isEqual(newItem))
                    {
                        foundItem = true;
                        break;
                    }
                }
                if (!foundItem)
                { //if not found on new info, then has been removed
                    differences.Add(item);
                }
            }
            return differences.ToArray();
        }
        #endregion
    }
}
