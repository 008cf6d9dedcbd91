/*
 * Loads a text hex image into a flash buffer made of 16-byte lines, reads build metadata from the
 * semicolon comment lines near the top of a file, and groups the used lines into contiguous
 * regions. FlashLines holds the byte image and one used flag per line. load_ehex blanks a window
 * of it, writes each "[E]" data line and marks that line used, while load_si reads only the
 * metadata and never touches flash. allocate_regions then turns the used flags into at most eight
 * FlashRegion start/end pairs. Each build_info value has a companion Set flag so callers can tell
 * parsed values from defaults.
 */
using System;
using System.IO;
using System.Windows;

public class eHex
{
	/// <summary>
	/// Succeeds only when the range covers whole lines: Starting must be 16-aligned and Ending must
	/// be the last byte of a line, so 0x0000..0x7FFF passes and 0x0000..0x8000 fails. On success
	/// every covered byte becomes 0xFF and every covered line is marked unused; on failure nothing
	/// is touched.
	/// </summary>
	private static bool blank_flash_buffer(FlashLines fl, UInt32 Starting, UInt32 Ending)
	{
		if ((Starting % 16 == 0) && (((Ending - 15) % 16) == 0) && Starting < Ending && Ending < fl.data.Length)
		{
			for (UInt32 i = Starting; i <= Ending; i++)
			{
				fl.data[i] = 0xff;
				// The flag is cleared once per line, at that line's first byte.
				if (i % 16 == 0) fl.used[i / 16] = false;
			}
			return true;
		}
		return false;
	}

	public class FlashLines
	{
		public byte[] data;
		public bool[] used;
		public FlashLines(UInt32 Size)
		{
			// A size that is not a multiple of 16 leaves both arrays null.
			if (Size % 16 == 0)
			{
				data = new byte[Size];
				used = new bool[Size / 16];
			}
		}
	}

	public class build_info
	{
		private byte product;
		public bool ProductSet;
		private byte client;
		public bool ClientSet;
		public UInt32 End;
		public bool EndSet;
		private byte major;
		public bool MajorSet;
		private byte minor;
		public bool MinorSet;
		private string time;
		public bool TimeSet;
		private string date;
		public bool DateSet;

		public build_info()
		{
			major = 0x0;
			MajorSet = false;
			minor = 0x0;
			MinorSet = false;
			product = 0x0;
			ProductSet = false;
			End = 0x0;
			EndSet = false;
			client = 0x0;
			ClientSet = false;
			date = new string(' ', 11);
			DateSet = false;
			time = new string(' ', 8);
			TimeSet = false;
		}

		public byte Product
		{
			get { return product; }
			set
			{
				product = value;
				ProductSet = true;
			}
		}

		public byte Client
		{
			get { return client; }
			set { client = value; ClientSet = true; }
		}

		public UInt16 Version
		{
			// Major goes in the high byte and minor in the low byte, so Major 2 and Minor 5 give
			// 0x0205.
			get { return (UInt16)( ((UInt16)(major << 8)) + minor); }
		}

		public byte Major
		{
			get { return major; }
			set { major = value; MajorSet = true; }
		}

		public byte Minor
		{
			get { return minor; }
			set { minor = value; MinorSet = true; }
		}

		public string Time
		{
			get { return time; }
			set { time = value; TimeSet = true; }
		}

		public string Date
		{
			get { return date; }
			set { date = value; DateSet = true; }
		}

		public string VerStr
		{
			get { return Major.ToString() + "V" + Minor.ToString(); }
		}

		public string timename {
			// The second Remove works on the already shortened string, so this drops original
			// positions 2 and 5: "12:34:56" becomes "123456".
			get { return (Time.Remove(2, 1).Remove(4, 1)); }
		}

		public string datename {
			get { 
				string d = Date.ToUpper();
				// Expects the "Mmm dd yyyy" layout: the day comes from index 4, the month from
				// index 0 and the year from index 7. A single-digit day is padded with a space,
				// and the next line removes that space.
				d = d.Substring(4, 2) + d.Substring(0, 3) + d.Substring(7, 4);
				if (d[0] == ' ') d = d.Remove(0, 1);
				return d;
			}
		}
	}

	public class SourceInfo
	{
		public bool Valid;
		public string Description;
		public build_info App;
		public build_info PriBoot;
		public build_info SecBoot;

		public SourceInfo()
		{
			Valid = false;
			App = new build_info();
			PriBoot = new build_info();
			SecBoot = new build_info();
			Description = "";
		}
	}

	public class FlashRegion
	{
		/// <summary>
		/// Start is the first used byte address and End is the address just past the region, which
		/// is either the first unused line or the end of the scan.
		/// </summary>
		public UInt32 Start;
		public UInt32 End;
		public bool Allocated;
		public SourceInfo Source;

		public FlashRegion()
		{
			Start = 0;
			End = 0;
			Allocated = false;
			Source = new SourceInfo();
		}
	}

	/// <summary>
	/// Returns null when the blanking range is rejected, on any parse error, or when the App
	/// client, product, major or minor value is missing. Data goes into fl's existing arrays; the
	/// reference itself is not reassigned.
	/// </summary>
	public static SourceInfo load_ehex(string Description, string[] lines, ref FlashLines fl, UInt32 FlashMin, UInt32 FlashMax)
	{
		bool error = false;
		SourceInfo si = new SourceInfo();
		si.Description = Description;

		try
		{
			// Blanking first means any line the file does not supply reads as 0xFF and unused.
			if (!blank_flash_buffer(fl, FlashMin, FlashMax))
			{
				MessageBox.Show("Symetrical Range Error 1", "Update Data Error", MessageBoxButton.OK, MessageBoxImage.Error);
				return null;
			}

			UInt32 adr=0x0 ;
			UInt32 linecounter = 0;
			foreach (string l in lines)
			{
				bool checkit = false;

				if (l.Length > 0)
				{
					// A non-comment line shorter than three characters makes Substring throw, and
					// the outer catch turns that into a load error.
					if (l[0] != ';')
					{
						// Header Line
						if (l.Substring(0, 3) == "[O]") ;
						// End Line
						else if (l.Substring(0, 3) == "[E]") checkit = true;
						// Start Line
						else if (l.Substring(0, 3) == "[L]") ;
						//Error
						else error = true;

						// An "[E]" line holds an 8-digit hex address at index 4, then 16 hex byte
						// pairs starting at index 15 and spaced 3 characters apart (15, 18, … 60).
						// "[O]" and "[L]" lines are accepted and ignored.
						if (checkit && !error)
						{
							try { adr = Convert.ToUInt32(l.Substring(4, 8), 16); }
							catch { error = true; }
						}

						if (checkit && !error)
						{
							// Marks the line that contains adr. An address beyond the used array
							// throws, and the outer catch ends the load.
							fl.used[adr / 16] = true;

							for (UInt16 j = 0; j < 16; j++)
							{
								try
								{
									byte data = Convert.ToByte(l.Substring(15 + j * 3, 2), 16);
									// A bad byte sets error, but the loop still tries the
									// remaining bytes of this line.
									fl.data[adr + j] = data;
								}
								catch { error = true; }
							}
						}
					}
					else if (linecounter++ < 15 && l.Length > 5)
					{
						// A metadata line is ';', optional whitespace, "IDENT:", a tab, then the
						// value, which is cut at '(' or at the next tab. For example,
						// ";\tVER:\t2V5\t(x)" gives ident "VER" and value "2V5", which sets Major
						// 2 and Minor 5.
						string search_line = l.Substring(1, l.Length - 1);
						search_line = search_line.TrimStart(new char[] { ' ', '\t' });

						if (search_line.IndexOf(':') > -1)
						{
							string ident = search_line.Substring(0, search_line.IndexOf(':'));
							search_line = search_line.Remove(0, search_line.IndexOf('\t') + 1);
							if (search_line.IndexOf('(') > -1) search_line = search_line.Substring(0, search_line.IndexOf('('));
							if (search_line.IndexOf('\t') > -1) search_line = search_line.Substring(0, search_line.IndexOf('\t'));

							string ver;
							// Convert.ToByte takes decimal text and throws on non-numeric input or
							// values above 255. Except for ABE, that exception reaches the outer
							// catch and fails the whole load.
							switch (ident)
							{
								case "ACID":
									si.App.Client = Convert.ToByte(search_line);
									break;
								case "APID":
									si.App.Product = Convert.ToByte(search_line);
									break;
								case "VER":
									ver = search_line.Substring(0, search_line.IndexOf('V'));
									si.App.Major = Convert.ToByte(ver);
									ver = search_line.Substring(search_line.IndexOf('V') + 1);
									si.App.Minor = Convert.ToByte(ver);
									break;
								case "ABT":
									si.App.Time = search_line;
									break;
								case "ABD":
									si.App.Date = search_line;
									break;
								case "ABE":
									// ABE is hex, and a bad value only leaves EndSet false instead
									// of aborting the load.
									try { si.App.End = Convert.ToUInt32(search_line, 16); si.App.EndSet = true; }
									catch { si.App.EndSet = false; }
									break;
								case "PBCID":
									si.PriBoot.Client = Convert.ToByte(search_line);
									break;
								case "PBPID":
									si.PriBoot.Product = Convert.ToByte(search_line);
									break;
								case "SBCID":
									si.SecBoot.Client = Convert.ToByte(search_line);
									break;
								case "SBPID":
									si.SecBoot.Product = Convert.ToByte(search_line);
									break;
								case "SVR":
									ver = search_line.Substring(0, search_line.IndexOf('V'));
									si.SecBoot.Major = Convert.ToByte(ver);
									ver = search_line.Substring(search_line.IndexOf('V') + 1);
									si.SecBoot.Minor = Convert.ToByte(ver);
									break;
								case "SBT":
									si.SecBoot.Time = search_line;
									break;
								case "SBD":
									si.SecBoot.Date = search_line;
									break;
								default:
									break;
							}
						}


					}
				}

				// Parsing stops at the first bad line.
				if (error) break;
			}

		}
		catch (Exception e)
		{
			MessageBox.Show(e.Message);
			error = true;
		}

		if (error)
		{
			MessageBox.Show("Load Error", "Update Data Error", MessageBoxButton.OK, MessageBoxImage.Error);
			// Re-blanking discards any partly written image before returning null.
			blank_flash_buffer(fl, FlashMin, FlashMax);
			return null;
		}


		// The boot loader fields are optional; only the four App values decide success.
		if (si.App.ClientSet && si.App.ProductSet && si.App.MajorSet && si.App.MinorSet) return si;
		else return null;

	}

	/// <summary>
	/// Reads at most the first 13 lines of the file, counting every kind of line, and takes
	/// metadata from ';' lines with the same rules as load_ehex, except that ABE is not handled.
	/// Any exception is swallowed, so the partly filled result is returned and never null.
	/// </summary>
	public static SourceInfo load_si(string aFile)
	{

		SourceInfo si = new SourceInfo();
		si.Description = System.IO.Path.GetFileNameWithoutExtension(aFile);
		StreamReader sr = null;

		try
		{
			string l;
			int linecounter = 0;
			sr = new System.IO.StreamReader(aFile);
			while ((l=sr.ReadLine())!=null)
			{
				if (linecounter++ >= 13) break;

				if (l.Length > 0)
				{
					if (l[0] == ';' && l.Length > 5)
					{
						string search_line = l.Substring(1, l.Length - 1);
						search_line = search_line.TrimStart(new char[] { ' ', '\t' });

						if (search_line.IndexOf(':') > -1)
						{
							string ident = search_line.Substring(0, search_line.IndexOf(':'));
							search_line = search_line.Remove(0, search_line.IndexOf('\t') + 1);
							if (search_line.IndexOf('(') > -1) search_line = search_line.Substring(0, search_line.IndexOf('('));
							if (search_line.IndexOf('\t') > -1) search_line = search_line.Substring(0, search_line.IndexOf('\t'));

							string ver;
							switch (ident)
							{
								case "ACID":
									si.App.Client = Convert.ToByte(search_line);
									break;
								case "APID":
									si.App.Product = Convert.ToByte(search_line);
									break;
								case "VER":
									ver = search_line.Substring(0, search_line.IndexOf('V'));
									si.App.Major = Convert.ToByte(ver);
									ver = search_line.Substring(search_line.IndexOf('V') + 1);
									si.App.Minor = Convert.ToByte(ver);
									break;
								case "ABT":
									si.App.Time = search_line;
									break;
								case "ABD":
									si.App.Date = search_line;
									break;
								case "PBCID":
									si.PriBoot.Client = Convert.ToByte(search_line);
									break;
								case "PBPID":
									si.PriBoot.Product = Convert.ToByte(search_line);
									break;
								case "SBCID":
									si.SecBoot.Client = Convert.ToByte(search_line);
									break;
								case "SBPID":
									si.SecBoot.Product = Convert.ToByte(search_line);
									break;
								case "SVR":
									ver = search_line.Substring(0, search_line.IndexOf('V'));
									si.SecBoot.Major = Convert.ToByte(ver);
									ver = search_line.Substring(search_line.IndexOf('V') + 1);
									si.SecBoot.Minor = Convert.ToByte(ver);
									break;
								case "SBT":
									si.SecBoot.Time = search_line;
									break;
								case "SBD":
									si.SecBoot.Date = search_line;
									break;
								default:
									break;
							}
						}
					}
				}
			}

			sr.Close();

		}
		catch { sr?.Close(); }

		return si;
	}

	public static bool allocate_regions(FlashLines fl, FlashRegion[] fr, UInt32 start)
	{
		// Scanning up to 0x80000 needs fl.used to hold at least 0x8000 flags.
		UInt32 end = 0x80000;  // 512k

		return allocate_regions(fl, fr, start, end);

	}

	public static bool allocate_regions(FlashLines fl, FlashRegion[] fr, UInt32 start,UInt32 end)
	{
		bool TooManyRanges = false;
		bool inrange = false;
		int region_count = 0;
		for (UInt32 i = start; i < end; i += 16)
		{
			if (fl.used[i / 16])
			{
				if (!inrange)
				{
					// A ninth run sets the flag and leaves inrange false, so each later run is
					// also refused instead of being written.
					if (region_count > 7) TooManyRanges = true;
					else
					{
						fr[region_count].Start = i;
						inrange = true;
					}
				}
			}
			else
			{
				if (inrange)
				{
					fr[region_count].End = i;
					region_count++;
					inrange = false;
				}
			}
		}
		// A run still open at the end of the scan is closed at end.
		if (inrange) fr[region_count].End = end;

		if (TooManyRanges)
		{
			MessageBox.Show("Update Zones Exceeds Capacity.", "Update Error", MessageBoxButton.OK, MessageBoxImage.Error);
			return false;
		}

		return true;
	}

}
