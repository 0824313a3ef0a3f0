using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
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
            Assert.Contains("### Dorberen Device Simulator - Ready! ###", sim.StartLog);
            Assert.Contains("Simulation loaded from:", sim.StartLog);
            Assert.False(sim.Ui(() => sim.Form.Visible));
            Assert.True(sim.Get<NotifyIcon>("notifyIcon1").Visible);
            Assert.Contains("localhost", sim.Prop<System.Collections.IEnumerable>("cbBroker", "Items").Cast<object>().Select(o => o.ToString()));
        }

        /// <summary>
        /// Job 2: Show opens the window at the bottom right; closing it hides it to the tray.
        /// </summary>
        [Fact]
        public void TrayShowAndCloseHides()
        {
            sim.Begin(() => sim.Get<ToolStripMenuItem>("mnuTrayShow").PerformClick());
            Simulator.WaitFor(() => sim.Form.Visible && sim.Form.IsHandleCreated, 10, "the window did not show");
            var area = sim.Ui(() => Screen.FromPoint(Cursor.Position).WorkingArea);
            Assert.Equal(area.Right, sim.Ui(() => sim.Form.Right));
            Assert.Equal(area.Bottom, sim.Ui(() => sim.Form.Bottom));

            // Read without Invoke: hiding to the tray makes the window's handle anew under Mono.
            sim.Begin(() => sim.Form.Close());
            Simulator.WaitFor(() => !sim.Form.Visible, 10, "the window did not hide");
            Assert.False(sim.Form.IsDisposed);
            // From the tray it still takes the broker's events on its UI thread.
            Simulator.WaitFor(() => sim.Form.IsHandleCreated, 5, "the hidden window has no handle");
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

        /// <summary>
        /// Jobs 1 and 13: a later start reads the saved settings, reopens the last session and,
        /// with Auto Start Simulation on, connects and streams by itself.
        /// </summary>
        [Fact]
        public void RestartWithAutoStartStreamsByItself()
        {
            string home = Path.Combine(sim.WorkDir, "restart");
            string session = Path.Combine(home, "auto.sim");
            Directory.CreateDirectory(home);
            SerializerHelpers.SerializeToFile(new SimulationSession { Broker = "localhost", Sensors = { Simulator.NewSensor("AUTO000000001") } }, session);
            // Where Mono keeps the exe's user settings: the exe's name and a hash of its URL.
            string exe = Path.Combine(Simulator.Bin, "xWaveSimulator.exe");
            string hash;
            using (var sha = SHA1.Create())
                hash = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes("file://" + exe)).Select(b => b.ToString("x2")));
            string config = Path.Combine(home, "xWaveSimulator", "xWaveSimulator.exe_Url_" + hash, "user.config");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <sectionGroup name=""userSettings"" type=""System.Configuration.UserSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"">
      <section name=""xWaveSimulator.Properties.Settings"" type=""System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"" requirePermission=""false"" />
    </sectionGroup>
  </configSections>
  <userSettings><xWaveSimulator.Properties.Settings>
    <setting name=""SimSession"" serializeAs=""String""><value>{session}</value></setting>
    <setting name=""AutoStartOnBoot"" serializeAs=""String""><value>True</value></setting>
  </xWaveSimulator.Properties.Settings></userSettings>
</configuration>");

            int mark = sim.Mark();
            var psi = new ProcessStartInfo("mono", $"\"{exe}\"") { UseShellExecute = false };
            psi.EnvironmentVariables["XDG_DATA_HOME"] = home;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            using (var program = Process.Start(psi))
            {
                try
                {
                    sim.WaitForVoyager(mark, l => l.StartsWith("DATA AUTO000000001 "), 40);
                    Assert.Contains("localhost", File.ReadAllText(Path.Combine(home, "DeviceSimulator", "brokers.txt")));
                }
                finally
                {
                    program.Kill();
                }
            }
        }
    }
}
