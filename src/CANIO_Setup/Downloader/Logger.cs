using System;


using System.IO;
using System.Web.Script.Serialization;

namespace CANIO_Setup.Downloader
{
    class Logger
    {
        public static void AddLog(LogInfoSimple Log)
        {
            string FolderDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALLATRO");
            FolderDirectory = Path.Combine(FolderDirectory, "BRANELOR CANIO Configuration Editor");

            string LogDirectory = Path.Combine(FolderDirectory, "History.csv");

            if (!Directory.Exists(FolderDirectory)) { Directory.CreateDirectory(FolderDirectory); }
            if (!File.Exists(LogDirectory))
            {
                string Header = "STAMP,DEVICESRL,DEVICETYPE,DEVICEAPPMAJOR,DEVICEAPPMINOR,UPDATEMAJOR,UPDATEMINOR,CONFIGNAME";
                File.AppendAllText(LogDirectory, Header + Environment.NewLine);
            }

            string Content = Log.STAMP.ToUniversalTime().ToString("o") + ",";
            Content += Log.DEVICESRL.ToString() + ",";
            Content += Log.DEVICETYPE.ToString() + ",";
            Content += Log.DEVICEAPPMAJOR.ToString() + ",";
            Content += Log.DEVICEAPPMINOR.ToString() + ",";
            Content += Log.UPDATEMAJOR.ToString() + ",";
            Content += Log.UPDATEMINOR.ToString() + ",";

            try
            {
            File.AppendAllText(LogDirectory, Content + Environment.NewLine);
            } catch (Exception) { }
        }

        public static void AddLog(LogInfoAdvanced Log)
        {
            string FolderDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALLATRO");
            FolderDirectory = Path.Combine(FolderDirectory, "BRANELOR CANIO Configuration Editor");

            string LogDirectory = Path.Combine(FolderDirectory, "History.log");

            if (!Directory.Exists(FolderDirectory)) { Directory.CreateDirectory(FolderDirectory); }
        if (!File.Exists(LogDirectory)) { File.Create(LogDirectory).Dispose(); }

            var Serializer = new JavaScriptSerializer();
            var Content = Serializer.Serialize(Log);
            try
            {
                File.AppendAllText(LogDirectory, Content + Environment.NewLine);
            }
            catch { }
        }


    }

    internal class LogInfoSimple
    {
        #region Properties

        /// <summary>
        /// Timestamp at the generation of the log file
        /// </summary>
        public DateTime STAMP { get; set; }

        /// <summary>
        /// Device serial number
        /// </summary>
        public int DEVICESRL { get; set; }

        /// <summary>
        /// Application product ID
        /// </summary>
        public int DEVICETYPE { get; set; }
        
        /// <summary>
        /// Application major version number
        /// </summary>
        public int DEVICEAPPMAJOR { get; set; }

        /// <summary>
        /// Application minor version number
        /// </summary>
        public int DEVICEAPPMINOR { get; set; }

        /// <summary>
        /// Upgrade file major version number
        /// </summary>
        public int UPDATEMAJOR { get; set; }

        /// <summary>
        /// Upgrade file minor version number
        /// </summary>
        public int UPDATEMINOR { get; set; }
        #endregion

        #region Methods


        public void AddDevice(Device Device)
        {
            DEVICESRL = Device?.SerialNumber ?? 0;
            DEVICETYPE = Device?.Application.Product.ProductID ?? 0;
            DEVICEAPPMAJOR = Device?.Application.Version.Major ?? 0;
            DEVICEAPPMINOR = Device?.Application.Version.Minor ?? 0;
        }

        public void AddUpgrade(Firmware Upgrade)
        {
            UPDATEMAJOR = Upgrade?.Version.Major ?? 0;
            UPDATEMINOR = Upgrade?.Version.Minor ?? 0;
        }
        #endregion

    }

    internal class LogInfoAdvanced
    {
        #region Properties
        /// <summary>
        /// Timestamp at the generation of the log file
        /// </summary>
        public DateTime STAMP { get; set; }

        private Device _Device;

        public int DEVICESRL { get { return _Device?.SerialNumber ?? 0; } }

        /// <summary>
        /// Primary bootloader client ID
        /// </summary>
        public int DEVICEPRICLIENT { get { return _Device?.PrimaryBootloader.Product.ClientID ?? 0; } }

        /// <summary>
        /// Primary bootloader product ID
        /// </summary>
        public int DEVICEPRIPROD { get { return _Device?.PrimaryBootloader.Product.ProductID ?? 0; } }

        /// <summary>
        /// Primary bootloader major version number
        /// </summary>
        public int DEVICEPRIMAJOR { get { return _Device?.PrimaryBootloader.Version.Major ?? 0; } }

        /// <summary>
        /// Primary bootloader minor version number
        /// </summary>
        public int DEVICEPRIMINOR { get { return _Device?.PrimaryBootloader.Version.Minor ?? 0; } }


        /// <summary>
        /// Secondary bootloader client ID
        /// </summary>
        public int DEVICESECCLIENT { get { return _Device?.SecondaryBootloader.Product.ClientID ?? 0; } }

        /// <summary>
        /// Secondary bootloader product ID
        /// </summary>
        public int DEVICESECPROD { get { return _Device?.SecondaryBootloader.Product.ProductID ?? 0; } }

        /// <summary>
        /// Secondary bootloader major version number
        /// </summary>
        public int DEVICESECMAJOR { get { return _Device?.SecondaryBootloader.Version.Major ?? 0; } }

        /// <summary>
        /// Secondary bootloader minor version number
        /// </summary>
        public int DEVICESECMINOR { get { return _Device?.SecondaryBootloader.Version.Minor ?? 0; } }


        /// <summary>
        /// Application client ID
        /// </summary>
        public int DEVICEAPPCLIENT { get { return _Device?.Application.Product.ClientID ?? 0; } }

        /// <summary>
        /// Application product ID
        /// </summary>
        public int DEVICEAPPPROD { get { return _Device?.Application.Product.ProductID ?? 0; } }

        /// <summary>
        /// Application major version number
        /// </summary>
        public int DEVICEAPPMAJOR { get { return _Device?.Application.Version.Major ?? 0; } }

        /// <summary>
        /// Application minor version number
        /// </summary>
        public int DEVICEAPPMINOR { get { return _Device?.Application.Version.Minor ?? 0; } }

        private Firmware _Update;

        /// <summary>
        /// Upgrade file client ID
        /// </summary>
        public int DEVICEUPGRDCLIENT { get { return _Update?.Product.ClientID ?? 0; } }

        /// <summary>
        /// Upgrade file product ID
        /// </summary>
        public int DEVICEUPGRDPROD { get { return _Update?.Product.ProductID ?? 0; } }

        /// <summary>
        /// Upgrade file major version number
        /// </summary>
        public int DEVICEUPGRDMAJOR { get { return _Update?.Version.Major ?? 0; } }

        /// <summary>
        /// Upgrade file minor version number
        /// </summary>
        public int DEVICEUPGRDMINOR { get { return _Update?.Version.Minor ?? 0; } }
        

        /// <summary>
        /// First name of user who downloaded a configuration file
        /// </summary>
        public string USERFIRST { get; set; }

        /// <summary>
        /// Last name of user who downloaded a configuration file
        /// </summary>
        public string USERLAST { get; set; }

        /// <summary>
        /// QC Identification of user who downloaded a configuration file
        /// </summary>
        public string USERQCID { get; set; }
        
        /// <summary>
        /// Status of downloading a configuration file
        /// </summary>
        public int STATUS { get; set; }

        /// <summary>
        /// Name of configuration file being used
        /// </summary>
        public string UPGRADEFILENAME { get; set; }

    #endregion

        #region Methods


        public void AddDevice(Device Device)
        {
            _Device = Device;
        }

        public void AddUpgrade(Firmware Upgrade)
        {
            _Update = Upgrade;
        }
        #endregion
    }
}
