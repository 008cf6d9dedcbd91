using System;
using System.Windows;

namespace Financial_Manager.Tools
{
    public class RequestCloseViewModel : IRequestCloseViewModel
    {
        /// <summary>
        /// Raised when the dialog requests to be closed.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool? DialogResult => true;

        /// <summary>
        /// Is it allowed to close the window?
        /// </summary>
        /// <returns>true, when it is allowed to close the dialog else false.</returns>
        public virtual bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Called when the user wants to close the dialog.
        /// </summary>
        protected void Exit()
        {
            if (CanClose())
                RequestClose?.Invoke(this, new EventArgs());
        }
    }
}
