using System;
using System.Collections.Generic;
using CANIOData;

namespace CANLib
{
    /// <summary>
    /// A vehicle module and interface pair that the CANIO can listen to.
    /// </summary>
    public class ConnectionPoint : ICloneable<ConnectionPoint>, IEquatable<ConnectionPoint>
    {
        public int ID { get; set; }

        /// <summary>
        /// Sent to the device as ASCII in the settings block.
        /// </summary>
        public string Name { get; set; }

        public List<Filter> Filters { get; set; }

        /// <summary>
        /// Base64 of the CAN library block sent to the device.
        /// </summary>
        public string Binary { get; set; }

        public ConnectionPoint()
        {
            Filters = new List<Filter>();
        }

        public ConnectionPoint Clone()
        {
            return new ConnectionPoint() { ID = ID, Name = Name, Filters = Filters?.Clone(), Binary = Binary };
        }

        public bool Equals(ConnectionPoint other)
        {
            if (other == null) return false;
            return this.ID == other.ID;
        }
    }
}
