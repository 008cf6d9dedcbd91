using System;

namespace Financial_Manager.Tools
{    
    /// <summary>
    /// Request close interface
    /// </summary>
    interface IRequestCloseViewModel
    {
        /// <summary>
        /// Return the bool to clase the window
        /// </summary>
        bool? DialogResult { get; }
        /// <summary>
        /// If the close can happen return true, otherwise return false
        /// </summary>
        bool CanClose();
        /// <summary>
        /// Event handler
        /// </summary>
        event EventHandler RequestClose;
    }
}
