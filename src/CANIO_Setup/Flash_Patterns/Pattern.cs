/*
 * A flash pattern with an ID, a name, a default flag and lists of options and channels. The
 * constructor creates both lists empty, so readers can add to them straight away. Clone builds a
 * new pattern from the lists' own Clone results. Equals, like Option and Channel, matches on ID
 * alone.
 */
using CANIOData;
using System;
using System.Collections.Generic;

namespace CANIO_Setup.Flash_Patterns
{
    public class Pattern : ICloneable<Pattern>, IEquatable<Pattern>
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public List<Option> Options { get; set; }

        public List<Channel> Channels { get; set; }

        public bool isDefault { get; set; }

        public Pattern()
        {
            Options = new List<Option>();
            Channels = new List<Channel>();
        }

        public Pattern Clone()
        {
            return new Pattern()
            {
                ID = ID,
                Name = Name,
                Options = Options?.Clone(),
                Channels = Channels?.Clone(),
                isDefault = isDefault
            };
        }

        public bool Equals(Pattern other)
        {
            if (other == null) return false;
            return this.ID == other.ID;
        }
    }
}
