/*
 * Builds the shared static device list from the XML reader, replacing each device's name with one
 * looked up from its product number, and keeps only visible devices when asked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WelroDex
{
    class WelroDex
    {

        /// <summary>
        /// Replaced as a whole by each Build call and null until Build has run.
        /// </summary>
        public static List<GALLATRO_Device> Devices;

        public static void Build(bool HideInVisible)
        {
            var tmpDevices = new List<GALLATRO_Device>(XMLReader.ReadXML());
            foreach(var tmpDevice in tmpDevices)
            {
                // Overwrites the name read from XML; ProductNumber is narrowed to ushort before
                // the conversion to sysinfo.prod.
                tmpDevice.Name = (new sysinfo().get_prod((sysinfo.prod)(ushort)tmpDevice.ProductNumber).Name);
            }
            if (HideInVisible)
            {
                // With HideInVisible set, devices whose Visible flag is false are left out.
                WelroDex.Devices = new List<GALLATRO_Device>(from dev in tmpDevices
                                                                     where dev.Visible == true
                                                                     select dev);
            }
            else
            {
                WelroDex.Devices = new List<GALLATRO_Device>(tmpDevices);
            }
            
        }
    }
}
