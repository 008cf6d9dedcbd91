/*
 * A SerialPort subclass that keeps its own reference to the base stream after Open and controls
 * that stream's finalization. Open suppresses the stream's finalizer. Dispose closes the stream
 * while it is still readable, re-registers the finalizer, then calls SerialPort.Dispose. Open and
 * Dispose hide the base members rather than override them, so they run only through a
 * SafeSerialPort reference.
 */
using System;
using System.IO;
using System.IO.Ports;

namespace SerialPortTools
{
    public class SafeSerialPort : SerialPort
    {
        private Stream theBaseStream;

        public SafeSerialPort(string portName, int baudRate)
            : base(portName, baudRate)
        {
        }

        public SafeSerialPort()
            : base()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (Container != null)
                    Container.Dispose();
            try
            {
                if (theBaseStream?.CanRead ?? false)
                {
                    theBaseStream.Close();
                    System.GC.ReRegisterForFinalize(theBaseStream);
                }
            }
            catch
            { }
            base.Dispose(disposing);
        }

        public new void Open()
        {
            base.Open();
            theBaseStream = BaseStream;
            // From here on the GC will not run the stream's finalizer until Dispose
            // re-registers it.
            System.GC.SuppressFinalize(BaseStream);
        }

        public new void Dispose()
        {
            Dispose(true);
        }
    }
}
