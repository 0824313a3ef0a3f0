using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace xWaveSimulator.Tests
{
    [Collection("Simulator")]
    public class StartTests
    {
        private readonly Simulator sim;

        public StartTests(Simulator sim)
        {
            this.sim = sim;
        }

        /// <summary>
        /// Job 1: the program lives in the tray, greets, fills the broker box and reopens the last
        /// session.
        /// </summary>
        [Fact]
        public void StartRunsInTheTrayWithTheLastSession()
        {
            Assert.Contains("### Dorberen Device Simulator - Ready! ###", sim.Log);
            Assert.Contains("Simulation loaded from:", sim.Log);
            Assert.False(sim.Ui(() => sim.Form.Visible));
            Assert.True(sim.Get<NotifyIcon>("notifyIcon1").Visible);
            Assert.Contains("localhost", sim.Ui(() => sim.Get<object>("cbBroker").GetType().GetProperty("Items").GetValue(sim.Get<object>("cbBroker")) as System.Collections.IEnumerable).Cast<object>().Select(o => o.ToString()));
        }

        /// <summary>
        /// Job 2: Show opens the window at the bottom right; closing it hides it to the tray.
        /// </summary>
        [Fact]
        public void TrayShowAndCloseHides()
        {
            sim.Begin(() => sim.Get<ToolStripMenuItem>("mnuTrayShow").PerformClick());
            Simulator.WaitFor(() => sim.Ui(() => sim.Form.Visible), 10, "the window did not show");
            var area = sim.Ui(() => Screen.FromPoint(Cursor.Position).WorkingArea);
            Assert.Equal(area.Right, sim.Ui(() => sim.Form.Right));
            Assert.Equal(area.Bottom, sim.Ui(() => sim.Form.Bottom));

            sim.Begin(() => sim.Form.Close());
            Simulator.WaitFor(() => !sim.Ui(() => sim.Form.Visible), 10, "the window did not hide");
            Assert.False(sim.Ui(() => sim.Form.IsDisposed));
        }

        /// <summary>
        /// Job 14: About shows the splash with the version, and a click closes it.
        /// </summary>
        [Fact]
        public void AboutShowsTheVersionAndClosesOnClick()
        {
            sim.Click("mnuAbout");
            var about = sim.WaitForWindow(f => f.Text == "About");
            var picture = sim.Ui(() => about.Controls.OfType<PictureBox>().Single());
            Assert.StartsWith("v ", sim.Ui(() => picture.Controls[0].Text));
            sim.Ui(() => typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(picture, new object[] { EventArgs.Empty }));
            Simulator.WaitFor(() => sim.Ui(() => about.IsDisposed || !about.Visible), 10, "About did not close");
        }
    }
}
