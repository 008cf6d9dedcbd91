/*
 * Builds the shared libraries, may refresh the CAN library as the saved update preference directs,
 * and then opens the editor view. The view opens empty, or loaded from a file path given on the
 * command line. Exceptions raised while choosing or showing the view are caught and shown in a
 * message box. BuildSystem runs before the try block, so its failures are not caught there.
 */
using CANIO_Setup;
using CANIO_Setup.Flash_Patterns;
using CANIO_Setup.Properties;
using GUI;
using WelroDex;
using System;
using System.Windows;

namespace CANIO_Setup
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The libraries must be built before any view is created, because the views read from
            // them.
            BuildSystem();

            try
            {
                if (e.Args.Length != 0)
                {
                    var filename = e.Args[0];

                    // The arguments are joined back together with single spaces, so an unquoted
                    // path that contains a space still arrives whole: the arguments "a" and
                    // "b.cio" become "a b.cio".
                    for (var i = 1; i < e.Args.Length; ++i)
                    {
                        filename += " " + e.Args[i];
                    }


                    //Has the file been added properly?
                    if (!System.IO.File.Exists(filename))
                    {
                        MessageBox.Show("This file does not exist");
                        // A path that does not exist still opens an empty editor after the
                        // message.
                        CANIOViewInfrastructer _CANIOView = new CANIOViewInfrastructer();
                        _CANIOView.View.Show();
                    }
                    else if (System.IO.Path.GetExtension(filename) != ".cio")
                    {
                        // No window is opened in this case. The extension comparison is
                        // case-sensitive, so a file ending in ".CIO" is also rejected.
                        MessageBox.Show("This file is not the correct file type");
                    }
                    else
                    {
                        CANIOViewInfrastructer _CANIOView = new CANIOViewInfrastructer(filename);
                        _CANIOView.View.Show();

                    }


                }
                else
                {
                    CANIOViewInfrastructer _CANIOView = new CANIOViewInfrastructer();
                    _CANIOView.View.Show();
                }
            }
            catch (Exception ex)
            {
                // This catches failures from loading the file or showing the view, so they are
                // reported rather than ending startup.
                MessageBox.Show("Error: " + ex.Message);
            }


        }

        private void BuildSystem()
        {
            WelroDex.WelroDex.Build(false);
            CANIO_Setup.Flash_Patterns.Patterns.Build();
            CANLib.CANLib.Build();
            // The update step runs after CANLib.Build, so the CAN library is built a second time
            // only when a download succeeds.
            UpdateCANLib();
        }

        /// <summary>
        /// Checks for a newer CAN library and fetches it, as the update preference says, before the window reads the library.
        /// </summary>
        private void UpdateCANLib()
        {
            var preferences = new Preferences.Preferences();
            // Option 0 means "do not check", so the method returns before any network call or
            // timestamp is written.
            if (preferences.SelectedUpdateOption == 0) return;

            // The attempt time is saved before the check and the checked time after it. A check
            // that throws leaves only the attempt time updated.
            preferences.update_attempt();
            bool available = GALLATRO.CANLib.CANLibUpdater.IsUpdateAvailable(Settings.Default.CANLibTimeStampURL, CANLib.CANLib.FileName);
            preferences.update_checked();
            if (!available) return;

            // Option 1 asks the user first. Option 2, or any other nonzero value, downloads
            // without asking.
            if (preferences.SelectedUpdateOption == 1 && MessageBox.Show("A newer CAN library is available. Download it now?", "CAN Library Update", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

            if (GALLATRO.CANLib.CANLibUpdater.GetUpdate(Settings.Default.CANLibURL, CANLib.CANLib.FileName, null))
            {
                preferences.update_updated();
                // The library is rebuilt so that later readers see the downloaded file.
                CANLib.CANLib.Build();
            }
        }
    }
}
