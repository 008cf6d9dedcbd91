using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Tools
{
    /// <summary>
    /// A firmware file shipped in Files/Firmware and the product it is for.
    /// </summary>
    class FirmwareData
    {
        public string FileName { get; set; }

        public FirmwareInfo Firmware { get; set; }
    }

    class FirmwareInfo
    {
        /// <summary>
        /// Full product number (client &lt;&lt; 8 | product), or null when the file does not say.
        /// </summary>
        public int? ProductCode { get; set; }
    }

    static class FirmwareDatas
    {
        /// <summary>
        /// One entry for each firmware file in Files/Firmware.
        /// </summary>
        public static List<FirmwareData> FirmwareUpgrades
        {
            get
            {
                var upgrades = new List<FirmwareData>();
                string directory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Files", "Firmware");
                if (!Directory.Exists(directory)) return upgrades;
                foreach (string file in Directory.GetFiles(directory, "*.eHex", SearchOption.TopDirectoryOnly))
                {
                    eHex.SourceInfo si = eHex.load_si(file);
                    int? code = (si.App.ClientSet && si.App.ProductSet) ? (si.App.Client << 8) | si.App.Product : (int?)null;
                    upgrades.Add(new FirmwareData { FileName = file, Firmware = new FirmwareInfo { ProductCode = code } });
                }
                return upgrades;
            }
        }
    }
}
