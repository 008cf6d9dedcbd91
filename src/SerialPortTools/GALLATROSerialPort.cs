/*
 * Uses the same queue-and-scanner design as the VELLENO port, for the GALLATRO frame layout. Every
 * received byte is queued, a scanner thread started on demand extracts frames whose header and
 * body CRCs check, and each payload goes to GALLATROPacketReceived. Receive errors, handler
 * exceptions and send failures are caught and reported through ErrorOccurred with a code that says
 * where they happened. Sending adds a wrapping frame number. The length field counts the whole
 * frame from the start byte to the end marker, not just the payload.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace SerialPortTools
{
    public class GALLATROSerialPort : ImprovedSerialPort
    {
        private Thread PacketSearcherThread = null;

        /// <summary>
        /// Goes up after each send and wraps from 255 to 0.
        /// </summary>
        private byte tx_frame = 0;

        private ushort rx_stage = 0;
        private ushort rx_length;
        private byte rx_frame;
        private ConcurrentQueue<byte> rx_data;

        public event EventHandler<SerialDataEventArgs> GALLATROPacketReceived;
        public override event EventHandler<SerialDataEventArgs> DataReceived;
        public event EventHandler<ErrorEventArgs> ErrorOccurred;

        public GALLATROSerialPort()
            : base()
        {

        }
        public GALLATROSerialPort(MonitorDevice monitordevice, int baudrate, System.IO.Ports.StopBits stopbits, System.IO.Ports.Parity parity, int databits)
            : base(monitordevice, baudrate, stopbits, parity, databits)
        {

        }

        protected override void Receive(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            try
            {
                List<byte> buffer = new List<byte>();
                if (rx_data == null)
                {
                    rx_data = new ConcurrentQueue<byte>();
                }

                bool bytesAvailable;
                // BytesToRead throws InvalidOperationException when the port is closed. That case
                // is treated as no data, so a port closed mid-read ends the loop rather than
                // raising an error.
                try
                {
                    bytesAvailable = SerialPort.BytesToRead > 0;
                }
                catch (InvalidOperationException)
                {
                    bytesAvailable = false;
                }

                while (bytesAvailable)
                {
                    byte b = (byte)SerialPort.ReadByte();
                    rx_data.Enqueue(b);

                    // Starts a scanner when none exists or the previous one has finished.
                    if (!(PacketSearcherThread?.IsAlive) ?? true)
                    {
                        PacketSearcherThread = new Thread(GALLATRO_Packet_Search);
                        PacketSearcherThread.Start();
                    }

                    buffer.Add(b);
                    if (buffer.Count > 1000)
                    {
                        DataReceivedCall(buffer.ToArray());
                        buffer.Clear();
                    }

                    try
                    {
                        bytesAvailable = SerialPort.BytesToRead > 0;
                    }
                    catch (InvalidOperationException)
                    {
                        bytesAvailable = false;
                    }
                }

                // DataReceived is raised only when at least one byte was read.
                if (buffer.Count > 0)
                {
                    DataReceivedCall(buffer.ToArray());
                }

                // A scanner that had decided to stop as the last bytes came leaves them queued, so
                // once it has ended a new one looks at them.
                PacketSearcherThread?.Join();
                if (!rx_data.IsEmpty)
                {
                    PacketSearcherThread = new Thread(GALLATRO_Packet_Search);
                    PacketSearcherThread.Start();
                }

            }
            catch (Exception ex)
            {
                // Code 0 marks a failure inside the receive loop itself, such as ReadByte
                // throwing.
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(ex.Message, 0, ex));
            }
        }

        /// <summary>
        /// Stops a subscriber's exception from escaping into the receive loop. The exception is
        /// reported with code 1 and the remaining bytes are still read.
        /// </summary>
        private void DataReceivedCall(Byte[] data)
        {
            try
            {
                DataReceived?.Invoke(this, new SerialDataEventArgs(data));
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(ex.Message, 1, ex));
            }
        }

        private void GALLATRO_Packet_Search()
        {
            bool moredata = true;

            while (moredata)
            {
                // A header is 6 bytes: start byte 2, frame number, little-endian total length, and
                // the header CRC.
                if (rx_data.Count > 5)
                {
                    switch (rx_stage)
                    {
                        case 0:
                            while (rx_data.Count > 5 && rx_stage == 0)
                            {
                                if (rx_data.ElementAt(0) == 2)
                                {
                                    ushort crc = 0;

                                    // Covers offsets 1 to 5, including the stored CRC, so an
                                    // intact header leaves zero.
                                    for (byte j = 1; j < 6; j++)
                                    {
                                        byte b = rx_data.ElementAt(j);
                                        crc = crc_ccitt_update(crc, b);
                                    }

                                    if (crc == 0)
                                    {
                                        rx_frame = rx_data.ElementAt(1);
                                        // Counts the frame from the start byte through the end
                                        // marker. A 4-byte payload gives 4 + 9 = 13.
                                        rx_length = (ushort)(rx_data.ElementAt(2) + rx_data.ElementAt(3) * 256);
                                        // Nine bytes is the size of a frame with an empty payload,
                                        // so anything shorter is dropped as noise.
                                        if (rx_length >= 6 + 3)
                                        {
                                            rx_stage = 1;
                                        }
                                        else
                                        {
                                            rx_data.TryDequeue(out byte _);
                                        }
                                    }
                                    else
                                    {
                                        rx_data.TryDequeue(out byte _);
                                    }
                                }
                                else
                                {
                                    rx_data.TryDequeue(out byte _);
                                }
                            }

                            break;

                        case 1:
                            {
                                // Waits for the full frame. For length 13 the end marker 3 must be
                                // at index 12.
                                if (rx_data.Count >= rx_length)
                                {
                                    if (rx_data.ElementAt(rx_length - 1) == 3)
                                    {
                                        ushort crc = 0;

                                        // Runs over indices 1 to rx_length - 2. The header bytes
                                        // already bring the CRC back to zero, so continuing over
                                        // the payload and its CRC equals a fresh payload CRC,
                                        // which is what the sender computes.
                                        for (int j = 1; j < rx_length - 1; j++)
                                        {
                                            byte b = rx_data.ElementAt(j);
                                            crc = crc_ccitt_update(crc, b);
                                        }

                                        if (crc == 0)
                                        {
                                            // The payload is rx_length - 9 bytes starting at index
                                            // 6. For length 13 that is 4 bytes at indices 6 to 9.
                                            byte[] buff = new byte[rx_length - 3 - 6];
                                            for (ushort j = 0; j < rx_length - 3 - 6; j++)
                                            {
                                                buff[j] = rx_data.ElementAt(j + 6);
                                            }

                                            GALLATROPacketReceviedCall(buff);

                                            // Removes the whole frame, from the start byte to the
                                            // end marker.
                                            for (int j = 0; j < rx_length; j++)
                                                rx_data.TryDequeue(out byte _);
                                            rx_stage = 0;
                                        }
                                        else
                                        {
                                            // Drops only the start byte, so a frame that begins
                                            // inside this false one is still found.
                                            rx_data.TryDequeue(out byte _);
                                            rx_stage = 0;
                                        }
                                    }
                                    else
                                    {
                                        rx_data.TryDequeue(out byte _);
                                        rx_stage = 0;
                                    }

                                }
                                else
                                {
                                    // Too few bytes so far. The saved stage and length let the
                                    // next scanner run resume here.
                                    moredata = false;
                                }
                            }
                            break;

                    }
                }
                else
                {
                    moredata = false;
                }

            }


        }

        /// <summary>
        /// A packet handler's exception is reported with code 2, and the scanner keeps running.
        /// </summary>
        private void GALLATROPacketReceviedCall(Byte[] data)
        {
            try
            {
                GALLATROPacketReceived?.Invoke(this, new SerialDataEventArgs(data));
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(ex.Message, 2, ex));
            }
        }

        /// <summary>
        /// Builds two 0xFF bytes and then the part the receiver parses: 0x02, frame number, length,
        /// header CRC, payload, payload CRC and 0x03.
        /// </summary>
        public void SendGALLATROPacket(Byte[] data)
        {
            List<byte> message = new List<byte>();

            message.Add(0xff);
            message.Add(0xff);
            message.Add(0x02);
            message.Add(tx_frame++);
            // The length includes the start byte through the end marker but not the two 0xFF
            // bytes. A 4-byte payload gives 0x0D, 0x00.
            message.Add((byte)(data.Length + 9));
            message.Add((byte)((data.Length + 9) >> 8));

            ushort crc = 0;
            // The header CRC covers the frame number and the two length bytes, indices 3 to 5.
            for (byte j = 3; j < message.Count; j++)
            {
                byte b = message.ElementAt(j);
                crc = crc_ccitt_update(crc, b);
            }

            message.Add((byte)crc);
            message.Add((byte)(crc >> 8));

            for (int j = 0; j < data.Length; j++)
            {
                message.Add(data[j]);
            }

            crc = 0;
            // Index 8 is the first payload byte, so this CRC covers the payload only.
            for (int j = 8; j < message.Count; j++)
            {
                byte b = message.ElementAt(j);
                crc = crc_ccitt_update(crc, b);
            }

            message.Add((byte)crc);
            message.Add((byte)(crc >> 8));
            message.Add(3);

            try
            {
                SerialPort.Write(message.ToArray(), 0, message.Count);
            }
            catch (Exception ex)
            {
                // A write failure, for example on a closed port, is reported with code 3.
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(ex.Message, 3, ex));
            }
        }

        /// <summary>
        /// The same byte step as the VELLENO port. For crc 0 and data 0x01 it returns 0x1189.
        /// </summary>
        public static ushort crc_ccitt_update(ushort crc, byte data)
        {
            data ^= (byte)(crc);
            data ^= (byte)(data << 4);
            return (ushort)(((data << 8) | (byte)(crc >> 8)) ^ (byte)(data >> 4) ^ ((ushort)data << 3));
        }

        /// <summary>
        /// Folding this over bytes from 0 gives their XOR, so 0x0F then 0xF0 gives 0xFF.
        /// </summary>
        public static byte xor_ccitt_update(byte xor, byte data)
        {
            return (byte)(xor ^ data);
        }
    }
}
