/*
 * Holds the WMI fields and the bus-reported description for one device, and compares two such
 * records field by field. SerialPortMonitor diffs its snapshots with isEqual, so the fields
 * compared here decide what counts as added or removed.
 */
using System;

namespace SerialPortTools
{
    /// <summary>
    /// Port Information
    /// </summary>
    public class PortInfo
    {
        /// <summary>
        /// Caption
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Device ID
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Port Name
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// PNPDeviceID
        /// </summary>
        public string PNPDeviceID { get; set; }

        /// <summary>
        /// Bus Reported Device Description
        /// </summary>
        public string BusReportedDeviceDescription { get; set; }

        /// <summary>
        /// Check if current instance is equal to other given
        /// </summary>
        /// <param name="compare">Port info to compare</param>
        /// <returns>Boolean indicator</returns>
        public bool isEqual(PortInfo compare)
        {
            // Every check runs even after a mismatch, and one differing field makes the result
            // false. PNPDeviceID is not compared, so records that differ only in it count as
            // equal. String != is ordinal, and two nulls count as equal. A null compare throws
            // NullReferenceException.
            Boolean isEqual = true;

            if (Caption != compare.Caption) //different caption
            {
                isEqual = false;
            }
            if (Description != compare.Description) //different description
            {
                isEqual = false;
            }
            if (DeviceID != compare.DeviceID) //different deviceid
            {
                isEqual = false;
            }
            if (Name != compare.Name) //different name
            {
                isEqual = false;
            }
            if (PortName != compare.PortName) //different portname
            {
                isEqual = false;
            }
            if (BusReportedDeviceDescription != compare.BusReportedDeviceDescription) //different busreporteddeviceDescription
            {
                isEqual = false;
            }

            return isEqual;
        }
    }
}
