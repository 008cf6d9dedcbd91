/*
 * The base of the framed serial ports: it owns a SafeSerialPort, hands its received data to the
 * derived class's Receive, and passes on the port list changes of a SerialPortMonitor. Given a
 * MonitorDevice, it follows that device and, where AutoConnect is set, opens the port when the
 * device appears and closes it when it goes.
 */
using System;
using System.IO.Ports;

namespace SerialPortTools
{
    public abstract class ImprovedSerialPort
    {
        protected SafeSerialPort SerialPort;

        private SerialPortMonitor Monitor;

        private MonitorDevice MonitorDevice;

        public abstract event EventHandler<SerialDataEventArgs> DataReceived;

        public event EventHandler<PortsChangedArgs> PortsChanged
        {
            add { Monitor.PortsChanged += value; }
            remove { Monitor.PortsChanged -= value; }
        }

        public int BaudRate { get { return SerialPort.BaudRate; } set { SerialPort.BaudRate = value; } }
        public int DataBits { get { return SerialPort.DataBits; } set { SerialPort.DataBits = value; } }
        public Parity Parity { get { return SerialPort.Parity; } set { SerialPort.Parity = value; } }
        public StopBits StopBits { get { return SerialPort.StopBits; } set { SerialPort.StopBits = value; } }

        /// <summary>
        /// The port name, such as COM3.
        /// </summary>
        public string Port { get { return SerialPort.PortName; } set { SerialPort.PortName = value; } }

        public ImprovedSerialPort()
        {
            SerialPort = new SafeSerialPort();
            SerialPort.DataReceived += Receive;
            Monitor = new SerialPortMonitor();
        }

        public ImprovedSerialPort(MonitorDevice monitordevice, int baudrate, StopBits stopbits, Parity parity, int databits)
            : this()
        {
            BaudRate = baudrate;
            StopBits = stopbits;
            Parity = parity;
            DataBits = databits;
            MonitorDevice = monitordevice;
            Monitor.MonitoredPortChanged += MonitoredPortChangedHandler;
            Monitor.SetDeviceMonitor(monitordevice.Name, monitordevice.Type);
        }

        protected abstract void Receive(object sender, SerialDataReceivedEventArgs e);

        public void Open()
        {
            SerialPort.Open();
        }

        public void Close()
        {
            SerialPort.Close();
        }

        public void Dispose()
        {
            Monitor.CleanUp();
            SerialPort.Dispose();
        }

        public static string[] GetPorts()
        {
            return System.IO.Ports.SerialPort.GetPortNames();
        }

        public static PortInfo[] GetPortInfos()
        {
            return SerialPortMonitor.GetAvailableSerialPorts();
        }

        private void MonitoredPortChangedHandler(object sender, MonitoredPortChangedArgs e)
        {
            if (!MonitorDevice.AutoConnect) return;
            Close();
            if (e.EventType == MonitorEvent.Insertion)
            {
                Port = e.SerialPort.PortName;
                Open();
            }
        }
    }
}
