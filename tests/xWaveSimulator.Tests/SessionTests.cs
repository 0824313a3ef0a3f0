/*
 * Covers session files. It checks closing, saving, opening and Save As, opening the older
 * ArrayOfSensor form and an unknown file, and refusing file actions while streaming. File dialogs
 * are answered with AnswerFileDialog, where null means a cancel, and all files are written under
 * sim.WorkDir. The stored SimSession setting holds the current session path and is empty after a
 * close.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

namespace xWaveSimulator.Tests
{
    [Collection("Simulator")]
    public class SessionTests
    {
        private readonly Simulator sim;

        public SessionTests(Simulator sim)
        {
            this.sim = sim;
            sim.StopStreaming();
        }

        /// <summary>
        /// Jobs 9 and 10: New disconnects as the user's Disconnect does and the remembered broker
        /// can be picked again; Save with no session file asks for a path, again after a cancel;
        /// Open brings the same sensors and broker back; Save writes to the opened file, and after
        /// Save As to that file.
        /// </summary>
        [Fact]
        public void SaveNewOpenAndSaveAs()
        {
            string path = Path.Combine(sim.WorkDir, "saved.sim");
            // Closing the session must disconnect the way a user Disconnect does: the button
            // returns to Connect, the broker box is white, and SimSession is emptied.
            sim.Connect();
            sim.Click("closeSimulationToolStripMenuItem");
            Simulator.WaitFor(() => sim.Text("btnConnect") == "Connect" && (string)Simulator.Setting("SimSession") == "", 10, "the session was not closed");
            Assert.Equal(Color.White, sim.Prop<Color>("cbBroker", "BackColor"));

            // the emptied box takes the remembered broker picked from its list, as the list sets it
            sim.Ui(() => ((System.Windows.Forms.ToolStripComboBox)typeof(Telerik.WinControls.UI.RadItem).GetField("Item", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sim.Get<object>("cbBroker"))).SelectedItem = "localhost");
            // The broker picked from the list must connect, with a limit of 20.
            sim.Click("btnConnect");
            Simulator.WaitFor(() => sim.Text("btnConnect") == "Disconnect", 20, "the picked broker was not connected");

            // The Compressed stream type and the amplitude of 123 on channel 2 are not defaults,
            // so the reopened file can show that they were saved.
            var sensor = Simulator.NewSensor("SESS00000001", StreamType.Compressed);
            sensor.Channels[2].SineGen.Amplitude = 123;
            sim.SetSensors(sensor, Simulator.NewSensor("SESS00000002"));
            sim.SetText("cbBroker", "localhost");
            sim.Click("saveSimulationToolStripMenuItem");
            // The first Save is cancelled with null. The second Save must ask for the path again,
            // because the cancel set no session file.
            sim.AnswerFileDialog(null);
            sim.Click("saveSimulationToolStripMenuItem");
            sim.AnswerFileDialog(path);
            // Once saved, SimSession holds the path, so later plain Saves write there without
            // asking.
            Simulator.WaitFor(() => File.Exists(path) && (string)Simulator.Setting("SimSession") == path, 10, "the session was not saved");

            sim.Click("closeSimulationToolStripMenuItem");
            // Closing empties both the sensor list and the broker box, so the values seen after
            // opening can only come from the file.
            Simulator.WaitFor(() => sim.Form.sensorList.Count == 0 && sim.Text("cbBroker") == "", 10, "the session was not closed");

            sim.Click("openSimulationSetupToolStripMenuItem");
            sim.AnswerFileDialog(path);
            Simulator.WaitFor(() => sim.Form.sensorList.Count == 2, 10, "the session was not opened");
            Assert.Equal(new[] { "SESS00000001", "SESS00000002" }, sim.Form.sensorList.Select(s => s.UID));
            Assert.Equal(StreamType.Compressed, sim.Form.sensorList[0].Streamtype);
            Assert.Equal(123, sim.Form.sensorList[0].Channels[2].SineGen.Amplitude);
            Assert.Equal("localhost", sim.Text("cbBroker"));

            // A UID changed after opening must reach the file on a plain Save, which reports the
            // path in a message box.
            sim.Ui(() => sim.Form.sensorList[1].UID = "SESS00000003");
            sim.Click("saveSimulationToolStripMenuItem");
            Assert.Equal("Session saved in " + path, sim.AnswerMessageBox());
            Assert.Contains("SESS00000003", File.ReadAllText(path));

            string copy = Path.Combine(sim.WorkDir, "copy.sim");
            // After a close, Save As makes copy.sim the session file, so the following Save writes
            // there and names it.
            sim.Click("closeSimulationToolStripMenuItem");
            sim.Click("saveSimulationAsToolStripMenuItem");
            sim.AnswerFileDialog(copy);
            sim.Click("saveSimulationToolStripMenuItem");
            Assert.Equal("Session saved in " + copy, sim.AnswerMessageBox());
        }

        /// <summary>
        /// Job 9: a file of the older ArrayOfSensor form opens too, with no broker; a file of no
        /// known form is refused with a message and no session is opened.
        /// </summary>
        [Fact]
        public void OpenOlderArrayOfSensorFileAndRefuseUnknown()
        {
            // A plain-text file must be refused with a message, leave SessionOpened false and log
            // no "loaded" line.
            string notes = Path.Combine(sim.WorkDir, "notes.sim");
            File.WriteAllText(notes, "hello\nworld\n");
            sim.Click("openSimulationSetupToolStripMenuItem");
            sim.AnswerFileDialog(notes);
            Assert.Equal("Unknown file format.", sim.AnswerMessageBox());
            Assert.False(sim.Form.SessionOpened);
            Assert.DoesNotContain("notes.sim loaded", sim.Log);

            string path = Path.Combine(sim.WorkDir, "old.sim");
            // Writes a sensor list under the ArrayOfSensor root, which holds only sensors. Opening
            // it must empty the broker box that was set to localhost just before, and the sensor
            // must keep its three channels.
            using (var writer = new StreamWriter(path))
                new XmlSerializer(typeof(List<Sensor>), new XmlRootAttribute("ArrayOfSensor")).Serialize(writer, new List<Sensor> { Simulator.NewSensor("OLD000000001") });
            sim.SetText("cbBroker", "localhost");
            sim.Click("openSimulationSetupToolStripMenuItem");
            sim.AnswerFileDialog(path);
            Simulator.WaitFor(() => sim.Form.sensorList.Count == 1 && sim.Form.sensorList[0].UID == "OLD000000001", 10, "the file was not opened");
            Assert.Equal("", sim.Text("cbBroker"));
            Assert.Equal(3, sim.Form.sensorList[0].Channels.Count);
        }

        /// <summary>
        /// Job 9: while streaming, New, Open, Save and Save As are refused.
        /// </summary>
        [Fact]
        public void FileActionsRefusedWhileStreaming()
        {
            sim.SetSensors(Simulator.NewSensor("BUSY00000001"));
            sim.StartStreaming();
            // The handlers are invoked through reflection with a null sender and null event
            // arguments, because the menu items are disabled while streaming, as the last check
            // shows. Open's message is worded differently from the other three, and the sensor
            // list must stay as it was.
            sim.Begin(() => typeof(Form1).GetMethod("closeSimulationToolStripMenuItem_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(sim.Form, new object[] { null, null }));
            Assert.Equal("Please Stop the simulation first!!!", sim.AnswerMessageBox());
            sim.Begin(() => typeof(Form1).GetMethod("openSimulationSetupToolStripMenuItem_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(sim.Form, new object[] { null, null }));
            Assert.Equal("Stop the simulation first!!!", sim.AnswerMessageBox());
            sim.Begin(() => typeof(Form1).GetMethod("saveSimulationToolStripMenuItem_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(sim.Form, new object[] { null, null }));
            Assert.Equal("Please Stop the simulation first!!!", sim.AnswerMessageBox());
            sim.Begin(() => typeof(Form1).GetMethod("saveSimulationAsToolStripMenuItem_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(sim.Form, new object[] { null, null }));
            Assert.Equal("Please Stop the simulation first!!!", sim.AnswerMessageBox());
            Assert.Single(sim.Form.sensorList);
            Assert.False(sim.Prop<bool>("openSimulationSetupToolStripMenuItem", "Enabled"));
        }
    }
}
