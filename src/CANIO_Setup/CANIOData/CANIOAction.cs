using System;


using System.ComponentModel;

using CANIOData;

namespace CANIO_Setup.CANIOData
{
    /// <summary>
    /// Container class for a CANIO action
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class CANIOAction : INotifyPropertyChanged
    {
        private CANIOActionOperation _Operation;
        public CANIOActionOperation Operation
        {
            get { return _Operation; }
            set
            {
                if(_Operation != value)
                {
                    _Operation = value;
                    OnPropertyChanged("Operation");
                }
            }
        }

        private ISource _Source;
        public ISource Source
        {
            get { return _Source; }
            set
            {
                if(_Source != value)
                {
                    _Source = value;
                    OnPropertyChanged("Source");
                }
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }
        #endregion
    }
    /// <summary>
    /// Container class for an action operation
    /// </summary>
    public struct CANIOActionOperation
    {
        /// <summary>
        /// CANIO action ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// CANIO action description
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Initialization method
        /// </summary>
        public CANIOActionOperation(string Text, int ID) 
        {
            this.ID = ID;
            this.Text = Text;

        }
        /// <summary>
        /// Returns the text of the <see cref="CANIOAction"/>
        /// </summary>
        /// <returns>Text of <see cref="CANIOAction"/></returns>
        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Equality comparer
        /// </summary>
        /// <param name="c1">First <see cref="CANIOActionOperation"/> to compare</param>
        /// <param name="c2">Second <see cref="CANIOActionOperation"/> to compare</param>
        /// <returns>True if equal otherwise false</returns>
        public static bool operator ==(CANIOActionOperation c1, CANIOActionOperation c2)
        {
            return c1.ID.Equals(c2.ID);
        }

        /// <summary>
        /// Inequality comparer
        /// </summary>
        /// <param name="c1">First <see cref="CANIOActionOperation"/> to compare</param>
        /// <param name="c2">Second <see cref="CANIOActionOperation"/> to compare</param>
        /// <returns>True if not equal otherwise false</returns>
        public static bool operator !=(CANIOActionOperation c1, CANIOActionOperation c2)
        {
            return !c1.ID.Equals(c2.ID);
        }
        /// <summary>
        /// Equality comparer override
        /// </summary>
        /// <returns>True if <see cref="ID"/> values are equal otherwise false</returns>
        public override bool Equals(object obj)
        {
            try
            {
                return this.ID == ((CANIOActionOperation)obj).ID;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// <see cref="object.GetHashCode"/> override
        /// </summary>
        /// <returns><see cref="ID"/> and <see cref="Text"/> combined hash code</returns>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.ID.GetHashCode();
            hash = hash * 23 + this.Text?.GetHashCode() ?? "".GetHashCode();

            return hash;
        }
    }

    /// <summary>
    /// Container class for CANIO action operations
    /// </summary>
    public static class CANIOActionOperations
    {
        /// <summary>
        /// Sleep Disable Action
        /// </summary>
        public static CANIOActionOperation SleepDisable = new CANIOActionOperation("Sleep Disable", 0x00);

        /// <summary>
        /// Video Overlay Enable Action
        /// </summary>
        public static CANIOActionOperation VideoOverlayEnable = new CANIOActionOperation("Video Overlay Enable", 0x01);

        /// <summary>
        /// Container for all action operations
        /// </summary>
        public static CANIOActionOperation[] Values =
        {
            SleepDisable, VideoOverlayEnable
        };

    }
}
