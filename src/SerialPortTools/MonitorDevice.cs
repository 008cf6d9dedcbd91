/*
 * A plain value that pairs a search string with the MonitorType saying which port field it
 * matches, plus an auto-connect flag.
 */
namespace SerialPortTools
{
    public struct MonitorDevice
    {
        public string Name { get; set; } 
        public MonitorType Type { get; set; }
        public bool AutoConnect { get; set; }

        public MonitorDevice(string name, MonitorType type, bool autoconnect)
        {
            Name = name;
            Type = type;
            AutoConnect = autoconnect;
        }
    }
}
