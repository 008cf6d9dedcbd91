using System;


using System.ComponentModel;

namespace CANIO_Setup.CANIOData
{
    /// <summary>
    /// Container class for a CANIO screen text item
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class CANIOScreenTextItem : INotifyPropertyChanged
    {
        private Coordinate _Position;
        
        /// <summary>
        /// Position of the item on the display
        /// </summary>
        public Coordinate Position
        {
            get { return _Position; }
            set
            {
                if(_Position != value)
                {
                    _Position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        private CANIOScreenTextType _Type;

        /// <summary>
        /// Type of screen text item
        /// </summary>
        public CANIOScreenTextType Type
        {
            get { return _Type; }
            set
            {
                if(_Type != value)
                {
                    _Type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        private ISource _Source;

        /// <summary>
        /// Source of screen text item
        /// </summary>
        public ISource Source
        {
            get { return _Source; }
            set
            {
                if(_Source != value)
                {
                    _Source = value;
                    OnPropertyChanged("Source");
                }
            }
        }

        private string _Text;

        /// <summary>
        /// Text of screen text item
        /// </summary>
        public string Text
        {
            get { return _Text; }
            set
            {
                if (_Text != value)
                {
                    _Text = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        private CANIOScreenTextFont _Font;

        /// <summary>
        /// Font of screen text item
        /// </summary>
        public CANIOScreenTextFont Font
        {
            get { return _Font; }
            set
            {
                if (_Font != value)
                {
                    _Font = value;
                    OnPropertyChanged("Font");
                }

            }
        }

        private bool _DisplayUnitOfMeasure;

        /// <summary>
        /// Display unit of measure for a value type screen text item
        /// </summary>
        public bool DisplayUnitOfMeasure
        {
            get { return _DisplayUnitOfMeasure; }
            set
            {
                if (_DisplayUnitOfMeasure != value)
                {
                    _DisplayUnitOfMeasure = value;
                    OnPropertyChanged("DisplayUnitOfMeasure");
                }
            }
        }

        private int _Mulitplier;

        /// <summary>
        /// Multiplier of value for a value type screen text item
        /// </summary>
        public int Multiplier
        {
            get { return _Mulitplier; }
            set
            {
                if(_Mulitplier != value)
                {
                    _Mulitplier = value;
                    OnPropertyChanged("Multiplier");
                }
            }
        }

        private int _Divisor;

        /// <summary>
        /// Divisor of value for a value type screen text item
        /// </summary>
        public int Divisor
        {
            get { return _Divisor; }
            set
            {
                if (_Divisor != value)
                {
                    _Divisor = value;
                    OnPropertyChanged("Divisor");
                }
            }
        }
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initialize method
        /// </summary>
        public CANIOScreenTextItem()
        {
            // Sets the default multiplier and divisor to be 1.
            Multiplier = 1;
            Divisor = 1;
        }

        private void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }
        #endregion
    }

    /// <summary>
    /// Container class for a coordinate
    /// </summary>
    public struct Coordinate
    {
        /// <summary>
        /// X value of coordinate
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Y value of coordinate
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// Initialization method
        /// </summary>
        /// <param name="X">X value of coordinate</param>
        /// <param name="Y">Y value of coordinate</param>
        public Coordinate(int X, int Y)
        {
            this.X = X;
            this.Y = Y;
        }

        /// <summary>
        /// Returns the X and Y of the coordinate
        /// </summary>
        /// <returns>X and Y value of coordinate</returns>
        public override string ToString()
        {
            return "(" + X.ToString() + "," + Y.ToString() + ")";
        }

        /// <summary>
        /// Equality comparer
        /// </summary>
        /// <param name="c1">First <see cref="Coordinate"/> to compare</param>
        /// <param name="c2">Second <see cref="Coordinate"/> to compare</param>
        /// <returns>True if equal otherwise false</returns>
        public static bool operator ==(Coordinate c1, Coordinate c2)
        {
            if (c1.X.Equals(c2.X))
            {
                return c1.Y.Equals(c2.Y);
            }
            return false;
        }

        /// <summary>
        /// Inequality comparer
        /// </summary>
        /// <param name="c1">First <see cref="Coordinate"/> to compare</param>
        /// <param name="c2">Second <see cref="Coordinate"/> to compare</param>
        /// <returns>True if not equal otherwise false</returns>
        public static bool operator !=(Coordinate c1, Coordinate c2)
        {
            if (c1.X.Equals(c2.X))
            {
                return !c1.Y.Equals(c2.Y);
            }

            return true;
        }

        /// <summary>
        /// Equality comparer override
        /// </summary>
        /// <param name="obj"><see cref="Coordinate"/> to compare</param>
        /// <returns>True if equal otherwise false</returns>
        public override bool Equals(object obj)
        {
            try
            {
                return (X == ((Coordinate)obj).X && Y == ((Coordinate)obj).Y);
            } catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// <see cref="object.GetHashCode"/> override
        /// </summary>
        /// <returns><see cref="X"/> and <see cref="Y"/> value combined hash code</returns>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.X.GetHashCode();
            hash = hash * 23 + this.Y.GetHashCode();

            return hash;
        }
    }

    /// <summary>
    /// Container class for the screen text item type
    /// </summary>
    public struct CANIOScreenTextType
    {
        /// <summary>
        /// ID value of Type
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Value of Type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Description of Type
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Initialize method
        /// </summary>
        /// <param name="ID">ID value of Type</param>
        /// <param name="Type">Value of Type</param>
        /// <param name="Description">Description of Type</param>
        public CANIOScreenTextType(int ID, string Type, string Description)
        {
            this.ID = ID;
            this.Type = Type;
            this.Description = Description;
        }

        /// <summary>
        /// Returns the value of the <see cref="CANIOScreenTextType"/>
        /// </summary>
        /// <returns>Text of <see cref="CANIOScreenTextType"/></returns>
        public override string ToString()
        {
            return Type;
        }
        /// <summary>
        /// Equality comparer
        /// </summary>
        /// <param name="c1">First <see cref="CANIOScreenTextType"/> to compare</param>
        /// <param name="c2">Second <see cref="CANIOScreenTextType"/> to compare</param>
        /// <returns>True if equal otherwise false</returns>
        public static bool operator ==(CANIOScreenTextType c1, CANIOScreenTextType c2)
        {
            return c1.ID.Equals(c2.ID);
        }

        /// <summary>
        /// Inequality comparer
        /// </summary>
        /// <param name="c1">First <see cref="CANIOScreenTextType"/> to compare</param>
        /// <param name="c2">Second <see cref="CANIOScreenTextType"/> to compare</param>
        /// <returns>True if not equal otherwise false</returns>
        public static bool operator !=(CANIOScreenTextType c1, CANIOScreenTextType c2)
        {
            return !c1.ID.Equals(c2.ID);
        }

        /// <summary>
        /// Equality comparer override
        /// </summary>
        /// <param name="obj">Item to compare</param>
        /// <returns>True if <see cref="ID"/> values are equal otherwise false</returns>
        public override bool Equals(object obj)
        {
            try
            {
                return this.ID == ((CANIOScreenTextType)obj).ID;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// <see cref="object.GetHashCode"/> override
        /// </summary>
        /// <returns><see cref="ID"/> hash code, as <see cref="Equals(object)"/> compares the ID alone</returns>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.ID.GetHashCode();

            return hash;
        }
    }

    /// <summary>
    /// Container class for all the screen text item types
    /// </summary>
    public static class CANIOScreenTextTypes
    {
        public static CANIOScreenTextType Static = new CANIOScreenTextType(0x00, "Static", "Text that will not change");

        public static CANIOScreenTextType BinaryEnum = new CANIOScreenTextType(0x01, "Binary Enumeration", "Text that changes based on binary data ie. ON/OFF; True/False; .etc");

        public static CANIOScreenTextType ValueEnum = new CANIOScreenTextType(0x02, "Value Enumeration", "Text that changes based on value data ie. Park/Drive/Neutral/Reverse");

        public static CANIOScreenTextType Value = new CANIOScreenTextType(0x03, "Value", "Text that changes based on value ie. RPM; Speed");


        public static CANIOScreenTextType[] Values =
        {
            new CANIOScreenTextType(0x00, "Static", "Text that will not change"),
            new CANIOScreenTextType(0x01, "Binary Enumeration", "Text that changes based on binary data ie. ON/OFF; True/False; .etc"),
            new CANIOScreenTextType(0x02, "Value Enumeration", "Text that changes based on value data ie. Park/Drive/Neutral/Reverse"),
            new CANIOScreenTextType(0x03, "Value", "Text that changes based on value ie. RPM; Speed")
        };
    }

    /// <summary>
    /// Container class for the screen text item font
    /// </summary>
    public struct CANIOScreenTextFont
    {
        /// <summary>
        /// ID value of font
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Value of font
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Description of font
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Initialize method
        /// </summary>
        /// <param name="ID">ID value of font</param>
        /// <param name="Value">Value of font</param>
        /// <param name="Description">Description of font</param>
        public CANIOScreenTextFont(int ID, string Value, string Description)
        {
            this.ID = ID;
            this.Value = Value;
            this.Description = Description;
        }

        /// <summary>
        /// Returns the value of the <see cref="CANIOScreenTextFont"/>
        /// </summary>
        /// <returns>Text of <see cref="CANIOScreenTextFont"/></returns>
        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// Equality comparer
        /// </summary>
        /// <param name="c1">First <see cref="CANIOScreenTextFont"/> to compare</param>
        /// <param name="c2">Second <see cref="CANIOScreenTextFont"/> to compare</param>
        /// <returns>True if equal otherwise false</returns>
        public static bool operator ==(CANIOScreenTextFont c1, CANIOScreenTextFont c2)
        {
            return c1.ID.Equals(c2.ID);
        }

        /// <summary>
        /// Inequality comparer
        /// </summary>
        /// <param name="c1">First <see cref="CANIOScreenTextFont"/> to compare</param>
        /// <param name="c2">Second <see cref="CANIOScreenTextFont"/> to compare</param>
        /// <returns>True if not equal otherwise false</returns>
        public static bool operator !=(CANIOScreenTextFont c1, CANIOScreenTextFont c2)
        {
            return !c1.ID.Equals(c2.ID);
        }

        /// <summary>
        /// Equality comparer override
        /// </summary>
        /// <param name="obj">Item to compare</param>
        /// <returns>True if <see cref="ID"/> values are equal otherwise false</returns>
        public override bool Equals(object obj)
        {
            try
            {
                return this.ID == ((CANIOScreenTextFont)obj).ID;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// <see cref="object.GetHashCode"/> override
        /// </summary>
        /// <returns><see cref="ID"/> hash code, as <see cref="Equals(object)"/> compares the ID alone</returns>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.ID.GetHashCode();

            return hash;
        }
    }

    /// <summary>
    /// Container class for all the screen text item fonts
    /// </summary>
    public static class CANIOScreenTextFonts
    {
        public static CANIOScreenTextFont FiveBySeven = new CANIOScreenTextFont(0x00, "5x7 dot", "Width: 5 pixels; Height: 7 pixels");

        public static CANIOScreenTextFont[] Values =
        {
            new CANIOScreenTextFont(0x00, "5x7 dot", "Width: 5 pixels; Height: 7 pixels")
        };
    }
}
