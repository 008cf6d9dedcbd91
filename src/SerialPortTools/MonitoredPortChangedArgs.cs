/*
 * Carries one MonitoredPortChanged notification: Insertion or Removal, and the matching port.
 * SerialPort is null when the monitor reports that no port matches its target, so Removal handlers
 * must allow null.
 */
using System;

namespace SerialPortTools
{
    /// <summary>
    /// Data related with the monitored port changed event
    /// </summary>
    public class MonitoredPortChangedArgs : EventArgs
    {
        /// <summary>
        /// Get event type
        /// </summary>
        public MonitorEvent EventType { get; internal set; }

        /// <summary>
        /// Get Changed Port
        /// </summary>
        public PortInfo SerialPort { get; internal set; }

        /// <summary>
        /// Set arguments for a monitored port changed event
        /// </summary>
        /// <param name="eventType">Event Type</param>
        /// <param name="serialPort">Changed Port</param>
        public MonitoredPortChangedArgs(MonitorEvent eventType, PortInfo serialPort)
            : base()
        {
            EventType = eventType;
            SerialPort = serialPort;
        }
    }
}
