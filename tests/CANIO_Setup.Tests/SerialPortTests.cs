/*
 * Checks that opening a SafeSerialPort on a random temporary path with no device behind it throws
 * and leaves IsOpen false.
 */
using System;
using System.IO;
using SerialPortTools;
using Xunit;

namespace CANIO_Setup.Tests
{
    public class SerialPortTests
    {
        [Fact]
        public void OpeningAPortThatIsNotThereFails()
        {
            var port = new SafeSerialPort(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), 115200);
            Assert.ThrowsAny<Exception>(() => port.Open());
            Assert.False(port.IsOpen);
        }
    }
}
