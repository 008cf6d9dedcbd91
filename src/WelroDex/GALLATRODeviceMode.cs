/*
 * A bindable device mode whose setters raise PropertyChanged only when the value actually changes.
 * Its selectedCMD command raises SelectRequested with the mode as sender, so an owner can react to
 * a selection. Clone copies the four data properties into a new instance that has its own command
 * and no event subscribers.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Financial_Manager.Tools;
using Tools;

namespace WelroDex
{
    public class GALLATRODeviceMode : INotifyPropertyChanged, CANIOData.ICloneable<GALLATRODeviceMode>
    {
        public event EventHandler SelectRequested;
        public GALLATRODeviceMode()
        {
            // The second delegate returns true for every parameter, so the command's can-execute
            // check never blocks it.
            this.selectedCMD = new ExecuteCommand(SelectedCMDHandler, e => { return true; });
        }

        public GALLATRODeviceMode(string Name, string Description, int ID, bool isSelected)
        {
            this.Name = Name;
            this.Description = Description;
            this.ID = ID;
            // Assigning through the properties raises PropertyChanged, but no handler can be
            // attached yet while the constructor runs.
            this.isSelected = isSelected;
            this.selectedCMD = new ExecuteCommand(SelectedCMDHandler, e => { return true; });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string _Name;
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Strings compare by value, so assigning the same text again raises no
                // notification.
                if (_Name != value)
                {
                    _Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        private string _Description;
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        private int _ID;
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    _ID = value;
                    NotifyPropertyChanged("ID");
                }
            }
        }

        private bool _isSelected;
        public bool isSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("isSelected");
                }
            }
        }

        public ICommand selectedCMD { get; set; }

        #region PropertyChanged

        /// <summary>
        /// Property names are passed as literal strings, so renaming a property also needs its
        /// string changed for bindings to keep updating.
        /// </summary>
        private void NotifyPropertyChanged(string Property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(Property));
        }

        #endregion

        #region Command Handlers

        void SelectedCMDHandler(object sender)
        {
            // The command parameter is ignored; the event's sender is this mode.
            SelectRequested?.Invoke(this, new EventArgs());
        }

        #endregion

        #region Clone

        public GALLATRODeviceMode Clone()
        {
            // Handlers of PropertyChanged and SelectRequested stay with the original, so
            // subscribers must attach again to the copy.
            var newMode = new GALLATRODeviceMode
            {
                Name = this.Name,
                Description = this.Description,
                ID = this.ID,
                isSelected = this.isSelected
            };
            return newMode;
        }

        #endregion
    }
}
