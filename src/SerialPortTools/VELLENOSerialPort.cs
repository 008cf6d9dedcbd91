/*
 * Queues bytes read from the serial port and, on a separate thread, scans the queue for VELLENO
 * frames. Each payload that passes validation is raised through VELLENOPacketReceived, and the
 * class can also build and send such frames. Receive handles data-received events: it enqueues
 * every byte, starts the scanner when none is running, and forwards the raw bytes through
 * DataReceived. The scanner is a two-stage state machine held in rx_stage and rx_length between
 * runs. Stage 0 finds a start byte with a valid header CRC, and stage 1 waits for the body and
 * checks its end marker and CRC.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace SerialPortTools
{
    public class VELLENOSerialPort : ImprovedSerialPort
    {
        private Thread PacketSearcherThread = null;

        /// <summary>
        /// State persists across scanner runs. 0 means hunting for a header. 1 means a valid header
        /// sits at the queue front and rx_length payload bytes are awaited.
        /// </summary>
        private ushort rx_stage = 0;
        private ushort rx_length;
        /// <summary>
        /// Shared by the receive thread, which enqueues, and the scanner thread, which peeks and
        /// dequeues. It is created on the first receive.
        /// </summary>
        private ConcurrentQueue<byte> rx_data;

        public event EventHandler<SerialDataEventArgs> VELLENOPacketReceived;
        public override event EventHandler<SerialDataEventArgs> DataReceived;

        public VELLENOSerialPort()
            : base()
        {

        }
        public VELLENOSerialPort(MonitorDevice monitordevice, int baudrate, System.IO.Ports.StopBits stopbits, System.IO.Ports.Parity parity, int databits)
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
                while (SerialPort.BytesToRead > 0)
                {
                    byte b = (byte)SerialPort.ReadByte();
                    rx_data.Enqueue(b);

                    // Starts a scanner when none exists or the previous one has finished.
                    if (!(PacketSearcherThread?.IsAlive) ?? true)
                    {
                        PacketSearcherThread = new Thread(rx_VELLENO_Standard_Search);
                        PacketSearcherThread.Start();
                    }

                    buffer.Add(b);
                    if (buffer.Count > 1000)
                    {
                        DataReceived?.Invoke(this, new SerialDataEventArgs(buffer.ToArray()));
                        buffer.Clear();
                    }
                }

                // Raw bytes go to DataReceived regardless of framing, so subscribers see every
                // byte, including bytes outside valid frames.
                if (DataReceived != null)
                {
                    DataReceived?.Invoke(this, new SerialDataEventArgs(buffer.ToArray()));
                }

                // A scanner that had decided to stop as the last bytes came leaves them queued, so
                // once it has ended a new one looks at them.
                PacketSearcherThread?.Join();
                if (!rx_data.IsEmpty)
                {
                    PacketSearcherThread = new Thread(rx_VELLENO_Standard_Search);
                    PacketSearcherThread.Start();
                }

            }
            catch
            {

            }
        }

        private void rx_VELLENO_Standard_Search()
        {
            bool moredata = true;

            while (moredata)
            {
                // A header is 8 bytes: start byte 2 at offset 0, then seven bytes at offsets 1 to
                // 7, ending with the header CRC.
                if (rx_data.Count > 7)
                {
                    switch (rx_stage)
                    {
                        case 0:
                            while (rx_data.Count > 7 && rx_stage == 0)
                            {
                                // Non-matching bytes are dropped one at a time, so the scan
                                // resynchronises on the next 0x02 after noise or a bad header.
                                if (rx_data.ElementAt(0) == 2)
                                {
                                    ushort crc = 0;

                                    // The CRC runs over offsets 1 to 7, which include the stored
                                    // CRC. A CRC-CCITT run over data followed by its own CRC, low
                                    // byte first, ends at zero, so zero means the header is
                                    // intact.
                                    for (byte j = 1; j < 8; j++)
                                    {
                                        // ElementAt walks the concurrent queue from the front on
                                        // each call, reading a snapshot that later enqueues do not
                                        // disturb.
                                        byte b = rx_data.ElementAt(j);
                                        crc = crc_ccitt_update(crc, b);
                                    }

                                    if (crc == 0)
                                    {
                                        // The payload length is little-endian at offsets 4 and 5.
                                        // Bytes 0x10, 0x01 give 16 + 1*256 = 272.
                                        rx_length = (ushort)(rx_data.ElementAt(4) + rx_data.ElementAt(5) * 256);
                                        // A header announcing zero payload bytes is treated as
                                        // noise and its start byte dropped.
                                        if (rx_length > 0)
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
                                // Waits for 8 header bytes, rx_length payload bytes and 3 trailer
                                // bytes. With rx_length 4 that is 15 bytes, and the end marker 3
                                // must be at index 14.
                                if (rx_data.Count >= rx_length + 8 + 3)
                                {
                                    if (rx_data.ElementAt(rx_length + 8 + 3 - 1) == 3)
                                    {
                                        ushort crc = 0;

                                        // Covers the payload and its two CRC bytes, indices 8 to
                                        // rx_length + 9, so an intact body also ends at zero.
                                        for (int j = 8; j < rx_length + 8 + 3 - 1; j++)
                                        {
                                            byte b = rx_data.ElementAt(j);
                                            crc = crc_ccitt_update(crc, b);
                                        }

                                        if (crc == 0)
                                        {
                                            byte[] buff = new byte[rx_length];
                                            for (ushort j = 0; j < rx_length; j++)
                                            {
                                                buff[j] = rx_data.ElementAt(j + 8);
                                            }

                                            VELLENOPacketReceived?.Invoke(this, new SerialDataEventArgs(buff));

                                            for (int j = 0; j < rx_length + 8 + 3; j++)
                                                rx_data.TryDequeue(out byte _);
                                            rx_stage = 0;
                                        }
                                        else
                                        {
                                            // On a bad body CRC or a missing end marker only the
                                            // start byte is dropped and scanning restarts at stage
                                            // 0. A false header inside data therefore cannot
                                            // swallow a real frame behind it.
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
                                    // Too few bytes so far: the thread exits. The next Receive
                                    // starts a new one, which resumes in stage 1 from the saved
                                    // rx_stage and rx_length.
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
        /// Builds data.Length + 14 bytes: two 0xFF, start 0x02, destination, a zero, flags, length,
        /// header CRC, payload, payload CRC, end 0x03 and a closing 0xFF. Counted from 0x02, the
        /// length sits at offsets 4 and 5 and the payload at offset 8, which matches what the
        /// scanner reads.
        /// </summary>
        public void SendVELLENOPacket(Byte[] data, byte flags, byte destaddress)
        {
            byte[] msg = new byte[data.Length + 14];
            msg[0] = 0xff;
            msg[1] = 0xff;
            msg[2] = 0x02;
            msg[3] = destaddress;
            msg[4] = 0;
            msg[5] = flags;
            // The length is stored low byte first, so a 300-byte payload gives 0x2C, 0x01.
            msg[6] = (byte)data.Length;
            msg[7] = (byte)(data.Length >> 8);

            ushort crc = 0;
            // The header CRC covers indices 3 to 7, from the address through the length. The
            // receiver checks the same bytes plus this CRC.
            for (int j = 3; j < 8; j++)
            {
                byte b = msg[j];
                crc = crc_ccitt_update(crc, b);
            }

            // Stored low byte first, the order that makes the receiver's running CRC end at zero.
            msg[8] = (byte)crc;
            msg[9] = (byte)(crc >> 8);

            data.CopyTo(msg, 10);

            crc = 0;
            // This CRC covers the payload only, starting again from zero.
            for (int j = 0; j < data.Length; j++)
            {
                byte b = data[j];
                crc = crc_ccitt_update(crc, b);
            }

            msg[10 + data.Length] = (byte)crc;
            msg[11 + data.Length] = (byte)(crc >> 8);
            msg[12 + data.Length] = 3;
            msg[13 + data.Length] = 0xff;

            try
            {
                // Any exception from Write is caught and discarded, and the caller gets no
                // indication.
                SerialPort.Write(msg, 0, msg.Length);
            }
            catch
            {

            }
        }

        /// <summary>
        /// One byte step of a reflected CRC-CCITT, starting from 0. For crc 0 and data 0x01, data
        /// becomes 0x01 and then 0x11, and the result is 0x1100 ^ 0x01 ^ 0x88 = 0x1189.
        /// </summary>
        public static ushort crc_ccitt_update(ushort crc, byte data)
        {
            data ^= (byte)(crc);
            data ^= (byte)(data << 4);
            return (ushort)(((data << 8) | (byte)(crc >> 8)) ^ (byte)(data >> 4) ^ ((ushort)data << 3));
        }
    }
}
