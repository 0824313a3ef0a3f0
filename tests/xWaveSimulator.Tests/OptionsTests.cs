/*
 * Checks the Options menu in three areas. Each toggle must flip both its menu tick and the stored
 * setting, which is read back through Simulator.Setting. The log entries must copy the log to the
 * clipboard and clear it. The interface entries must switch the application theme and the window's
 * brightness. Because the window is shared with other tests, each toggle is put back where it
 * started, and the theme test hides the window again at the end.
 */
using System;
using System.Windows.Forms;
using Telerik.WinControls;
using Xunit;

namespace xWaveSimulator.Tests
{
    [Collection("Simulator")]
    public class OptionsTests
    {
        private readonly Simulator sim;

        public OptionsTests(Simulator sim)
        {
            this.sim = sim;
            sim.StopStreaming();
        }

        /// <summary>
        /// Reads the item's IsChecked property. It is used both to learn the starting state and to
        /// poll for the change.
        /// </summary>
        private bool IsChecked(string item) => sim.Prop<bool>(item, "IsChecked");

        /// <summary>
        /// Job 13: Auto Start Simulation is ticked and saved, and ticked off again.
        /// </summary>
        [Fact]
        public void AutoStartIsSaved()
        {
            // The starting tick is read rather than assumed, because earlier tests on the shared
            // window may have left it either way. Clicking twice restores it.
            bool before = IsChecked("mnuAutoStart");
            sim.Click("mnuAutoStart");
            Simulator.WaitFor(() => IsChecked("mnuAutoStart") != before, 5, "not ticked");
            Assert.Equal(!before, Simulator.Setting("AutoStartOnBoot"));
            sim.Click("mnuAutoStart");
            Simulator.WaitFor(() => IsChecked("mnuAutoStart") == before && (bool)Simulator.Setting("AutoStartOnBoot") == before, 5, "not ticked off");
        }

        /// <summary>
        /// Job 13: the log is copied and cleared; with Autoscroll off new lines leave the caret
        /// where it was, and the choice is saved.
        /// </summary>
        [Fact]
        public void LogCopyClearAndAutoscroll()
        {
            // Text written to the console is expected to reach the window's log. The clipboard is
            // read on the UI thread through sim.Ui, because clipboard calls need a
            // single-threaded-apartment thread.
            Console.WriteLine("copy me");
            sim.Click("mnuLogCopy");
            Simulator.WaitFor(() => sim.Ui(() => Clipboard.GetText()).Contains("copy me"), 5, "the log was not copied");
            sim.Click("mnuLogClear");
            // An empty log after the clear also matters below: the autoscroll check compares the
            // caret with the full log length.
            Simulator.WaitFor(() => sim.Log == "", 5, "the log was not cleared");

            sim.Click("mnuLogAutoScrool");
            Simulator.WaitFor(() => !IsChecked("mnuLogAutoScrool"), 5, "Autoscroll was not ticked off");
            Assert.False((bool)Simulator.Setting("LogAutoScrool"));
            // With autoscroll off, the caret is placed at 0 and must still be at 0 after a new
            // line is logged. With autoscroll on, the caret must sit at the end of the log, so
            // SelectionStart equals sim.Log.Length.
            var log = sim.Get<TextBox>("logTextBox");
            sim.Ui(() => log.SelectionStart = 0);
            Console.WriteLine("a line that does not scroll");
            Simulator.WaitFor(() => sim.Log.Contains("does not scroll"), 5, "the line was not logged");
            Assert.Equal(0, sim.Ui(() => log.SelectionStart));

            sim.Click("mnuLogAutoScrool");
            Simulator.WaitFor(() => IsChecked("mnuLogAutoScrool"), 5, "Autoscroll was not ticked");
            Console.WriteLine("a line that scrolls");
            Simulator.WaitFor(() => sim.Log.Contains("that scrolls"), 5, "the line was not logged");
            Assert.Equal(sim.Log.Length, sim.Ui(() => log.SelectionStart));
            Assert.True((bool)Simulator.Setting("LogAutoScrool"));
        }

        /// <summary>
        /// Job 13: Dark is saved, ticked alone and darkens the window; Light brings it back.
        /// </summary>
        [Fact]
        public void InterfaceDarkAndLight()
        {
            // Dark and Light behave as a pair: ticking one must untick the other. The saved
            // UIInterface value and the Telerik application theme name both follow the choice.
            sim.Click("mnuInterfaceDark");
            Simulator.WaitFor(() => IsChecked("mnuInterfaceDark"), 5, "Dark was not ticked");
            Assert.False(IsChecked("mnuInterfaceLight"));
            Assert.Equal("Dark_Dorberen2024", Simulator.Setting("UIInterface"));
            Assert.Equal("Office2019Dark", ThemeResolutionService.ApplicationThemeName);
            // The form must be visible and have a handle before its BackColor is read.
            // GetBrightness runs from 0 to 1; below 0.3 counts as dark here and above 0.7 as
            // light.
            sim.Begin(() => sim.Get<ToolStripMenuItem>("mnuTrayShow").PerformClick());
            Simulator.WaitFor(() => sim.Form.Visible && sim.Form.IsHandleCreated, 10, "the window did not show");
            Assert.True(sim.Ui(() => sim.Form.BackColor.GetBrightness()) < 0.3);

            sim.Click("mnuInterfaceLight");
            Simulator.WaitFor(() => IsChecked("mnuInterfaceLight") && sim.Ui(() => sim.Form.BackColor.GetBrightness()) > 0.7, 5, "Light did not come back");
            Assert.False(IsChecked("mnuInterfaceDark"));
            Assert.Equal("Light_Dorberen2024", Simulator.Setting("UIInterface"));
            // Closing must hide the form, not destroy it: the check wants the form invisible with
            // its handle still created, so later tests find the same window.
            sim.Begin(() => sim.Form.Close());
            Simulator.WaitFor(() => !sim.Form.Visible && sim.Form.IsHandleCreated, 10, "the window did not hide");
        }
    }
}
