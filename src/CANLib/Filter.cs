using System;
using CANIOData;

namespace CANLib
{
    /// <summary>
    /// A vehicle function that a connection point reports on the CAN bus.
    /// </summary>
    public class Filter : ICloneable<Filter>, IEquatable<Filter>
    {
        public int ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// An analog function carries a value (such as speed) rather than an on/off state.
        /// </summary>
        public bool IsAnalog { get; set; }

        public Filter Clone()
        {
            return new Filter() { ID = ID, Name = Name, IsAnalog = IsAnalog };
        }

        public bool Equals(Filter other)
        {
            if (other == null) return false;
            return this.ID == other.ID;
        }
    }
}
