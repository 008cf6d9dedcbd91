/*
 * A flash-pattern option with a numeric ID and a name. Clone copies both fields, but Equals
 * compares only the ID, and a null argument never matches.
 */
using CANIOData;
using System;

namespace CANIO_Setup.Flash_Patterns
{
    public class Option : ICloneable<Option>, IEquatable<Option>
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public Option Clone()
        {
            return new Option() { ID = ID, Name = Name };
        }

        public bool Equals(Option other)
        {
            if (other == null) return false;
            return this.ID == other.ID;
        }
    }
}
