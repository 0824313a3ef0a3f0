using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using xWaveSimulator;

namespace xWaveSimulator.Tests
{
    /// <summary>
    /// The program as a user starts it: Program.Main on its own UI thread, with mosquitto on
    /// localhost and the server stand-in connected to it. Shared by every test, one at a time.
    /// </summary>
    public sealed class Simulator : IDisposable
    {
        public static readonly string Bin = Path.GetDirectoryName(typeof(Simulator).Assembly.Location);
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Bin, "../../../.."));
        public static readonly string Data = Path.Combine(Repo, "tests/data");
        public readonly string WorkDir = Path.Combine(Path.GetTempPath(), "xwsim-" + Guid.NewGuid().ToString("N"));
        public Form1 Form;
        public string StartLog;
        private readonly Thread _ui;
        public Process Broker;
        public Process Voyager;
        public readonly ConcurrentQueue<string> VoyagerLines = new ConcurrentQueue<string>();

        public Simulator()
        {
            Directory.CreateDirectory(WorkDir);
            if (!BrokerListens())
                StartBroker();
            StartVoyager();

            // What an earlier run left behind: a saved broker and the last session.
            string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DeviceSimulator");
            Directory.CreateDirectory(appData);
            File.WriteAllText(Path.Combine(appData, "brokers.txt"), "localhost\n");
            string session = Path.Combine(WorkDir, "last.sim");
            SerializerHelpers.SerializeToFile(new SimulationSession { Broker = "localhost", Sensors = { NewSensor("LAST0000000001") } }, session);
            SetSetting("SimSession", session);
            SetSetting("AutoStartOnBoot", false);
            SetSetting("LogAutoScrool", true);
            SetSetting("UIInterface", "Light_Dorberen2024");

            _ui = new Thread(() => typeof(Form1).Assembly.GetType("xWaveSimulator.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.IsBackground = true;
            _ui.Start();
            // Console keeps the log writer inside a synchronized wrapper.
            Func<object> writer = () => Console.Out.GetType().GetField("_out", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(Console.Out);
            WaitFor(() => writer() is TextBoxWriter, 20, "Form1 was not created");
            Form = (Form1)((Control)typeof(TextBoxWriter).GetField("_box", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(writer())).FindForm();
            WaitFor(() => Form.IsHandleCreated, 10, "the window handle was not created");
            WaitFor(() => Log.Contains("Ready!"), 10, "DoAutoStart did not run");
            StartLog = Log;
        }

        /// <summary>
        /// Ends the program through the tray's Exit, so that its threads are gone when the test
        /// domain unloads.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Disconnected first: an MQTT event after the exit would wait for the UI thread
                // for ever, and so would the unloading of the test domain.
                StopStreaming();
                if (Text("btnConnect") == "Disconnect")
                    Click("btnConnect");
                WaitFor(() => Text("btnConnect") == "Connect", 10, "not disconnected");
                Ui(() => Get<ToolStripMenuItem>("mnuTrayExit").PerformClick());
                _ui.Join(10000);
            }
            catch (Exception) { }
            try { Voyager?.Kill(); } catch (Exception) { }
            try { Broker?.Kill(); } catch (Exception) { }
        }

        public static bool BrokerListens()
        {
            try
            {
                using (new TcpClient("localhost", 1883)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void StartBroker()
        {
            Broker = Process.Start(new ProcessStartInfo("sh", "-c 'exec mosquitto -p 1883 > /dev/null 2>&1'") { UseShellExecute = false });
            WaitFor(BrokerListens, 10, "mosquitto did not start");
        }

        private void StartVoyager()
        {
            var psi = new ProcessStartInfo("dotnet", $"\"{Repo}/stubs/Voyager/bin/Debug/net10.0/Voyager.dll\" localhost")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            Voyager = Process.Start(psi);
            Voyager.OutputDataReceived += (s, e) => { if (e.Data != null) VoyagerLines.Enqueue(e.Data); };
            Voyager.BeginOutputReadLine();
            WaitFor(() => VoyagerLines.Contains("READY"), 20, "the server stand-in did not connect");
        }

        /// <summary>
        /// A sensor as Add Sensor makes it.
        /// </summary>
        public static Sensor NewSensor(string uid, StreamType stream = StreamType.Uncompressed, DataSimType data = DataSimType.SineWave)
        {
            var sensor = new Sensor { UID = uid, NumberOfChannels = 3, DeviceType = Sensortype.xWave, Streamtype = stream, Datasimtype = data };
            for (int i = 0; i < 3; i++)
                sensor.Channels.Add(new Channel { SPS = 200, Scale = 1, SineGen = new Singen { Amplitude = 300, Frequency = 1.67, Timeroll = 1 } });
            return sensor;
        }

        public static void WaitFor(Func<bool> condition, double seconds, string what) => WaitFor(condition, seconds, () => what);

        public static void WaitFor(Func<bool> condition, double seconds, Func<string> what)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException(what());
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs an action with every thread of the program in a culture, as on a machine set to
        /// it; "de-DE" writes 12.4 as "12,4".
        /// </summary>
        public static void InCulture(string name, Action action)
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        public static object Setting(string name)
        {
            var settings = typeof(Form1).Assembly.GetType("xWaveSimulator.Properties.Settings");
            return settings.GetProperty(name).GetValue(settings.GetProperty("Default").GetValue(null));
        }

        public static void SetSetting(string name, object value)
        {
            var settings = typeof(Form1).Assembly.GetType("xWaveSimulator.Properties.Settings");
            var def = settings.GetProperty("Default").GetValue(null);
            settings.GetProperty(name).SetValue(def, value);
            settings.GetMethod("Save").Invoke(def, null);
        }

        public void Ui(Action action) => Form.Invoke(action);

        public T Ui<T>(Func<T> func) => (T)Form.Invoke(func);

        /// <summary>
        /// A private field of Form1 by name, read on the UI thread.
        /// </summary>
        public T Get<T>(string field) => Ui(() => (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(Form));

        public object Call(string method, params object[] args) => Ui(() => typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(Form, args));

        public string Log => Ui(() => Get<Control>("logTextBox").Text);

        /// <summary>
        /// Starts an action that may open a modal window, without waiting for it.
        /// </summary>
        public void Begin(Action action) => Form.BeginInvoke(action);

        /// <summary>
        /// Waits for an open window of type T (a dialog or a message box) and hands it over.
        /// </summary>
        public Form WaitForWindow(Func<Form, bool> match, double seconds = 10)
        {
            Form found = null;
            WaitFor(() => (found = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f)))) != null, seconds, "no such window opened");
            return found;
        }

        public T WaitForDialog<T>() where T : Form => (T)WaitForWindow(f => f is T);

        /// <summary>
        /// Waits for a message box, answers it and returns its text.
        /// </summary>
        public string AnswerMessageBox(DialogResult answer = DialogResult.OK)
        {
            var box = WaitForWindow(f => f.GetType().Name == "MessageBoxForm");
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            Ui(() => box.DialogResult = answer);
            return text;
        }

        private object Field(string name) => typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        /// <summary>
        /// Clicks a menu item or toolbar button of Form1 by its field name, without waiting.
        /// </summary>
        public void Click(string item) => Begin(() =>
        {
            object target = Field(item);
            target.GetType().GetMethod("PerformClick", Type.EmptyTypes).Invoke(target, null);
        });

        /// <summary>
        /// A property of a Form1 field by their names, read on the UI thread.
        /// </summary>
        public T Prop<T>(string item, string property) => Ui(() => (T)Field(item).GetType().GetProperty(property).GetValue(Field(item)));

        public string Text(string item) => Prop<string>(item, "Text");

        public void SetText(string item, string value) => Ui(() => Field(item).GetType().GetProperty("Text").SetValue(Field(item), value));

        public void Connect()
        {
            if (Text("btnConnect") == "Disconnect")
                return;
            SetText("cbBroker", "localhost");
            Click("btnConnect");
            WaitFor(() => Text("btnConnect") == "Disconnect", 20, "the simulator did not connect");
        }

        public void StartStreaming()
        {
            Connect();
            WaitFor(() => Form.SimulationEnded, 20, "an earlier simulation did not end");
            Click("btnStart");
            WaitFor(() => Text("btnStart") == "Stop", 10, "streaming did not start");
        }

        public void StopStreaming()
        {
            if (Text("btnStart") == "Stop")
                Click("btnStart");
            WaitFor(() => Text("btnStart") == "Start" && Form.SimulationEnded, 20, "streaming did not stop");
        }

        /// <summary>
        /// Puts these sensors in the simulation, as an opened session would.
        /// </summary>
        public void SetSensors(params Sensor[] sensors)
        {
            Ui(() =>
            {
                Form.sensorList = sensors.ToList();
                Form.numberOfSensors = (uint)sensors.Length;
            });
            Call("SetDataToComponents", Form.obsProperties, Get<DxPropertyGridHelper>("obsHelper"));
        }

        /// <summary>
        /// Selects a sensor's category row in the grid, as a click on it does.
        /// </summary>
        public void SelectSensor(int number) => Ui(() =>
            Form.obsProperties.Controls.OfType<PropertyGrid>().Single().SelectedGridItem = GridRoot().GridItems.Cast<GridItem>().First(g => g.Label.StartsWith($"Sensor {number:D2}:")));

        /// <summary>
        /// The top of the WinForms grid's rows, on the UI thread.
        /// </summary>
        public GridItem GridRoot()
        {
            GridItem root = Form.obsProperties.Controls.OfType<PropertyGrid>().Single().SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            return root;
        }

        /// <summary>
        /// A row of the grid by its path of names, e.g. "S01_Ch1", "SineGen", "Frequency".
        /// </summary>
        public Telerik.WinControls.UI.PropertyGridItem Row(params string[] path) => Ui(() =>
        {
            var item = Form.obsProperties.Items.First(i => i.Name == path[0]);
            foreach (string name in path.Skip(1))
                item = item.GridItems.First(i => i.Name == name);
            return item;
        });

        /// <summary>
        /// Changes a row's value as the user's edit in the grid does, without waiting.
        /// </summary>
        public void Edit(Telerik.WinControls.UI.PropertyGridItem row, object value) => Begin(() => row.Value = value);

        /// <summary>
        /// Answers the open file dialog with a path, or cancels it when the path is null.
        /// </summary>
        public void AnswerFileDialog(string path)
        {
            var dialog = WaitForWindow(f => f.GetType().Name == "DialogForm");
            Ui(() =>
            {
                if (path == null)
                {
                    dialog.Controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
                    return;
                }
                dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
            WaitFor(() => !Ui(() => dialog.Visible), 10, "the file dialog did not close");
        }

        /// <summary>
        /// The only sensor, switched to Data From File in the grid and fed from a test file.
        /// </summary>
        public Sensor SensorFromFile(string uid, string file)
        {
            var sensor = NewSensor(uid);
            SetSensors(sensor);
            Edit(Row("S01_Datasimtype"), DataSimType.DataFromFile);
            AnswerFileDialog(Path.Combine(Data, file));
            WaitFor(() => sensor.FileTypeOpened != FileTypes.No_File && sensor.Datasimtype == DataSimType.DataFromFile, 10, "the file was not taken");
            return sensor;
        }

        /// <summary>
        /// Lines the server stand-in printed since the mark, as taken by Mark.
        /// </summary>
        public int Mark() => VoyagerLines.Count;

        public List<string> VoyagerSince(int mark) => VoyagerLines.Skip(mark).ToList();

        public string WaitForVoyager(int mark, Func<string, bool> match, double seconds = 20)
        {
            string line = null;
            WaitFor(() => (line = VoyagerSince(mark).FirstOrDefault(match)) != null, seconds,
                () => "the server stand-in did not see it; it saw:\n" + string.Join("\n", VoyagerSince(mark).Take(40)));
            return line;
        }

        public void SendToVoyager(string line) => Voyager.StandardInput.WriteLine(line);
    }

    [CollectionDefinition("Simulator")]
    public class SimulatorCollection : ICollectionFixture<Simulator>
    {
    }
}
