/*
 * Drives the running simulator window through its broker controls and checks the results in three
 * places: the log text, the texts and colours of the controls, and a remembered-brokers file under
 * the user's application data folder. All tests share one Simulator fixture through the
 * "Simulator" collection. The constructor therefore stops any streaming that an earlier test left
 * running. The second test kills and restarts the broker process that the fixture holds.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace xWaveSimulator.Tests
{
    /// <summary>
    /// xUnit runs tests in the same collection one after another on the shared fixture, so the
    /// window state one test leaves is the state the next test starts with.
    /// </summary>
    [Collection("Simulator")]
    public class BrokerTests
    {
        private readonly Simulator sim;

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one and gives every
        /// test a stopped start.
        /// </summary>
        public BrokerTests(Simulator sim)
        {
            this.sim = sim;
            sim.StopStreaming();
        }

        /// <summary>
        /// Reaches a disconnected state from either starting point. It clicks only when the button
        /// reads "Disconnect", because a click on "Connect" would start a connection instead. It
        /// then waits, with a limit of 10, until the button reads "Connect".
        /// </summary>
        private void Disconnect()
        {
            if (sim.Text("btnConnect") == "Disconnect")
                sim.Click("btnConnect");
            Simulator.WaitFor(() => sim.Text("btnConnect") == "Connect", 10, "not disconnected");
        }

        /// <summary>
        /// Job 10: an empty broker gives an error line; Connect and Disconnect switch the button,
        /// menu and tray texts, and the broker is remembered.
        /// </summary>
        [Fact]
        public void ConnectRemembersTheBrokerAndDisconnects()
        {
            Disconnect();
            // An empty broker text must be refused before any connect attempt; the refusal shows
            // only as the error line in the log.
            sim.SetText("cbBroker", "");
            sim.Click("btnConnect");
            Simulator.WaitFor(() => sim.Log.Contains("Simulator → ERROR: Broker cannot be empthy string"), 5, "no error line");

            sim.SetText("cbBroker", "127.0.0.1");
            // The connection is made through the menu item, not the button. Afterwards the button,
            // the main menu and the tray menu must all show their disconnect texts, so the three
            // controls stay in step.
            sim.Click("mnuConnect");
            Simulator.WaitFor(() => sim.Log.Contains("Simulator → CONNECTED to: 127.0.0.1"), 10, "not connected");
            Assert.Equal("Disconnect", sim.Text("btnConnect"));
            Assert.Equal("Disconnect from Broker", sim.Text("mnuConnect"));
            Assert.Equal("Disconnect from Broker", sim.Text("mnuTrayConnect"));
            Assert.Contains("127.0.0.1", File.ReadAllLines(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "DeviceSimulator", "brokers.txt")));

            // The log length taken here marks where new output starts. The check below looks only
            // at text written after it, so an older disconnect line cannot satisfy the wait.
            int at = sim.Log.Length;
            sim.Click("mnuTrayConnect");
            Simulator.WaitFor(() => sim.Log.Substring(at).Contains("Simulator → MANUAL DISCONNECT."), 10, "not disconnected");
            Assert.Equal("Connect", sim.Text("btnConnect"));
            Assert.Equal("Connect to Broker", sim.Text("mnuTrayConnect"));
            Assert.Equal(Color.White, sim.Prop<Color>("cbBroker", "BackColor"));
        }

        /// <summary>
        /// Jobs 10 and 12: when the broker drops while streaming the broker box turns red and
        /// reconnects are tried; when it is back, the client reconnects and streaming resumes.
        /// </summary>
        [Fact]
        public void StreamingResumesAfterTheBrokerComesBack()
        {
            Assert.True(sim.Broker != null, "this test drops the broker it started itself: it needs port 1883 free");
            sim.SetSensors(Simulator.NewSensor("DROP00000001"));
            sim.StartStreaming();
            sim.WaitForVoyager(sim.Mark(), l => l.StartsWith("DATA DROP00000001 "));

            int at = sim.Log.Length;
            // Waiting for the process to exit makes sure the drop has happened before the checks
            // start. The window must then turn the broker box red and reset Start, and a failed
            // reconnect line must appear after the mark.
            sim.Broker.Kill();
            sim.Broker.WaitForExit();
            Simulator.WaitFor(() => sim.Prop<Color>("cbBroker", "BackColor") == Color.Red && sim.Text("btnStart") == "Start", 10, "the drop was not shown");
            Simulator.WaitFor(() => sim.Log.Substring(at).Contains("Simulator → CONNECT FAILED"), 10, "no reconnect was tried");
            Assert.Equal("Connect", sim.Text("btnConnect"));

            // A fresh mark taken before the restart stops a DATA line from before the drop from
            // counting. The limit of 30 leaves time for the reconnect tries to reach the new
            // broker.
            int mark = sim.Mark();
            sim.StartBroker();
            sim.WaitForVoyager(mark, l => l.StartsWith("DATA DROP00000001 "), 30);
            Assert.Equal("Stop", sim.Text("btnStart"));
            Assert.Equal(Color.White, sim.Prop<Color>("cbBroker", "BackColor"));
        }
    }
}
