using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using CANLib;
using WelroDex;

namespace CANIOData
{
    /// <summary>
    /// An output that the CANIO is allowed to command.
    /// </summary>
    public class CANIOOutput:ICloneable<CANIOOutput>,IEquatable<CANIOOutput>
    {
        /// <summary>
        /// The Actual Output and its meata information.
        /// </summary>
        public Device_Output Output { get; set; }
        /// <summary>
        /// The CAN CommandObject the controls this output
        /// </summary>
        public Filter Filter { get; set; }
        /// <summary>
        /// What Action to take when the CAN Packet isnt recieved. 
        /// </summary>
        public CANDropOutAction CANDropOut { get; set; }
        /// <summary>
        /// Current Limit on the output
        /// </summary>
        public decimal OverCurrent {  get; set; }
        /// <summary>
        /// A list of all Output Modes that can be used
        /// </summary>
        public List<IOutputMode> OutputModes = new List<IOutputMode>() { new CANIOFlashPatternOutputMode(), new CANIOFrequencyOutputMode()};
        /// <summary>
        /// The Actuall Output Mode that is being used.
        /// </summary>
        public IOutputMode OutputMode { get; set; }
        /// <summary>
        /// When the drop out action is hold, the length of time to wait.
        /// </summary>
        public ushort CANDropOutTime { get; set; }
        /// <summary>
        /// Duration before trying to turn off any outputs
        /// </summary>
        public ushort DelayOffTime { get; set; }

        public CANIOOutput()
        {
       OverCurrent = 20;
        }

        public CANIOOutput Clone()
        {
            CANIOOutput newoutput = new CANIOOutput();
            
                newoutput.Output = this.Output?.Clone();
            newoutput.Filter =this.Filter?.Clone();
            newoutput.CANDropOut = this.CANDropOut;
            newoutput.OverCurrent = this.OverCurrent;
            newoutput.DelayOffTime=this.DelayOffTime;
            newoutput.CANDropOutTime = this.CANDropOutTime;
            newoutput.OutputModes = new List<IOutputMode>();
            foreach (var item in this.OutputModes)
            {
                newoutput.OutputModes.Add(item.Clone());
            }
            newoutput.OutputMode = this.OutputMode?.Clone();
            return newoutput;
        }

        public bool Equals(CANIOOutput? other)
        {
            if (other == null)
            {
                return false;
            }
            if (Output == null ? other.Output != null : !Output.Equals(other.Output))
            {
                return false;
            }
            if (Filter == null ? other.Filter != null : !Filter.Equals(other.Filter))
            {
                return false;
            }
            if (CANDropOut != other.CANDropOut)
            {
                return false;
            }
            for (int i = 0; i < OutputModes.Count; i++)
            {
                if (! OutputModes[i].Equals(other.OutputModes[i]))
                {
                    return false;
                }
            }
            if (OutputMode?.OutputMode != other.OutputMode?.OutputMode)
            {
                return false;
            }
            if (OverCurrent != other.OverCurrent)
            {
                return false;
            }
            if (DelayOffTime != other.DelayOffTime)
            {
                return false;
            }
            if (CANDropOutTime != other.CANDropOutTime)
            {
                return false;
            }
            return true;
        }
    }
}
