/*
 * Exercises sensor management in the window: adding from three menus, the 99-sensor cap,
 * duplicating, deleting, copying a UID, the Device Settings dialog and the grid's right-click
 * menu. Each test replaces the sensor list with SetSensors and selects a sensor by its 1-based
 * position, while the form's gSelectedSensorIndex is 0-based. Dialogs are found with WaitForDialog
 * and driven on the UI thread. Message boxes are answered with AnswerMessageBox, which returns
 * their text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace xWaveSimulator.Tests
{
    [Collection("Simulator")]
    public class SensorTests
    {
        private readonly Simulator sim;

        public SensorTests(Simulator sim)
        {
            this.sim = sim;
            sim.StopStreaming();
        }

        /// <summary>
        /// Opens Add Sensor from the given menu item or button, types the prefix into tb_seed and
        /// presses the AcceptButton, which the designer set to OK. The count is read first so the
        /// helper works whatever the list already holds; it must then grow by exactly one.
        /// </summary>
        private void AddWithPrefix(string menuItem, string prefix)
        {
            int before = sim.Form.sensorList.Count;
            sim.Click(menuItem);
            var dialog = sim.WaitForDialog<AddSensor>();
            sim.Ui(() =>
            {
                dialog.tb_seed.Text = prefix;
                dialog.AcceptButton.PerformClick();
            });
            Simulator.WaitFor(() => sim.Form.sensorList.Count == before + 1, 10, "no sensor was added");
        }

        /// <summary>
        /// Job 3: the Sensor menu, the toolbar and the right-click menu each add a sensor of 3
        /// sine channels at 200 SPS whose UID is the prefix and a 10-digit counter.
        /// </summary>
        [Fact]
        public void AddSensorFromEachMenu()
        {
            sim.SetSensors();
            // Setting numberOfMaxID to 41 makes the counter predictable: the three adds take 42,
            // 43 and 44. Each number is padded to 10 digits after the prefix, for example "AB" +
            // "0000000042". The counter keeps rising across different prefixes.
            sim.Ui(() => sim.Form.numberOfMaxID = 41);
            AddWithPrefix("mnuNew", "AB");
            AddWithPrefix("btnAdd", "CD");
            AddWithPrefix("rcmAdd", "EF");
            Assert.Equal(new[] { "AB0000000042", "CD0000000043", "EF0000000044" }, sim.Form.sensorList.Select(s => s.UID));
            var sensor = sim.Form.sensorList[0];
            Assert.Equal(DataSimType.SineWave, sensor.Datasimtype);
            Assert.Equal(3, sensor.Channels.Count);
            Assert.All(sensor.Channels, c => Assert.Equal(200, c.SPS));
            // The grid key S03_UID belongs to the third sensor. Its parent category label shows
            // the two-digit position followed by the UID.
            Assert.Equal("Sensor 03: [EF0000000044]", sim.Row("S03_UID").Parent.Label);
        }

        /// <summary>
        /// Jobs 3 and 4: no 100th sensor, by adding or by duplicating.
        /// </summary>
        [Fact]
        public void NoMoreThan99Sensors()
        {
            // Exactly 99 sensors reach the cap, so New must be refused with the message. The UIDs
            // use a 10-digit counter, for example "MAX0000000001".
            sim.SetSensors(Enumerable.Range(1, 99).Select(i => Simulator.NewSensor($"MAX{i:D10}")).ToArray());
            sim.Click("mnuNew");
            Assert.Equal("Cannot add more sensors!\nMaximum number of simulated sensors is 99.", sim.AnswerMessageBox());

            // With 98 sensors, two copies would make 100. The whole duplicate is refused rather
            // than adding one copy up to 99, so the count stays at 98.
            sim.SetSensors(Enumerable.Range(1, 98).Select(i => Simulator.NewSensor($"MAX{i:D10}")).ToArray());
            sim.SelectSensor(1);
            sim.Click("mnuDuplicate");
            var dialog = sim.WaitForDialog<DuplicateSensor>();
            sim.Ui(() =>
            {
                dialog.num_szmultiply.Value = 2;
                dialog.AcceptButton.PerformClick();
            });
            Assert.Equal("Cannot add more sensors!\nMaximum number of simulated sensors is 99.", sim.AnswerMessageBox());
            Assert.Equal(98, sim.Form.sensorList.Count);
        }

        /// <summary>
        /// Job 4: the selected sensor is copied N times under the new prefix, channels and all.
        /// </summary>
        [Fact]
        public void DuplicateSelectedSensor()
        {
            // The changed frequency on channel 1 of the source shows that copies take channel
            // settings from the selected sensor rather than defaults.
            var source = Simulator.NewSensor("AB0000000007");
            source.Channels[1].SineGen.Frequency = 3.5;
            sim.SetSensors(Simulator.NewSensor("AB0000000006"), source);
            // With numberOfMaxID at 7, the copies are numbered 8 and 9. The dialog first offers
            // "AB", the prefix of the selected UID, and the test then replaces it with "XY".
            sim.Ui(() => sim.Form.numberOfMaxID = 7);
            sim.SelectSensor(2);
            sim.Click("btnDuplicate");
            var dialog = sim.WaitForDialog<DuplicateSensor>();
            Assert.Equal("AB", sim.Ui(() => dialog.tb_seed.Text));
            sim.Ui(() =>
            {
                dialog.num_szmultiply.Value = 2;
                dialog.tb_seed.Text = "XY";
                dialog.AcceptButton.PerformClick();
            });
            Simulator.WaitFor(() => sim.Form.sensorList.Count == 4, 10, "no copies were made");
            // The copies are appended after the two existing sensors, so Skip(2) yields them in
            // order; index 3 is the second copy.
            Assert.Equal(new[] { "XY0000000008", "XY0000000009" }, sim.Form.sensorList.Skip(2).Select(s => s.UID));
            Assert.Equal(3.5, sim.Form.sensorList[3].Channels[1].SineGen.Frequency);
        }

        /// <summary>
        /// Jobs 4, 5 and 6 with nothing selected: each says so and changes nothing.
        /// </summary>
        [Fact]
        public void WithoutSelectionDuplicateDeleteAndCopyRefuse()
        {
            sim.SetSensors(Simulator.NewSensor("ONLY000000001"));
            // Setting the static index to -1 means nothing is selected. Each of the three actions
            // must show its own message and leave the one sensor in place.
            Form1.gSelectedSensorIndex = -1;
            sim.Click("mnuDuplicate");
            Assert.Equal("Please select a sensor to duplicate!", sim.AnswerMessageBox());
            sim.Click("mnuDelete");
            Assert.Equal("No sensor selected to delete.", sim.AnswerMessageBox());
            sim.Click("rcmCopy");
            Assert.Equal("Please select a sensor first!", sim.AnswerMessageBox());
            Assert.Single(sim.Form.sensorList);
        }

        /// <summary>
        /// Job 5: delete asks first; No keeps the sensor, Yes removes it.
        /// </summary>
        [Fact]
        public void DeleteAfterConfirmation()
        {
            sim.SetSensors(Simulator.NewSensor("DEL000000001"), Simulator.NewSensor("DEL000000002"));
            sim.SelectSensor(1);
            sim.Click("rcmDelete");
            // Answering No refuses the confirmation, whose text names the selected UID, so both
            // sensors remain.
            Assert.Equal("Are you sure you want to delete sensor: DEL000000001?", sim.AnswerMessageBox(DialogResult.No));
            Assert.Equal(2, sim.Form.sensorList.Count);
            // The toolbar delete acts on the same selection. After Yes, the remaining sensor moves
            // to position 1 and its grid label is renumbered to Sensor 01.
            sim.Click("btnDelete");
            sim.AnswerMessageBox(DialogResult.Yes);
            Simulator.WaitFor(() => sim.Form.sensorList.Count == 1, 10, "the sensor was not removed");
            Assert.Equal("DEL000000002", sim.Form.sensorList[0].UID);
            Assert.Equal("Sensor 01: [DEL000000002]", sim.Row("S01_UID").Parent.Label);
        }

        /// <summary>
        /// Job 6: Copy Sensor ID puts the selected UID on the clipboard.
        /// </summary>
        [Fact]
        public void CopySensorId()
        {
            sim.SetSensors(Simulator.NewSensor("COPY00000001"), Simulator.NewSensor("COPY00000002"));
            sim.SelectSensor(2);
            sim.Click("rcmCopy");
            // Selecting position 2 must put the second UID on the clipboard. The clipboard is
            // polled on the UI thread.
            Simulator.WaitFor(() => sim.Ui(() => Clipboard.GetText()) == "COPY00000002", 10, "the UID is not on the clipboard");
        }

        /// <summary>
        /// Job 8: Device Settings from the right-click menu shows the sensor's values; OK writes
        /// the alarming level and modules back, the grid and the heartbeat show them; Cancel
        /// changes nothing.
        /// </summary>
        [Fact]
        public void DeviceSettingsDialog()
        {
            var sensor = Simulator.NewSensor("SET000000001");
            // The test expects this string to read "1AE00000" after Module 2 is set to index 5, so
            // only its third character changes.
            sensor.TypeInHB = "1A000000";
            sim.SetSensors(sensor);
            sim.SelectSensor(1);
            sim.Click("rcmSettings");
            var dialog = sim.WaitForDialog<Form2>();
            Assert.Equal("Sensor: SET000000001", sim.Ui(() => dialog.Text));
            // The dialog opens with the sensor's own values: alarming "00" and Module 1 at index
            // 1.
            Assert.Equal("00", sim.Ui(() => dialog.cb_Alarming.Text));
            Assert.Equal(1, sim.Ui(() => dialog.cbModule1.SelectedIndex));
            sim.Ui(() =>
            {
                dialog.cb_Alarming.SelectedIndex = 3;
                dialog.cbModule2.SelectedIndex = 5;
                dialog.cb_GSM.Checked = true;
                dialog.AcceptButton.PerformClick();
            });
            // OK writes the chosen index 3 back as the two-digit string "03", and the ticked GSM
            // box as "1".
            Simulator.WaitFor(() => sensor.Alarming == "03", 5, "the settings were not written");
            Assert.Equal("1AE00000", sensor.TypeInHB);
            Assert.Equal("1", sensor.GSM);
            // The grid rows S01_Alarming and S01_Modules must show the same choices as enum
            // members; they are read on the UI thread.
            Assert.Equal(AlarmingLevel.DO_03, sim.Ui(() => sim.Row("S01_Alarming").Value));
            Assert.Equal(ModuleCode.xStrain, sim.Ui(() => ((ModuleTypes)sim.Row("S01_Modules").Value).Module2));
            // Get_Heartbeat is private, so it is called through reflection. The test reads args[1]
            // after the call, which means that argument is passed by reference and written back.
            // The heartbeat text must end with the new type string.
            var args = new object[] { 0, "", 0u };
            sim.Ui(() => typeof(Form1).GetMethod("Get_Heartbeat", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(sim.Form, args));
            Assert.EndsWith("\"1AE00000\"\n]}", (string)args[1]);

            sim.Click("rcmSettings");
            dialog = sim.WaitForDialog<Form2>();
            sim.Ui(() =>
            {
                // Picking index 7 and then pressing Cancel must leave Alarming at "03", and the
                // dialog must close.
                dialog.cb_Alarming.SelectedIndex = 7;
                dialog.CancelButton.PerformClick();
            });
            Simulator.WaitFor(() => sim.Ui(() => !dialog.Visible), 5, "the dialog did not close");
            Assert.Equal("03", sensor.Alarming);
        }

        /// <summary>
        /// Walks the control tree depth-first, yielding each child before that child's own
        /// descendants. It is used to find the grid's inner view by its type name.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>
        /// Jobs 3 and 8: a right-click over a sensor's row opens the sensor menu for that sensor,
        /// and its Device Settings entry opens the dialog for it.
        /// </summary>
        [Fact]
        public void RightClickOnARowOpensTheSensorMenu()
        {
            sim.SetSensors(Simulator.NewSensor("RCLICK000001"), Simulator.NewSensor("RCLICK000002"));
            sim.SelectSensor(2);
            // The window is shown and given 500 ms so the grid is laid out before rows are
            // hit-tested by position.
            sim.Begin(() => sim.Get<ToolStripMenuItem>("mnuTrayShow").PerformClick());
            Simulator.WaitFor(() => sim.Form.Visible && sim.Form.IsHandleCreated, 10, "the window did not show");
            System.Threading.Thread.Sleep(500);
            // The context menu's private _strip field is read through reflection so the test can
            // check whether the menu opened and close it afterwards.
            var strip = sim.Ui(() => (ContextMenuStrip)typeof(Telerik.WinControls.UI.RadContextMenu).GetField("_strip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sim.Get<object>("sensorsMenu")));
            sim.Ui(() =>
            {
                var grid = sim.Form.obsProperties;
                // Scans down the grid at x = 30 in 2-pixel steps (y = 0, 2, 4 and so on, up to
                // Height - 2) for the first row element whose parent category starts with "Sensor
                // 01".
                var point = Enumerable.Range(0, grid.Height / 2).Select(y => new System.Drawing.Point(30, y * 2))
                    .First(p => grid.ElementTree.GetElementAtPoint(p) is Telerik.WinControls.UI.PropertyGridItemElement row && row.Data.Parent.Label.StartsWith("Sensor 01"));
                Control view = Descendants(grid).First(c => c.GetType().Name == "PropertyGridView");
                // The point is in grid coordinates. It is mapped through the screen into the inner
                // view's coordinates, because the mouse event goes to that view.
                var at = view.PointToClient(grid.PointToScreen(point));
                // OnMouseDown is protected on Control, so it is invoked through reflection with a
                // right-button event. This acts as a right-click over Sensor 01's row even though
                // sensor 2 is selected.
                typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Right, 1, at.X, at.Y, 0) });
            });
            Simulator.WaitFor(() => sim.Ui(() => strip.Visible), 5, "the sensor menu did not open");
            // The right-click must move the selection to that row's sensor, index 0, and Device
            // Settings must then open for RCLICK000001.
            Assert.Equal(0, Form1.gSelectedSensorIndex);
            sim.Click("rcmSettings");
            var dialog = sim.WaitForDialog<Form2>();
            Assert.Equal("Sensor: RCLICK000001", sim.Ui(() => dialog.Text));
            sim.Ui(() =>
            {
                dialog.CancelButton.PerformClick();
                strip.Close();
            });
            // Hides the window again so the shared form is back in its hidden state for later
            // tests.
            sim.Begin(() => sim.Form.Close());
            Simulator.WaitFor(() => !sim.Form.Visible && sim.Form.IsHandleCreated, 10, "the window did not hide");
        }
    }
}
