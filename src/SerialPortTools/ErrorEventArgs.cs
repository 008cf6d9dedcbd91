/*
 * Error report used by the GALLATRO port: a message, a code for where it failed (0 receive, 1
 * DataReceived handler, 2 packet handler, 3 send), and the exception.
 */
using System;

namespace SerialPortTools
{
    public class ErrorEventArgs : EventArgs
    {
        public String Message { get; internal set; }
        public int ErrorCode { get; internal set; }
        public Exception Exception { get; internal set; }

        public ErrorEventArgs(String Message, int ErrorCode, Exception Exception)
        {
            this.Message = Message;
            this.ErrorCode = ErrorCode;
            this.Exception = Exception;
        }
    }
}
