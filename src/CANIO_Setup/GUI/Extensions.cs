/*
 * Converts serial port descriptions into AdvancedPortInfo wrappers, one at a time or as a whole
 * array, by passing each description to the AdvancedPortInfo constructor.
 */
using System.Windows;
using System.Xml.Serialization;

namespace CANIO_Setup.GUI
{
    static class Extensions
    {
        public static AdvancedPortInfo[] ToAdvancedPortInfos(this SerialPortTools.PortInfo[] infos)
        {
            // The result has the same length and order as the input, so an empty input array
            // yields an empty result.
            AdvancedPortInfo[] TempInfos = new AdvancedPortInfo[infos.Length];
            for (int i = 0; i < infos.Length; i++)
            {
                TempInfos[i] = new AdvancedPortInfo(infos[i]);
            }
            return TempInfos;
        }

        public static AdvancedPortInfo ToAdvancedPortInfo(this SerialPortTools.PortInfo info)
        {
            return new AdvancedPortInfo(info);
        }
    }
}
