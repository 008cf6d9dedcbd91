/*
 * Rebuilds a CANIODevice from a saved XML configuration. It first reads the Version attribute of
 * the CANIO element, then hands the whole file to the reader written for that format revision.
 * Each revision reader streams the file forward with XmlReader and matches element names. It
 * resolves stored IDs against the Devices, Points and Patterns arrays passed in, so the device,
 * connection point, filters, outputs, patterns, options and channels in the result are objects
 * from those collections. From revision 1.1 on, FLASHPATTERN and FREQUENCY elements apply to the
 * most recent OUTPUT element, so element order in the file matters. An unknown revision yields
 * null, and IDs missing from the catalogues mostly surface as exceptions from Single.
 */
namespace XML_Editor
{
    using System;
    using System.Linq;
    using System.Xml;

    using CANIO_Setup.Flash_Patterns;

    using CANIOData;

    using CANLib;

    using WelroDex;

    /// <summary>
    /// Holds only static methods and no fields, so nothing is kept between loads. ReadXML is the
    /// entry point. The per-revision methods are public too, but each one assumes the file was
    /// written in its own revision's layout.
    /// </summary>
    class XMLReader
    {
        /// <summary>
        /// Opens the file once, only to get the Version of the first CANIO element. It scales that
        /// value by ten, truncates it, and dispatches to the matching revision reader, which
        /// reopens the file from the start. Example: Version "1.4" gives 1.4 × 10 = 14 and
        /// ReadXML1V4, and "1.45" gives 14.5, which also truncates to 14. A missing Version
        /// converts to 0 and, like any value outside 10 to 17, makes the method return null. Text
        /// that is not a number makes Convert.ToDecimal throw FormatException.
        /// </summary>
        public static CANIODevice ReadXML(string location, GALLATRO_Device[] Devices, ConnectionPoint[] Points, Pattern[] Patterns)
        {
            // Stays 0 when the file has no CANIO element, which leads to the null return below.
            int revision = 0;
            // The using block closes the file before the revision reader opens it again, so the
            // file is never open twice at the same time.
            using (XmlReader reader = XmlReader.Create(location))
            {
                while (reader.Read())
                {
                    // IsStartElement is true for both opening and self-closing tags, so attributes
                    // on an empty element such as <CANIO Version="1.7"/> are still read.
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "CANIO")
                        {
                            // InvariantCulture makes the period the decimal separator on every
                            // machine, so "1.3" reads as 1.3 even where the user's culture writes
                            // decimals with a comma.
                            revision = (int)(Convert.ToDecimal(reader.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture) * 10);
                            // Stops at the first CANIO element; later CANIO elements and
                            // everything after this point are never examined by this method.
                            break;
                        }

                    }
                }

            }

            // Each case maps a scaled revision to the reader that knows which elements and
            // attributes that revision writes. Supporting a new revision means adding a case here
            // together with a reader for it.
            switch (revision)
            {
                case 10:
                    return ReadXML1V0(location,Devices,Points,Patterns);

                case 11:
                    return ReadXML1V1(location, Devices, Points, Patterns);

                case 12:
                    return ReadXML1V2(location, Devices, Points, Patterns);

                case 13:
                    return ReadXML1V3(location, Devices, Points, Patterns);

                case 14:
                    return ReadXML1V4(location, Devices, Points, Patterns);

                case 15:
                    return ReadXML1V5(location, Devices, Points, Patterns);
                case 16:
                    return ReadXML1V6(location, Devices, Points, Patterns);
                case 17:
                    return ReadXML1V7(location, Devices, Points, Patterns);


            }
            // Reached for revision 0 or for any value without a case. Callers get null rather than
            // an exception and must test for it before using the result.
            return null;
        }

        /// <summary>
        /// Reads revision 1.0 files. In these files every flash pattern setting sits on the OUTPUT
        /// element itself, and there is no output mode, frequency, drop-out time or acknowledge
        /// setting. The file is streamed once, each element updates the same CANIODevice as it is
        /// met, and that device is returned when the reader reaches the end.
        /// </summary>
        public static CANIODevice ReadXML1V0(string location, GALLATRO_Device[] Devices, ConnectionPoint[] Points, Pattern[] Patterns)
        {
            // The single object that every branch below fills in; it is built up element by
            // element rather than all at once.
            CANIOData.CANIODevice newDevice = new CANIODevice();
            using (XmlReader reader = XmlReader.Create(location))
            {
                // Read walks every node in document order, so elements nested at any depth are
                // handled as long as their names match.
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "CANIO")
                        {
                            // Read again here for symmetry with the dispatcher; the device's
                            // contents do not depend on it in this method.
                            int revision = (int)(Convert.ToDecimal(reader.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture) * 10);
                            // Convert.ToInt32 turns a missing SleepTime into 0, and throws
                            // FormatException for text that is not an integer, which ends the
                            // whole load.
                            newDevice.SleepTimer = Convert.ToInt32(reader.GetAttribute("SleepTime"));


                        }
                        if (reader.Name == "DEVICE")
                        {

                            // A missing PROD converts to 0 and is then looked up like any other
                            // product number.
                            int product = Convert.ToInt32(reader.GetAttribute("PROD"));
                            int channel = Convert.ToInt32(reader.GetAttribute("CHANNEL"));
                            // Any failure of the lookup is rethrown as one generic message,
                            // without the original exception attached as an inner exception.
                            try
                            {
                                // Single throws when no catalogue device has this product number,
                                // and also when more than one has it, so product numbers in
                                // Devices must be unique.
                                newDevice.GALLATRODevice = Devices.Single(x => x.ProductNumber == product);
                            }
                            catch
                            {
                                throw new Exception("This device is not supported");
                            }
                            // Clears the selection flag on every mode of the catalogue device. The
                            // mode objects are shared with the Devices array the caller passed, so
                            // this change is visible wherever that array is used.
                            foreach (GALLATRODeviceMode mod in newDevice.GALLATRODevice.Modes)
                            {
                                mod.isSelected = false;
                            }
                            // Revision 1.0 files store no mode, so mode ID 0 is chosen.
                            // SingleOrDefault leaves GALLATRODeviceMode null when the device has no
                            // mode 0, and the chosen mode is not flagged as selected, so every
                            // mode keeps isSelected false.
                            newDevice.GALLATRODeviceMode = newDevice.GALLATRODevice.Modes.SingleOrDefault(x => x.ID == 0);
                        }
                        if (reader.Name == "OUTPUT")
                        {
                            // The output ID picks one of the outputs of the device chosen by the
                            // DEVICE element, so DEVICE has to come earlier in the file.
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));
                            int filter_id = Convert.ToInt32(reader.GetAttribute("FILT"));
                            int candropout = Convert.ToInt32(reader.GetAttribute("DROPOUTCAN"));
                            // The stored integer is divided by 1000, so "12500" becomes 12.5 and
                            // "800" becomes 0.8; a missing attribute gives 0. The cast to decimal
                            // keeps the fraction exact instead of rounding.
                            decimal DropOut = ((decimal)Convert.ToInt32(reader.GetAttribute("DROPOUTVOLTAGE"))) / 1000;
                            // Uses the same thousandths scaling: OVERCURRENT "2500" gives 2.5.
                            decimal outcurrent = ((decimal)Convert.ToInt32(reader.GetAttribute("OVERCURRENT"))) / 1000;
                            CANIOOutput filtermode = new CANIOOutput();
                            // Resolves the filter within the connection point already assigned, so
                            // a CONPOINT element must come before any OUTPUT element. In this
                            // revision a filter ID missing from that point throws; it does not
                            // leave Filter null.
                            filtermode.Filter = newDevice.ConnectionPoint.Filters.Single(x => x.ID == filter_id);
                            filtermode.Output = newDevice.GALLATRODevice.Outputs.Single(x => x.ID == ID);
                            // The integer is cast to the enum without a range check, so an unknown
                            // number is kept as an unnamed CANDropOutAction value.
                            filtermode.CANDropOut = (CANDropOutAction)candropout;
                            ((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).DropOutVoltage = DropOut;
                            filtermode.OverCurrent = outcurrent;

                            // set the flash pattern settings
                            string patternstring = reader.GetAttribute("PATTERN");
                            int pattern = 0;
                            // A PATTERN that is missing or not an integer clears the flash
                            // pattern. An integer must match exactly one entry in Patterns, or
                            // Single throws. All flash settings here go into the first entry of
                            // OutputModes, which the casts require to be the flash-pattern mode.
                            if (int.TryParse(patternstring, out pattern))
                            {
                                ((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).FlashPattern = Patterns.Single(x => x.ID == pattern);
                            }
                            else
                            {
                                ((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).FlashPattern = null;

                            }
                            string optionstring = reader.GetAttribute("OPTION");
                            int option = 0;
                            // OPTION is resolved within the pattern chosen just above, so PATTERN
                            // has to be handled first. When OPTION parses but that pattern has no
                            // options, FlashPatternOption is left as the new output mode holds it
                            // instead of being set to null.
                            if (int.TryParse(optionstring, out option))
                            {
                                // The Count test keeps Single from throwing on patterns without
                                // options. An option ID missing from a non-empty list still
                                // throws.
                                if (((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).FlashPattern.Options.Count > 0)
                                {
                                    ((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).FlashPatternOption = ((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).FlashPattern.Options.Single(x => x.ID == option);
                                }
                            }
                            else
                            {
                                ((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).FlashPatternOption = null;

                            }

                            // CHANNEL here belongs to the OUTPUT element and is unrelated to the
                            // CHANNEL attribute of DEVICE.
                            string channelstring = reader.GetAttribute("CHANNEL");
                            int channel = 0;
                            // Follows the same parse rule as PATTERN, but the ID is looked up
                            // among the chosen pattern's channels. There is no empty-list guard,
                            // so a parsable ID must match exactly one channel.
                            if (int.TryParse(channelstring, out channel))
                            {
                                ((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).FlashPatternChannel = ((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).FlashPattern.Channels.Single(x => x.ID == channel);
                            }
                            else
                            {
                                ((CANIOFlashPatternOutputMode)filtermode.OutputModes[0]).FlashPatternChannel = null;

                            }

                            // The output is added only after all of its settings are applied. An
                            // exception above leaves it out of the device, and the exception also
                            // ends ReadXML1V0.
                            newDevice.OutputFilters.Add(filtermode);
                        }
                        if (reader.Name == "CONPOINT")
                        {
                            // A missing ID converts to 0 and is looked up like any other.
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));

                            // Points.Single throws when the ID is absent or listed more than once.
                            // Outputs already read keep the filters they resolved against the
                            // previous connection point.
                            newDevice.ConnectionPoint = Points.Single(x => x.ID == ID);
                            // Acknowledge is always off for revision 1.0, because these files
                            // carry no ACK attribute.
                            newDevice.isAcknowledgeEnabled = false;
                        }


                    }
                }
            }
            // Fields whose element never appeared in the file keep the values the CANIODevice
            // constructor gave them.
            return newDevice;
        }


        /// <summary>
        /// Reads revision 1.1 files, which move the flash settings into a FLASHPATTERN element and
        /// add an OUTPUTMODE attribute and a FREQUENCY element. These elements must follow an
        /// OUTPUT element.
        /// </summary>
        public static CANIODevice ReadXML1V1(string location, GALLATRO_Device[] Devices, ConnectionPoint[] Points, Pattern[] Patterns)
        {
            CANIODevice newDevice = new CANIODevice();
            // Declared outside the read loop so that FLASHPATTERN and FREQUENCY elements can reach
            // the CANIOOutput built from the OUTPUT element before them. It is null until the
            // first OUTPUT is read.
            CANIOOutput filtermode = null;
            using (XmlReader reader = XmlReader.Create(location))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "CANIO")
                        {
                            int revision = (int)(Convert.ToDecimal(reader.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture) * 10);

                            // SleepTime is read the same way in every revision: a missing value
                            // gives 0.
                            newDevice.SleepTimer = Convert.ToInt32(reader.GetAttribute("SleepTime"));


                        }
                        if (reader.Name == "DEVICE")
                        {

                            int product = Convert.ToInt32(reader.GetAttribute("PROD"));
                            int channel = Convert.ToInt32(reader.GetAttribute("CHANNEL"));
                            try
                            {
                                // Product numbers must be unique in Devices; a repeated number
                                // fails the same way as a missing one, through the catch below.
                                newDevice.GALLATRODevice = Devices.Single(x => x.ProductNumber == product);
                            }
                            catch
                            {
                                throw new Exception("This device is not supported");
                            }
                            foreach (GALLATRODeviceMode mod in newDevice.GALLATRODevice.Modes)
                            {
                                mod.isSelected = false;
                            }
                            // Revision 1.1 still stores no mode, so mode 0 is chosen without being
                            // marked selected. After this element, every mode of the device
                            // reports isSelected false.
                            newDevice.GALLATRODeviceMode = newDevice.GALLATRODevice.Modes.SingleOrDefault(x => x.ID == 0);
                        }
                        if (reader.Name == "OUTPUT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));
                            int filter_id = Convert.ToInt32(reader.GetAttribute("FILT"));
                            int candropout = Convert.ToInt32(reader.GetAttribute("DROPOUTCAN"));
                            decimal outcurrent = ((decimal)Convert.ToInt32(reader.GetAttribute("OVERCURRENT"))) / 1000;
                            // Kept as a string; it is matched later against each mode's
                            // OutputModeString rather than parsed as a number.
                            string OutputMode = reader.GetAttribute("OUTPUTMODE");
                            // Replaces the output that later FLASHPATTERN and FREQUENCY elements
                            // will edit; the previous output is already in OutputFilters.
                            filtermode = new CANIOOutput();
                            // From this revision on, an unknown filter ID no longer stops the
                            // load. Any exception from the lookup, whether no match or several
                            // matches, leaves the output with a null Filter.
                            try
                            {
                                filtermode.Filter = newDevice.ConnectionPoint.Filters.Single(x => x.ID == filter_id);
                            }
                            catch
                            {
                                filtermode.Filter = null;
                            }
                            filtermode.Output = newDevice.GALLATRODevice.Outputs.Single(x => x.ID == ID);
                            filtermode.CANDropOut = (CANDropOutAction)candropout;
                            // An empty OUTPUTMODE keeps the default mode of the new CANIOOutput. A
                            // missing attribute gives null, which passes this test, so the lookup
                            // then searches for a mode whose string is null and throws unless
                            // exactly one matches.
                            if (OutputMode != "")
                            {
                                // Picks one of the output's own mode objects, so the mode chosen
                                // here is the same instance that the FLASHPATTERN and FREQUENCY
                                // elements edit later.
                                filtermode.OutputMode = filtermode.OutputModes.Single(x => x.OutputModeString == OutputMode);
                            }
                            filtermode.OverCurrent = outcurrent;
                            // The output is added before its FLASHPATTERN or FREQUENCY children
                            // are read. Those children then change the object that is already in
                            // OutputFilters, through filtermode.
                            newDevice.OutputFilters.Add(filtermode);
                        }

                        // Applies to the output from the latest OUTPUT element, whatever mode it
                        // selected. The settings go into its flash-pattern mode object even when
                        // another mode is active.
                        if (reader.Name == "FLASHPATTERN")
                        {
                            // Same thousandths scaling as revision 1.0: "13200" gives 13.2.
                            decimal DropOut = ((decimal)Convert.ToInt32(reader.GetAttribute("DROPOUTVOLTAGE"))) / 1000;
                            // Single requires exactly one flash-pattern mode among the output's
                            // modes. The as-cast cannot give null, because the predicate has
                            // already checked the type.
                            CANIOFlashPatternOutputMode flashmode = filtermode.OutputModes.Single(x => x is CANIOFlashPatternOutputMode) as CANIOFlashPatternOutputMode;
                            flashmode.DropOutVoltage = DropOut;

                            // set the flash pattern settings
                            string patternstring = reader.GetAttribute("PATTERN");
                            int pattern = 0;
                            // A PATTERN that is missing or not an integer clears the pattern; an
                            // integer must name exactly one entry in Patterns.
                            if (int.TryParse(patternstring, out pattern))
                            {
                                flashmode.FlashPattern = Patterns.Single(x => x.ID == pattern);
                            }
                            else
                            {
                                flashmode.FlashPattern = null;

                            }
                            string optionstring = reader.GetAttribute("OPTION");
                            int option = 0;
                            // Resolved against the pattern just set, so PATTERN must be handled
                            // before OPTION.
                            if (int.TryParse(optionstring, out option))
                            {
                                // Skips the lookup for patterns without options and leaves
                                // FlashPatternOption unchanged in that case.
                                if (flashmode.FlashPattern.Options.Count > 0)
                                {
                                    flashmode.FlashPatternOption = flashmode.FlashPattern.Options.Single(x => x.ID == option);
                                }
                            }
                            else
                            {
                                flashmode.FlashPatternOption = null;

                            }

                            string channelstring = reader.GetAttribute("CHANNEL");
                            int channel = 0;
                            // Channel IDs are looked up in the pattern chosen above; a parsable ID
                            // with no single matching channel throws.
                            if (int.TryParse(channelstring, out channel))
                            {
                                flashmode.FlashPatternChannel = flashmode.FlashPattern.Channels.Single(x => x.ID == channel);
                            }
                            else
                            {
                                flashmode.FlashPatternChannel = null;

                            }



                        }
                        // Applies to the frequency mode of the most recent output, in the same way
                        // FLASHPATTERN does for its flash mode.
                        if (reader.Name == "FREQUENCY")
                        {
                            // Convert.ToUInt32 throws OverflowException for negative text, and
                            // turns a missing attribute into 0.
                            uint mul = Convert.ToUInt32(reader.GetAttribute("MULTIPLIER"));
                            uint div = Convert.ToUInt32(reader.GetAttribute("DIVISOR"));
                            // Requires exactly one frequency mode among the output's modes, or
                            // Single throws.
                            CANIOFrequencyOutputMode frequency = filtermode.OutputModes.Single(x => x is CANIOFrequencyOutputMode) as CANIOFrequencyOutputMode;
                            // For filter ID 65 only, both stored values are rescaled before use:
                            // MULTIPLIER 3 and DIVISOR 2 become 3 × 1000 = 3000 and 2 × 1609 =
                            // 3218. An output whose filter was not found is not rescaled.
                            if (filtermode.Filter?.ID == 65)
                            {
                                mul = (mul * 1000);
                                div = (div * 1609);
                            }
                            frequency.Muliplier = mul;
                            frequency.Divisor = div;
                        }

                        // The connection point must appear before any OUTPUT element, because the
                        // filter lookups read its Filters.
                        if (reader.Name == "CONPOINT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));

                            newDevice.ConnectionPoint = Points.Single(x => x.ID == ID);
                            // Revision 1.1 has no ACK attribute, so acknowledge is always switched
                            // off.
                            newDevice.isAcknowledgeEnabled = false;
                        }


                    }
                }
            }
            // The device returned holds every output in file order, each carrying the flash and
            // frequency settings that followed it.
            return newDevice;
        }



        /// <summary>
        /// Reads revision 1.2 files. The elements and attributes are those of revision 1.1, except
        /// that FREQUENCY values are stored as they are, with no rescaling for any filter.
        /// </summary>
        public static CANIODevice ReadXML1V2(string location, GALLATRO_Device[] Devices, ConnectionPoint[] Points, Pattern[] Patterns)
        {
            CANIODevice newDevice = new CANIODevice();
            // Carries the latest output across loop iterations; child elements need an earlier
            // OUTPUT to refer to.
            CANIOOutput filtermode = null;
            using (XmlReader reader = XmlReader.Create(location))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "CANIO")
                        {
                            int revision = (int)(Convert.ToDecimal(reader.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture) * 10);

                            newDevice.SleepTimer = Convert.ToInt32(reader.GetAttribute("SleepTime"));


                        }
                        if (reader.Name == "DEVICE")
                        {

                            int product = Convert.ToInt32(reader.GetAttribute("PROD"));
                            int channel = Convert.ToInt32(reader.GetAttribute("CHANNEL"));
                            try
                            {
                                newDevice.GALLATRODevice = Devices.Single(x => x.ProductNumber == product);
                            }
                            catch
                            {
                                throw new Exception("This device is not supported");
                            }
                            foreach (GALLATRODeviceMode mod in newDevice.GALLATRODevice.Modes)
                            {
                                mod.isSelected = false;
                            }
                            // Mode 0 is still fixed here, and no mode is marked selected.
                            newDevice.GALLATRODeviceMode = newDevice.GALLATRODevice.Modes.SingleOrDefault(x => x.ID == 0);
                        }
                        if (reader.Name == "OUTPUT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));
                            // FILT is parsed before the filter lookup. Text that is not an integer
                            // throws FormatException here, outside the try that guards only the
                            // lookup.
                            int filter_id = Convert.ToInt32(reader.GetAttribute("FILT"));
                            int candropout = Convert.ToInt32(reader.GetAttribute("DROPOUTCAN"));
                            decimal outcurrent = ((decimal)Convert.ToInt32(reader.GetAttribute("OVERCURRENT"))) / 1000;
                            string OutputMode = reader.GetAttribute("OUTPUTMODE");
                            filtermode = new CANIOOutput();
                            try
                            {
                                // Filters is read from whatever connection point the device holds
                                // at this moment. A CONPOINT element later in the file does not
                                // revisit outputs already read.
                                filtermode.Filter = newDevice.ConnectionPoint.Filters.Single(x => x.ID == filter_id);
                            }
                            catch
                            {
                                filtermode.Filter = null;
                            }
                            filtermode.Output = newDevice.GALLATRODevice.Outputs.Single(x => x.ID == ID);
                            filtermode.CANDropOut = (CANDropOutAction)candropout;
                            // An empty OUTPUTMODE leaves the output's starting mode in place.
                            if (OutputMode != "")
                            {
                                filtermode.OutputMode = filtermode.OutputModes.Single(x => x.OutputModeString == OutputMode);
                            }
                            filtermode.OverCurrent = outcurrent;
                            newDevice.OutputFilters.Add(filtermode);
                        }

                        if (reader.Name == "FLASHPATTERN")
                        {
                            decimal DropOut = ((decimal)Convert.ToInt32(reader.GetAttribute("DROPOUTVOLTAGE"))) / 1000;
                            // Uses the output's own flash-pattern mode object, so the settings
                            // below stay attached to that output.
                            CANIOFlashPatternOutputMode flashmode = filtermode.OutputModes.Single(x => x is CANIOFlashPatternOutputMode) as CANIOFlashPatternOutputMode;
                            flashmode.DropOutVoltage = DropOut;

                            // set the flash pattern settings
                            string patternstring = reader.GetAttribute("PATTERN");
                            int pattern = 0;
                            // int.TryParse accepts a leading sign and surrounding whitespace, so "
                            // 7 " selects pattern 7, while "7.0" does not parse and clears the
                            // pattern.
                            if (int.TryParse(patternstring, out pattern))
                            {
                                flashmode.FlashPattern = Patterns.Single(x => x.ID == pattern);
                            }
                            else
                            {
                                flashmode.FlashPattern = null;

                            }
                            string optionstring = reader.GetAttribute("OPTION");
                            int option = 0;
                            if (int.TryParse(optionstring, out option))
                            {
                                // Patterns with no options keep FlashPatternOption unchanged.
                                if (flashmode.FlashPattern.Options.Count > 0)
                                {
                                    flashmode.FlashPatternOption = flashmode.FlashPattern.Options.Single(x => x.ID == option);
                                }
                            }
                            else
                            {
                                flashmode.FlashPatternOption = null;

                            }

                            string channelstring = reader.GetAttribute("CHANNEL");
                            int channel = 0;
                            // A missing or non-numeric CHANNEL clears the channel; otherwise
                            // exactly one channel of the chosen pattern must match.
                            if (int.TryParse(channelstring, out channel))
                            {
                                flashmode.FlashPatternChannel = flashmode.FlashPattern.Channels.Single(x => x.ID == channel);
                            }
                            else
                            {
                                flashmode.FlashPatternChannel = null;

                            }



                        }
                        // Both values are kept exactly as written: MULTIPLIER 3 and DIVISOR 2 stay
                        // 3 and 2, whatever the output's filter is.
                        if (reader.Name == "FREQUENCY")
                        {
                            uint mul = Convert.ToUInt32(reader.GetAttribute("MULTIPLIER"));
                            uint div = Convert.ToUInt32(reader.GetAttribute("DIVISOR"));
                            // Exactly one frequency mode must exist on the current output, or
                            // Single throws.
                            CANIOFrequencyOutputMode frequency = filtermode.OutputModes.Single(x => x is CANIOFrequencyOutputMode) as CANIOFrequencyOutputMode;

                            frequency.Muliplier = mul;
                            frequency.Divisor = div;
                        }

                        if (reader.Name == "CONPOINT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));

                            // Points.Single throws InvalidOperationException when the stored ID is
                            // absent from Points or appears more than once.
                            newDevice.ConnectionPoint = Points.Single(x => x.ID == ID);
                            // There is still no ACK attribute in this revision, so acknowledge is
                            // off.
                            newDevice.isAcknowledgeEnabled = false;
                        }


                    }
                }
            }
            return newDevice;
        }


        /// <summary>
        /// Reads revision 1.3 files, which add a CAN drop-out time to each OUTPUT element. The
        /// other elements are handled as in revision 1.2, including unscaled frequency values.
        /// </summary>
        public static CANIODevice ReadXML1V3(string location, GALLATRO_Device[] Devices, ConnectionPoint[] Points, Pattern[] Patterns)
        {
            CANIODevice newDevice = new CANIODevice();
            CANIOOutput filtermode = null;
            using (XmlReader reader = XmlReader.Create(location))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "CANIO")
                        {
                            int revision = (int)(Convert.ToDecimal(reader.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture) * 10);

                            newDevice.SleepTimer = Convert.ToInt32(reader.GetAttribute("SleepTime"));


                        }
                        if (reader.Name == "DEVICE")
                        {

                            int product = Convert.ToInt32(reader.GetAttribute("PROD"));
                            int channel = Convert.ToInt32(reader.GetAttribute("CHANNEL"));
                            try
                            {
                                newDevice.GALLATRODevice = Devices.Single(x => x.ProductNumber == product);
                            }
                            catch
                            {
                                throw new Exception("This device is not supported");
                            }
                            foreach (GALLATRODeviceMode mod in newDevice.GALLATRODevice.Modes)
                            {
                                mod.isSelected = false;
                            }
                            // The mode is still fixed at 0 and left unselected in this revision.
                            newDevice.GALLATRODeviceMode = newDevice.GALLATRODevice.Modes.SingleOrDefault(x => x.ID == 0);
                        }
                        if (reader.Name == "OUTPUT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));
                            int filter_id = Convert.ToInt32(reader.GetAttribute("FILT"));
                            int candropout = Convert.ToInt32(reader.GetAttribute("DROPOUTCAN"));
                            decimal outcurrent = ((decimal)Convert.ToInt32(reader.GetAttribute("OVERCURRENT"))) / 1000;
                            string OutputMode = reader.GetAttribute("OUTPUTMODE");
                            // Convert.ToUInt16 maps a missing CANDROPOUTTIME to 0. It throws
                            // OverflowException for values outside 0 to 65535, such as "70000",
                            // and FormatException for non-numeric text. This runs before the
                            // CANIOOutput is created, so such a failure stops the load at this
                            // element.
                            ushort dropouttime = Convert.ToUInt16(reader.GetAttribute("CANDROPOUTTIME"));
                            filtermode = new CANIOOutput();
                            try
                            {
                                // Any exception from the lookup leaves Filter null instead of
                                // ending the load.
                                filtermode.Filter = newDevice.ConnectionPoint.Filters.Single(x => x.ID == filter_id);
                            }
                            catch
                            {
                                filtermode.Filter = null;
                            }
                            filtermode.Output = newDevice.GALLATRODevice.Outputs.Single(x => x.ID == ID);
                            filtermode.CANDropOut = (CANDropOutAction)candropout;
                            if (OutputMode != "")
                            {
                                filtermode.OutputMode = filtermode.OutputModes.Single(x => x.OutputModeString == OutputMode);
                            }
                            filtermode.OverCurrent = outcurrent;
                            // Stored unscaled, unlike the voltage and current values that are
                            // divided by 1000.
                            filtermode.CANDropOutTime = dropouttime;
                            newDevice.OutputFilters.Add(filtermode);
                        }

                        if (reader.Name == "FLASHPATTERN")
                        {
                            decimal DropOut = ((decimal)Convert.ToInt32(reader.GetAttribute("DROPOUTVOLTAGE"))) / 1000;
                            // Settings go into the output's flash-pattern mode even when
                            // OUTPUTMODE selected another mode.
                            CANIOFlashPatternOutputMode flashmode = filtermode.OutputModes.Single(x => x is CANIOFlashPatternOutputMode) as CANIOFlashPatternOutputMode;
                            flashmode.DropOutVoltage = DropOut;

                            // set the flash pattern settings
                            string patternstring = reader.GetAttribute("PATTERN");
                            int pattern = 0;
                            if (int.TryParse(patternstring, out pattern))
                            {
                                flashmode.FlashPattern = Patterns.Single(x => x.ID == pattern);
                            }
                            else
                            {
                                flashmode.FlashPattern = null;

                            }
                            string optionstring = reader.GetAttribute("OPTION");
                            int option = 0;
                            if (int.TryParse(optionstring, out option))
                            {
                                // A pattern without options leaves FlashPatternOption as it was.
                                if (flashmode.FlashPattern.Options.Count > 0)
                                {
                                    flashmode.FlashPatternOption = flashmode.FlashPattern.Options.Single(x => x.ID == option);
                                }
                            }
                            else
                            {
                                flashmode.FlashPatternOption = null;

                            }

                            string channelstring = reader.GetAttribute("CHANNEL");
                            int channel = 0;
                            // A parsable CHANNEL must match exactly one channel of the chosen
                            // pattern.
                            if (int.TryParse(channelstring, out channel))
                            {
                                flashmode.FlashPatternChannel = flashmode.FlashPattern.Channels.Single(x => x.ID == channel);
                            }
                            else
                            {
                                flashmode.FlashPatternChannel = null;

                            }



                        }
                        if (reader.Name == "FREQUENCY")
                        {
                            uint mul = Convert.ToUInt32(reader.GetAttribute("MULTIPLIER"));
                            uint div = Convert.ToUInt32(reader.GetAttribute("DIVISOR"));
                            CANIOFrequencyOutputMode frequency = filtermode.OutputModes.Single(x => x is CANIOFrequencyOutputMode) as CANIOFrequencyOutputMode;

                            // Values are kept as written; no filter-specific scaling is applied
                            // from revision 1.2 on.
                            frequency.Muliplier = mul;
                            frequency.Divisor = div;
                        }

                        if (reader.Name == "CONPOINT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));

                            newDevice.ConnectionPoint = Points.Single(x => x.ID == ID);
                            // Acknowledge is off, because these files carry no ACK attribute.
                            newDevice.isAcknowledgeEnabled = false;
                        }


                    }
                }
            }
            return newDevice;
        }

        /// <summary>
        /// Reads revision 1.4 files, which add an ISINVERTED flag to FLASHPATTERN. All other
        /// handling matches revision 1.3.
        /// </summary>
        public static CANIODevice ReadXML1V4(string location, GALLATRO_Device[] Devices, ConnectionPoint[] Points, Pattern[] Patterns)
        {
            CANIODevice newDevice = new CANIODevice();
            CANIOOutput filtermode = null;
            using (XmlReader reader = XmlReader.Create(location))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "CANIO")
                        {
                            int revision = (int)(Convert.ToDecimal(reader.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture) * 10);

                            newDevice.SleepTimer = Convert.ToInt32(reader.GetAttribute("SleepTime"));


                        }
                        if (reader.Name == "DEVICE")
                        {

                            int product = Convert.ToInt32(reader.GetAttribute("PROD"));
                            int channel = Convert.ToInt32(reader.GetAttribute("CHANNEL"));
                            try
                            {
                                newDevice.GALLATRODevice = Devices.Single(x => x.ProductNumber == product);
                            }
                            catch
                            {
                                throw new Exception("This device is not supported");
                            }
                            foreach (GALLATRODeviceMode mod in newDevice.GALLATRODevice.Modes)
                            {
                                mod.isSelected = false;
                            }
                            // Mode 0 is still chosen here without setting its flag.
                            newDevice.GALLATRODeviceMode = newDevice.GALLATRODevice.Modes.SingleOrDefault(x => x.ID == 0);
                        }
                        if (reader.Name == "OUTPUT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));
                            int filter_id = Convert.ToInt32(reader.GetAttribute("FILT"));
                            int candropout = Convert.ToInt32(reader.GetAttribute("DROPOUTCAN"));
                            decimal outcurrent = ((decimal)Convert.ToInt32(reader.GetAttribute("OVERCURRENT"))) / 1000;
                            string OutputMode = reader.GetAttribute("OUTPUTMODE");
                            // A missing CANDROPOUTTIME gives 0; a value above 65535 throws
                            // OverflowException.
                            ushort dropouttime = Convert.ToUInt16(reader.GetAttribute("CANDROPOUTTIME"));
                            filtermode = new CANIOOutput();
                            try
                            {
                                // Any exception from the lookup, including no match, leaves Filter
                                // null.
                                filtermode.Filter = newDevice.ConnectionPoint.Filters.Single(x => x.ID == filter_id);
                            }
                            catch
                            {
                                filtermode.Filter = null;
                            }
                            filtermode.Output = newDevice.GALLATRODevice.Outputs.Single(x => x.ID == ID);
                            filtermode.CANDropOut = (CANDropOutAction)candropout;
                            if (OutputMode != "")
                            {
                                // Selects the output's own mode object by its string, so later
                                // child elements edit the same instance.
                                filtermode.OutputMode = filtermode.OutputModes.Single(x => x.OutputModeString == OutputMode);
                            }
                            filtermode.OverCurrent = outcurrent;
                            filtermode.CANDropOutTime = dropouttime;
                            newDevice.OutputFilters.Add(filtermode);
                        }

                        if (reader.Name == "FLASHPATTERN")
                        {
                            decimal DropOut = ((decimal)Convert.ToInt32(reader.GetAttribute("DROPOUTVOLTAGE"))) / 1000;
                            // Single needs exactly one flash-pattern mode on the current output.
                            CANIOFlashPatternOutputMode flashmode = filtermode.OutputModes.Single(x => x is CANIOFlashPatternOutputMode) as CANIOFlashPatternOutputMode;
                            flashmode.DropOutVoltage = DropOut;

                            // set the flash pattern settings
                            string patternstring = reader.GetAttribute("PATTERN");
                            int pattern = 0;
                            if (int.TryParse(patternstring, out pattern))
                            {
                                flashmode.FlashPattern = Patterns.Single(x => x.ID == pattern);
                            }
                            else
                            {
                                flashmode.FlashPattern = null;

                            }
                            string optionstring = reader.GetAttribute("OPTION");
                            int option = 0;
                            if (int.TryParse(optionstring, out option))
                            {
                                // The empty-options guard leaves FlashPatternOption unchanged for
                                // patterns without options.
                                if (flashmode.FlashPattern.Options.Count > 0)
                                {
                                    flashmode.FlashPatternOption = flashmode.FlashPattern.Options.Single(x => x.ID == option);
                                }
                            }
                            else
                            {
                                flashmode.FlashPatternOption = null;

                            }

                            string channelstring = reader.GetAttribute("CHANNEL");
                            int channel = 0;
                            if (int.TryParse(channelstring, out channel))
                            {
                                // A parsable CHANNEL must name exactly one channel of the chosen
                                // pattern.
                                flashmode.FlashPatternChannel = flashmode.FlashPattern.Channels.Single(x => x.ID == channel);
                            }
                            else
                            {
                                flashmode.FlashPatternChannel = null;

                            }

                            string isinvert = reader.GetAttribute("ISINVERTED");
                            bool isinvertbool = false;
                            // bool.TryParse accepts "True" or "false" in any letter case. "1",
                            // "yes", a missing attribute or any other text gives false, so
                            // inversion is on only when the file says true.
                            if (bool.TryParse(isinvert, out isinvertbool))
                            {
                                flashmode.isInverted = isinvertbool;
                            }
                            else
                            {
                                flashmode.isInverted = false;
                            }





                        }
                        if (reader.Name == "FREQUENCY")
                        {
                            uint mul = Convert.ToUInt32(reader.GetAttribute("MULTIPLIER"));
                            uint div = Convert.ToUInt32(reader.GetAttribute("DIVISOR"));
                            // The frequency mode is updated in place on the most recent output.
                            CANIOFrequencyOutputMode frequency = filtermode.OutputModes.Single(x => x is CANIOFrequencyOutputMode) as CANIOFrequencyOutputMode;

                            frequency.Muliplier = mul;
                            frequency.Divisor = div;
                        }

                        if (reader.Name == "CONPOINT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));

                            newDevice.ConnectionPoint = Points.Single(x => x.ID == ID);
                            // No ACK attribute exists in this revision, so acknowledge stays off.
                            newDevice.isAcknowledgeEnabled = false;
                        }


                    }
                }
            }
            return newDevice;
        }


        /// <summary>
        /// Reads revision 1.5 files, which store the device mode in a MODE attribute on DEVICE.
        /// This is the first revision that marks a mode as selected.
        /// </summary>
        public static CANIODevice ReadXML1V5(string location, GALLATRO_Device[] Devices, ConnectionPoint[] Points, Pattern[] Patterns)
        {
            CANIODevice newDevice = new CANIODevice();
            CANIOOutput filtermode = null;
            using (XmlReader reader = XmlReader.Create(location))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "CANIO")
                        {
                            int revision = (int)(Convert.ToDecimal(reader.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture) * 10);

                            newDevice.SleepTimer = Convert.ToInt32(reader.GetAttribute("SleepTime"));


                        }
                        if (reader.Name == "DEVICE")
                        {

                            int product = Convert.ToInt32(reader.GetAttribute("PROD"));
                            int channel = Convert.ToInt32(reader.GetAttribute("CHANNEL"));
                            try
                            {
                                newDevice.GALLATRODevice = Devices.Single(x => x.ProductNumber == product);
                            }
                            catch
                            {
                                throw new Exception("This device is not supported");
                            }
                            // Clearing every flag first ensures that only the mode chosen below
                            // ends up selected on the shared catalogue device.
                            foreach (GALLATRODeviceMode mod in newDevice.GALLATRODevice.Modes)
                            {
                                mod.isSelected = false;
                            }
                            // A missing MODE converts to 0, which matches the fixed choice made
                            // for earlier revisions.
                            int tmpmode = Convert.ToInt32(reader.GetAttribute("MODE"));
                            // SingleOrDefault gives null when no mode has this ID, and throws when
                            // several do.
                            newDevice.GALLATRODeviceMode = newDevice.GALLATRODevice.Modes.SingleOrDefault(x => x.ID == tmpmode);
                            // Marks the chosen mode after all flags were cleared above, so exactly
                            // one mode is selected. When no mode matched, GALLATRODeviceMode is
                            // null and this assignment throws NullReferenceException.
                            newDevice.GALLATRODeviceMode.isSelected = true;
                        }
                        if (reader.Name == "OUTPUT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));
                            int filter_id = Convert.ToInt32(reader.GetAttribute("FILT"));
                            int candropout = Convert.ToInt32(reader.GetAttribute("DROPOUTCAN"));
                            decimal outcurrent = ((decimal)Convert.ToInt32(reader.GetAttribute("OVERCURRENT"))) / 1000;
                            string OutputMode = reader.GetAttribute("OUTPUTMODE");
                            // Drop-out time must fit in 0 to 65535, or Convert.ToUInt16 throws
                            // OverflowException.
                            ushort dropouttime = Convert.ToUInt16(reader.GetAttribute("CANDROPOUTTIME"));
                            filtermode = new CANIOOutput();
                            try
                            {
                                // Any exception from the filter lookup leaves Filter null.
                                filtermode.Filter = newDevice.ConnectionPoint.Filters.Single(x => x.ID == filter_id);
                            }
                            catch
                            {
                                filtermode.Filter = null;
                            }
                            filtermode.Output = newDevice.GALLATRODevice.Outputs.Single(x => x.ID == ID);
                            filtermode.CANDropOut = (CANDropOutAction)candropout;
                            if (OutputMode != "")
                            {
                                filtermode.OutputMode = filtermode.OutputModes.Single(x => x.OutputModeString == OutputMode);
                            }
                            filtermode.OverCurrent = outcurrent;
                            filtermode.CANDropOutTime = dropouttime;
                            newDevice.OutputFilters.Add(filtermode);
                        }

                        if (reader.Name == "FLASHPATTERN")
                        {
                            decimal DropOut = ((decimal)Convert.ToInt32(reader.GetAttribute("DROPOUTVOLTAGE"))) / 1000;
                            // The flash mode of the latest output receives everything read from
                            // this element.
                            CANIOFlashPatternOutputMode flashmode = filtermode.OutputModes.Single(x => x is CANIOFlashPatternOutputMode) as CANIOFlashPatternOutputMode;
                            flashmode.DropOutVoltage = DropOut;

                            // set the flash pattern settings
                            string patternstring = reader.GetAttribute("PATTERN");
                            int pattern = 0;
                            if (int.TryParse(patternstring, out pattern))
                            {
                                flashmode.FlashPattern = Patterns.Single(x => x.ID == pattern);
                            }
                            else
                            {
                                flashmode.FlashPattern = null;

                            }
                            string optionstring = reader.GetAttribute("OPTION");
                            int option = 0;
                            if (int.TryParse(optionstring, out option))
                            {
                                // Patterns without options keep FlashPatternOption unchanged.
                                if (flashmode.FlashPattern.Options.Count > 0)
                                {
                                    flashmode.FlashPatternOption = flashmode.FlashPattern.Options.Single(x => x.ID == option);
                                }
                            }
                            else
                            {
                                flashmode.FlashPatternOption = null;

                            }

                            string channelstring = reader.GetAttribute("CHANNEL");
                            int channel = 0;
                            if (int.TryParse(channelstring, out channel))
                            {
                                flashmode.FlashPatternChannel = flashmode.FlashPattern.Channels.Single(x => x.ID == channel);
                            }
                            else
                            {
                                flashmode.FlashPatternChannel = null;

                            }

                            string isinvert = reader.GetAttribute("ISINVERTED");
                            bool isinvertbool = false;
                            // Anything other than a case-insensitive "true" or "false", including
                            // a missing attribute, gives false.
                            if (bool.TryParse(isinvert, out isinvertbool))
                            {
                                flashmode.isInverted = isinvertbool;
                            }
                            else
                            {
                                flashmode.isInverted = false;
                            }





                        }
                        if (reader.Name == "FREQUENCY")
                        {
                            uint mul = Convert.ToUInt32(reader.GetAttribute("MULTIPLIER"));
                            uint div = Convert.ToUInt32(reader.GetAttribute("DIVISOR"));
                            CANIOFrequencyOutputMode frequency = filtermode.OutputModes.Single(x => x is CANIOFrequencyOutputMode) as CANIOFrequencyOutputMode;

                            // Stored without scaling.
                            frequency.Muliplier = mul;
                            frequency.Divisor = div;
                        }

                        if (reader.Name == "CONPOINT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));

                            newDevice.ConnectionPoint = Points.Single(x => x.ID == ID);
                            // Revision 1.5 still has no ACK attribute, so acknowledge is off.
                            newDevice.isAcknowledgeEnabled = false;
                        }


                    }
                }
            }
            return newDevice;
        }


        /// <summary>
        /// Reads revision 1.6 files, which add an ACK attribute to CONPOINT. The rest matches
        /// revision 1.5, including the stored device mode.
        /// </summary>
        public static CANIODevice ReadXML1V6(string location, GALLATRO_Device[] Devices, ConnectionPoint[] Points, Pattern[] Patterns)
        {
            CANIODevice newDevice = new CANIODevice();
            CANIOOutput filtermode = null;
            using (XmlReader reader = XmlReader.Create(location))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "CANIO")
                        {
                            int revision = (int)(Convert.ToDecimal(reader.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture) * 10);

                            newDevice.SleepTimer = Convert.ToInt32(reader.GetAttribute("SleepTime"));


                        }
                        if (reader.Name == "DEVICE")
                        {

                            int product = Convert.ToInt32(reader.GetAttribute("PROD"));
                            int channel = Convert.ToInt32(reader.GetAttribute("CHANNEL"));
                            try
                            {
                                newDevice.GALLATRODevice = Devices.Single(x => x.ProductNumber == product);
                            }
                            catch
                            {
                                throw new Exception("This device is not supported");
                            }
                            foreach (GALLATRODeviceMode mod in newDevice.GALLATRODevice.Modes)
                            {
                                mod.isSelected = false;
                            }
                            // The MODE attribute selects the device mode; a missing attribute
                            // gives 0.
                            int tmpmode = Convert.ToInt32(reader.GetAttribute("MODE"));
                            newDevice.GALLATRODeviceMode = newDevice.GALLATRODevice.Modes.SingleOrDefault(x => x.ID == tmpmode);
                            // Throws NullReferenceException when the device has no mode with the
                            // stored ID, because SingleOrDefault returned null.
                            newDevice.GALLATRODeviceMode.isSelected = true;
                        }
                        if (reader.Name == "OUTPUT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));
                            int filter_id = Convert.ToInt32(reader.GetAttribute("FILT"));
                            int candropout = Convert.ToInt32(reader.GetAttribute("DROPOUTCAN"));
                            decimal outcurrent = ((decimal)Convert.ToInt32(reader.GetAttribute("OVERCURRENT"))) / 1000;
                            string OutputMode = reader.GetAttribute("OUTPUTMODE");
                            // Values outside the ushort range throw OverflowException and end the
                            // load.
                            ushort dropouttime = Convert.ToUInt16(reader.GetAttribute("CANDROPOUTTIME"));
                            filtermode = new CANIOOutput();
                            try
                            {
                                // An unknown filter ID leaves Filter null.
                                filtermode.Filter = newDevice.ConnectionPoint.Filters.Single(x => x.ID == filter_id);
                            }
                            catch
                            {
                                filtermode.Filter = null;
                            }
                            filtermode.Output = newDevice.GALLATRODevice.Outputs.Single(x => x.ID == ID);
                            filtermode.CANDropOut = (CANDropOutAction)candropout;
                            if (OutputMode != "")
                            {
                                filtermode.OutputMode = filtermode.OutputModes.Single(x => x.OutputModeString == OutputMode);
                            }
                            filtermode.OverCurrent = outcurrent;
                            filtermode.CANDropOutTime = dropouttime;
                            newDevice.OutputFilters.Add(filtermode);
                        }

                        if (reader.Name == "FLASHPATTERN")
                        {
                            decimal DropOut = ((decimal)Convert.ToInt32(reader.GetAttribute("DROPOUTVOLTAGE"))) / 1000;
                            // Exactly one flash-pattern mode must exist on the current output.
                            CANIOFlashPatternOutputMode flashmode = filtermode.OutputModes.Single(x => x is CANIOFlashPatternOutputMode) as CANIOFlashPatternOutputMode;
                            flashmode.DropOutVoltage = DropOut;

                            // set the flash pattern settings
                            string patternstring = reader.GetAttribute("PATTERN");
                            int pattern = 0;
                            if (int.TryParse(patternstring, out pattern))
                            {
                                flashmode.FlashPattern = Patterns.Single(x => x.ID == pattern);
                            }
                            else
                            {
                                flashmode.FlashPattern = null;

                            }
                            string optionstring = reader.GetAttribute("OPTION");
                            int option = 0;
                            if (int.TryParse(optionstring, out option))
                            {
                                // The option is only looked up when the chosen pattern has
                                // options.
                                if (flashmode.FlashPattern.Options.Count > 0)
                                {
                                    flashmode.FlashPatternOption = flashmode.FlashPattern.Options.Single(x => x.ID == option);
                                }
                            }
                            else
                            {
                                flashmode.FlashPatternOption = null;

                            }

                            string channelstring = reader.GetAttribute("CHANNEL");
                            int channel = 0;
                            if (int.TryParse(channelstring, out channel))
                            {
                                flashmode.FlashPatternChannel = flashmode.FlashPattern.Channels.Single(x => x.ID == channel);
                            }
                            else
                            {
                                flashmode.FlashPatternChannel = null;

                            }

                            string isinvert = reader.GetAttribute("ISINVERTED");
                            bool isinvertbool = false;
                            // Inversion is set only by a case-insensitive "true"; any other text
                            // gives false.
                            if (bool.TryParse(isinvert, out isinvertbool))
                            {
                                flashmode.isInverted = isinvertbool;
                            }
                            else
                            {
                                flashmode.isInverted = false;
                            }





                        }
                        if (reader.Name == "FREQUENCY")
                        {
                            uint mul = Convert.ToUInt32(reader.GetAttribute("MULTIPLIER"));
                            uint div = Convert.ToUInt32(reader.GetAttribute("DIVISOR"));
                            CANIOFrequencyOutputMode frequency = filtermode.OutputModes.Single(x => x is CANIOFrequencyOutputMode) as CANIOFrequencyOutputMode;

                            // Multiplier and divisor are stored exactly as read.
                            frequency.Muliplier = mul;
                            frequency.Divisor = div;
                        }

                        if (reader.Name == "CONPOINT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));

                            // Points.Single throws when the ID is missing from Points or appears
                            // more than once.
                            newDevice.ConnectionPoint = Points.Single(x => x.ID == ID);
                            // Convert.ToBoolean parses "True" or "false" in any case and turns a
                            // missing ACK into false; other text, such as "1", throws
                            // FormatException.
                            bool ACK = Convert.ToBoolean(reader.GetAttribute("ACK"));
                            newDevice.isAcknowledgeEnabled = ACK;
                        }


                    }
                }
            }
            return newDevice;
        }



        /// <summary>
        /// Reads revision 1.7 files, the newest revision handled. They add DELAYOFFTIME to OUTPUT,
        /// and an unknown connection point is reported with a readable message instead of the
        /// exception from Single.
        /// </summary>
        public static CANIODevice ReadXML1V7(string location, GALLATRO_Device[] Devices, ConnectionPoint[] Points, Pattern[] Patterns)
        {
            CANIODevice newDevice = new CANIODevice();
            // Holds the latest output, so FLASHPATTERN and FREQUENCY elements must follow their
            // OUTPUT element.
            CANIOOutput filtermode = null;
            using (XmlReader reader = XmlReader.Create(location))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "CANIO")
                        {
                            int revision = (int)(Convert.ToDecimal(reader.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture) * 10);

                            newDevice.SleepTimer = Convert.ToInt32(reader.GetAttribute("SleepTime"));


                        }
                        if (reader.Name == "DEVICE")
                        {

                            int product = Convert.ToInt32(reader.GetAttribute("PROD"));
                            int channel = Convert.ToInt32(reader.GetAttribute("CHANNEL"));
                            try
                            {
                                newDevice.GALLATRODevice = Devices.Single(x => x.ProductNumber == product);
                            }
                            catch
                            {
                                throw new Exception("This device is not supported");
                            }
                            foreach (GALLATRODeviceMode mod in newDevice.GALLATRODevice.Modes)
                            {
                                mod.isSelected = false;
                            }
                            // A missing MODE gives mode 0.
                            int tmpmode = Convert.ToInt32(reader.GetAttribute("MODE"));
                            newDevice.GALLATRODeviceMode = newDevice.GALLATRODevice.Modes.SingleOrDefault(x => x.ID == tmpmode);
                            // Flags the chosen mode as the only selected one; when no mode
                            // matched, this throws NullReferenceException.
                            newDevice.GALLATRODeviceMode.isSelected = true;
                        }
                        if (reader.Name == "OUTPUT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));
                            int filter_id = Convert.ToInt32(reader.GetAttribute("FILT"));
                            int candropout = Convert.ToInt32(reader.GetAttribute("DROPOUTCAN"));
                            decimal outcurrent = ((decimal)Convert.ToInt32(reader.GetAttribute("OVERCURRENT"))) / 1000;
                            string OutputMode = reader.GetAttribute("OUTPUTMODE");
                            ushort dropouttime = Convert.ToUInt16(reader.GetAttribute("CANDROPOUTTIME"));
                            // DELAYOFFTIME follows the same ushort rules as CANDROPOUTTIME: a
                            // missing value gives 0, and "65536" or more throws OverflowException.
                            ushort offtime = Convert.ToUInt16(reader.GetAttribute("DELAYOFFTIME"));
                            filtermode = new CANIOOutput();
                            try
                            {
                                // Any exception from the lookup leaves Filter null, and the load
                                // carries on.
                                filtermode.Filter = newDevice.ConnectionPoint.Filters.Single(x => x.ID == filter_id);
                            }
                            catch
                            {
                                filtermode.Filter = null;
                            }
                            filtermode.Output = newDevice.GALLATRODevice.Outputs.Single(x => x.ID == ID);
                            filtermode.CANDropOut = (CANDropOutAction)candropout;
                            if (OutputMode != "")
                            {
                                filtermode.OutputMode = filtermode.OutputModes.Single(x => x.OutputModeString == OutputMode);
                            }
                            filtermode.OverCurrent = outcurrent;
                            filtermode.CANDropOutTime = dropouttime;
                            // Stored unscaled, like the drop-out time.
                            filtermode.DelayOffTime = offtime;
                            newDevice.OutputFilters.Add(filtermode);
                        }

                        if (reader.Name == "FLASHPATTERN")
                        {
                            decimal DropOut = ((decimal)Convert.ToInt32(reader.GetAttribute("DROPOUTVOLTAGE"))) / 1000;
                            // The flash mode edited here belongs to the output most recently added
                            // to OutputFilters.
                            CANIOFlashPatternOutputMode flashmode = filtermode.OutputModes.Single(x => x is CANIOFlashPatternOutputMode) as CANIOFlashPatternOutputMode;
                            flashmode.DropOutVoltage = DropOut;

                            // set the flash pattern settings
                            string patternstring = reader.GetAttribute("PATTERN");
                            int pattern = 0;
                            if (int.TryParse(patternstring, out pattern))
                            {
                                flashmode.FlashPattern = Patterns.Single(x => x.ID == pattern);
                            }
                            else
                            {
                                flashmode.FlashPattern = null;

                            }
                            string optionstring = reader.GetAttribute("OPTION");
                            int option = 0;
                            if (int.TryParse(optionstring, out option))
                            {
                                // Patterns without options keep FlashPatternOption unchanged.
                                if (flashmode.FlashPattern.Options.Count > 0)
                                {
                                    flashmode.FlashPatternOption = flashmode.FlashPattern.Options.Single(x => x.ID == option);
                                }
                            }
                            else
                            {
                                flashmode.FlashPatternOption = null;

                            }

                            string channelstring = reader.GetAttribute("CHANNEL");
                            int channel = 0;
                            if (int.TryParse(channelstring, out channel))
                            {
                                // A parsable CHANNEL must name exactly one channel of the chosen
                                // pattern, or Single throws.
                                flashmode.FlashPatternChannel = flashmode.FlashPattern.Channels.Single(x => x.ID == channel);
                            }
                            else
                            {
                                flashmode.FlashPatternChannel = null;

                            }

                            string isinvert = reader.GetAttribute("ISINVERTED");
                            bool isinvertbool = false;
                            // Only a case-insensitive "true" turns inversion on; anything else
                            // gives false.
                            if (bool.TryParse(isinvert, out isinvertbool))
                            {
                                flashmode.isInverted = isinvertbool;
                            }
                            else
                            {
                                flashmode.isInverted = false;
                            }





                        }
                        if (reader.Name == "FREQUENCY")
                        {
                            uint mul = Convert.ToUInt32(reader.GetAttribute("MULTIPLIER"));
                            uint div = Convert.ToUInt32(reader.GetAttribute("DIVISOR"));
                            CANIOFrequencyOutputMode frequency = filtermode.OutputModes.Single(x => x is CANIOFrequencyOutputMode) as CANIOFrequencyOutputMode;

                            // Stored exactly as read, with no filter-specific scaling.
                            frequency.Muliplier = mul;
                            frequency.Divisor = div;
                        }

                        if (reader.Name == "CONPOINT")
                        {
                            int ID = Convert.ToInt32(reader.GetAttribute("ID"));

                            // SingleOrDefault returns null for an ID that is absent, and the check
                            // below turns that into a message that names CANLib. An ID listed
                            // twice in Points still throws InvalidOperationException from
                            // SingleOrDefault itself.
                            newDevice.ConnectionPoint = Points.SingleOrDefault(x => x.ID == ID);
                            if (newDevice.ConnectionPoint == null)
                            {
                                throw new Exception("Connection Point Not Found In CANLib....Try Updating");
                            }
                            // ACK is read only after the connection point check, so a file with an
                            // unknown point fails before its acknowledge flag is considered.
                            bool ACK = Convert.ToBoolean(reader.GetAttribute("ACK"));
                            newDevice.isAcknowledgeEnabled = ACK;
                        }


                    }
                }
            }
            // Returns the device with its connection point, mode, outputs and their flash and
            // frequency settings as the file described them.
            return newDevice;
        }
    }
}
