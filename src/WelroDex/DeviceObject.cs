/*
 * Holds the in-memory description of devices read from the device XML: outputs, inputs, an
 * optional screen, operating modes and memory store locations, each with a Clone method. Device
 * equality uses only the product number and output equality only the ID. ToVersion turns text like
 * "2V5" into a Version, and GetLocation picks the store location whose bootloader range contains a
 * given version.
 */
using System;
using System.Collections.Generic;
using CANIOData;
using Financial_Manager.Tools;
using CANIO_Setup.Downloader;
using Version = CANIO_Setup.Downloader.Version;

namespace WelroDex
{
    public class Device_Output : ICloneable<Device_Output>, IEquatable<Device_Output>
    {
        public string Name { get; set; }
        public int ID { get; set; }

        public decimal MaximumVoltage { get; set; }

        public decimal MaximumCurrent { get; set; }

        public int MaximumFrequency { get; set; }

        /// <summary>
        /// Support is derived from the maximums: any positive value counts, so 0 marks the feature
        /// as absent; the reader leaves MaximumCurrent at 0 when the attribute is missing or
        /// unreadable.
        /// </summary>
        public bool FreqencySupported { get { return MaximumFrequency > 0; } }
        public bool CurrentSupported { get { return MaximumCurrent > 0; } }

        #region Clone

        public Device_Output Clone()
        {
            return new Device_Output
            {
                Name = this.Name,
                ID = this.ID,
                MaximumVoltage = this.MaximumVoltage,
                MaximumCurrent = this.MaximumCurrent,
                MaximumFrequency = this.MaximumFrequency
            };
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// Only ID is compared, so two outputs with different names or limits but the same ID are
        /// equal.
        /// </summary>
        public bool Equals(Device_Output other)
        {
            if (other == null) return false;
            return (this.ID == other.ID);
        }

        #endregion
    }

    static class DeviceExtensions
    {
        public static Version? ToVersion(this string version)
        {
            if (version == null) return default;

            // Splits on uppercase V, so "2V5" gives major 2 and minor 5; text without a V such as
            // "25", or with an empty or non-numeric side such as "V5", returns null, and parts
            // after a second V are ignored, so "2V5V1" also gives 2.5.
            var tmpVersionArr = version.Split('V');

            if (tmpVersionArr.Length < 2) return default;

            int majorVer = 0;
            int minorVer = 0;

            if (!int.TryParse(tmpVersionArr[0], out majorVer)) return default;
            if (!int.TryParse(tmpVersionArr[1], out minorVer)) return default;

            return new Version(majorVer, minorVer);
        }
    }

    public class Device_Screen
    {
        #region Clone

        /// <summary>
        /// A screen carries no data, so a fresh instance is a complete copy.
        /// </summary>
        public Device_Screen Clone()
        {
            return new Device_Screen();
        }
        #endregion

    }

    public class Device_Input : ICloneable<Device_Input>
    {
        public int ID { get; set; }
        public string Name { get; set; }

        public Device_Input() { }

        public Device_Input(int ID, string Name)
        {
            this.ID = ID;
            this.Name = Name;
        }
        #region Clone

        public Device_Input Clone()
        {
            var tmpInput = new Device_Input(this.ID, this.Name);
            return tmpInput;
        }
        #endregion

    }

    public class GALLATRO_Device : IEquatable<GALLATRO_Device>, ICloneable<GALLATRO_Device>
    {
        public GALLATRO_Device()
        {
            // The lists start empty so the XML reader can add to them directly; Screen stays null
            // until a SCREEN element is read.
            Outputs = new List<Device_Output>();
            Inputs = new List<Device_Input>();
            StoreLocations = new List<StoreLocation>();
            Modes = new List<GALLATRODeviceMode>();
        }

        public string Name { get; set; }
        public string ShortName { get; set; }
        public int ProductNumber { get; set; }
        public List<Device_Output> Outputs { get; set; }
        public List<Device_Input> Inputs { get; set; }
        public Device_Screen Screen { get; set; }
        public List<StoreLocation> StoreLocations { get; set; }
        public List<GALLATRODeviceMode> Modes { get; set; }
        public bool Visible { get; set; }
        public bool hasCurrent { get; set; }

        #region IEquatable

        public bool Equals(GALLATRO_Device other)
        {
            if (other == null) return false;
            // Only ProductNumber decides equality; name, lists and flags are ignored.
            return (this.ProductNumber == other.ProductNumber);
        }

        #endregion

        #region Clone

        public GALLATRO_Device Clone()
        {
            // Each list is copied through its Clone extension, and a null list or screen stays
            // null in the copy.
            var tmpDevice = new GALLATRO_Device
            {
                Name = this.Name,
                ShortName = this.ShortName,
                ProductNumber = this.ProductNumber,
                Outputs = this.Outputs?.Clone(),
                Inputs = this.Inputs?.Clone(),
                Screen = this.Screen?.Clone(),
                StoreLocations = StoreLocations?.Clone(),
                Visible = this.Visible,
                hasCurrent = this.hasCurrent,
                Modes = this.Modes?.Clone()
            };
            return tmpDevice;
        }
        #endregion

        /// <summary>
        /// Returns the first location in list order whose range holds the version, or null when
        /// none does. A version equal to either bound is accepted, and a null maximum means the
        /// range has no upper limit; StoreLocations must not be null.
        /// </summary>
        public StoreLocation GetLocation(Version version)
        {
            foreach (var loc in StoreLocations)
            {
                if(loc.BootloaderVersionMax != null)
                {
                    if (version.CompareTo(loc.BootloaderVersionMin) < 0) continue;
                    if (version.CompareTo(loc.BootloaderVersionMax.Value) > 0) continue;
                    return loc;
                }
                else
                {
                    if (version.CompareTo(loc.BootloaderVersionMin) >= 0) return loc;
                }
            }
            return null;
        }

    }
}
