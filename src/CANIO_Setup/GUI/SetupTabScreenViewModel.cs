/*
 * Video tab view model that reports whether the parent's connection point has a filter named
 * Speed, and re-announces that flag whenever the parent signals a new ConnectionPoint, so bound
 * views re-read it.
 */
using CANLib;
using System;
using System.Linq;

namespace CANIO_Setup.GUI
{
    class SetupTabScreenViewModel : ISetupTabViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        private SetupViewModel Parent;

        public string Header { get { return "Video"; } }

        public bool IsSpeedAvailable
        {
            get
            {
                // Single throws on zero or several matches, and the catch also absorbs a null
                // Parent or ConnectionPoint, so true means exactly one filter named Speed.
                try
                {
                    Parent.ConnectionPoint.Filters.Single(x => x.Name == "Speed");
                    return true;
                }
                catch { return false; }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// With this constructor Parent stays null, so IsSpeedAvailable is false and no change
        /// notifications are raised.
        /// </summary>
        public SetupTabScreenViewModel()
        {

        }

        public SetupTabScreenViewModel(SetupViewModel Parent)
        {
            this.Parent = Parent;

            this.Parent.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "ConnectionPoint")
                {
                    OnPropertyChanged("IsSpeedAvailable");
                }
            };
        }

        private void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(Property));
        }
    }
}
