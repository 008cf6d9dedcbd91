/*
 * Supplies the text and close command behind the About window. The properties build their strings
 * on each read. Version combines a fixed title with the executing assembly's version.
 * AvailableFirmwares lists each known firmware upgrade with the description of its file.
 * Information summarises the three newest entries of the version history.
 */
using CANIOData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CANIO_Setup.GUI.About
{
    /// <summary>
    /// Creates the About view and its view model together and joins them through DataContext.
    /// </summary>
    class AboutViewInfrastructure
    {
        public AboutView View { get; set; }
        public AboutViewModel ViewModel { get; set; }

        public AboutViewInfrastructure()
        {
            ViewModel = new AboutViewModel();
            View = new AboutView();
            View.DataContext = ViewModel;
        }
    }
    class AboutViewModel
    {




        public string Version
        {
            get
            {
                string str = "BRANELOR CANIO Configuration Editor\n" +
                             "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                return str;
            }
        }

        public string AvailableFirmwares
        {
            get
            {
                string str = "";
                // Produces one line per firmware upgrade: the product description looked up from
                // its product code, then a tab. After that comes the file's description plus
                // ".ehex", or "None" when eHex.load_si returns null.
                foreach (Tools.FirmwareData data in Tools.FirmwareDatas.FirmwareUpgrades)
                {
                    str += new sysinfo().get_prod((sysinfo.prod)(ushort)data.Firmware.ProductCode.Value).Description + ": \t";

                    var source = eHex.load_si(data.FileName);
                    if (source != null)
                    {
                        str += source.Description + ".ehex";
                    }
                    else
                    {
                        str += "None";
                    }

                    str += "\n";
                }
                return str;
            }
        }

        public string Information
        {
            get
            {
                string str = "";
                // The second OrderByDescending sets the primary key. LINQ sorting is stable, so
                // the Minor order survives within each Major: versions 2.1, 1.9 and 2.3 come out
                // as 2.3, 2.1, 1.9.
                var History = new List<AssemblyVersionInformation>(AssemblyVersionHistory.VersionHistory.OrderByDescending(x => x.Minor).OrderByDescending(x => x.Major));
                // Always lists exactly three entries. A history with fewer than three makes
                // History[i] throw ArgumentOutOfRangeException.
                for (int i = 0; i < 3; i++)
                {
                    AssemblyVersionInformation info = History[i];
                    str += info.GetVersionString() + "\t";
                    str += info.Stamp.ToShortDateString() + "\t";
                    str += "(" + info.User + ")";
                    foreach (string detail in info.Details)
                    {
                        str += "\n \t o " + detail;
                    }
                    str += "\n\n";
                }
                return str;
            }
        }

        public ICommand OKCMD { get; set; }
        public AboutViewModel() 
        {
            // The command can always run. Its parameter must be the AboutView window, which the
            // handler casts and closes with DialogResult true.
            OKCMD = new Tools.ExecuteCommand(new Action<object>(OKCMDHandler), new Predicate<object>((e) => { return true; }));

        }

        private void OKCMDHandler(object obj)
        {
            AboutView MyWindow = (AboutView)obj;
            MyWindow.DialogResult = true;
            MyWindow.Close();
        }

    }
}
