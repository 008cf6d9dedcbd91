/*
 * A flash-pattern channel with a numeric ID and a name. Clone copies both fields, but Equals
 * compares only the ID, and a null argument never matches.
 */
using CANIOData;
using System;

namespace CANIO_Setup.Flash_Patterns
{
    public class Channel : ICloneable<Channel>, IEquatable<Channel>
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public Channel Clone()
        {
            return new Channel() { ID = ID, Name = Name };
        }

        public bool Equals(Channel other)
        {
            if (other == null) return false;
            return this.ID == other.ID;
        }
    }
}
