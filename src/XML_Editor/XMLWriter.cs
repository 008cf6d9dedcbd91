/*
 * Saves a configuration as an indented XML file: a CANIO root with the version and sleep time,
 * optional DEVICE and CONPOINT elements, then one OUTPUT element per output filter holding its
 * flash pattern and frequency settings. Numbers use the invariant culture, so a file is written
 * the same way in any locale.
 */
namespace XML_Editor
{
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    using CANIOData;

    /// <summary>
    /// Writes a CANIODevice as a configuration file of the newest revision, 1.7, in the layout ReadXML1V7 reads.
    /// </summary>
    class XMLWriter
    {
        public static void WriteXML(string location, CANIODevice device)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            // Disposing the writer closes the file, even when a later step throws.
            using (XmlWriter writer = XmlWriter.Create(location, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("CANIO");
                writer.WriteAttributeString("Version", "1.7");
                writer.WriteAttributeString("SleepTime", device.SleepTimer.ToString(inv));

                if (device.GALLATRODevice != null)
                {
                    writer.WriteStartElement("DEVICE");
                    writer.WriteAttributeString("PROD", device.GALLATRODevice.ProductNumber.ToString(inv));
                    // A device with no selected mode is written with mode 0.
                    writer.WriteAttributeString("MODE", (device.GALLATRODeviceMode?.ID ?? 0).ToString(inv));
                    writer.WriteEndElement();
                }

                if (device.ConnectionPoint != null)
                {
                    writer.WriteStartElement("CONPOINT");
                    writer.WriteAttributeString("ID", device.ConnectionPoint.ID.ToString(inv));
                    // Booleans are written as True or False.
                    writer.WriteAttributeString("ACK", device.isAcknowledgeEnabled.ToString(inv));
                    writer.WriteEndElement();
                }

                foreach (CANIOOutput output in device.OutputFilters)
                {
                    writer.WriteStartElement("OUTPUT");
                    writer.WriteAttributeString("ID", output.Output.ID.ToString(inv));
                    // 255 is the ID of "-- None --", which no connection point holds, so it reads back as no filter.
                    writer.WriteAttributeString("FILT", (output.Filter?.ID ?? 255).ToString(inv));
                    writer.WriteAttributeString("DROPOUTCAN", ((int)output.CANDropOut).ToString(inv));
                    // OverCurrent is multiplied by 1000 and truncated toward zero: 2.5 gives 2500
                    // and 0.0015 gives 1.
                    writer.WriteAttributeString("OVERCURRENT", ((int)(output.OverCurrent * 1000)).ToString(inv));
                    // An output without a mode gets an empty OUTPUTMODE.
                    writer.WriteAttributeString("OUTPUTMODE", output.OutputMode?.OutputModeString ?? "");
                    writer.WriteAttributeString("CANDROPOUTTIME", output.CANDropOutTime.ToString(inv));
                    writer.WriteAttributeString("DELAYOFFTIME", output.DelayOffTime.ToString(inv));

                    // Single needs exactly one flash pattern mode among the output's modes. None
                    // or several throw, and SaveFile reports that as a save error.
                    var flash = (CANIOFlashPatternOutputMode)output.OutputModes.Single(x => x is CANIOFlashPatternOutputMode);
                    writer.WriteStartElement("FLASHPATTERN");
                    // The drop-out voltage gets the same times-1000 truncation as the current
                    // limit.
                    writer.WriteAttributeString("DROPOUTVOLTAGE", ((int)(flash.DropOutVoltage * 1000)).ToString(inv));
                    // Pattern, option and channel are left out when unset rather than written as
                    // empty.
                    if (flash.FlashPattern != null) writer.WriteAttributeString("PATTERN", flash.FlashPattern.ID.ToString(inv));
                    if (flash.FlashPatternOption != null) writer.WriteAttributeString("OPTION", flash.FlashPatternOption.ID.ToString(inv));
                    if (flash.FlashPatternChannel != null) writer.WriteAttributeString("CHANNEL", flash.FlashPatternChannel.ID.ToString(inv));
                    writer.WriteAttributeString("ISINVERTED", flash.isInverted.ToString(inv));
                    writer.WriteEndElement();

                    // The same rule applies here: each output needs exactly one frequency mode.
                    var frequency = (CANIOFrequencyOutputMode)output.OutputModes.Single(x => x is CANIOFrequencyOutputMode);
                    writer.WriteStartElement("FREQUENCY");
                    writer.WriteAttributeString("MULTIPLIER", frequency.Muliplier.ToString(inv));
                    writer.WriteAttributeString("DIVISOR", frequency.Divisor.ToString(inv));
                    writer.WriteEndElement();

                    // Closes OUTPUT after its two child elements.
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }
    }
}
