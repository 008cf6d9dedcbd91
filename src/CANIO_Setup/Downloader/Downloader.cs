/*
 * Programs a device over a serial link from a CANIO XML file. Download checks the file and starts
 * a BackgroundWorker. DownloadWork then reads the XML, may add a speed text item, queries the
 * device, picks a memory range from its bootloader version and checks the product ID. It then
 * erases that range, writes the settings block, the CANLIB block and an optional firmware block in
 * 128-byte packets, and restarts the device. GALLATROPacketReceivedHandler runs on the port's
 * event and writes shared fields that the blocking methods poll in busy loops, each bounded by a
 * System.Timers.Timer. Progress goes through ReportProgress to ProgressChanged, which routes it to
 * the Major or Minor event by bar ID.
 */
using System.Runtime.Remoting.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Windows.Media;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Timers;
using SerialPortTools;


using CANIOData;
using WelroDex;
using XML_Editor;
using System.Reflection;
using CANIO_Setup.CANIOData;
using EHex;
using CANIOSource = CANIO_Setup.CANIOData.CANIOSource;
using System.Windows;
using CANIO_Setup.Flash_Patterns;
using System.Windows.Controls;
using System.Runtime;


namespace CANIO_Setup.Downloader
{
	/// <summary>
	/// Owns one serial port and one worker for its whole life, so only one download can run at a
	/// time; Download enforces this through IsBusy.
	/// </summary>
	class Downloader
	{
		private BackgroundWorker DownloadWorker;
		/// <summary>
		/// Opened by DownloadWork after the optional speed item is added. It is closed on each
		/// failure path and at the end, and also by the RunWorkerCompleted handler when
		/// DownloadWork throws.
		/// </summary>
		private GALLATROSerialPort SerialPort;

		/// <summary>
		/// Set by Download on the caller's thread and read by DownloadWork on the worker thread.
		/// </summary>
		private string CANIOFile;

		/// <summary>
		/// Replaced by the handler when a 0x2E or 0x3E packet arrives. RequestInformationBlocking
		/// sets it to null and waits until it is non-null again.
		/// </summary>
		private Device ConnectedDevice;

		/// <summary>
		/// Set by the handler from the 0x2B packet's version and product bytes;
		/// DeviceRestartBlocking clears it before asking for a restart.
		/// </summary>
		private volatile Firmware StartupDevice;
		private volatile bool DeviceBootStart;
		/// <summary>
		/// Raised by the handler on a 0x2B packet and polled by DeviceRestartBlocking; volatile
		/// because it is written on the port's thread and spun on by the worker thread.
		/// </summary>
		private volatile bool DeviceAppStart;

		private bool ACK;
		/// <summary>
		/// EraseAck (0x38) and EraseProg (0x1F) are written by the handler and polled by
		/// EraseFlashBlocking. EraseProg holds the last reported address, with 0 meaning no
		/// progress yet.
		/// </summary>
		private volatile bool EraseAck;
		private volatile int EraseProg;

		/// <summary>
		/// The erase range, kept in fields because the packet handler needs it to turn an erase
		/// address into a percentage.
		/// </summary>
		private int EraseStart;
		private int EraseEnd;

		/// <summary>
		/// Reference point for the elapsed-millisecond prefix that ReportInformation adds in
		/// verbose mode.
		/// </summary>
		private DateTime StartTime;

		/// <summary>
		/// Calls ImprovedSerialPort on each read instead of caching, so callers see the ports
		/// present at that moment.
		/// </summary>
		public string[] PortNames
		{
			get
			{
				return ImprovedSerialPort.GetPorts();
			}
		}

		public PortInfo[] PortInfos
		{
			get
			{
				return ImprovedSerialPort.GetPortInfos();
			}
		}

		/// <summary>
		/// Turns on extra progress messages and the elapsed-time prefix on every message.
		/// </summary>
		public bool Verbose { get; set; }

		/// <summary>
		/// Minor is the bar with ID 2 and Major the bar with ID 1. Both are raised from
		/// ProgressChanged, and DownloadWork also raises them directly on the worker thread to
		/// reset the bars.
		/// </summary>
		public event EventHandler<ProgressChangedEventArgs> MinorProgressChanged;
		public event EventHandler<ProgressChangedEventArgs> MajorProgressChanged;
		public event EventHandler<PortsChangedArgs> PortsChanged;
		public event EventHandler<DownloadInformationEventArgs> Information;

		/// <summary>
		/// Collects every erase progress address the handler receives.
		/// </summary>
		List<int> debug = new List<int>();

		/// <summary>
		/// Constructor, initializes serial com port and background worker
		/// </summary>
		public Downloader()
		{
			// ReportProgress needs WorkerReportsProgress set to true, otherwise it throws.
			this.DownloadWorker = new BackgroundWorker();
			this.DownloadWorker.DoWork += DownloadWork;
			this.DownloadWorker.ProgressChanged += this.ProgressChanged;
			this.DownloadWorker.WorkerReportsProgress = true;
			// Acts only when DownloadWork threw: it closes the port and reports the exception
			// message. Normal completion needs nothing here because DownloadWork closes the port
			// itself.
			this.DownloadWorker.RunWorkerCompleted += (sender, e) =>
			{
				if (e.Error == null) return;
				this.SerialPort.Close();
				this.ReportInformation("Error: " + e.Error.Message);
			};

			// The link runs at 115200 baud, 8 data bits, no parity and one stop bit.
			this.SerialPort = new GALLATROSerialPort();
			this.SerialPort.BaudRate = 115200;
			this.SerialPort.DataBits = 8;
			this.SerialPort.Parity = Parity.None;
			this.SerialPort.StopBits = StopBits.One;
			this.SerialPort.GALLATROPacketReceived += this.GALLATROPacketReceivedHandler;
			// Forwards port-change notifications unchanged, keeping the port as the sender.
			this.SerialPort.PortsChanged += (sender, e) => {
				this.PortsChanged?.Invoke(sender, e);
			};
			// Serial errors go straight to Information rather than through ReportInformation, so
			// they get no elapsed-time prefix.
			this.SerialPort.ErrorOccurred += (sender, e) =>
			{
                this.Information?.Invoke(sender, new DownloadInformationEventArgs("SerialPortError: " + e.Message + " (" + e.ErrorCode.ToString() + ")"));
            };

			// Gives ConnectedDevice a non-null value before the first download;
			// RequestInformationBlocking resets it to null.
			this.ConnectedDevice = new Device();
		}

		/// <summary>
		/// Starts the xml reading and serial downloading in background thread
		/// </summary>
		/// <param name="COMPort"></param>
		/// <param name="CANIOFile"></param>
		/// <exception cref="ArgumentException"></exception>
		/// <exception cref="Exception"></exception>
		public void Download(string COMPort, string CANIOFile, bool downloadFirmware)
		{
			// The file is checked on the caller's thread, so a missing file throws synchronously
			// before any background work starts.
			if (!File.Exists(CANIOFile))
				throw new ArgumentException("CANIO file does not exist", "CANIOFile");

			// The fields are written only when idle, so a rejected second call cannot change the
			// file or port of a download already running.
			if (DownloadWorker.IsBusy == false)
			{
				this.CANIOFile = CANIOFile;

				this.SerialPort.Port = COMPort;

				this.StartTime = DateTime.Now;

				// The firmware flag travels as the worker argument and is unboxed at the start of
				// DownloadWork.
				this.DownloadWorker.RunWorkerAsync(downloadFirmware);
			}
			else
			{
				throw new Exception("Busy downloading");
			}
		}

		/// <summary>
		/// Cleans up any resources we are using
		/// <para>(SerialPort)</para>
		/// </summary>
		public void Dispose()
		{
			// Only the serial port is disposed; the worker is left as is.
			this.SerialPort.Dispose();
		}

		/// <summary>
		/// Background thread, where CANIO file and serial data are processed
		/// </summary>
		private void DownloadWork(Object sender, DoWorkEventArgs e)
        {
            bool downloadFirmware = (bool)e.Argument;
			// Every exit after the device query ORs a status bit into log and adds it: 2 no info,
			// 128 bootloader unsupported, 4 wrong product, 8 erase, 16 write, 32 restart, 1
			// success. logSimple is added only on success.
			LogInfoSimple logSimple = new LogInfoSimple();
			LogInfoAdvanced log = new LogInfoAdvanced();
			logSimple.STAMP = DateTime.Now;
			log.STAMP = DateTime.Now;

			BackgroundWorker worker = (BackgroundWorker)sender;

			// Device, connection-point and pattern lists are passed as arrays so the reader can
			// resolve references in the file.
			CANIODevice device = XML_Editor.XMLReader.ReadXML(CANIOFile, WelroDex.WelroDex.Devices.ToArray(), CANLib.CANLib.ConnectionPoints.ToArray(), Patterns.PatternList.ToArray());

            #region MPH
            // When the device has a screen, a speed text item at (110, 240) and a
            // VideoOverlayEnable action with static value 1 are added before any blocks are built.
            if (device.GALLATRODevice.Screen != null)
			{
				bool MPHFound = false;
				CANIOScreenTextItem MPH = new CANIOScreenTextItem();
				MPH.DisplayUnitOfMeasure = true;
				MPH.Font = CANIOScreenTextFonts.FiveBySeven;
				MPH.Position = new Coordinate(110, 240);
				CANLib.Filter f = null;
                try
                {
					// Single throws both when no filter has ID 0x41 and when several do; either
					// case ends up as not found.
					f = device.ConnectionPoint.Filters.Single(x => x.ID == 0x41);
					MPHFound = true;
				}
                catch
                {
					MPHFound = false;
                }
				// The source is built even when f is null, but the item is only added when the
				// filter was found.
				MPH.Source = new CANIOSource.CANIOSourceVehicleCAN(f);
				MPH.Text = "MPH";
				MPH.Type = CANIOScreenTextTypes.Value;
				// Written into the screen section of the settings block as 32-bit multiplier and
				// divisor values.
				MPH.Multiplier = 5;
				MPH.Divisor = 8;

                if (MPHFound)
                {
					device.TextItems.Add(MPH);
				}
				else
                {
					// Shown from the worker thread. The return comes before SerialPort.Open, so
					// there is no port to close and no log is added.
					MessageBox.Show("Connection Point doesn't support Speed", "No Speed", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
                }

				CANIOAction action = new CANIOAction();
				action.Operation = CANIOActionOperations.VideoOverlayEnable;
				action.Source = new CANIOSource.CANIOSourceStatic(1);
				device.Actions.Add(action);
				
			}
            #endregion

            #region Connect to Device
            sysinfo d = new sysinfo();


			ReportInformation("Connecting to device...");
			// Raised directly with value 0 to reset both bars before connecting.
			MajorProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0, new ProgressBarState(1)));
			MinorProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0, new ProgressBarState(2)));
            // The port must be open before RequestInformationBlocking sends its query.
            SerialPort.Open();

            if (!this.RequestInformationBlocking())
            {
				worker.ReportProgress(90, new ProgressBarState(1, "Error: No device information recieved"));
				worker.ReportProgress(100, new ProgressBarState(1, "Disconnecting..."));
				this.SerialPort.Close();
				worker.ReportProgress(100, new ProgressBarState(1, "Operation complete"));
				log.STATUS |= 2;
				Logger.AddLog(log);
				return;
            }
            // Only reached when ConnectedDevice was filled by a sysinfo packet.
            log.AddDevice(ConnectedDevice);
            logSimple.AddDevice(ConnectedDevice);

			#endregion


			//Where to put it if bootloader is found
			WelroDex.StoreLocation loc = device.GALLATRODevice.GetLocation(this.ConnectedDevice.PrimaryBootloader.Version);

			// A null location means the bootloader version has no store location in this file's
			// device.
			if (loc == null)
			{

				worker.ReportProgress(90, new ProgressBarState(1, "Error: Bootloader version not supported"));
				worker.ReportProgress(100, new ProgressBarState(1, "Disconnecting..."));
				this.SerialPort.Close();
				worker.ReportProgress(100, new ProgressBarState(1, "Operation complete"));
				log.STATUS |= 128;
				Logger.AddLog(log);
				return;
			}

			// Copied into fields so the packet handler can compute erase percentages during
			// EraseFlashBlocking.
			this.EraseStart = loc.MemoryStoreStart;
			this.EraseEnd = loc.MemoryStoreEnd;

			//Info about Device
			var info = d.get_prod((byte)this.ConnectedDevice.Application.Product.ClientID, (byte)this.ConnectedDevice.Application.Product.ProductID);

			string details = "******************************************************\n";
			details += "Device: " + info.Description + "\n";
			details += "Serial Number: " + ConnectedDevice.SerialNumber + "\n";
			details += "Bootloader: " + this.ConnectedDevice.PrimaryBootloader.Version.ToString() + "\n";
			details += "Application: " + this.ConnectedDevice.Application.Version.ToString() + "\n\n";
			details += "******************************************************";

			worker.ReportProgress(10, new ProgressBarState(1, details));

			//Check if connected device is what is expected
			ushort deviceID = (ushort)this.ConnectedDevice.Application.Product.FullID;
			// A reported ID of 0xE5 is compared as 0xAC, so a file for product 0xAC is accepted by
			// a device reporting either value.
			if (deviceID == 0xE5) deviceID = 0xAC;

			// On mismatch the message names the product the file expects, looked up from the
			// file's product number.
			if (device.GALLATRODevice.ProductNumber != deviceID)
			{
				string deviceDetails = "Error: This programming file requires the ";
				var expectedInfo = new sysinfo().get_prod((sysinfo.prod)device.GALLATRODevice.ProductNumber);
				deviceDetails += expectedInfo.Name + " device";
				worker.ReportProgress(90, new ProgressBarState(1, deviceDetails));
				worker.ReportProgress(100, new ProgressBarState(1, "Disconnecting..."));
				this.SerialPort.Close();
				worker.ReportProgress(100, new ProgressBarState(1, "Operation complete"));
				log.STATUS |= 4;
				Logger.AddLog(log);
				return;
			}

			//Erase memory to be used
			if (Verbose)
				worker.ReportProgress(33, new ProgressBarState(1, "Erasing memory section..." + "0x" + EraseStart.ToString("X8") + " - " + "0x" + this.EraseEnd.ToString("X8")));
			else
				worker.ReportProgress(33, new ProgressBarState(1, "Erasing memory section..."));

			// Status bit 8 on failure. The erase must finish before writing, because
			// SendDataBlocksBlocking writes from EraseStart upward.
			if (!this.EraseFlashBlocking(worker, this.EraseStart, this.EraseEnd, loc.ExternalFlash))
			{
				worker.ReportProgress(90, new ProgressBarState(1, "Error: Erase error"));
				worker.ReportProgress(100, new ProgressBarState(1, "Disconnecting..."));
				this.SerialPort.Close();
				worker.ReportProgress(100, new ProgressBarState(1, "Operation complete"));
				log.STATUS |= 8;
				Logger.AddLog(log);
				return;
			}

			//Compile Data Packet
			List<byte> data = new List<byte>();
			// Blocks are joined in order: settings (ID 0), CANLIB (ID 1) and then the optional
			// firmware (ID 2). The whole list is written contiguously from EraseStart.
			data.AddRange(GetSettingsBlock(device));
			data.AddRange(GetCANLIBBlock(device));

			eHex.SourceInfo info2 = null;
            // Firmware files are searched only in Files\Firmware beside the executing assembly;
            // info2 stays null when that folder is missing or holds no match.
            string appDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Files\\Firmware");
			if (Directory.Exists(appDirectory))
			{
				string[] appFiles = Directory.GetFiles(appDirectory, "*.eHex", SearchOption.TopDirectoryOnly);
				info2 = EHex.Update.getLatest(0, (byte)device.GALLATRODevice.ProductNumber, appFiles);
			}
			

            // Firmware is considered only when the store location allows updates and a candidate
            // file was found.
            if (loc.StoreUpdate && info2 is not null)
            {

				if (EHex.Update.IsAvailable(info2, this.ConnectedDevice.Application.Version) && Verbose)
				{
					// For example, App.Major 2 and App.Minor 5 produce "Firmware update available:
					// 2V5".
					string appUpdateInfo = "Firmware update available: " + info2.App.Major.ToString();
					appUpdateInfo += "V" + info2.App.Minor.ToString();

					worker.ReportProgress(0, new ProgressBarState(2, appUpdateInfo));
				}
                if (!downloadFirmware && Verbose)
                {
					worker.ReportProgress(0, new ProgressBarState(2, "Firmware update disabled"));
				}

				// The block is appended only when a newer file exists and the caller asked for
				// firmware; the out argument replaces info2 with what setup_flash returns.
				if (EHex.Update.IsAvailable(info2, this.ConnectedDevice.Application.Version) && downloadFirmware)
				{
					log.UPGRADEFILENAME = info2.Description;
					data.AddRange(this.CompileBlock(EHex.Update.setup_flash(Path.Combine(appDirectory, info2.Description), out info2), 2));
				}
			}


			// Status bit 16 on failure.
			worker.ReportProgress(66, new ProgressBarState(1, "Downloading to device... "));
			if (!this.SendDataBlocksBlocking(data, worker, this.EraseStart, this.EraseEnd))
			{
				worker.ReportProgress(90, new ProgressBarState(1, "Error: Programming error"));
				worker.ReportProgress(100, new ProgressBarState(1, "Disconnecting..."));
				log.STATUS |= 16;
				Logger.AddLog(log);
				this.SerialPort.Close();
				return;
			}

			// Status bit 32 on failure; success needs the device to announce its application
			// start.
			worker.ReportProgress(66, new ProgressBarState(1, "Restarting... "));
			if (!this.DeviceRestartBlocking())
			{
				worker.ReportProgress(90, new ProgressBarState(1, "Error: Device timed out"));
				worker.ReportProgress(100, new ProgressBarState(1, "Disconnecting..."));
				this.SerialPort.Close();
				log.STATUS |= 32;
				Logger.AddLog(log);
				return;
			}

			worker.ReportProgress(99, new ProgressBarState(1, "Disconnecting..."));
			this.SerialPort.Close();

			worker.ReportProgress(99, new ProgressBarState(1, "Logging..."));
			// Success is the only path that adds both log records.
			log.STATUS |= 1;
			Logger.AddLog(log);
			Logger.AddLog(logSimple);

			worker.ReportProgress(100, new ProgressBarState(1, "Operation complete"));
		}

		/// <summary>
		/// Handles the packets received by serial port
		/// </summary>
		void GALLATROPacketReceivedHandler(object sender, SerialDataEventArgs e)
        {
			// Runs on whatever thread raises GALLATROPacketReceived. A packet shorter than its
			// case expects throws IndexOutOfRangeException, which is caught and reported as plain
			// information.
			try
			{
				// Byte 0 is the packet type.
				switch (e.Data[0])
				{
					//NACK
					case 0x09:
						this.ReportInformation("NACK");
						break;
					//Erase Flash ACK
					case 0x38:
						this.EraseAck = true;
						
						if(Verbose)
							this.ReportInformation("Flash erase ACK received");
						break;
					//Erase Flash Progress
					case 0x1F:
						// Little-endian 32-bit address: bytes 00 10 00 08 give 0x08001000. With
						// range 0x08000000 to 0x0800FFFF this is 0x1000 × 100 / 0x10000 = 6 %
						// after integer division.
						this.EraseProg = e.Data[1] + (e.Data[2] << 8) + (e.Data[3] << 16) + (e.Data[4] << 24);
						int progress = (EraseProg - EraseStart) * 100 / ((EraseEnd + 1) - EraseStart);
						debug.Add(EraseProg);
						if(Verbose)
							this.ReportInformation("Flash erase progress received: " + progress.ToString() + "%");
						break;
					// Layout: bytes 1–2 application version, 3–4 its product, 5–8 primary
					// bootloader version and product, 9–12 little-endian serial number, 13–16
					// secondary bootloader. The raw packet is kept as well.
					case 0x2E:
						Device tempDev = new Device();
						tempDev.sysInfoPacketData = e.Data;
						tempDev.SerialNumber = e.Data[9] + (e.Data[10] << 8) + (e.Data[11] << 16) + (e.Data[12] << 24);
						tempDev.Application = new Firmware(new Version(e.Data[1], e.Data[2]), new ProductInfo(e.Data[4], e.Data[3]));
						tempDev.PrimaryBootloader = new Firmware(new Version(e.Data[5], e.Data[6]), new ProductInfo(e.Data[8], e.Data[7]));
						tempDev.SecondaryBootloader = new Firmware(new Version(e.Data[13], e.Data[14]), new ProductInfo(e.Data[16], e.Data[15]));
						// The device is built fully in a local and assigned in one step, so
						// RequestInformationBlocking never sees a half-filled object when it stops
						// waiting on non-null.
						this.ConnectedDevice = tempDev;
						if(Verbose)
							this.ReportInformation("Boot sysinfo packet received");
						break;
					// Same layout as 0x2E, but the raw packet is not kept.
					case 0x3E:
						Device d2 = new Device();
						d2.SerialNumber = e.Data[9] + (e.Data[10] << 8) + (e.Data[11] << 16) + (e.Data[12] << 24);
						d2.Application = new Firmware(new Version(e.Data[1], e.Data[2]), new ProductInfo(e.Data[4], e.Data[3]));
						d2.PrimaryBootloader = new Firmware(new Version(e.Data[5], e.Data[6]), new ProductInfo(e.Data[8], e.Data[7]));
						d2.SecondaryBootloader = new Firmware(new Version(e.Data[13], e.Data[14]), new ProductInfo(e.Data[16], e.Data[15]));
						this.ConnectedDevice = d2;
						if(Verbose)
							this.ReportInformation("App sysinfo packet received");
						break;
					//App Started Packet
					case 0x2B:
						DeviceAppStart = true;
						Firmware startup = new Firmware();
						startup.Version = new Version(e.Data[1], e.Data[2]);
						startup.Product = new ProductInfo(e.Data[4], e.Data[3]);
						this.StartupDevice = startup;
						if(Verbose)
							this.ReportInformation("Restart packet received");
						break;
					//Bootloader Started
					case 0x2A:
						DeviceBootStart = true;
						if (Verbose)
							this.ReportInformation("Bootloader started");
						break;
					//Unknown Packets (from MPH)
					case 0x31:
						break;
					default:
						if (Verbose)
							this.ReportInformation("Unknown packet received: 0x" + (e.Data[0].ToString("X2")));
						break;
				}
			}
			catch(Exception ex)
            {
				this.ReportInformation(ex.Message);
            }
			

        }

		/// <summary>
		/// Blocking request com port and device for version information, then closes the com port
		/// </summary>
		private bool RequestInformationBlocking()
        {
			// Up to three 0x32 requests, each 500 ms apart. The port stays open afterwards for the
			// following steps.
			int attempts = 3;

			// Starts true so the first request is sent at once.
			var sendRequest = true;

			//init
			this.ConnectedDevice = null;

			//Set up timer for errors
			System.Timers.Timer tmr = new System.Timers.Timer();
			tmr.Enabled = true;
			tmr.Interval = 500;
			// Each tick marks a new request as due and restarts the timer for another 500 ms.
			tmr.Elapsed += (sender, e) =>
			{
				tmr.Stop();
				sendRequest = true;
				tmr.Interval = 500;
				tmr.Start();
				if(Verbose)
					this.ReportInformation("Information timeout");
			};
			tmr.Start();

			// The loop continues while requests remain or one is still outstanding, and stops once
			// a sysinfo packet sets ConnectedDevice. Trace: sends at 0, 500 and 1000 ms, then the
			// 1500 ms tick sets sendRequest with attempts at 0, so it gives up after about 1.5 s.
			while ((attempts > 0 || !System.Threading.Volatile.Read(ref sendRequest)) && this.ConnectedDevice is null)
            {
				if (sendRequest)
				{
					sendRequest = false;
					this.SerialPort.SendGALLATROPacket(new byte[] { 0x32 });
					if(Verbose)
						this.ReportInformation("Request information...");
					attempts--;
				}
			}

			tmr.Stop();
			return this.ConnectedDevice is not null;
		}

		/// <summary>
		/// Generates the settings for the device
		/// </summary>
		private byte[] GetSettingsBlock(CANIODevice device)
		{
			// Layout: 0x07, 16-bit sleep timer, mode ID, flag byte, output records, silent flag,
			// connection point name, then screen, action, source and receive filter sections.
			// Every multi-byte value is little-endian and every count is a single byte.
			List<byte> d = new List<byte>();

			d.Add(0x07);						//Block Type Settings (0x07)
			// For example, 3000 ms is written as B8 0B.
			d.AddRange(new byte[] { (byte)device.SleepTimer, (byte)(device.SleepTimer >> 8) });	//Sleep Timer (ms)
			// 0 when no device mode is set.
			d.Add((byte)(device.GALLATRODeviceMode?.ID ?? 0x00));		//Device Mode Setting
			byte settingsRegister = 0x00;
			settingsRegister |= (byte)((device.isAcknowledgeEnabled) ? 0x01 : 0x00);
			d.Add(settingsRegister);
			d.Add((byte)device.OutputFilters.Count);

			foreach (CANIOOutput o in device.OutputFilters)
			{
				d.Add((byte)o.Output.ID);				//Output ID
				d.Add((byte)(o.Filter?.ID ?? 255));		//Filter ID (255: none, as the page's "-- None --")
				d.Add((byte)o.CANDropOut);				//CAN Drop Out Enable/Disable
				// Amps are scaled by 1000 into 16 bits: 2.5 becomes 2500, written as C4 09.
				int oc = Convert.ToInt32(o.OverCurrent * new decimal(1000));
				d.AddRange(new byte[]{ (byte)oc, (byte)(oc >> 8) });
				// Mode byte 0 means none. 1 means flash pattern: drop-out voltage × 1000, pattern,
				// option and channel IDs (0 when null), then an inverted flag. 2 means frequency:
				// a 32-bit multiplier and a 32-bit divisor.
				if (o.OutputMode == null)												//Output Mode
					d.Add(0x00);
				else if (o.OutputMode is CANIOFlashPatternOutputMode)
                {
					d.Add(0x01);
					// The flash pattern values are read from OutputModes[0].
					int d3 = Convert.ToInt32(((CANIOFlashPatternOutputMode)o.OutputModes[0]).DropOutVoltage * new decimal(1000));
					d.AddRange(new byte[] { (byte)d3, (byte)(d3 >> 8)});

					d.Add((byte)(((CANIOFlashPatternOutputMode)o.OutputModes[0]).FlashPattern?.ID ?? 0));
					d.Add((byte)(((CANIOFlashPatternOutputMode)o.OutputModes[0]).FlashPatternOption?.ID ?? 0));
					d.Add((byte)(((CANIOFlashPatternOutputMode)o.OutputModes[0]).FlashPatternChannel?.ID ?? 0));
					byte FlashRegister = 0x00;
					FlashRegister |= (byte)((((CANIOFlashPatternOutputMode)o.OutputModes[0]).isInverted) ? 0x01 : 0x00);
					d.Add(FlashRegister);
                }
				else if (o.OutputMode is CANIOFrequencyOutputMode)
                {
					// The frequency values are read from OutputModes[1].
					d.Add(0x02);
					uint multi = (((CANIOFrequencyOutputMode)o.OutputModes[1]).Muliplier);
					uint divisor = (((CANIOFrequencyOutputMode)o.OutputModes[1]).Divisor);
					
					d.AddRange(new byte[] { (byte)multi, (byte)(multi >> 8), (byte)(multi >> 16), (byte)(multi >> 24)});
					d.AddRange(new byte[] { (byte)divisor, (byte)(divisor >> 8), (byte)(divisor >> 16), (byte)(divisor >> 24) });
				}
				// Both times close every output record, whatever its mode.
				d.AddRange(new byte[] { (byte)o.CANDropOutTime, (byte)(o.CANDropOutTime >> 8) });				//CAN Drop out time (2 bytes)
				d.AddRange(new byte[] { (byte)o.DelayOffTime, (byte)(o.DelayOffTime >> 8) }); 					//Delay Off Time (2 bytes)
			}

			byte silentRegister = 0x00;
			silentRegister |= (byte)((device.CANSilentEnable) ? 0x01 : 0x00);
			d.Add(silentRegister);
			// The name is written as a length byte followed by its ASCII bytes; Encoding.ASCII
			// turns characters outside ASCII into '?', one byte each.
			d.Add((byte)device.ConnectionPoint.Name.Length);
			d.AddRange(System.Text.Encoding.ASCII.GetBytes(device.ConnectionPoint.Name));
			
			// There are two source tables. scrnFilters serves BinaryEnum text items and all
			// actions; scrnRules serves other text items. Each item stores an index into its
			// table, and equal input or filter sources share an entry.
			List<ISource> scrnFilters = new List<ISource>();
			List<ISource> scrnRules = new List<ISource>();

			List<byte> screen = new List<byte>();
			// Each text item is written as X, Y, option flags, font, label length, label, type,
			// 32-bit multiplier, 32-bit divisor and source index.
			screen.Add((byte)device.TextItems.Count);
			foreach (CANIOScreenTextItem sti in device.TextItems)
			{
				screen.AddRange(new byte[] { (byte)sti.Position.X, (byte)(sti.Position.X >> 8) });							//Pixel X
				screen.AddRange(new byte[] { (byte)sti.Position.Y, (byte)(sti.Position.Y >> 8) });							//Pixel Y
				byte ScreenTextOpts = 0x00;
				ScreenTextOpts |= (byte)((sti.DisplayUnitOfMeasure) ? 0x01 : 0x00);
				screen.Add(ScreenTextOpts);																						//Draw units
				screen.Add((byte)sti.Font.ID);																					//Font
				screen.Add((byte)sti.Text.Length);																				//Label Length
				screen.AddRange(System.Text.Encoding.ASCII.GetBytes(sti.Text));													//Label Text
				screen.Add((byte)sti.Type.ID);																					//Screen text ID (speed, rpm, number, etc)
				screen.AddRange(new byte[] { (byte)sti.Multiplier, (byte)(sti.Multiplier >> 8), (byte)(sti.Multiplier >> 16), (byte)(sti.Multiplier >> 24) });							//Multiplier
				screen.AddRange(new byte[] { (byte)sti.Divisor, (byte)(sti.Divisor >> 8), (byte)(sti.Divisor >> 16), (byte)(sti.Divisor >> 24) });									//Divisor
				List<ISource> l;
				ISource src = sti.Source;
				if (sti.Type == CANIOScreenTextTypes.BinaryEnum)
					l = scrnFilters;
				else
					l = scrnRules;
				switch (sti.Source.SourceID)
				{
					case 0x00:																						//Input Source
						var t1 = sti.Source as CANIOSource.CANIOSourceInputs;
						// If no earlier source matches, Single throws and the new source is added.
						// Example: the first item on filter F gets index 0, and a second item on F
						// finds that entry and also gets index 0.
						try { src = l.Where(x => x.SourceID == 0x00).Single(x => (x as CANIOSource.CANIOSourceInputs).Input == t1.Input); }
						catch { l.Add(sti.Source); }
						break;
					case 0x01:																						//Filter Source
						var t2 = sti.Source as CANIOSource.CANIOSourceVehicleCAN;
						try { src = l.Where(x => x.SourceID == 0x01).Single(x => (x as CANIOSource.CANIOSourceVehicleCAN).Filter == t2.Filter); }
						catch { l.Add(sti.Source); }
						break;
                    case 0x02:
						l.Add(sti.Source);
						break;
				}
				
				// A source ID outside 0–2 is never added, so IndexOf returns -1 and 0xFF is
				// written.
				screen.Add((byte)l.IndexOf(src));
			}
			d.AddRange(screen);

			List<byte> actions = new List<byte>();
			actions.Add((byte)device.Actions.Count);
			// Actions use the same matching as text items, but always against scrnFilters, so an
			// action can share an entry with a BinaryEnum text item.
			foreach (CANIOAction a in device.Actions)
			{
				actions.Add((byte)a.Operation.ID);
				ISource src = a.Source;
				switch (a.Source.SourceID)
				{
					case 0x00:																						//Input Source
						var t1 = a.Source as CANIOSource.CANIOSourceInputs;
						try { src = scrnFilters.Where(x => x.SourceID == 0x00).Single(x => (x as CANIOSource.CANIOSourceInputs).Input == t1.Input); }
						catch { scrnFilters.Add(a.Source); }
						break;
					case 0x01:																						//Filter Source
						var t2 = a.Source as CANIOSource.CANIOSourceVehicleCAN;
						try { src = scrnFilters.Where(x => x.SourceID == 0x01).Single(x => (x as CANIOSource.CANIOSourceVehicleCAN).Filter == t2.Filter); }
						catch { scrnFilters.Add(a.Source); }
						break;
					case 0x02:
						scrnFilters.Add(a.Source);
						break;
				}
				actions.Add((byte)scrnFilters.IndexOf(src));
			}
			d.AddRange(actions);

			// The distinct CAN filters used by any source; a filter's index in this list is what
			// the source records refer to.
			List<CANLib.Filter> receiveFilters = new List<CANLib.Filter>();
			List<byte> outputSources = new List<byte>();
			// The count covers both tables. Each record is source ID, table (0 or 1), index within
			// that table, and one byte: input ID, receive filter index, or static value.
			outputSources.Add((byte)(scrnFilters.Count + scrnRules.Count));
			foreach (ISource s in scrnFilters)
            {
				outputSources.Add((byte)s.SourceID);
				outputSources.Add((byte)0);								//Screen Filters (0), Screen Rules (1)
				outputSources.Add((byte)scrnFilters.IndexOf(s));		//ID of screen source
				if (s.SourceID == 0)
                {
					outputSources.Add((byte)(s as CANIOSource.CANIOSourceInputs).Input.ID);
                }
				else if (s.SourceID == 1)
                {
					var s1 = s as CANIOSource.CANIOSourceVehicleCAN;
					// The filter is added the first time it is seen; later sources with the same
					// filter reuse its index.
					try { var x1 = receiveFilters.Single(x => x == s1.Filter); }
					catch { receiveFilters.Add(s1.Filter); }
					outputSources.Add((byte)receiveFilters.IndexOf(s1.Filter));
                }
				else if (s.SourceID == 2)
				{
					var s2 = s as CANIOSource.CANIOSourceStatic;
					outputSources.Add((byte)s2.Value);
				}
			}

            foreach (ISource s in scrnRules)
            {
				outputSources.Add((byte)s.SourceID);
				outputSources.Add((byte)1);                     //Screen Filters (0), Screen Rules (1)
				outputSources.Add((byte)scrnRules.IndexOf(s));      //ID of screen source
				if (s.SourceID == 0)
				{
					outputSources.Add((byte)(s as CANIOSource.CANIOSourceInputs).Input.ID);
				}
				else if (s.SourceID == 1)
				{
					var s1 = s as CANIOSource.CANIOSourceVehicleCAN;
					try { var x1 = receiveFilters.Single(x => x == s1.Filter); }
					catch { receiveFilters.Add(s1.Filter); }
					outputSources.Add((byte)receiveFilters.IndexOf(s1.Filter));
				}
				else if (s.SourceID == 2)
				{
					var s2 = s as CANIOSource.CANIOSourceStatic;
					outputSources.Add((byte)s2.Value);
				}
			}
			d.AddRange(outputSources);

			// Each receive filter is written as its ID followed by its index in receiveFilters.
			List<byte> inputFilters = new List<byte>();
			inputFilters.Add((byte)(receiveFilters.Count));
			foreach (CANLib.Filter f in receiveFilters)
			{
				inputFilters.Add((byte)f.ID);
				inputFilters.Add((byte)(receiveFilters.IndexOf(f)));
			}
			d.AddRange(inputFilters);

			return this.CompileBlock(d.ToArray(), 0x00);
		}
		
		private byte[] GetCANLIBBlock(CANIODevice device)
        {
			// The connection point holds its binary as Base64. Invalid text makes FromBase64String
			// throw FormatException, which ends the work and reaches the RunWorkerCompleted
			// handler.
			byte[] d = Convert.FromBase64String(device.ConnectionPoint.Binary);
			return this.CompileBlock(d, 0x01);
        }
		
		private byte[] GetUpdateBlock(CANIODevice device)
        {
			// This searches Files, not Files\Firmware, and returns null when the folder or a
			// matching file is missing.
			string appDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Files");
            if (Directory.Exists(appDirectory))
            {
				string[] appFiles = Directory.GetFiles(appDirectory, "*.eHex", SearchOption.TopDirectoryOnly);
				eHex.SourceInfo info = EHex.Update.getLatest(0, (byte)device.GALLATRODevice.ProductNumber, appFiles);
				if (info is not null)
					return CompileBlock(EHex.Update.setup_flash(Path.Combine(appDirectory, info.Description), out info), 2);
			}
			return null;
        }

		/// <summary>
		/// Final layout: 0x02, two ID bytes, 24-bit length, an XOR byte over bytes 1–5, the data, a
		/// 16-bit CRC and 0x03.
		/// </summary>
		private byte[] CompileBlock(byte[] Data, int ID)
        {
			List<byte> block = new List<byte>();

			block.Add(0x02);                                //Start
			block.AddRange(new byte[] { (byte)ID, (byte)(ID << 8) });                     //ID
			block.AddRange(Data);

			ushort CRC = new ushort();
			// Starting at index 3 limits the CRC, which begins at 0, to the data bytes, since the
			// length and XOR are not inserted yet.
			for (int i = 3; i < block.Count; i++)
			{
				CRC = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(CRC, block[i]);
			}
			block.AddRange(new byte[] { (byte)CRC, (byte)(CRC >> 8) });

			block.Add(0x03);                                //End

			// The length counts the whole final block, including the 3 length bytes and the XOR
			// byte inserted after this point. Example: 10 data bytes give 1+2+10+2+1 = 16 bytes,
			// so length is 20, which is the returned size.
			int length = block.Count;
			length += 3 + 1; //adjust for ID and Length

			// Inserted before the XOR is computed, so indexes 3–5 already hold the length when
			// they are folded in.
			block.InsertRange(3, new byte[] { (byte)length, (byte)(length >> 8), (byte)(length >> 16) });

			byte XOR = new byte();
			// Folds the ID and length bytes, starting from 0, and places the result at index 6,
			// just before the data.
			for (int i = 1; i <= 5; i++)
			{
				XOR = GALLATROSerialPort.xor_ccitt_update(XOR, block[i]);
			}
			block.Insert(6, XOR);
			return block.ToArray();
		}

		/// <summary>
		/// Sends the array of bytes where data sent = flashStart address + index of byte (first address = start, next address = start + 1, etc)
		/// </summary>
		/// <param name="data"></param>
		/// <param name="worker"></param>
		/// <param name="FlashStart"></param>
		/// <param name="FlashEnd"></param>
		/// <returns>If operation completed successfully</returns>
		private bool SendDataBlocksBlocking(List<byte> data, BackgroundWorker worker, int FlashStart, int FlashEnd)
		{
			//init
			int ACKAddress = -1; //Use an intentionally invalid address

			//event to read in acks
			EventHandler<SerialDataEventArgs> s = (sender, e) =>
			{
				// Only 0x31 packets are read: bytes 2–5 are the little-endian address the device
				// acknowledges.
				try
				{
					if (e.Data[0] == 0x31)
					{
						ACKAddress = e.Data[2] + (e.Data[3] << 8) + (e.Data[4] << 16) + (e.Data[5] << 24);
						if(Verbose)
							this.ReportInformation("Flash write ACK received: 0x" + ACKAddress.ToString("X2"));
					}
				}
				catch(Exception ex)
                {
					this.ReportInformation(ex.Message);
                }
			};
			// Subscribed for this call only and removed on both return paths.
			this.SerialPort.GALLATROPacketReceived += s;

			//Set up timer for errors
			bool Timeout = false;
			// AutoReset is false, so each Start gives a single 250 ms timeout that sets Timeout.
			System.Timers.Timer tmr = new System.Timers.Timer();
			tmr.AutoReset = false;
			tmr.Elapsed += (sndr, ee) =>
			{
				Timeout = true;
			};

			//Send data
			int dataSize = data.Count;
			int byteToSend = 0;

			worker.ReportProgress(ProgVal(dataSize, byteToSend), new ProgressBarState(2));

			while (byteToSend < dataSize)
			{
				//Determine number of data bytes
				int block = 128;

				//Contruct packet
				int addr = FlashStart + byteToSend;

				//Data
				List<byte> packet = new List<byte>();
				// Each packet is 0x30, 0x01, the 32-bit address, the 32-bit count (always 128) and
				// 128 data bytes. The address is FlashStart plus the offset, so data lands
				// contiguously.
				packet.Add(0x30);                                       //Flash Data			
				packet.Add(0x01);                                       //Operation

				packet.AddRange(new byte[]{	                                        //Start
					(byte)addr,
					(byte)(addr >> 8),
					(byte)(addr >> 16),
					(byte)(addr >> 24)});

				packet.AddRange(new byte[]{	                                        //Number of bytes to write
					(byte)(block),
					(byte)(block >> 8),
					(byte)(block >> 16),
					(byte)(block >> 24)});

				// A short final chunk is padded to 128 bytes with random values from 0 to 254.
				// Example: 300 bytes give chunks at 0, 128 and 256; the last holds 44 bytes plus
				// 84 padding bytes.
				if (dataSize - byteToSend < block)
				{
					packet.AddRange(data.GetRange(byteToSend, dataSize - byteToSend));	//Data to send
					int p = 128 + byteToSend - dataSize;
					var rnd = new Random();
					for (int i = 0; i < p; i++)
						packet.Add((byte)rnd.Next(0, 0xFF));
				}
				else
					packet.AddRange(data.GetRange(byteToSend, block));

				//Send to device
				int attempts = 3;
				// Each chunk is sent at most three times and succeeds as soon as the device
				// acknowledges this chunk's address.
				while (attempts > 0 && ACKAddress != addr)
				{
					this.SerialPort.SendGALLATROPacket(packet.ToArray());
					attempts--;
					if(Verbose)
						this.ReportInformation("Write flash block: 0x" + addr.ToString("X2"));
					//Wait for ack and manage timeout
					Timeout = false;
					tmr.Interval = 250;
					tmr.Start();
					while (System.Threading.Volatile.Read(ref ACKAddress) != addr && !System.Threading.Volatile.Read(ref Timeout)) ;
					if(Verbose && ACKAddress != addr)
						this.ReportInformation("Write flash timeout (lastACK: 0x" + addr.ToString("X4") + ")");
				}

				//If ACK for correct packet received, increment byteToSend
				if (ACKAddress == addr)
				{
					byteToSend += block;
					worker.ReportProgress(ProgVal(dataSize, byteToSend), new ProgressBarState(2));
					continue;
				}
				else
				{
					this.SerialPort.GALLATROPacketReceived -= s;
					return false;
				}
			}


			this.SerialPort.GALLATROPacketReceived -= s;
			return true;
		}

		private int ProgVal(int total, int complete)
		{
			
			// Rounded percentage: 256 of 300 gives 85.33, reported as 85.
			return Convert.ToInt32(((double)complete / (double)total) * 100);
		}

		/// <summary>
		/// Sends request to device to erase entire memory, then monitors the erase progress and updates the progress bar
		/// </summary>
		private bool EraseFlashBlocking(BackgroundWorker worker, int FlashStart, int FlashEnd, bool ExternalFlash)
		{
			//init
			int _lastEraseProg = 0;

			//WAIT for erase flash ack
			int attempts = 3; //attempts to erase
			// Cleared so a result from an earlier erase cannot end the wait early.
			this.EraseAck = false;
			this.EraseProg = 0;
			bool send = true;

			//Set up timer for errors
			System.Timers.Timer tmr1 = new System.Timers.Timer();
			// Every 5 s the tick marks a new erase request as due; the request carries FlashStart
			// and FlashEnd as little-endian 32-bit values.
			tmr1.Interval = 5000;
			tmr1.Elapsed += (sender, e) =>
			{
				send = true;
				if(Verbose)
					this.ReportInformation("Flash erase timeout");
			};
			// The wait loop sends at most three requests and stops when either an erase ACK or a
			// first progress address arrives.
			tmr1.Enabled = true;
			tmr1.Start(); //timed re-request for erase flash ack

			//wait loop
			while ((attempts > 0 || !System.Threading.Volatile.Read(ref send)) && !this.EraseAck && this.EraseProg == 0)
			{
				if (send)
				{
					send = false;
					tmr1.Stop();
					this.SerialPort.SendGALLATROPacket(new byte[] { 0x37, (byte)FlashStart, (byte)(FlashStart >> 8), (byte)(FlashStart >> 16), (byte)(FlashStart >> 24), (byte)FlashEnd, (byte)(FlashEnd >> 8), (byte)(FlashEnd >> 16), (byte)(FlashEnd >> 24) }); //erase flash packet
					if(Verbose)
						this.ReportInformation("Requesting flash erase");
					attempts--;
					tmr1.Interval = 5000;
					tmr1.Start();
				}
			}
			tmr1.Stop();

			// An ACK means the erase is done; the minor bar is filled and drawn red.
			if (this.EraseAck)//if erase successful, return true
			{
				worker.ReportProgress(100, new ProgressBarState(2, Brushes.Red));
				return true;
			}
			// After three unanswered requests with no progress either, the erase fails. Any
			// progress value moves on to the tracking phase below.
			if (attempts == 0 && this.EraseProg == 0) //if not successful, return false
				return false;

			//Track Progress if serial ack not received (GALLATRO 3800)
			int totalMemory = FlashEnd + 1 - FlashStart;
			this.ACK = false;
			bool isError = false;

			//Set up timer for errors and Progress
			System.Timers.Timer tmr2 = new System.Timers.Timer();
			tmr2.Interval = 500;
			tmr2.Elapsed += (sender, e) =>
			{
				worker.ReportProgress(100, new ProgressBarState(2, "Error: Erase device timed out", Brushes.Red));
				isError = true;
				return;
			};
			tmr2.Enabled = true;
			tmr2.Start();

			//Wait loop
			while (!EraseAck && !System.Threading.Volatile.Read(ref isError))
			{
				// Example: FlashStart 0x08000000, size 0x10000 and progress 0x08008000 give 0.5,
				// so 50 % is reported.
				if (this.EraseProg != _lastEraseProg)
				{ //If new data is avaliable
					tmr2.Stop();
					double p = (double)(this.EraseProg - (double)FlashStart) / (double)totalMemory;
					worker.ReportProgress((int)(p * 100), new ProgressBarState(2, Brushes.Red));
					_lastEraseProg = this.EraseProg;
					tmr2.Interval = 500;
					tmr2.Start();
				}
			}
			tmr2.Stop();

			// Success only if the loop ended through EraseAck rather than the timeout.
			return !isError;
		}
		
		/// <summary>
		/// Update active device progress bars.
		/// </summary>
		private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
			// BackgroundWorker raises this through the SynchronizationContext captured at
			// RunWorkerAsync, so with a UI caller it runs on the UI thread. States with other bar
			// IDs only produce their message.
			var v = (e.UserState as ProgressBarState);
			if(v is not null)
            {
				if (v.BarID == 2)
				{
					MinorProgressChanged?.Invoke(sender, e);
				}
				else if(v.BarID == 1)
				{
					MajorProgressChanged?.Invoke(sender, e);
				}

				this.ReportInformation(v.Details);
			}
		}

		/// <summary>
		/// Asks device to restart and blocks until device returns information
		/// </summary>
		private bool DeviceRestartBlocking()
		{
			//init
			this.StartupDevice = null;
			// Cleared so only a 0x2B packet arriving after this request counts.
			this.DeviceAppStart = false;

			//request restart
			this.SerialPort.SendGALLATROPacket(new byte[] { 0x2B });
			// The same restart packet is sent three times in a row without waiting for any reply.
			this.SerialPort.SendGALLATROPacket(new byte[] { 0x2B });
			this.SerialPort.SendGALLATROPacket(new byte[] { 0x2B });
			if(Verbose)
				this.ReportInformation("Requesting restart...");

			//Setup timer and event to handle connection errors
			bool timeout = false;
			System.Timers.Timer tmr = new System.Timers.Timer();
			tmr.Enabled = true;
			// The wait allows up to 10 s for the device to announce its application start.
			tmr.Interval = 10000;
			tmr.Elapsed += (sender, e) => {
				tmr.Stop();
				timeout = true;
				if(Verbose)
					this.ReportInformation("Restart timeout.");
			};
			tmr.Start();

			//block while waiting for data;
			while (!this.DeviceAppStart && !System.Threading.Volatile.Read(ref timeout)) ;
			// The result depends only on DeviceAppStart, so a late announcement after the timeout
			// still counts if it lands before this read.
			tmr.Stop();
			return this.DeviceAppStart;
		}

		/// <summary>
		/// Allow simple report of any informational messages to be reported by this class, and potentially displayed depending on event subscriber
		/// </summary>
		private void ReportInformation(string info)
        {
            // Null and empty messages are dropped, so states without details only move the bars.
            if (info == null || info == "")
				return;

            string msg = info;
			// The prefix is whole elapsed milliseconds: 1234.7 ms gives "1235 - " before the
			// message.
			if(Verbose)
				msg = (DateTime.Now - this.StartTime).TotalMilliseconds.ToString("#") + " - " + msg;

			this.Information?.Invoke(this, new DownloadInformationEventArgs(msg));
        }
	}
}
