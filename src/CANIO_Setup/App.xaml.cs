using CANIO_Setup;
using CANIO_Setup.Flash_Patterns;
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
            BuildSystem();

            try
            {
                if (e.Args.Length != 0)
                {
                    var filename = e.Args[0];

                    for (var i = 1; i < e.Args.Length; ++i)
                    {
                        filename += " " + e.Args[i];
                    }


                    //Has the file been added properly?
                    if (!System.IO.File.Exists(filename))
                    {
                        MessageBox.Show("This file does not exist");
                        CANIOViewInfrastructer _CANIOView = new CANIOViewInfrastructer();
                        _CANIOView.View.Show();
                    }
                    else if (System.IO.Path.GetExtension(filename) != ".cio")
                    {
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
                MessageBox.Show("Error: " + ex.Message);
            }


        }

        private void BuildSystem()
        {
            WelroDex.WelroDex.Build(false);
            CANIO_Setup.Flash_Patterns.Patterns.Build();
            CANLib.CANLib.Build();


            
        }
    }
}
