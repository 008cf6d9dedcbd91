/*
 * Tests the setup page view model against the shipped catalogues. Choosing a device rebuilds the
 * tabs, output rows and device modes, and changing the connection point re-resolves the filters
 * chosen on outputs and text sources. The filter choice decides an output's modes. Typed values
 * are clamped and formatted. Also tests the recent files list.
 */
using System.IO;
using System.Linq;
using CANIO_Setup.GUI;
using CANIO_Setup.GUI.Setup_View.Output_Mode_View;
using CANIOData;
using Xunit;

namespace CANIO_Setup.Tests
{
    public class SetupPageTests
    {
        /// <summary>
        /// Catalogues.Build must run first because the page's device and connection point lists
        /// come from it. A value of 0 leaves that choice unset.
        /// </summary>
        static SetupViewModel NewPage(int product = 0, int point = 0)
        {
            Catalogues.Build();
            var page = new SetupViewModel(null);
            if (product != 0) page.GALLATRODevice = page.WelroDex.Single(x => x.ProductNumber == product);
            if (point != 0) page.ConnectionPoint = page.ConnectionPoints.Single(x => x.ID == point);
            return page;
        }

        [Fact]
        public void DeviceChangeRebuildsOutputsTabsAndModes()
        {
            var page = NewPage();
            Assert.Empty(page.OutputFilters);

            page.GALLATRODevice = page.WelroDex.Single(x => x.ProductNumber == 0xB1);
            // Device 0xB1 brings an extra Video tab and two outputs. The device list leaves out
            // product 0xE7.
            Assert.Equal(new[] { "Outputs", "Video" }, page.SetupTabs.Select(x => x.Header));
            Assert.Equal(2, page.OutputFilters.Count);
            Assert.DoesNotContain(page.WelroDex, x => x.ProductNumber == 0xE7);

            page.GALLATRODevice = page.WelroDex.Single(x => x.ProductNumber == 0xAC);
            Assert.Equal(new[] { "Outputs" }, page.SetupTabs.Select(x => x.Header));
            Assert.Equal(new[] { 0, 1, 2 }, page.OutputFilters.Select(x => x.Output.ID));
            // The model's outputs are sorted before comparing, so only their IDs are checked, not
            // their order.
            Assert.Equal(new[] { 0, 1, 2 }, page.Device.OutputFilters.Select(x => x.Output.ID).OrderBy(x => x));
            Assert.Equal(new[] { 0, 1 }, page.GALLATRODeviceModes.Select(x => x.ID));
            Assert.Equal(0, page.SelectedGALLATRODeviceMode.ID);

            // Running the command on mode 1 writes it to the device and clears mode 0, so only one
            // mode stays selected.
            page.GALLATRODeviceModes[1].selectedCMD.Execute(null);
            Assert.Equal(1, page.Device.GALLATRODeviceMode.ID);
            Assert.False(page.GALLATRODeviceModes[0].isSelected);

            // Going back to 0xB1 trims the model to outputs 0 and 1 and the modes to mode 0.
            page.GALLATRODevice = page.WelroDex.Single(x => x.ProductNumber == 0xB1);
            Assert.Equal(new[] { 0, 1 }, page.Device.OutputFilters.Select(x => x.Output.ID).OrderBy(x => x));
            Assert.Equal(new[] { 0 }, page.GALLATRODeviceModes.Select(x => x.ID));
        }

        [Fact]
        public void ConnectionPointChangeRepicksEachOutputsFilter()
        {
            var page = NewPage(0xAC, 1);

            var analog = page.OutputFilters.Single(x => x.Output.ID == 0);
            var plain = page.OutputFilters.Single(x => x.Output.ID == 1);
            // Output 0 is also offered a "-" entry plus Engine RPM and Speed, while output 1 gets
            // only the first four.
            Assert.Equal(new[] { "-- None --", "Gear: Reverse", "Handbrake", "Ignition", "-", "Engine RPM", "Speed" }, analog.Filters.Select(x => x.Name));
            Assert.Equal(new[] { "-- None --", "Gear: Reverse", "Handbrake", "Ignition" }, plain.Filters.Select(x => x.Name));

            analog.Filter = analog.Filters.Single(x => x.Name == "Handbrake");
            plain.Filter = plain.Filters.Single(x => x.Name == "Gear: Reverse");
            // After the switch, the Handbrake choice on output 0 becomes the new point's filter
            // with ID 0x10. The Gear: Reverse choice on output 1 is dropped in both the view and
            // the model.
            page.ConnectionPoint = page.ConnectionPoints.Single(x => x.ID == 2);

            Assert.Same(page.ConnectionPoint.Filters.Single(x => x.ID == 0x10), analog.Filter);
            Assert.Null(plain.Filter);
            Assert.Null(plain.OutputFilter.Filter);

            // A text item source built from point 2's filter is expected to re-resolve to ID 0x10
            // on point 1, and to become null when no connection point is set.
            analog.Filter = analog.Filters.Single(x => x.Name == "-");
            var source = new CANIO_Setup.CANIOData.CANIOSource.CANIOSourceVehicleCAN(page.ConnectionPoint.Filters[0]);
            page.Device.TextItems.Add(new CANIO_Setup.CANIOData.CANIOScreenTextItem { Source = source });
            page.ConnectionPoint = page.ConnectionPoints.Single(x => x.ID == 1);
            Assert.Null(analog.OutputFilter.Filter);
            Assert.Equal(0x10, source.Filter.ID);
            page.ConnectionPoint = null;
            Assert.Null(source.Filter);
        }

        [Fact]
        public void FilterChoiceSetsTheOutputModes()
        {
            var page = NewPage(0xAC, 1);
            var output = page.OutputFilters.Single(x => x.Output.ID == 0);

            // Speed gives one frequency mode view, and Handbrake one flash pattern view. Entry 0
            // (-- None --) clears the filter, the modes and the selected mode.
            output.Filter = output.Filters.Single(x => x.Name == "Speed");
            Assert.IsType<OutputModeFrequencyViewModel>(Assert.Single(output.OutputModes));
            Assert.IsType<CANIOFrequencyOutputMode>(output.OutputFilter.OutputMode);

            output.Filter = output.Filters.Single(x => x.Name == "Handbrake");
            Assert.IsType<OutputModeFlashPatternViewModel>(Assert.Single(output.OutputModes));
            Assert.IsType<CANIOFlashPatternOutputMode>(output.OutputFilter.OutputMode);

            output.Filter = output.Filters[0];
            Assert.Null(output.OutputFilter.Filter);
            Assert.Empty(output.OutputModes);
            Assert.Null(output.OutputFilter.OutputMode);
        }

        [Fact]
        public void OverCurrentAndDropOutVoltageStayWithinTheOutputsLimits()
        {
            var page = NewPage(0xAC);
            var output = page.OutputFilters.Single(x => x.Output.ID == 1);

            // Output 1 keeps over-current between 1 and 10 and shows one decimal. 2.25 becomes
            // 2.3, so this midpoint rounds up, not to even. Text that is not a number leaves the
            // value as it was.
            output.OverCurrent = "50";
            Assert.Equal(10m, output.OutputFilter.OverCurrent);
            output.OverCurrent = "0.2";
            Assert.Equal(1m, output.OutputFilter.OverCurrent);
            output.OverCurrent = "2.25";
            Assert.Equal("2.3", output.OverCurrent);
            output.OverCurrent = "lots";
            Assert.Equal(2.3m, output.OutputFilter.OverCurrent);

            var flash = new OutputModeFlashPatternViewModel((CANIOFlashPatternOutputMode)output.OutputFilter.OutputModes[0], output.Output);
            // Drop-out voltage for this output is clamped to between 8 and 32 and shown with one
            // decimal.
            flash.DropOutVoltage = "5";
            Assert.Equal(8m, ((CANIOFlashPatternOutputMode)output.OutputFilter.OutputModes[0]).DropOutVoltage);
            flash.DropOutVoltage = "40";
            Assert.Equal("32.0", flash.DropOutVoltage);
        }

        [Fact]
        public void SleepTimerShowsHoursMinutesAndSecondsAndIsCapped()
        {
            var page = NewPage();
            // The seconds are followed by the time in hours, minutes and seconds, with zero parts
            // left out. 3725 = 3600 + 120 + 5 gives 1h2m5s, and 125 gives 2m5s. Values are capped
            // at 60000, and text that is not a number changes nothing.
            Assert.Equal("0 (0s)", page.SleepTimer);
            page.SleepTimer = "3725";
            Assert.Equal("3725 (1h2m5s)", page.SleepTimer);
            page.SleepTimer = "125";
            Assert.Equal("125 (2m5s)", page.SleepTimer);
            page.SleepTimer = "70000";
            Assert.Equal(60000, page.Device.SleepTimer);
            page.SleepTimer = "soon";
            Assert.Equal(60000, page.Device.SleepTimer);
        }

        [Fact]
        public void RecentFilesKeepTheNewestFirstWithinTheLimit()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "mru.xml");
            // The list is limited to 3 entries and stored in a file under a random folder. New MRU
            // instances read that file back, which shows every change is saved.
            var recent = new mru.MRU(file, 3);
            string[] shown = null;
            recent.PathsListChanged += (sender, e) => shown = e.Paths;

            // Trace: a; b,a; it's,b,a; d,it's,b, where a drops past the limit. Adding b again
            // moves it to the front, giving b,d,it's. The apostrophe checks that such a name
            // survives storage.
            foreach (var path in new[] { "a.cio", "b.cio", "it's.cio", "d.cio", "b.cio" })
            {
                recent.addPath(path);
            }
            Assert.Equal(new[] { "b.cio", "d.cio", "it's.cio" }, shown);

            recent.deletePath("it's.cio");
            Assert.Equal(new[] { "b.cio", "d.cio" }, new mru.MRU(file, 3).Paths);

            recent.deletePath("b.cio");
            recent.deletePath("d.cio");
            Assert.Empty(new mru.MRU(file, 3).Paths);
        }
    }
}
