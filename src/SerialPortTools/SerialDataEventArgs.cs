/*
 * Wraps the byte array handed to received-data and packet events. The array is stored by
 * reference.
 */
using System;

namespace SerialPortTools
{
    public class SerialDataEventArgs : EventArgs
    {
        public byte[] Data { get; internal set; }

        public SerialDataEventArgs(byte[] data)
            : base()
        {
            Data = data;
        }
    }
}
