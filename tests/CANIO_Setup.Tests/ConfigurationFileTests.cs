/*
 * Tests that configuration files open through the reader into a CANIODevice whose parts come from
 * the catalogues. A revision 1.1 file gets defaults and a rescaled speed frequency. Unknown
 * versions give null, and unknown parts throw. A saved file, or a clone, compares equal to its
 * source until one of them changes.
 */
using System;
using System.IO;
using System.Linq;
using CANIOData;
using CANIO_Setup.Flash_Patterns;
using Xunit;

namespace CANIO_Setup.Tests
{
    public class ConfigurationFileTests
    {
        /// <summary>
        /// Current and voltage are stored as whole thousandths, so OVERCURRENT 7500 reads back as
        /// 7.5 and DROPOUTVOLTAGE 12500 as 12.5. FILT 65 resolves to the Speed filter.
        /// </summary>
        const string Revision17 = @"<CANIO Version=""1.7"" SleepTime=""300"">
  <DEVICE PROD=""172"" MODE=""1"" />
  <CONPOINT ID=""1"" ACK=""True"" />
  <OUTPUT ID=""0"" FILT=""65"" DROPOUTCAN=""2"" OVERCURRENT=""7500"" OUTPUTMODE=""Frequency"" CANDROPOUTTIME=""250"" DELAYOFFTIME=""5000"">
    <FLASHPATTERN DROPOUTVOLTAGE=""8000"" ISINVERTED=""False"" />
    <FREQUENCY MULTIPLIER=""5"" DIVISOR=""8"" />
  </OUTPUT>
  <OUTPUT ID=""1"" FILT=""16"" DROPOUTCAN=""0"" OVERCURRENT=""2000"" OUTPUTMODE=""Flash Pattern"" CANDROPOUTTIME=""0"" DELAYOFFTIME=""0"">
    <FLASHPATTERN DROPOUTVOLTAGE=""12500"" PATTERN=""1"" OPTION=""1"" CHANNEL=""0"" ISINVERTED=""True"" />
    <FREQUENCY MULTIPLIER=""1"" DIVISOR=""1"" />
  </OUTPUT>
</CANIO>";

        [Fact]
        public void Revision17FileOpens()
        {
            CANIODevice device = Catalogues.Read(Catalogues.WriteTemp(Revision17));

            // 0xAC is 172, the PROD value in the file.
            Assert.Equal(0xAC, device.GALLATRODevice.ProductNumber);
            Assert.Equal(1, device.GALLATRODeviceMode.ID);
            Assert.True(device.GALLATRODeviceMode.isSelected);
            Assert.Equal(1, device.ConnectionPoint.ID);
            Assert.True(device.isAcknowledgeEnabled);
            Assert.Equal(300, device.SleepTimer);

            var speed = device.OutputFilters[0];
            Assert.Equal("Speed", speed.Filter.Name);
            // DROPOUTCAN="2" is expected to map to Hold.
            Assert.Equal(CANDropOutAction.Hold, speed.CANDropOut);
            Assert.Equal(7.5m, speed.OverCurrent);
            Assert.IsType<CANIOFrequencyOutputMode>(speed.OutputMode);
            // OutputModes keeps the flash pattern mode at index 0 and the frequency mode at index
            // 1, whichever one is selected.
            Assert.Equal(5u, ((CANIOFrequencyOutputMode)speed.OutputModes[1]).Muliplier);
            Assert.Equal((ushort)250, speed.CANDropOutTime);
            Assert.Equal((ushort)5000, speed.DelayOffTime);

            var flash = (CANIOFlashPatternOutputMode)device.OutputFilters[1].OutputModes[0];
            // Same checks that the selected mode is the very object in the list, not an equal
            // copy.
            Assert.Same(flash, device.OutputFilters[1].OutputMode);
            Assert.Equal(12.5m, flash.DropOutVoltage);
            // PATTERN 1, OPTION 1 and CHANNEL 0 are resolved by ID to the pattern catalogue's
            // names.
            Assert.Equal("Single Flash", flash.FlashPattern.Name);
            Assert.Equal("Fast", flash.FlashPatternOption.Name);
            Assert.Equal("A", flash.FlashPatternChannel.Name);
            Assert.True(flash.isInverted);
        }

        [Fact]
        public void Revision11FileOpensWithTheSpeedFrequencyRescaled()
        {
            // This file has no MODE, ACK, CANDROPOUTTIME or DELAYOFFTIME, and OUTPUTMODE is empty
            // on the second output.
            string file = @"<CANIO Version=""1.1"" SleepTime=""60"">
  <DEVICE PROD=""172"" />
  <CONPOINT ID=""1"" />
  <OUTPUT ID=""0"" FILT=""65"" DROPOUTCAN=""1"" OVERCURRENT=""5000"" OUTPUTMODE=""Frequency"">
    <FLASHPATTERN DROPOUTVOLTAGE=""9000"" />
    <FREQUENCY MULTIPLIER=""3"" DIVISOR=""2"" />
  </OUTPUT>
  <OUTPUT ID=""1"" FILT=""99"" DROPOUTCAN=""0"" OVERCURRENT=""5000"" OUTPUTMODE="""">
    <FREQUENCY MULTIPLIER=""3"" DIVISOR=""2"" />
  </OUTPUT>
</CANIO>";
            CANIODevice device = Catalogues.Read(Catalogues.WriteTemp(file));

            // With no MODE the device falls back to mode 0, and with no ACK acknowledge is off.
            Assert.Equal(0, device.GALLATRODeviceMode.ID);
            Assert.False(device.isAcknowledgeEnabled);
            var frequency = (CANIOFrequencyOutputMode)device.OutputFilters[0].OutputModes[1];
            // The Speed output's frequency 3/2 is expected to be rescaled to 3000/3218. The second
            // output, whose FILT 99 matches no filter, keeps divisor 2, so it is not rescaled.
            Assert.Equal(3000u, frequency.Muliplier);
            Assert.Equal(3218u, frequency.Divisor);
            Assert.Null(device.OutputFilters[1].Filter);
            Assert.Null(device.OutputFilters[1].OutputMode);
            Assert.Equal(2u, ((CANIOFrequencyOutputMode)device.OutputFilters[1].OutputModes[1]).Divisor);
        }

        [Fact]
        public void UnknownRevisionGivesNullAndUnknownParts()
        {
            // An unknown version makes Read return null, while an unknown product or connection
            // point throws. Assert.Throws needs the exact type Exception, not a subclass.
            Assert.Null(Catalogues.Read(Catalogues.WriteTemp(@"<CANIO Version=""2.0"" />")));

            var device = Assert.Throws<Exception>(() => Catalogues.Read(Catalogues.WriteTemp(@"<CANIO Version=""1.7""><DEVICE PROD=""999"" /></CANIO>")));
            Assert.Equal("This device is not supported", device.Message);
            var point = Assert.Throws<Exception>(() => Catalogues.Read(Catalogues.WriteTemp(@"<CANIO Version=""1.7""><DEVICE PROD=""172"" /><CONPOINT ID=""77"" /></CANIO>")));
            Assert.Contains("Connection Point Not Found", point.Message);
        }

        [Fact]
        public void SavedConfigurationOpensBackEqual()
        {
            CANIODevice device = Catalogues.Read(Catalogues.WriteTemp(Revision17));
            // The added output 2 has no filter, so the round trip must keep that filter null.
            device.OutputFilters.Add(new CANIOOutput { Output = device.GALLATRODevice.Outputs.Single(x => x.ID == 2), OverCurrent = 1.5m });
            var flash = (CANIOFlashPatternOutputMode)device.OutputFilters[1].OutputModes[0];
            flash.FlashPattern = Patterns.PatternList.Single(x => x.ID == 2);
            // A cleared option must also survive the save and come back null.
            flash.FlashPatternOption = null;

            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cio");
            // WriteXML writes to a fresh path, so Read parses only what was just saved.
            XML_Editor.XMLWriter.WriteXML(path, device);
            CANIODevice saved = Catalogues.Read(path);

            Assert.True(device.Equals(saved));
            Assert.Null(saved.OutputFilters[2].Filter);
            Assert.Null(((CANIOFlashPatternOutputMode)saved.OutputFilters[1].OutputModes[0]).FlashPatternOption);
            Assert.Equal("Flash Pattern", saved.OutputFilters[1].OutputMode.OutputModeString);

            // Changing one setting after the equal check shows that Equals compares SleepTimer and
            // is not always true.
            saved.SleepTimer++;
            Assert.False(device.Equals(saved));
        }

        [Fact]
        public void CopyKeptToSpotUnsavedChangesHoldsEverySetting()
        {
            CANIODevice device = Catalogues.Read(Catalogues.WriteTemp(Revision17));
            device.CANSilentEnable = true;
            device.TextItems.Add(new CANIO_Setup.CANIOData.CANIOScreenTextItem());
            device.Actions.Add(new CANIO_Setup.CANIOData.CANIOAction());
            // The clone is the kept copy that unsaved changes are measured against, so it must
            // carry CANSilentEnable, text items, actions and the device's catalogue data.
            CANIODevice saved = device.Clone();

            Assert.True(saved.CANSilentEnable);
            Assert.Single(saved.TextItems);
            Assert.Single(saved.Actions);
            Assert.Equal("LBC-CANIO", saved.GALLATRODevice.ShortName);
            Assert.Equal(500, saved.GALLATRODevice.Outputs.Single(x => x.ID == 0).MaximumFrequency);
            Assert.True(device.Equals(saved));

            var speed = device.OutputFilters[0];
            // Moving the original from the frequency mode (index 1) to the flash mode (index 0)
            // must make the two unequal. This shows the clone does not share that output's
            // selected mode with the original.
            speed.OutputMode = speed.OutputModes[0];
            Assert.False(device.Equals(saved));
        }
    }
}
