using System;
using System.Security.Cryptography.X509Certificates;
using CANIO_Setup.Flash_Patterns;
using WelroDex;

namespace CANIOData
{
    /// <summary>
    /// An Output Mode that holds all of the data required for a Flash Pattern Mode.
    /// </summary>
    public class CANIOFlashPatternOutputMode:IOutputMode
    {
   
        public  int OutputMode { get => 0; }
        public string OutputModeString { get=>"Flash Pattern" ; }
        /// <summary>
        /// the parent object that this output mode is being performed on
        /// </summary>
        public Device_Output Parent { get; set; }
        /// <summary>
        /// The Dropout Voltage to use for this output mode.
        /// </summary>
        public decimal DropOutVoltage { get; set; }
        /// <summary>
        /// The Flash Pattern to use.
        /// </summary>
        public Pattern FlashPattern { get; set; }
        /// <summary>
        /// The Flash Pattern Option to use.
        /// </summary>
        public Option FlashPatternOption { get; set; }
        /// <summary>
        /// The Flash Pattern Channel  to use
        /// </summary>
        public Channel FlashPatternChannel { get; set; }
        /// <summary>
        /// Should this output be inverted?
        /// </summary>
        public bool isInverted {  get; set; }

        public CANIOFlashPatternOutputMode()
        {
            DropOutVoltage = 8;
        }

        public IOutputMode Clone()
        {
            return new CANIOFlashPatternOutputMode()
            {
              DropOutVoltage=this.DropOutVoltage,
              FlashPattern = this.FlashPattern?.Clone(),
              FlashPatternOption = this.FlashPatternOption?.Clone(),
              FlashPatternChannel = this.FlashPatternChannel?.Clone(),
              isInverted= this.isInverted,
            };
        }

        public bool Equals(IOutputMode? other)
        {
            if (other == null)
            {
                return false;
            }
            var o = (CANIOFlashPatternOutputMode)other;
            if(DropOutVoltage != o.DropOutVoltage)
            { return false; }
            if (FlashPattern == null ? o.FlashPattern != null : !FlashPattern.Equals(o.FlashPattern))
            { return false; }
            if (FlashPatternOption == null ? o.FlashPatternOption != null : !FlashPatternOption.Equals(o.FlashPatternOption))
            { return false; }
            if (FlashPatternChannel == null ? o.FlashPatternChannel != null : !FlashPatternChannel.Equals(o.FlashPatternChannel))
            { return false; }
            if (isInverted != o.isInverted)
            { return false; }
            return true;
        }
    }

    /// <summary>
    /// An Output Mode that holds all of the data required for a Frequency Output Mode.
    /// </summary>
    public class CANIOFrequencyOutputMode:IOutputMode
    {
        public  int OutputMode { get => 1; }

        public string OutputModeString { get => "Frequency"; }
        public uint Muliplier { get; set; }
        public uint Divisor { get; set; }

        public CANIOFrequencyOutputMode()
        {
            Muliplier = 1;
            Divisor = 1;
        }

        public IOutputMode Clone()
        {
            return new CANIOFrequencyOutputMode()
            {
                Muliplier = this.Muliplier,
                Divisor = this.Divisor
            };
        }

        public bool Equals(IOutputMode? other)
        {
            if (other == null)
            {
                return false;
            }
            var o = (CANIOFrequencyOutputMode)other;
            if (Muliplier != o.Muliplier)
            {
                return false;
            }
            if (Divisor != o.Divisor)
            {
                return false;
            }
            return true;
        }
    }
}
