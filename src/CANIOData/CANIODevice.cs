using System;
using System.Collections.Generic;
using System.Linq;
using CANIO_Setup.CANIOData;
using CANLib;
using WelroDex;

namespace CANIOData
{
    /// <summary>
    /// Holds all of the meta information tht is used to construct the configuration file for the BRANELOR CANIO.
    /// </summary>
    public class CANIODevice:IEquatable<CANIODevice>,ICloneable<CANIODevice>
    {
        /// <summary>
        /// The Device that is going to be controlled by the CANIO
        /// </summary>
        public GALLATRO_Device GALLATRODevice { get; set; }
        /// <summary>
        /// The Moudle+Interface pair
        /// </summary>
        public ConnectionPoint ConnectionPoint { get; set; }
        /// <summary>
        /// A List of all outputs visible to the CANIO
        /// </summary>
        public List<CANIOOutput> OutputFilters { get; set; }
        /// <summary>
        /// A List of all Screen Text Functions that are used.
        /// </summary>
        public List<CANIOScreenTextItem> TextItems { get; set; }
        /// <summary>
        /// A List of all other actionable functions.
        /// </summary>
        public List<CANIOAction> Actions { get; set; }
        /// <summary>
        /// How long before the CANIO goes to sleep. *This is not the sleep time*
        /// </summary>
        public int SleepTimer { get; set; }
        /// <summary>
        /// Sets which Can State requires the controller to release the outputs.
        /// </summary>
        public bool CANSilentEnable { get; set; }
        /// <summary>
        /// Determins the Devices Operating Mode
        /// </summary>
        public GALLATRODeviceMode GALLATRODeviceMode { get; set; }
        /// <summary>
        /// If the device is requieests the canio to have an acknowledgement handler
        /// </summary>
        public bool isAcknowledgeEnabled { get; set; }

        public CANIODevice()
        {
            OutputFilters = new List<CANIOOutput>();
            TextItems =new List<CANIOScreenTextItem>();
            Actions = new List<CANIOAction>();
        }

        public bool Equals(CANIODevice? other)
        {
            if (other == null)
            {
                return false;
            }
            if (GALLATRODevice == null ? other.GALLATRODevice != null : !GALLATRODevice.Equals(other.GALLATRODevice))
            {
                return false;
            }
            if (GALLATRODeviceMode?.ID != other.GALLATRODeviceMode?.ID)
            {
                return false;
            }
            if (ConnectionPoint == null ? other.ConnectionPoint != null : !ConnectionPoint.Equals(other.ConnectionPoint))
            {
                return false;
            }
            if (OutputFilters == null ? other.OutputFilters != null : !OutputFilters.isEqual(other.OutputFilters))
            {
                return false;
            }
            if (SleepTimer != other.SleepTimer)
            {
                return false;
            }
            if (isAcknowledgeEnabled != other.isAcknowledgeEnabled)
            {
                return false;
            }
            if (CANSilentEnable != other.CANSilentEnable)
            {
                return false;
            }
            if (TextItems == null ? other.TextItems != null : !TextItems.SequenceEqual(other.TextItems))
            {
                return false;
            }
            if (Actions == null ? other.Actions != null : !Actions.SequenceEqual(other.Actions))
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Provides a Deep Copy of this object; the copy's text item and action lists hold the same items
        /// </summary>
        /// <returns></returns>
        public CANIODevice Clone()
        {
            return new CANIODevice()
            {
                GALLATRODevice = this.GALLATRODevice?.Clone(),
                ConnectionPoint = this.ConnectionPoint?.Clone(),
                OutputFilters = this.OutputFilters?.Clone(),
                SleepTimer = this.SleepTimer,
                GALLATRODeviceMode = this.GALLATRODeviceMode?.Clone(),
                isAcknowledgeEnabled = this.isAcknowledgeEnabled,
                TextItems = this.TextItems?.ToList(),
                Actions = this.Actions?.ToList(),
                CANSilentEnable = this.CANSilentEnable,
            };
        }

    }
    static class CANIOExtenstions
    {
        /// <summary>
        /// Determins if two lists are exactly the same. Expensive to do.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="original"></param>
        /// <param name="newlist"></param>
        /// <returns></returns>
        public static  bool isEqual<T>(this List<T> original , List<T> newlist ) where T : IEquatable<T>
        {
                if (original.Count != newlist.Count)
                {
                    return false;
                }
         
                foreach (var item in original)
                {
                    if (! newlist.Exists(x=>x.Equals(item)))
                    {
                        return false;
                    }
                }
   
            return true;
        }

        public static List<T>? Clone<T>(this List<T> original) where T : ICloneable<T>
        {
            if (original == null)
            {
                return null;
            }
            List<T> newlist = new List<T>();
            foreach (var item in original)
            {
                newlist.Add(item.Clone());
            }
            
            return newlist;

        
        }

    }
}
