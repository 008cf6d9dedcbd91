/*
 * Carries one PortsChanged notification: whether ports were inserted or removed, which ports
 * changed, and the full list after the change. The setters are internal, so only this assembly
 * fills them. The arrays are stored by reference, so AllPorts is the monitor's own snapshot array.
 */
using System;

namespace SerialPortTools
{
    /// <summary>
    /// Data related with the ports changed event
    /// </summary>
    public class PortsChangedArgs : EventArgs
    {
        /// <summary>
        /// Get event type
        /// </summary>
        public MonitorEvent EventType { get; internal set; }

        /// <summary>
        /// Get Changed Ports
        /// </summary>
        public PortInfo[] ChangePorts { get; internal set; }

        /// <summary>
        /// Get All current Ports
        /// </summary>
        public PortInfo[] AllPorts { get; internal set; }

        /// <summary>
        /// Set arguments for a ports changed event
        /// </summary>
        /// <param name="eventType">Event Type</param>
        /// <param name="changedports">Changed Ports</param>
        /// <param name="allports">All Serial Ports</param>
        public PortsChangedArgs(MonitorEvent eventType, PortInfo[] changedports, PortInfo[] allports)
            : base()
        {
            EventType = eventType;
            ChangePorts = changedports;
            AllPorts = allports;
        }
    }
}
