/*
 * Runs a desktop simulator that makes many sensor devices talk to an MQTT broker at the same time.
 * Sensors live in sensorList, are edited through a property grid that SetDataToComponents rebuilds
 * from scratch, and are saved to and loaded from XML session files. One static managed MQTT client
 * carries all traffic. Connecting starts that client, and starting the simulation makes
 * RunTasksAsync launch one SensorEmulation task per sensor; each task announces itself, answers a
 * command handshake, syncs its clock by ping-pong and then publishes one data packet per second,
 * along with heartbeats and command acknowledgements. Incoming messages reach those tasks only
 * through OnApplicationMessageReceived, which sets flags on each sensor's Simulation object that
 * the tasks poll. Streaming ends through the shared _sensorCts token together with each sensor's
 * Cmd_Stop flag, which the stop, disconnect and shutdown paths set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Protocol;
using System.Diagnostics;
using System.Threading;
using System.IO;

using xWaveSimulator.miniSeed;
using MQTTnet.Packets;
using System.Xml.Serialization;
using TaskStatus = System.Threading.Tasks.TaskStatus;
using MQTTnet.Extensions.ManagedClient;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
using Telerik.WinControls.UI;
using Telerik.WinControls.Primitives;
using Telerik.WinControls;
using MQTTnet.Implementations;
using DRAVOLIA;

namespace xWaveSimulator
{
    /// <summary>
    /// Main window and the whole simulation engine in one class. UI handlers run on the form's
    /// thread, while sensor tasks and MQTT callbacks run on pool threads. The two sides meet only
    /// through sensorList, the per-sensor Simulation flags, deltaTime and the static client.
    /// </summary>
    public class Form1 : RadForm
    {
        private string firmware = "3.1.9.31\0";
        /// <summary>
        /// The one list that every part works on: the grid, the session files and the sensor tasks.
        /// Tasks address sensors by position in it, so every editing command refuses to run while
        /// btnStart reads "Stop". OpenSession swaps in a new list object, and SetDataToComponents
        /// then hands that new list to obsHelper.
        /// </summary>
        public IList<Sensor> sensorList = new List<Sensor>();
        private DxPropertyGridHelper obsHelper;
        /// <summary>
        /// Shared by every sensor task and handler. InitializeMqtt creates it, and the connect,
        /// start and simulation paths call InitializeMqtt again whenever it is null.
        /// </summary>
        public static IManagedMqttClient client;
        /// <summary>
        /// Count of sensors checked against the limit of 99 when adding or duplicating. It is reset
        /// on close and recomputed from the list on load.
        /// </summary>
        public uint numberOfSensors;
        /// <summary>
        /// Numeric suffix of the most recently issued UID. Each new sensor increments it before
        /// GetUID formats it. Deleting a sensor never lowers it, so within a session a number is
        /// not handed out twice. On load, get_Last_ID_from_table seeds it from the last sensor's
        /// UID.
        /// </summary>
        public uint numberOfMaxID;

        /// <summary>
        /// Clock offset in milliseconds between the broker's time and the local clock. The PONG
        /// handler sets it, and the streaming loop adds it to the local time to find second
        /// boundaries and packet timestamps.
        /// </summary>
        public int  deltaTime;
        /// <summary>
        /// True once the current sensors came from a file or were saved to one. Save uses it to
        /// choose between overwriting and asking for a name, and auto-start at launch requires it.
        /// </summary>
        public bool SessionOpened = false;
        /// <summary>
        /// False only while RunTasksAsync is waiting on sensor tasks. CloseSession sleeps in a loop
        /// until it turns true again.
        /// </summary>
        public bool SimulationEnded = true;
        /// <summary>
        /// Raised just before a user-requested StopAsync. The DisconnectedAsync handler then knows
        /// the drop was intended, paints the broker box normally and clears the flag again.
        /// </summary>
        public bool ManualDisconnect = false;
        public bool CellChangeSubscribed = true;

        public bool _brokerInterruption = false;
        /// <summary>
        /// Created in DoAutoStart. Connect_To_Broker stores each address it starts with through
        /// this service and refills the broker drop-down from it.
        /// </summary>
        private BrokerStorageService brokerStorage;
        /// <summary>
        /// Makes the auto-connect part of DoAutoStart run at most once per form, even if
        /// DoAutoStart is called again.
        /// </summary>
        private bool _hasAutoStarted = false;
        /// <summary>
        /// Read by the ConnectedAsync handler to decide whether streaming resumes after every
        /// (re)connect. The Start button and auto-start set it, and the Stop button clears it, so a
        /// broker drop during streaming restarts streaming once the managed client reconnects.
        /// </summary>
        private bool _shouldAutoRestartStreaming = false;
        private bool _StreamingStarted = false;
        /// <summary>
        /// Gates the verbose ping-pong trace lines; everything else logs regardless.
        /// </summary>
        private bool _debugPrint = false;
        /// <summary>
        /// Tracks which state the expand/collapse toolbar button is in, so one click handler can
        /// toggle both ways. myCollapseProperties resets it to false after each grid rebuild.
        /// </summary>
        private bool _propertyGridExpanded = false;
        /// <summary>
        /// One token source per simulation run. RunTasksAsync cancels and replaces the previous
        /// one. Stop_Simulation, the disconnect handler and shutdown cancel it to break sensor
        /// tasks out of their waits.
        /// </summary>
        private CancellationTokenSource _sensorCts;

        /// <summary>
        /// Toolbar elements built in code by CreatePropertyGridToolbarElements; they replace the
        /// property grid's own toolbar contents.
        /// </summary>
        private CommandBarLabel lblBroker;
        private CommandBarDropDownList cbBroker;
        private CommandBarButton btnConnect;
        private CommandBarButton btnStart;
        private CommandBarDropDownButton ddSensors;
        private CommandBarButton btnAdd;
        private CommandBarButton btnDuplicate;
        private CommandBarButton btnDelete;
        private CommandBarButton btnExpandCollapse;
        private System.ComponentModel.IContainer components;
        private RadMenu menuStrip1;
        private RadStatusStrip statusStrip1;
        private RadLabelElement toolStripStatusLabel1;
        private RadSplitContainer splitContainer1;
        private SplitPanel splitPanel1;
        private SplitPanel splitPanel2;
        public RadPropertyGrid obsProperties;
        private RadTextBox logTextBox;
        private RadMenuItem fileToolStripMenuItem;
        private RadMenuItem closeSimulationToolStripMenuItem;
        private RadMenuItem openSimulationSetupToolStripMenuItem;
        private RadMenuItem saveSimulationToolStripMenuItem;
        private RadMenuItem saveSimulationAsToolStripMenuItem;
        private RadMenuSeparatorItem toolStripSeparator2;
        private RadMenuItem mnuExit;
        private RadMenuItem mnuSensor;
        private RadMenuItem mnuNew;
        private RadMenuItem mnuDuplicate;
        private RadMenuSeparatorItem toolStripSeparator1;
        private RadMenuItem mnuDelete;
        private RadMenuItem mnuAction;
        private RadMenuItem mnuConnect;
        private RadMenuItem mnuStart;
        private RadMenuItem mnuOptions;
        private RadMenuItem mnuAutoStart;
        private RadMenuItem mnuInterface;
        private RadMenuItem mnuInterfaceLight;
        private RadMenuItem mnuInterfaceGray;
        private RadMenuItem mnuInterfaceDark;
        private RadMenuItem mnuLog;
        private RadMenuItem mnuLogCopy;
        private RadMenuItem mnuLogClear;
        private RadMenuItem mnuLogAutoScrool;
        private RadMenuItem mnuHelp;
        private RadMenuItem mnuAbout;
        private RadContextMenu sensorsMenu;
        private RadMenuItem rcmCopy;
        private RadMenuSeparatorItem toolStripSeparator3;
        private RadMenuItem rcmAdd;
        private RadMenuItem rcmDuplicate;
        private RadMenuSeparatorItem toolStripSeparator4;
        private RadMenuItem rcmDelete;
        private RadMenuItem rcmSettings;
        /// <summary>
        /// Tray icon and its menu. Closing the window only hides it, so the tray is the way back to
        /// the window and to a real exit.
        /// </summary>
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip ctxTrayMenu;
        private ToolStripMenuItem mnuTrayShow;
        private ToolStripSeparator mnuTraySep1;
        private ToolStripMenuItem mnuTrayConnect;
        private ToolStripMenuItem mnuTrayStart;
        private ToolStripSeparator mnuTraySep2;
        private ToolStripMenuItem mnuTrayExit;
        /// <summary>
        /// Built by InitStatusStripIndicator: a coloured dot and a text label that StartButton_UI
        /// switches between the stopped and streaming looks.
        /// </summary>
        private LightVisualElement ledIndicator;
        private RadLabelElement statusLabel;
        /// <summary>
        /// openFileDialog1 and saveFileDialog1 handle .sim session files; openFileDialog2 picks
        /// MiniSEED or ASCII sample files for a sensor.
        /// </summary>
        private RadOpenFileDialog openFileDialog1;
        private RadSaveFileDialog saveFileDialog1;
        private RadOpenFileDialog openFileDialog2;


        #region --- DLL ---
        /// <summary>
        /// Entry points in the native library, all using the cdecl convention. The library loads on
        /// the first call into it, which is helloFromC in DoAutoStart, so a missing DLL shows up
        /// there first.
        /// </summary>
        [DllImport("xWaveCcode.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void helloFromC();
        [DllImport("xWaveCcode.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Compose_Publish_Me([MarshalAs(UnmanagedType.LPStr)] string myclientid, byte StreamType, byte NumOfChannels,
                                                                                    ushort[] SPSs, double[] scales, float[] offsets);
        /// <summary>
        /// Compresses an array of 32-bit samples into cBuf, writing from byte offset_of_cbuf
        /// onward, and returns the number of compressed bytes. The streaming loop only builds a
        /// header when the result is non-zero.
        /// </summary>
        [DllImport("xWaveCcode.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint Dorberen_Compress(int[] value,   uint integers,  byte[] cBuf, byte offset_of_cbuf);
        #endregion
        /// <summary>
        /// Setup order matters. Designer controls must exist before the toolbar and status strip
        /// are rebuilt from them. The MQTT client is created before any UI can press Connect, and
        /// obsHelper needs the grid and the list. Redirecting Console afterwards sends every later
        /// Console.WriteLine, including those from sensor tasks and MQTT callbacks, into
        /// logTextBox.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            CreatePropertyGridToolbarElements();
            DoSomeExtraInitialization();
            InitStatusStripIndicator();
            InitializeMqtt();
            obsHelper = new DxPropertyGridHelper(this, obsProperties);
            obsHelper.SetSensorList(sensorList);
            //===================================
            mnuLogAutoScrool.IsChecked = xWaveSimulator.Properties.Settings.Default.LogAutoScrool;
            Console.SetOut(new TextBoxWriter(logTextBox));
            Console.SetError(new TextBoxWriter(logTextBox));
            // Every selection change re-derives gSelectedSensorIndex and gSelectedChannel, which
            // duplicate, delete, copy-ID and device settings all act on.
            obsProperties.SelectedGridItemChanged += OnSelectedGridItemChanged;
            //====================================
            obsProperties.ContextMenuOpening += (s, e) => {e.Cancel = true;};
            obsProperties.MouseDown += (s, e) =>
            {
                if (e.Button != MouseButtons.Right) return;
                var grid = (RadPropertyGrid)s;
                // Hit-tests the element under the pointer, so only rows and group headers open the
                // menu.
                var hit = grid.ElementTree.GetElementAtPoint(e.Location);
                if (hit is PropertyGridItemElement || hit is PropertyGridGroupElement)
                    sensorsMenu.Show(grid, e.Location);
            };
        }

        #region --- APPLICATION THEME ---
        /// <summary>
        /// Turns the saved UIInterface setting into a theme. It loads the matching theme package,
        /// ticks only the matching Interface menu item and returns the theme name the caller
        /// assigns to ApplicationThemeName. The three checks compare against distinct enum names,
        /// so at most one matches. Any other or empty setting falls through to the last block,
        /// which loads a light package from a different resource path and reports it as
        /// "Office2019Light".
        /// </summary>
        public string appSchemeName()
        {
            string uiInterface = xWaveSimulator.Properties.Settings.Default.UIInterface;
            string appSchemeName = null;
            if (uiInterface == AppScheme.Light_Dorberen2024.ToString())
            {
                ThemeResolutionService.LoadPackageResource("xWaveSimulator.Themes.Office2019Light.tssp");
                appSchemeName = "Office2019Light";
                mnuInterfaceLight.IsChecked = true;
                mnuInterfaceGray.IsChecked = false;
                mnuInterfaceDark.IsChecked = false;
            }
            if (uiInterface == AppScheme.Gray_Dorberen2024.ToString())
            {
                ThemeResolutionService.LoadPackageResource("xWaveSimulator.Themes.Office2019Gray.tssp");
                appSchemeName = "Office2019Gray";
                mnuInterfaceLight.IsChecked = false;
                mnuInterfaceGray.IsChecked = true;
                mnuInterfaceDark.IsChecked = false;
            }
            if (uiInterface == AppScheme.Dark_Dorberen2024.ToString())
            {
                ThemeResolutionService.LoadPackageResource("xWaveSimulator.Themes.Office2019Dark.tssp");
                appSchemeName = "Office2019Dark";
                mnuInterfaceLight.IsChecked = false;
                mnuInterfaceGray.IsChecked = false;
                mnuInterfaceDark.IsChecked = true;
            }
            if (string.IsNullOrEmpty(appSchemeName))
            {
                ThemeResolutionService.LoadPackageResource("DRAVOLIA.SignalAnalysis.Themes.Office2019Light.tssp");
                appSchemeName = "Office2019Light";
                mnuInterfaceLight.IsChecked = true;
                mnuInterfaceGray.IsChecked = false;
                mnuInterfaceDark.IsChecked = false;
            }
            return appSchemeName;
        }
        #endregion

        #region --- INITIALIZATION ---
        /// <summary>
        /// Clears the property grid's built-in toolbar and fills it with the broker combo, Connect
        /// and Start buttons, a Sensors drop-down and an expand/collapse toggle. The Add, Duplicate
        /// and Delete buttons are wired to the same handlers as the Sensor menu, so the same "stop
        /// first", limit and selection checks apply whichever control the user uses.
        /// </summary>
        private void CreatePropertyGridToolbarElements()
        {
            lblBroker = new CommandBarLabel { Text = "Broker:", Margin = new Padding(4, 0, 8, 0) };
            cbBroker = new CommandBarDropDownList 
            {
                ToolTipText = "Broker address"             
            };
            btnConnect = new CommandBarButton
            {
                Text = "Connect",
                ToolTipText = "Connect to Broker",
                Image = xWaveSimulator.Properties.Resources.Connect_32,
            };
            btnConnect.Click += btnConnect_Click;

            btnStart = new CommandBarButton
            {
                Text = "Start",
                ToolTipText = "Start Streaming",
                Image = xWaveSimulator.Properties.Resources.Start_32,
            };
            btnStart.Click += btnStart_Click;

            ddSensors = new CommandBarDropDownButton
            {
                Text = "Sensors",
                Image = xWaveSimulator.Properties.Resources.SensorSetting_32,
            };
            btnAdd = new CommandBarButton
            {
                Text = "Add",
                ToolTipText = "Add new sensor",
                Image = xWaveSimulator.Properties.Resources.AddSensor_32,
            };
            btnAdd.Click += this.mnuNew_Click;
            
            btnDuplicate = new CommandBarButton
            {
                Text = "Duplicate",
                ToolTipText = "Duplicate selected sensor",
                Image = xWaveSimulator.Properties.Resources.Duplicate_32,
            };
            btnDuplicate.Click += this.mnuDuplicate_Click;

            btnDelete = new CommandBarButton
            {
                Text = "Delete",
                ToolTipText = "Delete selected sensor",
                Image = xWaveSimulator.Properties.Resources.DeleteSensor_32,
            };
            btnDelete.Click += this.mnuDelete_Click;

            // add items into Sensors menu
            ddSensors.Items.Add(btnAdd);
            ddSensors.Items.Add(btnDuplicate);
            ddSensors.Items.Add(btnDelete);

            var toolbar = obsProperties.PropertyGridElement.ToolbarElement;
            // Removes the grid's default toolbar items, so only the items added below appear, in
            // this order.
            toolbar.Children.Clear();

            toolbar.Children.Add(this.lblBroker);
            toolbar.Children.Add(this.cbBroker);
            toolbar.Children.Add(new CommandBarSeparator());
            toolbar.Children.Add(this.btnConnect);
            toolbar.Children.Add(this.btnStart);
            toolbar.Children.Add(new CommandBarSeparator());
            toolbar.Children.Add(this.ddSensors);
            toolbar.Children.Add(new CommandBarSeparator());
            btnExpandCollapse = new CommandBarButton
            {
                ToolTipText = "Expand All",
                Image = xWaveSimulator.Properties.Resources.Expand_32,
            };
            // The grid starts collapsed, so the button offers Expand and the first click expands.
            _propertyGridExpanded = false; // start "collapsed"
            btnExpandCollapse.Click += BtnExpandCollapse_Click;
            toolbar.Children.Add(btnExpandCollapse);

        }

        /// <summary>
        /// Rebuilds the status strip from left to right: status dot, state text, a thin grey
        /// separator bar, then the designer's session-path label. That label is removed by Clear
        /// and added back last with spring on, so it takes up whatever width is left over.
        /// </summary>
        private void InitStatusStripIndicator()
        {
            statusStrip1.Items.Clear();

            // LightCoral means stopped; StartButton_UI switches this to LightGreen while streaming
            // and back again.
            ledIndicator = new LightVisualElement
            {
                MinSize = new Size(10, 10),
                Margin = new Padding(4, 0, 4, 0),
                DrawFill = true,
                GradientStyle = GradientStyles.Solid,
                BackColor = Color.LightCoral
            };
            statusStrip1.Items.Add(ledIndicator);
            statusStrip1.SetSpring(ledIndicator, false);

            statusLabel = new RadLabelElement
            {
                Name = "statusLabel",
                Text = "Stopped",
                Margin = new Padding(4, 0, 4, 0)
            };
            statusStrip1.Items.Add(statusLabel);
            statusStrip1.SetSpring(statusLabel, false);

            var sep = new LightVisualElement
            {
                MinSize = new Size(1, 16),
                Margin = new Padding(8, 0, 8, 0),
                DrawFill = true,
                GradientStyle = GradientStyles.Solid,
                BackColor = Color.Gray
            };
            statusStrip1.Items.Add(sep);
            statusStrip1.SetSpring(sep, false);

            statusStrip1.Items.Add(toolStripStatusLabel1);
            statusStrip1.SetSpring(toolStripStatusLabel1, true); // last, stretching
        }

        private void DoSomeExtraInitialization()
        {

        }

        /// <summary>
        /// Flips between ExpandAllGridItems and CollapseAllGridItems and swaps the icon and tooltip
        /// to show what the next click will do.
        /// </summary>
        private void BtnExpandCollapse_Click(object sender, EventArgs e)
        {
            if (!_propertyGridExpanded)
            { 
                obsProperties.ExpandAllGridItems();
                btnExpandCollapse.Image = xWaveSimulator.Properties.Resources.Collapse_32;
                btnExpandCollapse.ToolTipText = "Collapse All";
                _propertyGridExpanded = true;
            }
            else
            {
                obsProperties.CollapseAllGridItems();
                btnExpandCollapse.Image = xWaveSimulator.Properties.Resources.Expand_32;
                btnExpandCollapse.ToolTipText = "Expand All";
                _propertyGridExpanded = false;
            }
        }
        #endregion

        #region --- DEVICE SIMULATOR FUNCTIONS ---
        /// <summary>
        /// Runs an action on the form's thread. Invoke blocks until the action has finished, so a
        /// value assigned inside it, such as the broker text in ConnectedAsync, can be read right
        /// after the call.
        /// </summary>
        private void UIThread(System.Action action)
        {
            if (this.InvokeRequired)
                this.Invoke(action);
            else
                action();
        }
        /// <summary>
        /// Creates the managed client and wires its callbacks. The callbacks run on library
        /// threads, so every control update goes through UIThread. The client is not started here;
        /// Connect_To_Broker starts it with options.
        /// </summary>
        private void InitializeMqtt()
        {
            var factory = new MqttFactory();
            client = factory.CreateManagedMqttClient();

            // Runs on the first connect and on every automatic reconnect. It marks the UI
            // connected, subscribes each sensor's command topic and, if streaming was wanted,
            // starts the simulation again.
            client.ConnectedAsync += async (MqttClientConnectedEventArgs e) =>
            {
                string _thisBroker = "";
                // The combo is read inside the invoked action because controls belong to the UI
                // thread. The blocking Invoke makes _thisBroker filled by the next line.
                UIThread(() => 
                {
                    ConnectionButton_UI(true);
                    _thisBroker = cbBroker.Text;
                });
                Console.WriteLine($"Simulator → CONNECTED to: {_thisBroker}");
                // SUBSCRIBE ALL SESNORS
                await SubscribeAllSensorsAsync();

                // RE-START STREAMING
                if (_shouldAutoRestartStreaming)
                {
                    // Not awaited. Start_Simulation only returns when every sensor task has ended,
                    // and this handler must return long before that.
                    _ = Task.Run(async () =>
                    {
                        await Start_Simulation(); // auto-resume
                    });
                }
            };

            // Fires both on unexpected drops and on StopAsync. Cancelling the run token makes
            // every waiting sensor task throw out of its loop. Passing ManualDisconnect as the
            // "normal" flag paints the broker box white after a user disconnect and red after a
            // drop. The flag is then cleared, so the next drop counts as unexpected.
            client.DisconnectedAsync += (MqttClientDisconnectedEventArgs e) =>
            {
                Console.WriteLine($"Simulator → DISCONNECTED! WasConnected={e.ClientWasConnected}, Exc={e.Exception?.Message}");

                // dropped abruptly
                if (!ManualDisconnect)
                {
                    _brokerInterruption = true; // used to restart streaming
                }

                // Cancel tasks
                _sensorCts?.Cancel();

                UIThread(() =>
                {
                    ConnectionButton_UI(false, ManualDisconnect);
                    ManualDisconnect = false;
                    StartButton_UI(false);
                });
                return Task.CompletedTask;
            };

            // Each failed attempt, including the managed client's retries, shows the Connect label
            // and a red broker box.
            client.ConnectingFailedAsync += (ConnectingFailedEventArgs e) => 
            {
                Console.WriteLine("Simulator → CONNECT FAILED: " + e.Exception?.Message);
                UIThread(() => ConnectionButton_UI(false, false));
                return Task.CompletedTask;
            };

            // A failed subscription sync is shown the same way as a failed connect.
            client.SynchronizingSubscriptionsFailedAsync += (e) =>
            {
                Console.WriteLine("Simulator → SYNC SUB FAIL: " + e.Exception?.Message);
                UIThread(() => ConnectionButton_UI(false, false));
                return Task.CompletedTask;
            };

            client.ApplicationMessageReceivedAsync += OnApplicationMessageReceived;
        }


        /// <summary>
        /// Subscribes each sensor to every topic under Cmd/FX/private/{UID}/ at QoS 0, one awaited
        /// subscription at a time. That wildcard is how commands, PONGs and missing-packet requests
        /// for a sensor arrive. An empty list subscribes nothing.
        /// </summary>
        private async Task SubscribeAllSensorsAsync()
        {
            foreach (var sensor in sensorList)
            {
                string topic = $"Cmd/FX/private/{sensor.UID}/#";
                var subscriptionOptions = new MqttTopicFilterBuilder()
                    .WithTopic(topic)
                    .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                    .Build();

                await client.SubscribeAsync(subscriptionOptions);
                Console.WriteLine($"Sensor[{sensor.UID}] → Subscribed to: {topic}");
            }
        }
        #endregion

        #region --- WHAT SHOULD BE DONE WHEN PROGRAM IS RUNNING ---
        /// <summary>
        /// Called once the window exists. It fixes the minimum size, touches the native library,
        /// loads saved broker addresses and reopens the last session file if the setting names one
        /// that exists. Then, only on the first call, it queues an automatic connect when
        /// auto-start is on and a session was actually opened.
        /// </summary>
        public async void DoAutoStart()
        {
            // Takes the size the form has at this moment as the smallest size the user can shrink
            // it to.
            MinimumSize = Size;               // cannot shrink below its current size
            FormBorderStyle = FormBorderStyle.Sizable;
            helloFromC();

            brokerStorage = new BrokerStorageService("DeviceSimulator");

            brokerStorage.LoadBrokersInto(cbBroker);

            bool sim_file_exists = File.Exists(xWaveSimulator.Properties.Settings.Default.SimSession);
            Console.WriteLine("### Dorberen Device Simulator - Ready! ###");
            // Both an empty setting and a path to a missing file skip loading, leaving
            // SessionOpened false and so blocking auto-start below.
            if (xWaveSimulator.Properties.Settings.Default.SimSession != "" & sim_file_exists == true)
            {
                SessionOpened = false;
                try
                {
                    if (OpenSession(xWaveSimulator.Properties.Settings.Default.SimSession))
                    {
                        SessionOpened = true;
                        // Marks the grid as expanded and then clicks the toggle, so the click
                        // collapses it: a freshly loaded session always shows collapsed groups
                        // with the Expand icon.
                        _propertyGridExpanded = true;
                        btnExpandCollapse.PerformClick();
                    }
                }
                catch (Exception)
                {
                    // Any exception from loading, such as unreadable XML, is only logged, and
                    // SessionOpened stays false.
                    Console.WriteLine($"Simulator → ERROR: Cannot open last simulation file ({xWaveSimulator.Properties.Settings.Default.SimSession}).");
                }
            }

            if (_hasAutoStarted) return;
            _hasAutoStarted = true;

            // BeginInvoke posts the work to the message loop, so it runs after this method
            // returns. Raising _shouldAutoRestartStreaming before clicking Connect makes the
            // ConnectedAsync handler start streaming once the broker accepts the connection.
            BeginInvoke(new Action(() =>
            {
                if (xWaveSimulator.Properties.Settings.Default.AutoStartOnBoot && SessionOpened)
                {
                    mnuAutoStart.IsChecked = true;
                    _shouldAutoRestartStreaming = true;
                    btnConnect.PerformClick(); // simulator will auto-start after connect
                }
            }));
        }

        /// <summary>
        /// Closing the window by the user hides it to the tray instead of quitting. Any other close
        /// reason shuts down. If the client is running, the first pass stops all sensors, cancels
        /// this close, waits for StopAsync and calls Application.Exit. That fires this handler
        /// again; the client is no longer started then, so the second pass falls through and
        /// removes the tray icon.
        /// </summary>
        private async void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Setting Cancel here keeps the window alive and only hides it; ShowMainWindow
                // brings it back.
                e.Cancel = true;
                this.Hide();
                this.ShowInTaskbar = false;
                return;
            }

            if (client == null) return;

            if (client.IsStarted)
            {
                foreach (Sensor sensor in sensorList)
                {
                    sensor.Simulation.Cmd_Stop = true;
                }

                _sensorCts?.Cancel();
                // The close waits until the client has stopped, then the exit is called again.
                e.Cancel = true;
                await client.StopAsync();
                System.Windows.Forms.Application.Exit();
                return;
            }

            // Without this the tray icon can stay visible after the process has exited.
            notifyIcon1.Visible = false;
            notifyIcon1.Dispose();
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            ShowMainWindow();
        }
        private void mnuTrayShow_Click(object sender, EventArgs e)
        {
            ShowMainWindow();
        }
        /// <summary>
        /// Application.Exit raises FormClosing with a reason other than UserClosing, so the real
        /// shutdown path above runs instead of hiding.
        /// </summary>
        private void mnuTrayExit_Click(object sender, EventArgs e)
        {
            notifyIcon1.Visible = false;
            System.Windows.Forms.Application.Exit();
        }
        /// <summary>
        /// Restores the window to the bottom-right corner of the working area of the screen under
        /// the mouse, shows it in the taskbar and activates it. A window that is already visible
        /// and not minimised is left exactly as it is.
        /// </summary>
        private void ShowMainWindow()
        {
            if (!this.Visible || this.WindowState == FormWindowState.Minimized)
            {
                var workingArea = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position).WorkingArea;

                this.Location = new System.Drawing.Point(workingArea.Right - this.Width, workingArea.Bottom - this.Height);
                this.Show();
                this.WindowState = FormWindowState.Normal;
                this.ShowInTaskbar = true;
                this.BringToFront();
                this.Activate();
            }
        }

        /// <summary>
        /// Zero-based index into sensorList of the sensor whose grid row is selected, or -1 before
        /// any selection. It is static, and only the grid selection handler sets it, apart from the
        /// clamp in mnuDelete.
        /// </summary>
        public static int gSelectedSensorIndex  = -1;
        /// <summary>
        /// Zero-based channel of the selected channel row, or -1 when a sensor-level row or group
        /// is selected.
        /// </summary>
        public static int gSelectedChannel      = -1;
        /// <summary>
        /// Walks from the selected item up through its parents to the first item that has a Name,
        /// or whose Label starts with "Sensor". The names come from the keys that
        /// SetDataToComponents builds. For example, "S03_Ch2" gives sensor 2, channel 1; "S03_UID"
        /// gives sensor 2, channel -1; and the group label "Sensor 03: [..]" fails the first
        /// pattern but matches the second, giving sensor 2. A name that matches neither pattern
        /// leaves the previous selection in place.
        /// </summary>
        private void OnSelectedGridItemChanged(object sender, Telerik.WinControls.UI.RadPropertyGridEventArgs e)
        {
            var item = e.Item;
            if (item == null) return;

            string name = null;
            while (item != null)
            {
                if (!string.IsNullOrEmpty(item.Name)) { name = item.Name; break; }              // exact property/field name
                if (!string.IsNullOrEmpty(item.Label) && item.Label.StartsWith("Sensor", StringComparison.OrdinalIgnoreCase))
                { name = item.Label; break; }                                                    // e.g. "Sensor 03: [0001019999]"
                item = item.Parent;
            }
            if (name == null) return;

            var m = System.Text.RegularExpressions.Regex.Match(name, @"^S(\d+)(?:_Ch(\d+))?");
            if (m.Success)
            {
                // The keys number sensors and channels from 1, so one is subtracted to get list
                // indexes.
                gSelectedSensorIndex = int.Parse(m.Groups[1].Value) - 1;
                if (m.Groups[2].Success)
                    gSelectedChannel = int.Parse(m.Groups[2].Value) - 1;
                else
                    gSelectedChannel = -1;
                return;
            }
            var m2 = System.Text.RegularExpressions.Regex.Match(name, @"^Sensor\s*(\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (m2.Success)
            {
                gSelectedSensorIndex = int.Parse(m2.Groups[1].Value) - 1;
                gSelectedChannel = -1;
            }
        }
        /// <summary>
        /// Lets only one sensor task at a time run the native MiniSEED reader, since every
        /// file-driven sensor reads its file during its handshake.
        /// </summary>
        private static SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Builds the announcement payload published on Cmd/FD/public. It is a block of
        /// '#'-prefixed ASCII lines, some carrying the UID, stream type, alarming and GSM values,
        /// padded with empty '#' lines, followed by a binary channel table. The table is one
        /// channel-count byte, then per channel 14 bytes: SPS as 2 bytes low first, scale as an
        /// 8-byte double and offset as a 4-byte float, both in BitConverter's byte order. For
        /// example, 3 channels add 1 + 42 bytes after the text. Text plus table must fit the
        /// 1024-byte scratch buffer.
        /// </summary>
        private byte[] ComposePublishMe_Here(string myclientid, byte StreamType, byte NumOfChannels,
                                                                                    ushort[] SPSs, double[] scales, float[] offsets,
                                                                                    string alarming, string GSM)
        {
            byte[] dataBuf = new byte[1024];
            string rtn = "";
            rtn += "#Firmware ver: 3.1.9.99";
            rtn += "\n#" + myclientid;
            rtn += "\n#Ethernet DHCP: \t192.168.9.115";
            rtn += "\n#WiFi DHCP: \t0.0.0.0";
            rtn += "\n#compressionType:\t" + StreamType.ToString();
            rtn += "\n#Alarming:\t" + alarming;
            rtn += "\n#GSM:\t" + GSM;
            rtn += "\n#SD Card:\t0";
            rtn += "\n#\n#\n#\n#\n#\n#\n#\n#";
            System.Text.Encoding.ASCII.GetBytes(rtn).CopyTo(dataBuf, 0);
            // The text length equals its byte count because ASCII encodes one byte per character,
            // and characters outside ASCII also take one byte, as '?'.
            int index = rtn.Length;
            dataBuf[index++] = NumOfChannels;
            for (byte i = 0; i < NumOfChannels; i++)
            {
                // SPS goes low byte first, then high byte; 200 becomes 0xC8, 0x00.
                dataBuf[index++] = (byte)(SPSs[i] & 0xFF);
                dataBuf[index++] = (byte)(SPSs[i] >> 8);
                Buffer.BlockCopy(BitConverter.GetBytes(scales[i]), 0, dataBuf, index, 8);
                index += 8;
                Buffer.BlockCopy(BitConverter.GetBytes(offsets[i]), 0, dataBuf, index, 4);
                index += 4;
            }
            // Return only the used portion of dataBuf as a new array
            byte[] result = new byte[index];
            Buffer.BlockCopy(dataBuf, 0, result, 0, index);
            return result;
        }

        /// <summary>
        /// Fills one second of MiniSEED samples per channel into sdata, starting at byte 19 after
        /// the packet header. Channels are placed back to back in list order, 4 bytes per sample.
        /// Each channel reads SampleRate samples from its own roll position, then advances the roll
        /// and wraps it to 0 once it reaches the sample count. For example, 100 sps over 300
        /// samples reads from 0, 100 and 200, then wraps. Each read needs roll plus SampleRate to
        /// stay within Data.
        /// </summary>
        private void Get_DataStreamFromFile(int sensorIndex, ref byte[] sdata, ref MiniSeedData[] MSdata)
        {
            int channelIndex = 0;
            int count = 19;
            int num_of_integer_samples;
            foreach (var channel in sensorList[sensorIndex].Channels)
            {
                int[] int_values = new int[(int)MSdata[channelIndex].SampleRate];
                num_of_integer_samples = (int)MSdata[channelIndex].SampleRate;
                for (int i = 0; i < num_of_integer_samples; i++)
                {
                    // The double sample is cast to int, dropping any fraction.
                    int_values[i] = (int)MSdata[channelIndex].Data[i + sensorList[sensorIndex].Simulation.MiniseedRoll[channelIndex]];
                }
                sensorList[sensorIndex].Simulation.MiniseedRoll[channelIndex] += num_of_integer_samples;
                if (sensorList[sensorIndex].Simulation.MiniseedRoll[channelIndex] >= MSdata[channelIndex].Data.Count)
                    sensorList[sensorIndex].Simulation.MiniseedRoll[channelIndex] = 0;
                channelIndex++;
                // Copies the ints' raw bytes into the packet in machine byte order and moves the
                // write position past this channel.
                Buffer.BlockCopy(int_values, 0, sdata, count, num_of_integer_samples * 4);
                count += num_of_integer_samples * 4;
            }
        }
        /// <summary>
        /// Fills one second per channel from the ASCII sample table: SPS rows of this channel's
        /// column, read from the channel's roll position. The roll wraps at this channel's own
        /// AsciiLength and is checked after every sample, so a second can straddle the wrap. For
        /// example, SPS 2 with length 3 reads rows 0,1, then rows 2,0. The values were already
        /// scaled into the int range when the file was imported.
        /// </summary>
        private void Get_DataStreamFromAscii(int sensorIndex, ref byte[] sdata)
        {
            int channelIndex = 0;
            int count = 19;
            foreach (var channel in sensorList[sensorIndex].Channels)
            {
                int num_of_integer_samples = sensorList[sensorIndex].Channels[channelIndex].SPS;
                int[] int_values = new int[num_of_integer_samples];
                for (int i = 0; i < num_of_integer_samples; i++)
                {
                    int_values[i] = (int)sensorList[sensorIndex].AsciiBuffer[sensorList[sensorIndex].Simulation.MiniseedRoll[channelIndex]++][channelIndex];
                    if (sensorList[sensorIndex].Simulation.MiniseedRoll[channelIndex] >= sensorList[sensorIndex].Simulation.AsciiLength[channelIndex])
                        sensorList[sensorIndex].Simulation.MiniseedRoll[channelIndex] = 0;
                }
                channelIndex++;
                Buffer.BlockCopy(int_values, 0, sdata, count, num_of_integer_samples * 4);
                count += num_of_integer_samples * 4;
            }
        }
        /// <summary>
        /// Fills one second per channel from that channel's Brownian noise generator, whose state
        /// carries on from one second to the next. Each sample is the generator's next value cast
        /// to int, which drops the fraction.
        /// </summary>
        private void Get_DataStream_Brown(int sensorIndex, ref byte[] sdata, ref IList<BrownNoiseGenerator> noiseGen)
        {
            int channelIndex = 0;
            int count = 19;
            foreach (var channel in sensorList[sensorIndex].Channels)
            {
                int[] int_values = new int[channel.SPS];
                int num_of_integer_samples = channel.SPS;
                for (int i = 0; i < num_of_integer_samples; i++)
                {
                    int_values[i] = (int)noiseGen[channelIndex].NextSample();
                }
                channelIndex++;
                Buffer.BlockCopy(int_values, 0, sdata, count, num_of_integer_samples * 4);
                count += num_of_integer_samples * 4;
            }
        }
        /// <summary>
        /// Generates one second of sine samples per channel as
        /// Amplitude·sin(2π·Timeroll·Frequency/SPS) + Offset, truncated to int. Timeroll counts
        /// samples and keeps counting across seconds, so the phase runs on without jumps. For
        /// example, SPS 200, 1.67 Hz, amplitude 300 and Timeroll 1 give sin(0.0525) ≈ 0.0524, ×300
        /// ≈ 15.7, stored as 15.
        /// </summary>
        private void Get_DataStream(int sensorIndex, ref byte[] sdata)
        {
            int channelIndex = 0;
            int count = 19;
            foreach (var channel in sensorList[sensorIndex].Channels)
            {
                int[] int_values = new int[channel.SPS];
                int num_of_integer_samples = channel.SPS;
                for (int i = 0; i < num_of_integer_samples; i++)
                {
                    int_values[i] = (int)((sensorList[sensorIndex].Channels[channelIndex].SineGen.Amplitude *
                                     Math.Sin((2.0 * Math.PI * sensorList[sensorIndex].Channels[channelIndex].SineGen.Timeroll *
                                               sensorList[sensorIndex].Channels[channelIndex].SineGen.Frequency) / num_of_integer_samples) +
                        sensorList[sensorIndex].Channels[channelIndex].SineGen.Offset));
                    sensorList[sensorIndex].Channels[channelIndex].SineGen.Timeroll++;
                }
                channelIndex++;
                Buffer.BlockCopy(int_values, 0, sdata, count, num_of_integer_samples * 4);
                count += num_of_integer_samples * 4;
            }
        }
        /// <summary>
        /// Appends a quoted string element followed by a comma and newline; heartbeat elements are
        /// written one per line.
        /// </summary>
        private void AddJsonStr(ref string json, string value)
        {
            json += $"\"{value}\",\n";
        }
        private void AddJsonInt(ref string json, int value)
        {
            json += $"{value},\n";
        }
        /// <summary>
        /// Invariant culture keeps the decimal point a dot whatever the PC's locale, so 12.4 is
        /// written as 12.4 and not 12,4.
        /// </summary>
        private void AddJsonDbl(ref string json, double value)
        {
            json += $"{value.ToString(System.Globalization.CultureInfo.InvariantCulture)},\n";
        }
        /// <summary>
        /// The final element carries no trailing comma, so the array can be closed right after it.
        /// </summary>
        private void AddJsonStr_last(ref string json, string value)
        {
            json += $"\"{value}\"\n";
        }
        /// <summary>
        /// Builds the heartbeat as a JSON object with one positional array, {"HB":[...]}. The
        /// meaning of each element comes only from its position, so elements must not be reordered
        /// or dropped. The array mixes fixed placeholders with live values: channel count, the
        /// given time, the last restart time, packets sent and a stream type code ("Uc" for
        /// uncompressed, "Dc" for compressed). It ends with the sensor's TypeInHB string.
        /// </summary>
        private void Get_Heartbeat(int sensorIndex, ref string hbtxt, uint timenow)
        {
            hbtxt = "{\"HB\":[\n";
            AddJsonInt(ref hbtxt, 1);
            AddJsonInt(ref hbtxt, sensorList[sensorIndex].Channels.Count);
            AddJsonStr(ref hbtxt, "Eth");
            AddJsonStr(ref hbtxt, "DigiSync");
            AddJsonStr(ref hbtxt, "No");
            AddJsonStr(ref hbtxt, "No SD");
            AddJsonStr(ref hbtxt, "NA");
            AddJsonStr(ref hbtxt, "3.1.9.99");
            AddJsonInt(ref hbtxt, 0);
            //===================================
            AddJsonInt(ref hbtxt, (int)timenow);
            AddJsonInt(ref hbtxt, (int)sensorList[sensorIndex].Simulation.LastRestart);

            AddJsonInt(ref hbtxt, sensorList[sensorIndex].Simulation.PacketsSent);
            AddJsonDbl(ref hbtxt, 12.4);
            AddJsonStr(ref hbtxt, "0.0");
            if (sensorList[sensorIndex].Streamtype == StreamType.Uncompressed)
                AddJsonStr(ref hbtxt, "Uc");
            else if (sensorList[sensorIndex].Streamtype == StreamType.Compressed)
                AddJsonStr(ref hbtxt, "Dc");
            AddJsonStr(ref hbtxt, "10.11.12.13");
            AddJsonStr(ref hbtxt, "0.0.0.0");

            //===================================
            AddJsonStr(ref hbtxt, "NA");
            AddJsonStr(ref hbtxt, "NA" );
            AddJsonInt(ref hbtxt, 0);
            AddJsonInt(ref hbtxt, 0 );
            AddJsonInt(ref hbtxt, 0 );
            AddJsonStr(ref hbtxt, "0");
            AddJsonStr_last(ref hbtxt, sensorList[sensorIndex].TypeInHB);
            // In an interpolated string "}}" is one brace, so this appends "]}" and closes the
            // array and the object.
            hbtxt += $"]}}";
        }
        /// <summary>
        /// Plays one time-sync exchange. It publishes numbered pings on the sensor's TimeSync/PING
        /// topic, and after each ping polls every 10 ms until the PONG handler has stored the same
        /// index; there is no time limit, only cancellation ends a wait. The initial sync (runtime
        /// 0) sends indexes 0..8, then one more message with byte 1 set to 1, still carrying index
        /// 8. Periodic syncs (runtime 1) send 5 pings for a pulse sensor and 9 for any other type.
        /// </summary>
        private async Task Play_PingPong(int sensorIndex, byte runtime, CancellationToken token)
        {
            if (_debugPrint) Console.WriteLine($"Play_PingPong → START sensorIndex={sensorIndex}, runtime={runtime}");
            var pingTopic = $"Cmd/FD/private/{sensorList[sensorIndex].UID}/TimeSync/PING";

            byte sentping = 0;
            byte[] ping = new byte[2];
            ping[0] = 0;
            ping[1] = 0;
            // Nine pings unless the runtime 1 branch below picks otherwise.
            byte numOfPings = 9;

            if(runtime == 1)
            {
                if(sensorList[sensorIndex].DeviceType == Sensortype.pulse)
                {
                    numOfPings = 5;
                }
                if (sensorList[sensorIndex].DeviceType == Sensortype.xWave)
                {
                    numOfPings = 9;
                }
            }

            try
            {
                do
                {
                    // Stamps the send time just before ping 4. The PONG handler measures the round
                    // trip only for index 4, against this stamp.
                    if (sentping == 4)
                    {
                        sensorList[sensorIndex].Simulation.PingSentAt = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                    ping[0] = sentping;
                    if (_debugPrint) Console.WriteLine($"Play_PingPong → sending PING index {sentping} on topic {pingTopic}");
                    var pingMessage = new MqttApplicationMessageBuilder()
                        .WithTopic(pingTopic)
                        .WithPayload(ping)
                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                        .WithRetainFlag(false)
                        .Build();
                    await client.EnqueueAsync(pingMessage);
                    // wait for the matching PONG
                    while (sensorList[sensorIndex].Simulation.Received_PONG_Value != sentping)
                    {
                        token.ThrowIfCancellationRequested();
                        await Task.Delay(10, token);
                    }
                    sentping++;
                    token.ThrowIfCancellationRequested();
                } while (sentping < numOfPings);
                // Only the initial sync sends the closing message; periodic syncs end after the
                // last PONG.
                if(runtime == 0)
                {
                    ping[1] = 1;
                    var pingMessage = new MqttApplicationMessageBuilder()
                        .WithTopic(pingTopic)
                        .WithPayload(ping)
                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                        .WithRetainFlag(false)
                        .Build();
                    await client.EnqueueAsync(pingMessage);
                }
            }
            catch (TaskCanceledException)
            {
                // client is stopping, we can quietly return
                return;
            }
            catch (OperationCanceledException)
            {
                // same thing
                return;
            }
            if (_debugPrint) Console.WriteLine($"Play_PingPong → END sensorIndex={sensorIndex}");
        }


        /// <summary>
        /// Reads num_of_bytes_to_convert / 4 little-endian-order ints starting at offset, dropping
        /// any leftover bytes; 10 bytes give 2 ints. The offset is a byte, so it can be at most
        /// 255.
        /// </summary>
        public int[] ConvertByteArrayToIntArray(byte[] byteArray, byte offset, int num_of_bytes_to_convert)
        {
            int[] intArray = new int[num_of_bytes_to_convert / 4];
            for (int i = 0; i < intArray.Length; i++)
            {
                intArray[i] = BitConverter.ToInt32(byteArray, i * 4 + offset);
            }
            return intArray;
        }

        /// <summary>
        /// D E V I C E - S E N S O R    S I M U L A T I O N
        /// </summary>
        private async Task SensorEmulation(int sensorIndex, CancellationToken token)
        {
            // Runs one simulated sensor from handshake to stop. First it announces itself and
            // waits up to 15 s for CMD D, retrying the announcement until that command arrives.
            // Then it ACKs, waits for TimeSync Init, plays the initial ping-pong, waits for CMD 1
            // and ACKs it. Finally it loops once per second, answering commands, sending
            // heartbeats, missing-packet replies and periodic pings, and publishing one data
            // packet. Every wait is a poll of flags that OnApplicationMessageReceived sets from
            // the MQTT thread.
            Console.WriteLine("Sensor[" + sensorList[sensorIndex].UID + "] → Datastream: STARTED");
            var sensor = sensorList[sensorIndex];
            string uid = sensor.UID;
            // Clears flags left over from an earlier run, so a stale command cannot skip a
            // handshake step.
            sensor.Simulation.Received_CMD_D = false;
            sensor.Simulation.Received_TS_Init = false;
            sensor.Simulation.Received_CMD_ONE = false;
            sensor.Simulation.Received_CMD_ZERO = false;
            sensor.Simulation.Received_CMD_SIX = false;
            sensor.Simulation.Received_MissingRequest = false;
            sensor.Simulation.Streaming = false;
            Console.WriteLine("Sensor[" + sensor.UID + "] → ENTER (starting) – flags cleared");
            try  {
                byte numofch = 0;
                MiniSeedData[]? MsData = null;
                // Handshake retry loop. Each pass re-subscribes, re-reads a MiniSEED source,
                // rebuilds and publishes the announcement, then waits for CMD D.
                do {
                    if (token.IsCancellationRequested) return;
                    // subscribe to things we hear back
                    var subscribeTopic = $"Cmd/FX/private/{sensorList[sensorIndex].UID}/#";
                    var subscriptionOptions = new MqttTopicFilterBuilder()
                    .WithTopic(subscribeTopic)
                    .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                    .Build();
                    await client.SubscribeAsync(subscriptionOptions);
                    Console.WriteLine($"Sensor[{uid}] → subscribed to {subscribeTopic}");
                    // Only MiniSEED sources are read here. ASCII samples come from
                    // sensor.AsciiBuffer, which the import filled, and the other source types
                    // generate samples as they go.
                    if (sensorList[sensorIndex].Datasimtype == DataSimType.DataFromFile && sensorList[sensorIndex].FileTypeOpened == FileTypes.Miniseed)
                    {
                        string MSpath = sensorList[sensorIndex].StreamFilePath;

                        await semaphore.WaitAsync();

                        // Holds the semaphore so only one sensor task reads a file at a time.
                        MsData    =  Native.ReadMiniSeed(MSpath);
                        semaphore.Release();
                        
                        if (MsData == null || MsData.Length == 0)
                        {
                            Console.WriteLine($"Sensor[{sensorList[sensorIndex].UID}] → Message: cannot read Miniseed sim file.\nEnding sensor simulation task...");
                            sensorList[sensorIndex].Simulation.Cmd_Stop = true;
                            return;
                        }
                        // One roll position per MiniSEED channel, reset to 0, so playback restarts
                        // from the start of the file on each handshake pass.
                        sensorList[sensorIndex].Simulation.MiniseedRoll.Clear();
                        for (int i = 0; i < MsData.Length; i++)
                        {
                            sensorList[sensorIndex].Simulation.MiniseedRoll.Add(0);
                        }
                    }
                    // simple compose...
                    numofch = (byte)(sensorList[sensorIndex].Channels?.Count ?? 0);
                    ushort[] SPS = new ushort[numofch];
                    double[] scale = new double[numofch];
                    float[] offset = new float[numofch];
                    for (int ii = 0; ii < numofch; ii++)
                    {
                        SPS[ii] = sensorList[sensorIndex].Channels[ii].SPS;
                        scale[ii] = sensorList[sensorIndex].Channels[ii].Scale;
                        offset[ii] = sensorList[sensorIndex].Channels[ii].Offset;
                    }
                    byte[] blob;
                    if (token.IsCancellationRequested) return;
                    blob = ComposePublishMe_Here(sensorList[sensorIndex].UID, (byte)sensorList[sensorIndex].Streamtype, numofch, SPS, scale, offset, sensorList[sensorIndex].Alarming, sensorList[sensorIndex].GSM);
                    // A stop requested during setup ends the task before anything is published.
                    if (sensorList[sensorIndex].Simulation.Cmd_Stop) return;
                    // ==============================================================================
                    // publish Cmd/FD/public
                    Console.WriteLine($"Sensor[{uid}] → Publishing Cmd/FD/public to start handshake");
                    var publicMessage = new MqttApplicationMessageBuilder()
                        .WithTopic("Cmd/FD/public")
                        .WithPayload(blob)
                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                        .WithRetainFlag(false)
                        .Build();
                    await client.EnqueueAsync(publicMessage);
                    Console.WriteLine($"Sensor[{uid}] → Cmd/FD/public published, now waiting for CMD_D");

                    // wait for CMD/D — timeout after 15 s to survive a half dropped session
                    sensor.Simulation.Received_CMD_D = false;
                    var sw = Stopwatch.StartNew();          // stopwatch to trace delays
                    while (true)
                    {
                        if (token.IsCancellationRequested)
                        {
                            Console.WriteLine($"Sensor[{uid}] → cancelled while waiting for CMD_D.");
                            return;
                        }

                        if (sensor.Simulation.Received_CMD_D)
                        {
                            Console.WriteLine($"Sensor[{uid}] → received CMD_D within {sw.ElapsedMilliseconds}ms.");
                            break;
                        }

                        // After 15 000 ms the inner loop gives up; the outer loop sees CMD D still
                        // false and announces again.
                        if (sw.ElapsedMilliseconds >= 15_000)      // 15 second timeout, we dont wanna wait forever
                        {
                            Console.WriteLine($"Sensor[{uid}] → timed out waiting for CMD_D after 15 s.  Retrying from |1|...");
                            break;
                        }
                        await Task.Delay(10, token);
                    }

                    // if token was fired inside the loop body we already exited with return
                    if (token.IsCancellationRequested) return;
                }
                while
                (
                    !sensor.Simulation.Received_CMD_D
                );
                // ==============================================================================
                var ack = new byte[13];
                // The reply is exactly 13 ASCII bytes, and byte 8 is the '?' between the brackets,
                // replaced by 0xFF as the reply code. Every later ACK gets an array of its own,
                // since a queued message still holds its payload until it is sent.
                var reply = "ACK /D=[?] OK";
                System.Text.Encoding.ASCII.GetBytes(reply).CopyTo(ack, 0);
                ack[8] = 0xFF;
                // All command ACKs for this sensor go to this one topic.
                string acktopic = $"Cmd/FD/private/ACK/{sensorList[sensorIndex].UID}";
                if (sensorList[sensorIndex].Simulation.Cmd_Stop) return;
                var ackMessage = new MqttApplicationMessageBuilder()
                    .WithTopic(acktopic)
                    .WithPayload(ack)
                    .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                    .WithRetainFlag(false)
                    .Build();
                await client.EnqueueAsync(ackMessage);
                Console.WriteLine($"Sensor[{uid}] → Sent ACK /D to {acktopic}");
                //-----------------------------------------------------------------------
                // WAIT /TS_INIT
                Console.WriteLine($"Sensor[{uid}] → Waiting for TimeSync Init");
                // Waits without a time limit; only cancellation ends it.
                while (sensor.Simulation.Received_TS_Init == false)
                {
                    token.ThrowIfCancellationRequested();
                    await Task.Delay(10, token);
                }
                // ==============================================================================
                sensor.Simulation.Received_TS_Init = false;
                Console.WriteLine($"Sensor[{uid}] → Received TS_Init, starting Play_PingPong(runtime=0)");
                if (_debugPrint)
                    Console.WriteLine($"SensorEmulation[{sensor.UID}] → About to await Play_PingPong(runtime=0)");
                // Runs the initial sync before streaming, so deltaTime already holds a measured
                // offset when the first packet is timed.
                await Play_PingPong(sensorIndex, 0, token);
                if (_debugPrint)
                    Console.WriteLine($"SensorEmulation[{sensor.UID}] → Finished awaiting Play_PingPong(runtime=0)");

                // ==============================================================================
                Console.WriteLine($"Sensor[{uid}] → Waiting for CMD_ONE to start streaming");
                while (sensor.Simulation.Received_CMD_ONE == false)
                {
                    token.ThrowIfCancellationRequested();
                    await Task.Delay(10, token);
                }
                // Streaming is turned on before the ACK is sent. Clearing Received_CMD_ONE then
                // stops the streaming loop's own CMD 1 branch from sending a second ACK /1 on its
                // first pass.
                sensor.Simulation.Streaming = true;
                // ==============================================================================
                sensor.Simulation.Received_CMD_ONE = false;
                Console.WriteLine($"Sensor[{uid}] → Received CMD_ONE, sending ACK /1 and ENTERING STREAM");
                var ack1 = new byte[13];
                var reply1 = "ACK /1=[?] OK";
                System.Text.Encoding.ASCII.GetBytes(reply1).CopyTo(ack1, 0);
                ack1[8] = 0xFF;
                if (sensorList[sensorIndex].Simulation.Cmd_Stop) return;
                ackMessage = new MqttApplicationMessageBuilder()
                    .WithTopic(acktopic)
                    .WithPayload(ack1)
                    .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                    .WithRetainFlag(false)
                    .Build();
                await client.EnqueueAsync(ackMessage);
                Console.WriteLine($"Sensor[{uid}] → ENTERING STREAMING LOOP");
                // datastream + heartbeat + missing + timesync pings
                string datastreamTopic = $"Cmd/FD/private/datastream/{sensorList[sensorIndex].UID}";
                string heartBeatTopic = $"Cmd/FD/private/{sensorList[sensorIndex].UID}/HB";
                var missingACKTopic = $"Cmd/FD/private/{sensorList[sensorIndex].UID}/Missing/ACK";
                // Time in milliseconds adjusted by deltaTime. The start second is stored as
                // LastRestart, which each heartbeat reports.
                var prevunixTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + deltaTime;
                long unixTime = prevunixTime;
                sensorList[sensorIndex].Simulation.LastRestart = (uint)(unixTime / 1000);
                // One noise generator per channel, kept for the whole run so each noise walk
                // carries on from second to second. The list stays empty for the other source
                // types.
                IList<BrownNoiseGenerator> noiseGenerators = new List<BrownNoiseGenerator>();
                if (sensorList[sensorIndex].Datasimtype == DataSimType.BrownNoise)
                {
                    for (int i = 0; i < sensorList[sensorIndex].Channels.Count; i++)
                        noiseGenerators.Add(new BrownNoiseGenerator(-1, 1));
                }
                // One pass per wall-clock second: answer pending commands, maybe send a heartbeat,
                // answer a missing-packet request, maybe run a ping-pong, wait for the next whole
                // second, then build and publish one packet. A Cmd_Stop seen before a publish
                // breaks out at once; otherwise the stop is checked at the end of each pass.
                do
                {
                    token.ThrowIfCancellationRequested();
                    // CMD 0 is acknowledged and pauses data only. The loop keeps running, sending
                    // heartbeats and answering commands, and logs "STOPPED" each second until CMD
                    // 1 arrives.
                    if (sensorList[sensorIndex].Simulation.Received_CMD_ZERO)
                    {
                        sensorList[sensorIndex].Simulation.Received_CMD_ZERO = false;
                        // Respond ACK with reply code 0 (success)
                        reply = "ACK /0=[?] OK";
                        // GetBytes returns a new 13-byte array each time, so the queued ACK keeps
                        // its own payload. Index 8 is the '?' between the brackets.
                        ack = System.Text.Encoding.ASCII.GetBytes(reply);
                        ack[8] = 0xFF; // matches the response code used in CMD/D
                        if (sensorList[sensorIndex].Simulation.Cmd_Stop) break;
                        var ackMsg0 = new MqttApplicationMessageBuilder()
                            .WithTopic(acktopic)
                            .WithPayload(ack)
                            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                            .WithRetainFlag(false)
                            .Build();
                        await client.EnqueueAsync(ackMsg0);
                        // Stop streaming mode
                        sensorList[sensorIndex].Simulation.Streaming = false;
                    }
                    // CMD 1 while streaming is paused resumes data from the next second.
                    if (sensorList[sensorIndex].Simulation.Received_CMD_ONE)
                    {
                        sensorList[sensorIndex].Simulation.Received_CMD_ONE = false;
                        // Respond ACK with reply code 0 (success)
                        reply = "ACK /1=[?] OK";
                        ack = System.Text.Encoding.ASCII.GetBytes(reply);
                        ack[8] = 0xFF; // matches the response code used in CMD/D
                        if (sensorList[sensorIndex].Simulation.Cmd_Stop) break;
                        var ackMsg0 = new MqttApplicationMessageBuilder()
                            .WithTopic(acktopic)
                            .WithPayload(ack)
                            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                            .WithRetainFlag(false)
                            .Build();
                        await client.EnqueueAsync(ackMsg0);
                        sensorList[sensorIndex].Simulation.Streaming = true;
                    }
                    // CMD T and CMD 6 are only acknowledged; they change nothing in the
                    // simulation.
                    if (sensorList[sensorIndex].Simulation.Received_CMD_T)
                    {
                        sensorList[sensorIndex].Simulation.Received_CMD_T = false;
                        // Respond ACK with reply code 0 (success)
                        reply = "ACK /T=[?] OK";
                        ack = System.Text.Encoding.ASCII.GetBytes(reply);
                        ack[8] = 0xFF; // matches the response code used in CMD/D
                        if (sensorList[sensorIndex].Simulation.Cmd_Stop) break;
                        var ackMsg1 = new MqttApplicationMessageBuilder()
                            .WithTopic(acktopic)
                            .WithPayload(ack)
                            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                            .WithRetainFlag(false)
                            .Build();
                        await client.EnqueueAsync(ackMsg1);
                    }
                    if (sensorList[sensorIndex].Simulation.Received_CMD_SIX)
                    {
                        sensorList[sensorIndex].Simulation.Received_CMD_SIX = false;
                        // Respond ACK with reply code 0 (success)
                        reply = "ACK /6=[?] OK";
                        ack = System.Text.Encoding.ASCII.GetBytes(reply);
                        ack[8] = 0xFF; // matches the response code used in CMD/D
                        if (sensorList[sensorIndex].Simulation.Cmd_Stop) break;
                        var ackMsg6 = new MqttApplicationMessageBuilder()
                            .WithTopic(acktopic)
                            .WithPayload(ack)
                            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                            .WithRetainFlag(false)
                            .Build();
                        await client.EnqueueAsync(ackMsg6);
                    }
                    // heartbeat
                    if (unixTime / 1000 % 5 == 0 )
                    {
                        string hbEnvelope = "";
                        // The heartbeat reports the previous second, matching the second the data
                        // packet carries.
                        Get_Heartbeat(sensorIndex, ref hbEnvelope, (uint)(unixTime/1000)-1);
                        byte[] hbPayload = System.Text.Encoding.ASCII.GetBytes(hbEnvelope);
                        var hbMessage = new MqttApplicationMessageBuilder()
                            .WithTopic(heartBeatTopic)
                            .WithPayload(hbPayload)
                            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                            .WithRetainFlag(false)
                            .Build();
                        if (sensorList[sensorIndex].Simulation.Cmd_Stop) break;
                        await client.EnqueueAsync(hbMessage);
                    }
                    // missing
                    if (sensorList[sensorIndex].Simulation.Received_MissingRequest)
                    {
                        // Reply layout: byte 0 is 0x04, bytes 1..4 echo the requested number in
                        // BitConverter order. If several requests arrive between passes, only the
                        // latest value is answered.
                        byte[] missing = new byte[5];
                        missing[0] = 0x04;
                        Buffer.BlockCopy(BitConverter.GetBytes(sensorList[sensorIndex].Simulation.Received_Missing_Value), 0,
                            missing, 1, 4);
                        if (sensorList[sensorIndex].Simulation.Cmd_Stop) break;
                        var missingMessage = new MqttApplicationMessageBuilder()
                            .WithTopic(missingACKTopic)
                            .WithPayload(missing)
                            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                            .WithRetainFlag(false)
                            .Build();
                        await client.EnqueueAsync(missingMessage);
                        sensorList[sensorIndex].Simulation.Received_MissingRequest = false;
                    }
                    // A periodic sync runs on seconds divisible by 12 and blocks this loop until
                    // all its PONGs arrive. Seconds that pass meanwhile get no packets: the wait
                    // below stops at the first new second and does not catch up.
                    if (unixTime / 1000 % 12 == 0 )
                    {
                        if (_debugPrint)
                            Console.WriteLine($"Sensor[{sensorList[sensorIndex].UID}] → About to await Play_PingPong(runtime=1)");
                        await Play_PingPong(sensorIndex, 1, token);
                        if (_debugPrint)
                            Console.WriteLine($"Sensor[{sensorList[sensorIndex].UID}] → Finished awaiting Play_PingPong(runtime=1)");
                    }
                    // wait at start of loop for new seconds to compose new datastream
                    do
                    {
                        // Polls about every millisecond, or as often as the system timer allows,
                        // so each packet leaves shortly after the broker-adjusted second changes.
                        await Task.Delay(1, token);
                        unixTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + deltaTime;

                    } while ((unixTime / 1000) == (prevunixTime / 1000));
                    prevunixTime = unixTime;                        
                    // error
                    if (numofch == 0)
                    {
                        if (sensorList[sensorIndex].Simulation.Cmd_Stop) return;
                        Console.WriteLine("Sensor[" + sensorList[sensorIndex].UID + "] → STATUS: Zero channels.");
                    }
                    else
                    {/////////////////////////////////////////////////
                        // datastream control
                        if (sensorList[sensorIndex].Simulation.Streaming == false)
                        {
                            Console.WriteLine("Sensor[" + sensorList[sensorIndex].UID + "] → Datastream: STOPPED from Voyager (CMD0)!");
                        }
                        else
                        {
                            // Payload size is 4 bytes per sample over all channels; for example, 3
                            // channels at 200 SPS give 2400 bytes and a 2419-byte buffer.
                            int tempBytes = 0;
                            foreach (var channel in sensorList[sensorIndex].Channels)
                            {
                                tempBytes += channel.SPS * 4;
                            }

                            sensorList[sensorIndex].Simulation.TotStreamBytes = tempBytes;

                            // If every channel has SPS 0 there is nothing to send, and the task
                            // ends here.
                            if (tempBytes < 1)
                            {
                                return;
                            }
                            else
                            {
                                // Both buffers reserve 19 header bytes ahead of the samples; the
                                // samples always go into sdata, and the compressed form goes into
                                // cdata.
                                byte[] sdata = new byte[tempBytes + 19];
                                byte[] cdata = new byte[tempBytes + 19];


                                // Exactly one source fills the samples, chosen by Datasimtype and,
                                // for files, by file type. If neither file type matches, the
                                // samples stay zero.
                                if (sensorList[sensorIndex].Datasimtype == DataSimType.DataFromFile)
                                {
                                    if (sensorList[sensorIndex].FileTypeOpened == FileTypes.Ascii)
                                        Get_DataStreamFromAscii(sensorIndex, ref sdata);
                                    if (sensorList[sensorIndex].FileTypeOpened == FileTypes.Miniseed)
                                        Get_DataStreamFromFile(sensorIndex, ref sdata, ref MsData);
                                }
                                if (sensorList[sensorIndex].Datasimtype == DataSimType.SineWave)
                                {
                                    Get_DataStream(sensorIndex, ref sdata);
                                }
                                if (sensorList[sensorIndex].Datasimtype == DataSimType.BrownNoise)
                                {
                                    Get_DataStream_Brown(sensorIndex, ref sdata, ref noiseGenerators);
                                }
                                int finalsize = 0;

                                if (sensorList[sensorIndex].Streamtype == StreamType.Compressed)
                                {
                                    // Reads the samples back as ints, skipping the 19 header
                                    // bytes, to hand them to the native compressor.
                                    int[] intArray = ConvertByteArrayToIntArray(sdata, 19, tempBytes);
                                    uint num_of_integers = (uint)tempBytes / 4;
                                    // Dorberen_Compress writes into cdata from index 19, after the
                                    // header space, and returns the number of compressed bytes.
                                    // cdata is the same size as sdata, so the compressed output
                                    // must not be larger than the raw sample bytes.
                                    int results = (int)Dorberen_Compress(intArray, num_of_integers, cdata, 19);
                                    if (results != 0)
                                    {
                                        // Compressed header: bytes 0..4 fixed; byte 5 a per-sensor
                                        // counter that wraps from 255 to 0; bytes 6..9 the length
                                        // results+7 as a uint32, with bytes 6..7 repeated at
                                        // 10..11; byte 12 zero; bytes 13..14 the compressed size,
                                        // low byte first; bytes 15..18 the timestamp. For example,
                                        // 1000 compressed bytes give a length of 1007, 0xE8 0x03
                                        // at 13..14 and a 1019-byte payload.
                                        cdata[0] = 1;
                                        cdata[1] = 1;
                                        cdata[2] = 0;
                                        cdata[3] = 1;
                                        cdata[4] = 0;
                                        cdata[5] = sensorList[sensorIndex].Simulation.increment++;
                                        BitConverter.GetBytes((UInt32)(results + 7)).CopyTo(cdata, 6);
                                        cdata[10] = cdata[6];
                                        cdata[11] = cdata[7];
                                        cdata[12] = 0;
                                        cdata[13] = (byte)(results & 0xFF);
                                        cdata[14] = (byte)((results >> 8) & 0xFF);
                                        // Timestamp is the broker-adjusted second that just ended;
                                        // 5 000 250 ms gives 4999.
                                        BitConverter.GetBytes((UInt32)((unixTime - 1000) / 1000)).CopyTo(cdata, 15);
                                        finalsize = results + 7 + 12;
                                    }
                                }
                                else    //uncompressed data streaming
                                {
                                    // Uncompressed header, same layout with the raw byte count:
                                    // 2400 sample bytes give a length of 2407, and 0x60 0x09 end
                                    // up at 13..14.
                                    sdata[0] = 1;
                                    sdata[1] = 1;
                                    sdata[2] = 0;
                                    sdata[3] = 1;
                                    sdata[4] = 0;
                                    sdata[5] = sensorList[sensorIndex].Simulation.increment++;
                                    BitConverter.GetBytes((UInt32)(tempBytes + 7)).CopyTo(sdata, 6);
                                    sdata[10] = sdata[6];
                                    sdata[11] = sdata[7];
                                    sdata[12] = 0;
                                    BitConverter.GetBytes((UInt32)tempBytes).CopyTo(sdata, 13);
                                    // Written after the uint32 at 13, this overwrites that value's
                                    // upper two bytes, so only the 16-bit count remains at 13..14,
                                    // as in the compressed header.
                                    BitConverter.GetBytes((UInt32)((unixTime - 1000) / 1000)).CopyTo(sdata, 15);
                                }

                                if (sensorList[sensorIndex].Streamtype == StreamType.Compressed)
                                {
                                    // Only header plus compressed bytes are sent, not the whole
                                    // cdata buffer.
                                    byte[] trueLength = new byte[finalsize];
                                    System.Buffer.BlockCopy(cdata, 0, trueLength, 0, finalsize);
                                    if (sensorList[sensorIndex].Simulation.Cmd_Stop) break;
                                    var cdataMessage = new MqttApplicationMessageBuilder()
                                        .WithTopic(datastreamTopic)
                                        .WithPayload(trueLength)
                                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                                        .WithRetainFlag(false)
                                        .Build();
                                    await client.EnqueueAsync(cdataMessage);
                                    Console.WriteLine($"Sensor[{uid}] → Datastream at {DateTimeOffset.FromUnixTimeMilliseconds(unixTime):HH:mm:ss.fff}");
                                }
                                else
                                {
                                    if (sensorList[sensorIndex].Simulation.Cmd_Stop) break;
                                    var sdataMessage = new MqttApplicationMessageBuilder()
                                        .WithTopic(datastreamTopic)
                                        .WithPayload(sdata)
                                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                                        .WithRetainFlag(false)
                                        .Build();
                                    await client.EnqueueAsync(sdataMessage);
                                    Console.WriteLine($"Sensor[{uid}] → Datastream at {DateTimeOffset.FromUnixTimeMilliseconds(unixTime):HH:mm:ss.fff}");
                                }
                                // Counts published data packets; the heartbeat reports the running
                                // total.
                                sensorList[sensorIndex].Simulation.PacketsSent++;
                            }
                        }
                    }
                }
                while
                (
                    !sensorList[sensorIndex].Simulation.Cmd_Stop
                );
                Console.WriteLine($"Sensor[{sensorList[sensorIndex].UID}] → Exiting streaming loop");
                return;
            }
            catch (TaskCanceledException)
            {
                // Task.Delay with a cancelled token throws this type. It derives from
                // OperationCanceledException, so it must be caught first for both catch clauses to
                // compile.
                Console.WriteLine($"Sensor[{sensorList[sensorIndex].UID}] → TC (broker dropped)");
                return;
            }
            catch (OperationCanceledException)
            {
                Console.WriteLine($"Sensor[{sensorList[sensorIndex].UID}] → CANCELED (broker dropped)");
                return;
            }
            catch (Exception ex)
            {
                // Any other error ends only this sensor's task; the other sensors keep streaming.
                Console.WriteLine($"Sensor[{sensorList[sensorIndex].UID}] → ERROR: {ex.Message}");
                return;
            }
            finally
            {
                // Runs on every exit path, including the early returns during the handshake.
                Console.WriteLine("Sensor[" + sensorList[sensorIndex].UID + "] → Datastream: STOPPED");
            }
        }

        /// <summary>
        /// Cancels and disposes the previous run's token source, then starts one pool task per
        /// sensor on a fresh token and waits for all of them. SimulationEnded is false for exactly
        /// that wait. With no sensors it returns at once with SimulationEnded true.
        /// </summary>
        private async Task RunTasksAsync()
        {
            _sensorCts?.Cancel();
            _sensorCts?.Dispose();
            _sensorCts = new CancellationTokenSource();
            CancellationToken token = _sensorCts.Token;

            //-------------------------------
            // Streaming tasks
            //-------------------------------
            SimulationEnded = false;
            int taskCount = sensorList.Count;
            Console.WriteLine($"Simulator → Simulator is streaming with {taskCount} sensors.");
            if (taskCount == 0)
            {
                SimulationEnded = true;
                return;
            }

            var tasks = new Task[taskCount];
            for (int i = 0; i < tasks.Length; i++)
            {
                // Copies the loop counter, because the lambda would otherwise capture i itself and
                // could see it after the loop had moved on.
                int sensorIndex = i;
                tasks[i] = Task.Run(async () => await SensorEmulation(sensorIndex, token), token);
            }
            try
            {
                // SensorEmulation catches its own exceptions, so this normally completes quietly.
                // A task whose token was already cancelled before it started ends as cancelled,
                // and WhenAll then throws the OperationCanceledException caught below.
                await Task.WhenAll(tasks);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                SimulationEnded = true;
                Console.WriteLine("Simulator → All sensors ended simulation.");
            }
        }

        /// <summary>
        /// Routes each incoming message to the first sensor whose UID appears in the topic, in list
        /// order, and turns it into flags or values on that sensor's Simulation object. The
        /// streaming tasks poll those flags. Topic checks go in this order: PONG, TimeSync Init,
        /// Missing, then a payload starting "CMD". A message matching no sensor is ignored.
        /// </summary>
        private Task OnApplicationMessageReceived(MqttApplicationMessageReceivedEventArgs e)
        {
            var topic = e.ApplicationMessage.Topic;
            // A message without a payload is treated as an empty array, so the length checks below
            // still work.
            var payload = e.ApplicationMessage.Payload ?? Array.Empty<byte>();

            foreach (var sensor in sensorList)
            {
                if (!topic.Contains(sensor.UID)) continue;

                // …TimeSync/PONG
                if (topic.Contains("/TimeSync/PONG"))
                {
                    // An empty PONG counts as index 0.
                    byte pong = payload.Length > 0 ? payload[0] : (byte)0;
                    sensor.Simulation.Received_PONG_Value = pong;
                    // Only the PONG for ping index 4 is timed, because Play_PingPong stamps the
                    // sensor's PingSentAt just before sending that ping.
                    if (pong == 4)
                    {
                        var timeRecv = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                        var timeSent = sensor.Simulation.PingSentAt;
                        // Half the round trip, in milliseconds; sent at 1000 and received at 1040
                        // gives 20.
                        var rtt = (int)(timeRecv - timeSent) / 2;

                        // The broker time is a uint64 in milliseconds at bytes 10..17, so a PONG
                        // with index 4 needs at least 18 bytes.
                        var serverTime = BitConverter.ToUInt64(payload, 10);
                        serverTime += (ulong)rtt;

                        // deltaTime is a single field shared by every sensor task, so the sensor
                        // that finishes a sync last sets the clock offset used by all of them.
                        deltaTime = (int)(serverTime - timeRecv);

                        // These two values are only used to print both clocks in the log.
                        var clientLocal = DateTimeOffset.FromUnixTimeMilliseconds((long)timeRecv).UtcDateTime;
                        var serverLocal = DateTimeOffset.FromUnixTimeMilliseconds((long)serverTime).UtcDateTime;

                        Console.WriteLine(
                            $"Sensor[{sensor.UID}] → Timesync: SensorTime={clientLocal:HH:mm:ss.fff}, " +
                            $"ServerTime={serverLocal:HH:mm:ss.fff}, RTT={rtt}, Delta={deltaTime}");
                    }
                    return Task.CompletedTask;
                }

                // …TimeSync/Init
                if (topic.Contains("/TimeSync/Init"))
                {
                    sensor.Simulation.Received_TS_Init = true;
                    return Task.CompletedTask;
                }

                // …/Missing
                if (topic.Contains("/Missing"))
                {
                    sensor.Simulation.Received_MissingRequest = true;
                    // The requested packet number is read from bytes 0..3, so the payload needs at
                    // least 4 bytes.
                    sensor.Simulation.Received_Missing_Value = BitConverter.ToUInt32(payload, 0);
                    return Task.CompletedTask;
                }

                // CMD{D,T,0,1,6}
                if (payload.Length >= 6 && payload[0] == (byte)'C' && payload[1] == (byte)'M' && payload[2] == (byte)'D')
                {
                    // The command letter sits at index 5 of a payload starting with "CMD". Unknown
                    // letters are ignored, but the message still counts as handled.
                    switch (payload[5])
                    {
                        case 0x44: sensor.Simulation.Received_CMD_D = true; break;   // 'D'
                        case 0x54: sensor.Simulation.Received_CMD_T = true; break;   // 'T'
                        case 0x30: sensor.Simulation.Received_CMD_ZERO = true; break;   // '0'
                        case 0x31: sensor.Simulation.Received_CMD_ONE = true; break;   // '1'
                        case 0x36: sensor.Simulation.Received_CMD_SIX = true; break;   // '6'
                    }
                    return Task.CompletedTask;
                }
                // All other messages
                return Task.CompletedTask;
            }
            return Task.CompletedTask;
        }



        /// <summary>
        /// Starts the managed client against the host typed in the broker combo. Each start uses a
        /// fresh random client ID and a clean session, and the client retries every 5 s after a
        /// drop. StartAsync returning means the client is running, not that the broker accepted it;
        /// the ConnectedAsync and ConnectingFailedAsync handlers report the result. On success the
        /// address is stored and the drop-down refilled.
        /// </summary>
        private async Task<bool> Connect_To_Broker()
        {
            var clientOptions = 
                new MqttClientOptionsBuilder()
                    .WithClientId(Guid.NewGuid().ToString())
                    .WithTcpServer(cbBroker.Text)
                    .WithCleanSession(true)
                    .Build();
            var managedOptions =
                new ManagedMqttClientOptionsBuilder()
                    .WithClientOptions(clientOptions)
                    .WithAutoReconnectDelay(TimeSpan.FromSeconds(5))
                    .Build();
            try
            {
                await client.StartAsync(managedOptions);
                string current = cbBroker.Text;
                brokerStorage.SaveBroker(cbBroker.Text);
                brokerStorage.LoadBrokersInto(this.cbBroker);
                // Refilling the list can change the combo's text, so the address just used is put
                // back.
                this.cbBroker.Text = current;
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Simulator → CONNECT EXCEPTION: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Marks the disconnect as manual, stops all sensors and stops the client. Being async
        /// void, it returns to its caller at the first await, before StopAsync has finished.
        /// </summary>
        private async void Disconnect_From_Broker()
        {
            ManualDisconnect = true;
            Stop_Simulation();
            await client.StopAsync();
            Console.WriteLine("### Manually disconnected ###");
        }

        /// <summary>
        /// Recovers the numeric part of the last sensor's UID: its last 10 characters as a uint.
        /// For example, "AB0000000042" gives 42. A UID shorter than 10 characters, one with
        /// non-digits there, or an empty list gives 0. Only the last sensor in the list is looked
        /// at.
        /// </summary>
        private uint get_Last_ID_from_table()
        {
            uint ID = 0;
            if (sensorList.Count > 0)
            {
                string uid = sensorList[^1].UID ?? "";
                if (uid.Length >= 10)
                    uint.TryParse(uid[^10..], out ID);
            }
            return ID;
        }
        private void ChannelsTableDraw(int sensorindex)
        {
        }
        private void SimulationGroupDraw(int channelIndex)
        {
        }

        /// <summary>
        /// Checks on the UI thread that the client is started and sensors exist. It then clears
        /// each sensor's stop flag and rewinds its roll positions, switches the UI to streaming and
        /// runs all sensor tasks. The returned task completes only when every sensor task has
        /// ended.
        /// </summary>
        private async Task Start_Simulation()
        {
            UIThread(() =>
            {
                if (client == null)
                    InitializeMqtt();
                if (!client.IsStarted)
                {
                    MessageBox.Show("Please connect to broker first.");
                    return;
                }
                if (sensorList.Count == 0)
                {
                    MessageBox.Show("There are no sensors in the simulation.");
                    return;
                }
                foreach (Sensor sensor in sensorList)
                {
                    sensor.Simulation.Cmd_Stop = false;
                    for (int i = 0; i < sensor.Simulation.MiniseedRoll.Count; i++)
                    {
                        sensor.Simulation.MiniseedRoll[i] = 0;
                    }
                }
                StartButton_UI(true);
                Console.WriteLine("Simulator → Simulation STARTED STREAMING on broker:" + cbBroker.Text + ".\n");
                
            });
            await RunTasksAsync();
        }

        /// <summary>
        /// Uses both stop mechanisms: Cmd_Stop is checked by the streaming loop before each
        /// publish, and cancellation breaks the tasks out of their waits. Tasks end shortly after;
        /// SimulationEnded turns true once the last one has finished.
        /// </summary>
        private void Stop_Simulation()
        {
            foreach (Sensor sensor in sensorList)
            {
                sensor.Simulation.Cmd_Stop = true;
            }

            _sensorCts?.Cancel();

            StartButton_UI(false);
            Console.WriteLine("Simulator → Simulation STOPPED STREAMING on broker:" + cbBroker.Text + ".\n");
        }
        /// <summary>
        /// Appends the number as exactly 10 digits to the prefix; 42 with "AB" gives
        /// "AB0000000042", the form get_Last_ID_from_table reads back.
        /// </summary>
        private String GetUID(uint seed, string _IDstart)
        {
            return _IDstart + seed.ToString("D10");
        }
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }
        private void mnuHelp_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Serializes by the object's runtime type and overwrites any existing file.
        /// </summary>
        public static void SerializeToFile(object obj, string filePath)
        {
            var serializer = new XmlSerializer(obj.GetType());
            using (var writer = new StreamWriter(filePath))
            {
                serializer.Serialize(writer, obj);
            }
        }
        /// <summary>
        /// Returns null without reading when the file does not exist.
        /// </summary>
        public static T? DeserializeFromFile<T>(string filePath) where T : class
        {
            if (!File.Exists(filePath)) return null;

            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StreamReader(filePath))
            {
                return serializer.Deserialize(reader) as T;
            }
        }
        /// <summary>
        /// Refuses while streaming; the Start button's text is the streaming flag. The chosen file
        /// then gets the broker text and a copy of the list holding the same Sensor objects. Its
        /// path and broker become the remembered session, which DoAutoStart reopens at the next
        /// launch.
        /// </summary>
        private void SaveASsimulation()
        {
            if (btnStart.Text == "Stop")
            {
                MessageBox.Show("Please Stop the simulation first!!!");
                return;
            }
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                var session = new SimulationSession
                {
                    Broker = this.cbBroker.Text,
                    Sensors = sensorList.ToList()
                };
                SerializerHelpers.SerializeToFile(session, saveFileDialog1.FileName);

                xWaveSimulator.Properties.Settings.Default.Broker = this.cbBroker.Text;
                xWaveSimulator.Properties.Settings.Default.SimSession = saveFileDialog1.FileName;
                xWaveSimulator.Properties.Settings.Default.Save();
                SessionOpened = true;
                toolStripStatusLabel1.Text = saveFileDialog1.FileName;
                Console.WriteLine("Simulation session: " + saveFileDialog1.FileName + " saved.\n");
            }
        }

        private void saveSimulationAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveASsimulation();
        }
        /// <summary>
        /// Accepts both file shapes: a bare sensor list, which clears the broker text, or a full
        /// session with a broker. It replaces sensorList with the loaded list, remembers the path
        /// and broker, rebuilds the grid and recomputes the counters. It returns false only for an
        /// unknown root object; errors from reading the file reach the caller.
        /// </summary>
        private bool OpenSession(string path)
        {
            var loaded = SerializerHelpers.DeserializeSmart(path);
            if (loaded is List<Sensor> sensorsOnly)
            {
                sensorList = sensorsOnly;
                this.cbBroker.Text = "";
            }
            else if (loaded is SimulationSession session)
            {
                sensorList = session.Sensors;
                this.cbBroker.Text = session.Broker;
            }
            else
            {
                MessageBox.Show("Unknown file format.");
                return false;
            }

            xWaveSimulator.Properties.Settings.Default.SimSession = path;
            xWaveSimulator.Properties.Settings.Default.Broker = this.cbBroker.Text;
            xWaveSimulator.Properties.Settings.Default.Save();
            toolStripStatusLabel1.Text = "Path: \"" + path + "\"";
            Console.WriteLine("Simulator → Simulation loaded from: \"" + path + "\"");
            SetDataToComponents(obsProperties, obsHelper);
            numberOfSensors = (uint)(sensorList.Count);
            numberOfMaxID = get_Last_ID_from_table();
            return true;
        }
        private void openSimulationSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.btnStart.Text == "Stop")
            {
                MessageBox.Show($"Stop the simulation first!!!");
                return;
            }
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The current session is closed before the new file is read, so a file that fails
                // to load leaves an empty simulation.
                CloseSession();
                try
                {
                    if (!OpenSession(openFileDialog1.FileName)) return;
                }
                catch (InvalidOperationException)
                {
                    // DeserializeSmart throws for a root it does not know and for XML that
                    // does not read.
                    MessageBox.Show("Unknown file format.");
                    return;
                }
                SessionOpened = true;
                Console.WriteLine("Simulator → Simulation session: " + openFileDialog1.FileName + " loaded.\n");
            }
        }

        /// <summary>
        /// Disconnects first if the Connect button shows "Disconnect". It then blocks the UI
        /// thread, sleeping 10 ms at a time until the sensor tasks report the run has ended, and
        /// only then clears the sensor list, counters and remembered session and broker.
        /// Stop_Simulation inside Disconnect_From_Broker runs before that method's first await, so
        /// the tasks are already cancelled when the sleeping starts.
        /// </summary>
        private void CloseSession()
        {
            if (btnConnect.Text != "Connect") Disconnect_From_Broker();
            while(SimulationEnded == false) Thread.Sleep(10);
            sensorList.Clear();
            SessionOpened = false;
            toolStripStatusLabel1.Text = "No Session File.";
            numberOfSensors = 0;
            numberOfMaxID = 0;
            xWaveSimulator.Properties.Settings.Default.SimSession = "";
            this.cbBroker.Text = "";
            xWaveSimulator.Properties.Settings.Default.Broker = this.cbBroker.Text;
            xWaveSimulator.Properties.Settings.Default.Save();
            SetDataToComponents(obsProperties, obsHelper);
            Console.WriteLine("Simulator → No session file.\n");
        }
        /// <summary>
        /// Labelled "New Simulation" in the menu: it refuses while streaming, then empties the
        /// current session.
        /// </summary>
        private void closeSimulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (btnStart.Text == "Stop")
            {
                MessageBox.Show("Please Stop the simulation first!!!");
                return;
            }
            CloseSession();
            Console.WriteLine("Simulator → Simulation session: Initialized.\n");
        }

        /// <summary>
        /// Refuses while streaming. With no remembered session it hands over to Save As when there
        /// are sensors, or refuses when there are none. Otherwise it overwrites the remembered file
        /// with the current broker and sensors.
        /// </summary>
        private void saveSimulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.btnStart.Text == "Stop")
            {
                MessageBox.Show($"Please Stop the simulation first!!!");
                return;
            }
            if (SessionOpened == false)
            {
                if(sensorList.Count == 0)
                {
                    MessageBox.Show($"No opened session to save!!!");
                    return;
                }
                this.SaveASsimulation();
                return;
            }
            string openFilePath = xWaveSimulator.Properties.Settings.Default.SimSession;
            var session = new SimulationSession
            {
                Broker = this.cbBroker.Text,
                Sensors = sensorList.ToList()
            };
            SerializerHelpers.SerializeToFile(session, openFilePath);

            xWaveSimulator.Properties.Settings.Default.Broker = this.cbBroker.Text;
            xWaveSimulator.Properties.Settings.Default.SimSession = openFilePath;
            xWaveSimulator.Properties.Settings.Default.Save();
            SessionOpened = true;
            MessageBox.Show("Session saved in " + openFilePath);
        }
        /// <summary>
        /// Module code to combo index: '0' → 0, 'A'..'P' → 1..16, 'Z' → 17; 'C' gives 3. Any other
        /// character also gives 0.
        /// </summary>
        private int ModuleIndexFromChar(char c)
        {
            // module combo index: 0 for '0', 1..16 for 'A'..'P', 17 for 'Z'
            if (c == '0') return 0;
            if (c >= 'A' && c <= 'P') return 1 + (c - 'A');     // A->1 ... P->16
            if (c == 'Z') return 17;                           // Z->17
            return 0;
        }
        /// <summary>
        /// Inverse of ModuleIndexFromChar: 3 → 'C', 17 → 'Z'. Negative or out-of-range indexes,
        /// including -1 for no selection, give '0'.
        /// </summary>
        private char CharFromModuleIndex(int idx)
        {
            if (idx <= 0) return '0';
            if (idx >= 1 && idx <= 16) return (char)('A' + (idx - 1));
            if (idx == 17) return 'Z';
            return '0';
        }

        /// <summary>
        /// One button toggles on whether the client is started. When stopped, it connects unless
        /// the broker text is empty. When started, it marks the disconnect as manual before
        /// stopping the sensors and the client, so the disconnect handler shows a normal state
        /// instead of an error.
        /// </summary>
        private async void btnConnect_Click(object sender, EventArgs e)
        {
            if (client == null) InitializeMqtt();

            if (!client.IsStarted)
            {
                if(string.IsNullOrEmpty(cbBroker.Text))
                {
                    Console.WriteLine("Simulator → ERROR: Broker cannot be empthy string");
                    return;
                }
                await Connect_To_Broker();
            }
            else
            {
                ManualDisconnect = true;
                Stop_Simulation();
                await client.StopAsync();
                Console.WriteLine("Simulator → MANUAL DISCONNECT.");
            }
        }
        /// <summary>
        /// The button text doubles as connection state for CloseSession. _normal false paints the
        /// broker box red after a failed connect or an unexpected drop. The address can only be
        /// edited while disconnected.
        /// </summary>
        private void ConnectionButton_UI(bool _connect, bool _normal = true)
        {
            System.Drawing.Color usedColor = _normal ? System.Drawing.Color.White : System.Drawing.Color.Red;
            if (_connect)
            {
                btnConnect.Text = "Disconnect";
                btnConnect.ToolTipText = "Disconnect from Broker";
                mnuConnect.Text = "Disconnect from Broker";
                mnuTrayConnect.Text = "Disconnect from Broker";
                btnConnect.Image = xWaveSimulator.Properties.Resources.Disconnect_32;
                cbBroker.BackColor = usedColor;
                cbBroker.Enabled = false;
            }
            else
            {
                btnConnect.Text = "Connect";
                btnConnect.ToolTipText = "Connect to Broker";
                mnuConnect.Text = "Connect to Broker";
                mnuTrayConnect.Text = "Connect to Broker";
                btnConnect.Image = xWaveSimulator.Properties.Resources.Connect_32;
                cbBroker.BackColor = usedColor;
                cbBroker.Enabled = true;
            }
        }
        /// <summary>
        /// The button text "Stop" is the streaming flag read by every editing handler. Streaming
        /// also makes the top two grid levels read-only, disables session and sensor editing, and
        /// switches the tray icon, tray text and status dot.
        /// </summary>
        private void StartButton_UI(bool _start)
        {
            if(_start)
            {
                btnStart.Text = "Stop";
                btnStart.ToolTipText = "Stop Streaming";
                mnuStart.Text = "Stop Simulation";
                mnuTrayStart.Text = "Stop Simulation";
                btnStart.Image = xWaveSimulator.Properties.Resources.Stop_32;
                notifyIcon1.Icon = xWaveSimulator.Properties.Resources.Simulator_Logo_32_Started;
                notifyIcon1.Text = "Dorberen Device Simulator - Streaming";
                obsHelper.SetReadOnlyLevels(true, maxLevels: 2);
                StartedSimulation_BlockUI(false);
                ledIndicator.BackColor = System.Drawing.Color.LightGreen;
                statusLabel.Text = "Streaming";
            }
            else
            {
                btnStart.Text = "Start";
                btnStart.ToolTipText = "Start Streaming";
                mnuStart.Text = "Start Simulation";
                mnuTrayStart.Text = "Start Simulation";
                btnStart.Image = xWaveSimulator.Properties.Resources.Start_32;
                notifyIcon1.Icon = xWaveSimulator.Properties.Resources.Simulator_Logo_32_Stopped;
                notifyIcon1.Text = "Dorberen Device Simulator - Stopped";
                obsHelper.SetReadOnlyLevels(false, maxLevels: 2);
                StartedSimulation_BlockUI(true);
                ledIndicator.BackColor = System.Drawing.Color.LightCoral;
                statusLabel.Text = "Stopped";
            }
        }
        /// <summary>
        /// true enables and false disables every command that would change the session or the
        /// sensor list.
        /// </summary>
        private void StartedSimulation_BlockUI(bool _enable)
        {
            closeSimulationToolStripMenuItem.Enabled = _enable;
            openSimulationSetupToolStripMenuItem.Enabled = _enable;
            saveSimulationToolStripMenuItem.Enabled = _enable;
            saveSimulationAsToolStripMenuItem.Enabled = _enable;
            mnuNew.Enabled = _enable;
            btnAdd.Enabled = _enable;
            mnuDuplicate.Enabled = _enable;
            btnDuplicate.Enabled = _enable;
            mnuDelete.Enabled = _enable;
            btnDelete.Enabled = _enable;
            mnuAutoStart.Enabled = _enable;
            ddSensors.Enabled = _enable;
        }
        /// <summary>
        /// Start sets the auto-restart flag so a broker drop resumes streaming after reconnect, and
        /// then awaits the whole run. Stop clears the flag first, so a later reconnect stays idle.
        /// </summary>
        private async void btnStart_Click(object sender, EventArgs e)
        {
            if (!client.IsStarted)
            {
                Console.WriteLine("Simulator → Please connect to broker first.");
                return;
            }
            if (btnStart.Text == "Start")
            {
                _shouldAutoRestartStreaming = true;  // allow restart on reconnect
                await Start_Simulation();
            }
            else
            {
                _shouldAutoRestartStreaming = false; // prevent auto-restart until user starts again
                Stop_Simulation();
            }
        }
        /// <summary>
        /// Closes any open drop-down first, then refuses while streaming or at 99 sensors. It asks
        /// for a UID prefix and adds a sensor with the next ID number: 3 channels at 200 SPS
        /// streaming an uncompressed sine of amplitude 300 at 1.67 Hz. The grid is rebuilt and
        /// collapsed.
        /// </summary>
        private void mnuNew_Click(object sender, EventArgs e)
        {
            PopupManager.Default.CloseAll(RadPopupCloseReason.ParentClosed);

            if (btnStart.Text == "Stop")
            {
                MessageBox.Show("Please Stop Simulation first!");
                return;
            }
            if (numberOfSensors >= 99)
            {
                MessageBox.Show("Cannot add more sensors!\nMaximum number of simulated sensors is 99.");
                return;
            }
            using (AddSensor addSensor = new AddSensor())
            {
                if (addSensor.ShowDialog() == DialogResult.OK)
                {
                    numberOfSensors += 1;
                    numberOfMaxID += 1;
                    string uid_string = GetUID(numberOfMaxID, addSensor.tb_seed.Text);
                    var newSensor = new Sensor
                    {
                        UID = uid_string,
                        NumberOfChannels = 3,
                        DeviceType = Sensortype.xWave,
                        Streamtype = StreamType.Uncompressed,
                        Datasimtype = DataSimType.SineWave,
                        Simulation = new SimulationControl() { Cmd_Stop = false },
                        Channels = new List<Channel>()
                    };
                    for (int i = 0; i < newSensor.NumberOfChannels; i++)
                    {
                        newSensor.Channels.Add(new Channel
                        {
                            SPS = 200,
                            Offset = 0,
                            Scale = 1,
                            SineGen = new Singen
                            {
                                Amplitude = 300,
                                Frequency = 1.67,
                                Offset = 0,
                                Timeroll = 1
                            }
                        });
                    }
                    sensorList.Add(newSensor);
                    Console.WriteLine("Sensor [" + newSensor.UID + "] added.");
                    SetDataToComponents(obsProperties, obsHelper);
                    myCollapseProperties();
                }
            }
        }
        private void myCollapseProperties()
        {
            obsProperties.CollapseAllGridItems();
            btnExpandCollapse.Image = xWaveSimulator.Properties.Resources.Expand_32;
            btnExpandCollapse.ToolTipText = "Expand All";
            _propertyGridExpanded = false;
        }
        /// <summary>
        /// Copies the selected sensor's settings into the requested number of new sensors, each
        /// with the next ID number under the dialog's prefix. Channels, sine settings and roll
        /// lists are copied per sensor, while the ASCII sample table is shared by reference. The
        /// limit counts the whole batch: 97 sensors plus 3 copies is refused, plus 2 is allowed.
        /// </summary>
        private void mnuDuplicate_Click(object sender, EventArgs e)
        {
            PopupManager.Default.CloseAll(RadPopupCloseReason.ParentClosed);

            if (btnStart.Text == "Stop")
            {
                MessageBox.Show("Please Stop Simulation first!");
                return;
            }
            if (gSelectedSensorIndex < 0 || gSelectedSensorIndex >= sensorList.Count)
            {
                MessageBox.Show("Please select a sensor to duplicate!");
                return;
            }
            var sensorToDup = sensorList[gSelectedSensorIndex];

            using (var dlg = new DuplicateSensor(sensorToDup.UID))
            {
                if (dlg.ShowDialog() != DialogResult.OK) return;
                if (numberOfSensors + dlg.num_szmultiply.Value > 99)
                {
                    MessageBox.Show("Cannot add more sensors!\nMaximum number of simulated sensors is 99.");
                    return;
                }

                for (int i = 0; i < dlg.num_szmultiply.Value; i++)
                {
                    numberOfSensors += 1;
                    numberOfMaxID += 1;
                    string newUID = GetUID(numberOfMaxID, dlg.tb_seed.Text);

                    var dup = new Sensor
                    {
                        UID = newUID,
                        NumberOfChannels = sensorToDup.NumberOfChannels,
                        DeviceType = sensorToDup.DeviceType,
                        Streamtype = sensorToDup.Streamtype,
                        Datasimtype = sensorToDup.Datasimtype,
                        StreamFilePath = sensorToDup.StreamFilePath,
                        FileTypeOpened = sensorToDup.FileTypeOpened,
                        AsciiBuffer = sensorToDup.AsciiBuffer,
                        Simulation = new SimulationControl()
                        {
                            Cmd_Stop = false,
                            AsciiLength = new List<int>(sensorToDup.Simulation.AsciiLength),
                            MiniseedRoll = new List<int>(sensorToDup.Simulation.MiniseedRoll)
                        }
                    };

                    foreach (var ch in sensorToDup.Channels)
                    {
                        dup.Channels.Add(new Channel
                        {
                            SPS = ch.SPS,
                            Offset = ch.Offset,
                            Scale = ch.Scale,
                            SineGen = new Singen
                            {
                                Amplitude = ch.SineGen.Amplitude,
                                Frequency = ch.SineGen.Frequency,
                                Offset = ch.SineGen.Offset,
                                Timeroll = ch.SineGen.Timeroll
                            }
                        });
                    }

                    sensorList.Add(dup);
                }

                SetDataToComponents(obsProperties, obsHelper);
                myCollapseProperties();
                Console.WriteLine($"Sensor {sensorToDup.UID} duplicated × {dlg.num_szmultiply.Value}.");
            }
        }
        /// <summary>
        /// Removes the selected sensor after confirmation. If the last sensor was removed, the
        /// selection moves back to the new last one, or to -1 when none remain. numberOfMaxID is
        /// left alone, so the removed number is not reused.
        /// </summary>
        private void mnuDelete_Click(object sender, EventArgs e)
        {
            PopupManager.Default.CloseAll(RadPopupCloseReason.ParentClosed);

            if (btnStart.Text == "Stop")
            {
                MessageBox.Show("Please Stop Simulation first!");
                return;
            }
            if (gSelectedSensorIndex < 0 || gSelectedSensorIndex >= sensorList.Count)
            {
                MessageBox.Show("No sensor selected to delete.");
                return;
            }

            var toRemove = sensorList[gSelectedSensorIndex];

            if (MessageBox.Show(
                    $"Are you sure you want to delete sensor: {toRemove.UID}?",
                    "Confirm Delete",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            sensorList.RemoveAt(gSelectedSensorIndex);
            numberOfSensors -= 1;
            // Keeps the selection a valid index after removal; with 3 sensors and index 2 removed,
            // the selection becomes 1.
            if (gSelectedSensorIndex >= sensorList.Count)
                gSelectedSensorIndex = sensorList.Count - 1;

            SetDataToComponents(obsProperties, obsHelper);
            myCollapseProperties();
            Console.WriteLine($"Sensor [" + toRemove.UID + "] removed from simulation.");
        }

        private void mnuConnect_Click(object sender, EventArgs e)
        {
            btnConnect.PerformClick();
        }

        private void mnuStart_Click(object sender, EventArgs e)
        {
            btnStart.PerformClick();
        }

        /// <summary>
        /// Saves the choice first, because appSchemeName reads it back from the settings to pick
        /// the package and tick the menu item.
        /// </summary>
        private void mnuLight_Click(object sender, EventArgs e)
        {
            xWaveSimulator.Properties.Settings.Default.UIInterface = AppScheme.Light_Dorberen2024.ToString();
            xWaveSimulator.Properties.Settings.Default.Save();
            ThemeResolutionService.ApplicationThemeName = appSchemeName();
        }

        private void mnuGray_Click(object sender, EventArgs e)
        {
            xWaveSimulator.Properties.Settings.Default.UIInterface = AppScheme.Gray_Dorberen2024.ToString();
            xWaveSimulator.Properties.Settings.Default.Save();
            ThemeResolutionService.ApplicationThemeName = appSchemeName();
        }

        private void mnuDark_Click(object sender, EventArgs e)
        {
            xWaveSimulator.Properties.Settings.Default.UIInterface = AppScheme.Dark_Dorberen2024.ToString();
            xWaveSimulator.Properties.Settings.Default.Save();
            ThemeResolutionService.ApplicationThemeName = appSchemeName();
        }

        /// <summary>
        /// Copies the whole log to the clipboard; an empty log leaves the clipboard as it was.
        /// Clipboard errors are shown in a message box.
        /// </summary>
        private void mnuLogCopy_Click(object sender, EventArgs e)
        {
            try
            {
                string textToCopy = this.logTextBox.Text;
                if (!string.IsNullOrEmpty(textToCopy))
                {
                    System.Windows.Forms.Clipboard.SetText(textToCopy);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    "Failed to copy log to clipboard:\n" + ex.Message,
                    "Copy Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears the log and scrolls back to its top.
        /// </summary>
        private void mnuLogClear_Click(object sender, EventArgs e)
        {
            this.logTextBox.Clear();
            this.logTextBox.SelectionStart = 0;
            this.logTextBox.ScrollToCaret();
        }

        /// <summary>
        /// Toggles and persists the auto-scroll setting and updates the menu tick.
        /// </summary>
        private void mnuLogAutoScrool_Click(object sender, EventArgs e)
        {
            bool autoscrool = !xWaveSimulator.Properties.Settings.Default.LogAutoScrool;
            xWaveSimulator.Properties.Settings.Default.LogAutoScrool = autoscrool;
            xWaveSimulator.Properties.Settings.Default.Save();
            this.mnuLogAutoScrool.IsChecked = autoscrool;

            if (Console.Out is TextBoxWriter tbw)
            {
                tbw.AutoScroll = autoscrool;
            }
        }
        private void mnuTrayConnect_Click(object sender, EventArgs e)
        {
            btnConnect.PerformClick();
        }

        private void mnuTrayStart_Click(object sender, EventArgs e)
        {
            btnStart.PerformClick();
        }

        /// <summary>
        /// Ends every running process with this name, this one included, at once, without going
        /// through the FormClosing handler.
        /// </summary>
        private void mnuExit_Click(object sender, EventArgs e)
        {
            var procs = System.Diagnostics.Process.GetProcessesByName("xWaveSimulator");
            foreach (var p in procs) p.Kill();

        }

        private void mnuShowChannels_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Persists the choice; it takes effect at the next launch, when DoAutoStart reads it.
        /// </summary>
        private void mnuAutoStart_Click(object sender, EventArgs e)
        {
            mnuAutoStart.IsChecked = !mnuAutoStart.IsChecked;
            xWaveSimulator.Properties.Settings.Default.AutoStartOnBoot = mnuAutoStart.IsChecked;
            xWaveSimulator.Properties.Settings.Default.Save();
            string str_enabled = (mnuAutoStart.IsChecked) ? "ENABLED" : "DISABLED";
            Console.WriteLine($"Simulator → Simulation {xWaveSimulator.Properties.Settings.Default.SimSession} auto-start: {str_enabled}.\n");
        }

        /// <summary>
        /// Shown without blocking and owned by this window, so it stays on top of it.
        /// </summary>
        private void mnuAbout_Click(object sender, EventArgs e)
        {
            DRAVOLIA.SplashForm x = new DRAVOLIA.SplashForm();
            x.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            x.Text = "About";
            x.EnableClosing();
            x.Show(this); 
        }

        /// <summary>
        /// The context menu items click the main menu items, so the same stop-first and selection
        /// checks run.
        /// </summary>
        private void rcmAdd_Click(object sender, EventArgs e)
        {
            mnuNew.PerformClick();
        }

        private void rcmDuplicate_Click(object sender, EventArgs e)
        {
            mnuDuplicate.PerformClick();
        }

        private void rcmDelete_Click(object sender, EventArgs e)
        {
            mnuDelete.PerformClick();
        }

        /// <summary>
        /// Copies the selected sensor's UID to the clipboard; an empty UID copies nothing.
        /// </summary>
        private void rcmCopy_Click(object sender, EventArgs e)
        {
            if (gSelectedSensorIndex < 0 || gSelectedSensorIndex >= sensorList.Count)
            {
                MessageBox.Show("Please select a sensor first!");
                return;
            }
            var currentSensor = sensorList[gSelectedSensorIndex];
            if (!string.IsNullOrEmpty(currentSensor.UID))
            {
                Clipboard.SetText(currentSensor.UID);
            }
        }

        private void btnSensorSettings_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Edits three heartbeat-related settings of the selected sensor. TypeInHB holds 8
        /// characters: a device type digit and 7 module codes. For example, "1AC00000" selects
        /// device index 0 and modules 1, 3, 0, 0, 0, 0, 0. Alarming is a text code, and GSM is
        /// stored as "0" or "1". On OK the string is rebuilt to exactly 8 characters and the grid
        /// refreshed.
        /// </summary>
        private void mnuSensorSettings_Click(object sender, EventArgs e)
        {
            if (btnStart.Text == "Stop")
            {
                MessageBox.Show("Please Stop the Simulation first!");
                return;
            }
            using (var f = new Form2())
            {
                f.Text = "Sensor: " + sensorList[gSelectedSensorIndex].UID;
                f.cb_Alarming.Text = sensorList[gSelectedSensorIndex].Alarming;
                // Only the exact text "0" unchecks GSM; any other value, including null, shows it
                // checked.
                f.cb_GSM.Checked = (sensorList[gSelectedSensorIndex].GSM == "0") ? false : true;
                // if TypeInHB is null, use "1A000000"
                string typeInHB = sensorList[gSelectedSensorIndex].TypeInHB?.PadRight(8, '0') ?? "1A000000";

                // first char -> cbDeviceType index
                char t = typeInHB[0];
                // Device type digits '1', '2' and '3' map to combo indexes 0, 1 and 2; any other
                // digit leaves no selection.
                switch (t)
                {
                    case '1': f.cbDeviceType.SelectedIndex = 0; break;   // xWave
                    case '2': f.cbDeviceType.SelectedIndex = 1; break;  // xWave_Pulse
                    case '3': f.cbDeviceType.SelectedIndex = 2; break;    // Pulse
                    default: f.cbDeviceType.SelectedIndex = -1; break;
                }

                // The seven module combos, matched in order to characters 1..7 of the padded
                // TypeInHB.
                var ctrls = new[] { f.cbModule1, f.cbModule2, f.cbModule3, f.cbModule4, f.cbModule5, f.cbModule6, f.cbModule7 };
                for (int i = 0; i < 7; i++)
                {
                    char ch = typeInHB[i + 1];
                    int idx = ModuleIndexFromChar(ch);
                    ctrls[i].SelectedIndex = idx; // '0' => index 0, etc.
                }
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // build the new TypeInHB
                    char typeChar = '0';
                    switch (f.cbDeviceType.SelectedIndex)
                    {
                        case 0: typeChar = '1'; break;
                        case 1: typeChar = '2'; break;
                        case 2: typeChar = '3'; break;
                        default: typeChar = '0'; break;
                    }
                    // Modules: one char per cbModuleX
                    var chars = new char[7];
                    for (int i = 0; i < 7; i++)
                    {
                        int idx = ctrls[i].SelectedIndex;          // 0..17
                        chars[i] = CharFromModuleIndex(idx);       // '0','A'..'P','Z'
                    }
                    // 8 characters: device type + 7 modules
                    string newType = typeChar.ToString() + new string(chars);
                    sensorList[gSelectedSensorIndex].TypeInHB = newType;
                    sensorList[gSelectedSensorIndex].Alarming = f.cb_Alarming.Text;
                    sensorList[gSelectedSensorIndex].GSM = (f.cb_GSM.Checked) ? "1" : "0";
                    SetDataToComponents(obsProperties, obsHelper);
                }
            }
        }
        
        /// <summary>
        /// Switches a sensor to sine generation: it clears the file path and replaces all channels
        /// with default sine channels, keeping the current channel count.
        /// </summary>
        private void SineWaveType(Sensor sensor)
        {
            sensor.StreamFilePath = "";
            byte oldChannels = sensor.NumberOfChannels;
            sensor.Datasimtype = DataSimType.SineWave;
            sensor.Channels.Clear();
            for (int i = 0; i < oldChannels; i++)
            {
                sensor.Channels.Add(new Channel
                {
                    SPS = 200,
                    Offset = 0,
                    Scale = 1,
                    SineGen = new Singen
                    {
                        Amplitude = 300,
                        Frequency = 1.67,
                        Offset = 0,
                        Timeroll = 1
                    }
                });
            }
            sensor.NumberOfChannels = oldChannels;
        }
        /// <summary>
        /// Same defaults as SineWaveType, but with the noise source. The sine settings are kept on
        /// each channel, while Get_DataStream_Brown does not read them.
        /// </summary>
        private void BrownNoiseType(Sensor sensor)
        {
            sensor.StreamFilePath = "";
            byte oldChannels = sensor.NumberOfChannels;
            sensor.Datasimtype = DataSimType.BrownNoise;
            sensor.Channels.Clear();
            for (int i = 0; i < oldChannels; i++)
            {
                sensor.Channels.Add(new Channel
                {
                    SPS = 200,
                    Offset = 0,
                    Scale = 1,
                    SineGen = new Singen
                    {
                        Amplitude = 300,
                        Frequency = 1.67,
                        Offset = 0,
                        Timeroll = 1
                    }
                });
            }
            sensor.NumberOfChannels = oldChannels;
        }

        /// <summary>
        /// Marks the sensor as file-driven and lets the user pick a file; the path decides the
        /// parser. MiniSEED takes channel count and rates from the file and scales from a matching
        /// .dxm file if present. ASCII reads a text table and rescales it into the int range. A
        /// cancelled dialog, a read error or another file type returns false, and the grid setter
        /// then restores the previous source type.
        /// </summary>
        private bool BrowseAndLoadFile(Sensor sensor)
        {
            sensor.Datasimtype = DataSimType.DataFromFile;
            if (openFileDialog2.ShowDialog() != DialogResult.OK)
                return false;
            Console.WriteLine("Importing simulation file...");
            string filePath = openFileDialog2.FileName;
            sensor.StreamFilePath = filePath;
            // MINISEED
            if (filePath.Contains(".mseed"))
            {
                sensor.FileTypeOpened = FileTypes.Miniseed;
                sensor.StreamFilePath = filePath;

                List<double> scales = new List<double>();
                List<double> offsets = new List<double>();
                bool haveMetadataFile = false;
                // The metadata path replaces "mseed" with "dxm" wherever it appears in the path;
                // "data.mseed" becomes "data.dxm".
                string dxmPath = filePath.Replace("mseed","dxm");
                string jsonStr = System.IO.File.Exists(dxmPath) ? System.IO.File.ReadAllText(dxmPath) : null;
                if (jsonStr != null)
                {
                    var meta = System.Text.Json.JsonSerializer.Deserialize<dxmMetaData>(jsonStr);
                    if (meta != null)
                    {
                        Console.WriteLine("Simulation file have scaling metadata (dxm).");
                        haveMetadataFile = true;
                        foreach (var item in meta.Calibration)
                        {
                            // Calibration scales are stored inverted, e.g. a dxm scale of 1000
                            // becomes 0.001. They are taken in enumeration order and indexed by
                            // channel below; a MiniSEED channel past the last entry is left as
                            // without a dxm file.
                            scales.Add(1.0/item.Value.Scale);
                            offsets.Add(item.Value.Offset);
                        }
                    }
                }
                MiniSeedData[] MsData = Native.ReadMiniSeed(filePath);
                if (MsData == null || MsData.Length == 0)
                {
                    MessageBox.Show("Error reading Miniseed File.");
                    return false;
                }

                // Update sensor with new data read
                sensor.Siminfo.SimLoopInSeconds = (int)(MsData[0].Data.Count / MsData[0].SampleRate);
                sensor.Channels.Clear();
                for (int i = 0; i < MsData.Length; i++)
                {
                    // A new Channel keeps its own default scale and offset whenever the metadata
                    // does not cover that channel.
                    sensor.Channels.Add(new Channel());
                    sensor.Channels[i].SPS = (ushort)MsData[i].SampleRate;
                    if (haveMetadataFile && i < scales.Count)
                    {
                        sensor.Channels[i].Scale = scales[i];
                        sensor.Channels[i].Offset = (float)offsets[i];
                    }
                }
                sensor.NumberOfChannels = (byte)MsData.Length;
                Console.WriteLine("Simulation file " + filePath + " imported successfully.");
                return true;
            }
            // ASCII
            else if (filePath.Contains(".ascii"))
            {
                sensor.FileTypeOpened = FileTypes.Ascii;
                sensor.StreamFilePath = filePath;
                try
                {
                    var lines = System.IO.File.ReadAllLines(filePath);
                    int numChannels = lines[0].Split(',').Length;
                    var sps = lines[1].Split(',').Select(int.Parse).ToArray();
                    var length = lines[2].Split(',').Select(int.Parse).ToArray();
                    sensor.Simulation.AsciiLength.Clear();
                    sensor.Simulation.MiniseedRoll.Clear();
                    for (int i = 0; i < numChannels; i++)
                    {
                        sensor.Simulation.AsciiLength.Add(length[i]);
                        sensor.Simulation.MiniseedRoll.Add(0);
                    }
                    var scale = lines[3].Split(',').Select(int.Parse).ToArray();
                    // One row per sample line, parsed with invariant culture so a dot is always
                    // the decimal point.
                    sensor.AsciiBuffer = new double[lines.Length - 4][];
                    for (var i = 0; i < sensor.AsciiBuffer.Length; i++)
                    {
                        sensor.AsciiBuffer[i] =
                            lines[i + 4].Split(',').Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    }

                    /* 2147483632 since I am comparing with double, 2147483647 sometimes wrong rounded up */
                    /* scaled once here, so the datastream does not do it again and again */
                    //===================================================================
                    //                                real_to_int32()
                    //===================================================================
                    double[] poscale = new double[numChannels];
                    // Per channel, finds the largest absolute sample and sets poscale = 2147483632
                    // / max, so the loudest sample lands just under the int limit. For example, a
                    // peak of 0.5 gives 4294967264, and a sample of 0.25 becomes 1073741816. An
                    // all-zero channel keeps a factor of 1. The factor is stored as the channel's
                    // Scale, which the handshake announces.
                    for (int channel = 0; channel < numChannels; channel++)
                    {
                        double max = 0;
                        for (var i = 0; i < sensor.AsciiBuffer.Length; i++)
                        {
                            var sample = Math.Abs(sensor.AsciiBuffer[i][channel]);
                            if (sample > max) max = sample;
                        }

                        if (max <= double.Epsilon)
                        {
                            poscale[channel] = 1.0;
                        }
                        else
                        {
                            poscale[channel] = 2147483632.0 / max;
                        }
                    }
                    // Apply Scaling
                    for (int channel = 0; channel < numChannels; channel++)
                    {
                        for (var i = 0; i < sensor.AsciiBuffer.Length; i++)
                        {
                            sensor.AsciiBuffer[i][channel] *= poscale[channel];
                        }
                    }
                    sensor.Channels.Clear();
                    for (int i = 0; i < numChannels; i++)
                    {
                        sensor.Channels.Add(new Channel());
                        sensor.Channels[i].SPS = (ushort)sps[i];
                        sensor.Channels[i].Scale = poscale[i];
                        sensor.Channels[i].Offset = 0;
                    }
                    sensor.NumberOfChannels = (byte)(numChannels);
                    // Integer division: 1050 samples at 200 SPS give 5 seconds.
                    sensor.Siminfo.SimLoopInSeconds = length[0] / sps[0];

                    Console.WriteLine("Simulation file " + filePath + " imported successfully.");
                    return true;
                }
                catch (FileNotFoundException)
                {
                    Console.WriteLine("Simulation file not found!");
                    return false;
                }
                // Also a value that is not a number, or too few lines or columns.
                catch (Exception ex) when (ex is IOException || ex is FormatException || ex is IndexOutOfRangeException)
                {
                    Console.WriteLine("An error occurred while reading the file: " + ex.Message);
                    return false;
                }
            }
            // Neither extension matched; the path was stored but no samples were loaded.
            return false;
        }
        /// <summary>
        /// Clears the helper's store and re-adds one entry set per sensor, under the category
        /// "Sensor NN: [UID]" with keys S{NN}_{field}. Those keys are what
        /// OnSelectedGridItemChanged parses back into indexes. Each getter and setter captures its
        /// own sensor variable from the loop body. Setters that change the channel list call this
        /// method again, so the grid is rebuilt with the new channel rows.
        /// </summary>
        internal void SetDataToComponents(RadPropertyGrid propGrid, DxPropertyGridHelper dxHelper)
        {
            dxHelper.ResetStore();
            dxHelper.SetSensorList(sensorList);

            for (int i = 0; i < sensorList.Count; i++)
            {
                // Initialize THIS sensor (Properties // HB)
                var sensor = sensorList[i];
                int index = i + 1;
                // Two-digit numbering, "03" for the third sensor, which holds up to the 99-sensor
                // limit.
                string idxStr = index.ToString("D2");
                string catName = $"Sensor {idxStr}: [{sensor.UID}]";

                dxHelper.AddToStore(
                    $"S{idxStr}_UID",
                    TypeDescriptor.GetProperties(sensor)["UID"].DisplayName,
                    catName,
                    TypeDescriptor.GetProperties(sensor)["UID"].Description,
                    true,
                    getter: () => sensor.UID ?? string.Empty,
                    setter: v => sensor.UID = v,
                    editor: null);

                dxHelper.AddToStore(
                    $"S{idxStr}_DeviceType",
                    TypeDescriptor.GetProperties(sensor)["DeviceType"].DisplayName,
                    catName,
                    TypeDescriptor.GetProperties(sensor)["DeviceType"].Description,
                    false,
                    getter: () => sensor.DeviceType,
                    setter: v => sensor.DeviceType = v);
                // For file sources the channel count comes from the file, so it cannot be edited.
                bool readOnlyCheck = sensor.Datasimtype == DataSimType.DataFromFile;
                dxHelper.AddToStore(
                    $"S{idxStr}_NumChannels",
                    TypeDescriptor.GetProperties(sensor)["NumberOfChannels"].DisplayName,
                    catName,
                    TypeDescriptor.GetProperties(sensor)["NumberOfChannels"].Description,
                    readOnlyCheck,
                    getter: () => sensor.NumberOfChannels,
                    setter: v =>
                    {
                        // Changing the count discards every channel and creates that many default
                        // sine channels; going from 3 to 4 gives four fresh channels.
                        sensor.Channels.Clear();
                        for (int c = 0; c < v; c++)
                        {
                            sensor.Channels.Add(new Channel { SPS = 200, Scale = 1.0, Offset=0, SineGen = new Singen { Amplitude = 300, Frequency = 1.67, Offset = 0, Timeroll = 1 } });
                        }
                        sensor.NumberOfChannels = v;
                        SetDataToComponents(propGrid, dxHelper);
                    });
                dxHelper.AddToStore(
                    $"S{idxStr}_Streamtype",
                    TypeDescriptor.GetProperties(sensor)["Streamtype"].DisplayName,
                    catName,
                    TypeDescriptor.GetProperties(sensor)["Streamtype"].Description,
                    false,
                    getter: () => sensor.Streamtype,
                    setter: v => sensor.Streamtype = v);

                dxHelper.AddToStore(
                    $"S{idxStr}_Datasimtype",
                    TypeDescriptor.GetProperties(sensor)["Datasimtype"].DisplayName,
                    catName,
                    TypeDescriptor.GetProperties(sensor)["Datasimtype"].Description,
                    false,
                    getter: () => sensor.Datasimtype,
                    setter: v =>
                    {
                        // The old type is taken before BrowseAndLoadFile overwrites it, so a
                        // cancelled or failed import falls back to noise if the sensor was noise,
                        // and to sine otherwise.
                        var oldSim = sensor.Datasimtype;
                        switch (v)
                        {
                            case DataSimType.SineWave:
                                SineWaveType(sensor);
                                SetDataToComponents(propGrid, dxHelper);
                                break;
                            case DataSimType.DataFromFile:
                                if (BrowseAndLoadFile(sensor))
                                    SetDataToComponents(propGrid, dxHelper);
                                else
                                {
                                    if (oldSim == DataSimType.BrownNoise)
                                        BrownNoiseType(sensor);
                                    else
                                        SineWaveType(sensor);
                                    SetDataToComponents(propGrid, dxHelper);
                                }
                                break;
                            case DataSimType.BrownNoise:
                                BrownNoiseType(sensor);
                                SetDataToComponents(propGrid, dxHelper);
                                break;
                            default:
                                SineWaveType(sensor);
                                SetDataToComponents(propGrid, dxHelper);
                                break;
                        }
                    });

                // Shown read-only; the path changes only through the file import. The following
                // entries translate stored strings for the grid: Alarming "02" appears as level 2
                // when AlarmingLevel defines it and as None otherwise, and is written back as two
                // digits; GSM "1" appears as true.
                dxHelper.AddToStore(
                    $"S{idxStr}_StreamFilePath",
                    TypeDescriptor.GetProperties(sensor)["StreamFilePath"].DisplayName,
                    catName,
                    TypeDescriptor.GetProperties(sensor)["StreamFilePath"].Description,
                    true,
                    getter: () => sensor.StreamFilePath ?? string.Empty,
                    setter: v => sensor.StreamFilePath = v);

                // Alarming is stored as a two-digit string like "02"
                // Map enum <-> string
                dxHelper.AddToStore(
                    $"S{idxStr}_Alarming",
                    TypeDescriptor.GetProperties(sensor)["Alarming"].DisplayName,
                    catName,
                    TypeDescriptor.GetProperties(sensor)["Alarming"].Description,
                    false,
                    getter: () =>
                    {
                        // expects strings like "02"
                        return byte.TryParse(sensor.Alarming, out var b) && Enum.IsDefined(typeof(AlarmingLevel), b)
                            ? (AlarmingLevel)b
                            : AlarmingLevel.None;
                    },
                    setter: lvl => sensor.Alarming = ((byte)lvl).ToString("D2"),
                    editor: null);

                // GSM bool <-> string "0"/"1"
                dxHelper.AddToStore(
                    $"S{idxStr}_GSM",
                    TypeDescriptor.GetProperties(sensor)["GSM"].DisplayName,
                    catName,
                    TypeDescriptor.GetProperties(sensor)["GSM"].Description,
                    false,
                    getter: () => sensor.GSM == "1",
                    setter: b => sensor.GSM = b ? "1" : "0",
                    editor: null);

                // Modules (read-only expansion of 7 modules) — use composite helper
                dxHelper.AddToStore(
                    $"S{idxStr}_Modules",
                    "Modules",
                    catName,
                    "Expand to edit Module 1…7",
                    true,
                    getter: () => sensor.Modules,
                    setter: _ => { },
                    editor: null);

                // Channels — composite per-channel (read-only here)
                for (int ch = 0; ch < sensor.Channels.Count; ch++)
                {
                    // Each channel is shown as its own expandable row holding the Channel object;
                    // its key S{NN}_Ch{n} is what sets gSelectedChannel.
                    var channel = sensor.Channels[ch];
                    var chIdx = ch + 1;
                    dxHelper.AddToStore(
                        $"S{idxStr}_Ch{chIdx}",
                        $"Channel {chIdx}",
                        catName,
                        "Expand for I/O & sine settings",
                        true,
                        getter: () => channel,
                        setter: _ => { },
                        editor: null);
                }
            }
            // The grid is refreshed once, after all sensors' entries are in the store.
            dxHelper.ApplyStoreToGrid();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// The components container holds the context menus and the tray icon, so disposing it also
        /// removes the tray icon.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: menu bar at the top, status strip at the bottom, and a split container
        /// with the property grid filling the upper part and the read-only log kept at about 142
        /// pixels at the bottom. The constructor later replaces the status strip items and the grid
        /// toolbar built here. FormClosing is wired here, which is what turns closing the window
        /// into hiding it to the tray.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            menuStrip1 = new RadMenu();
            statusStrip1 = new RadStatusStrip();
            toolStripStatusLabel1 = new RadLabelElement();
            splitContainer1 = new RadSplitContainer();
            splitPanel1 = new SplitPanel();
            splitPanel2 = new SplitPanel();
            obsProperties = new RadPropertyGrid();
            logTextBox = new RadTextBox();
            fileToolStripMenuItem = new RadMenuItem();
            closeSimulationToolStripMenuItem = new RadMenuItem();
            openSimulationSetupToolStripMenuItem = new RadMenuItem();
            saveSimulationToolStripMenuItem = new RadMenuItem();
            saveSimulationAsToolStripMenuItem = new RadMenuItem();
            toolStripSeparator2 = new RadMenuSeparatorItem();
            mnuExit = new RadMenuItem();
            mnuSensor = new RadMenuItem();
            mnuNew = new RadMenuItem();
            mnuDuplicate = new RadMenuItem();
            toolStripSeparator1 = new RadMenuSeparatorItem();
            mnuDelete = new RadMenuItem();
            mnuAction = new RadMenuItem();
            mnuConnect = new RadMenuItem();
            mnuStart = new RadMenuItem();
            mnuOptions = new RadMenuItem();
            mnuAutoStart = new RadMenuItem();
            mnuInterfaceLight = new RadMenuItem();
            mnuInterfaceGray = new RadMenuItem();
            mnuInterfaceDark = new RadMenuItem();
            mnuInterface = new RadMenuItem();
            mnuLog = new RadMenuItem();
            mnuLogCopy = new RadMenuItem();
            mnuLogClear = new RadMenuItem();
            mnuLogAutoScrool = new RadMenuItem();
            mnuHelp = new RadMenuItem();
            mnuAbout = new RadMenuItem();
            sensorsMenu = new RadContextMenu(components);
            rcmCopy = new RadMenuItem();
            toolStripSeparator3 = new RadMenuSeparatorItem();
            rcmAdd = new RadMenuItem();
            rcmDuplicate = new RadMenuItem();
            toolStripSeparator4 = new RadMenuSeparatorItem();
            rcmDelete = new RadMenuItem();
            rcmSettings = new RadMenuItem();
            notifyIcon1 = new NotifyIcon(components);
            ctxTrayMenu = new ContextMenuStrip(components);
            mnuTrayShow = new ToolStripMenuItem();
            mnuTraySep1 = new ToolStripSeparator();
            mnuTrayConnect = new ToolStripMenuItem();
            mnuTrayStart = new ToolStripMenuItem();
            mnuTraySep2 = new ToolStripSeparator();
            mnuTrayExit = new ToolStripMenuItem();
            openFileDialog1 = new RadOpenFileDialog();
            saveFileDialog1 = new RadSaveFileDialog();
            openFileDialog2 = new RadOpenFileDialog();
            ((ISupportInitialize)menuStrip1).BeginInit();
            ((ISupportInitialize)statusStrip1).BeginInit();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.SuspendLayout();
            ((ISupportInitialize)splitPanel1).BeginInit();
            splitPanel1.SuspendLayout();
            ((ISupportInitialize)splitPanel2).BeginInit();
            splitPanel2.SuspendLayout();
            ((ISupportInitialize)obsProperties).BeginInit();
            ((ISupportInitialize)logTextBox).BeginInit();
            ctxTrayMenu.SuspendLayout();
            ((ISupportInitialize)this).BeginInit();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new RadItem[] { fileToolStripMenuItem, mnuSensor, mnuAction, mnuOptions, mnuHelp });
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(394, 24);
            menuStrip1.TabIndex = 7;
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new RadItem[] { toolStripStatusLabel1 });
            statusStrip1.Location = new System.Drawing.Point(0, 737);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size(394, 24);
            statusStrip1.TabIndex = 9;
            // 
            // toolStripStatusLabel1
            // 
            toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            statusStrip1.SetSpring(toolStripStatusLabel1, false);
            toolStripStatusLabel1.Text = "Ready";
            toolStripStatusLabel1.TextWrap = true;
            // 
            // splitContainer1
            // 
            splitContainer1.Controls.Add(splitPanel1);
            splitContainer1.Controls.Add(splitPanel2);
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new System.Drawing.Point(0, 24);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            splitContainer1.RootElement.MinSize = new Size(25, 25);
            splitContainer1.Size = new Size(394, 713);
            splitContainer1.SplitterWidth = 8;
            splitContainer1.TabIndex = 8;
            splitContainer1.TabStop = false;
            // 
            // splitPanel1
            // 
            splitPanel1.Controls.Add(obsProperties);
            splitPanel1.Location = new System.Drawing.Point(0, 0);
            splitPanel1.Name = "splitPanel1";
            splitPanel1.RootElement.MinSize = new Size(25, 25);
            splitPanel1.Size = new Size(394, 354);
            splitPanel1.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Fill;
            splitPanel1.TabIndex = 0;
            splitPanel1.TabStop = false;
            // 
            // splitPanel2
            // 
            splitPanel2.Controls.Add(logTextBox);
            splitPanel2.Location = new System.Drawing.Point(0, 358);
            splitPanel2.Name = "splitPanel2";
            splitPanel2.RootElement.MinSize = new Size(25, 25);
            splitPanel2.Size = new Size(1678, 585);
            splitPanel2.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Absolute;
            splitPanel2.SizeInfo.AbsoluteSize = new Size(0, 142);
            splitPanel2.TabIndex = 1;
            splitPanel2.TabStop = false;
            // 
            // obsProperties
            // 
            obsProperties.Dock = DockStyle.Fill;
            obsProperties.ItemHeight = 28;
            obsProperties.ItemIndent = 28;
            obsProperties.HelpBarHeight = 25F;
            obsProperties.HelpVisible = false;
            obsProperties.Location = new System.Drawing.Point(0, 0);
            obsProperties.Name = "obsProperties";
            obsProperties.Size = new Size(402, 345);
            obsProperties.TabIndex = 1;
            obsProperties.ToolbarVisible = true;
            // 
            // logTextBox
            // 
            logTextBox.Dock = DockStyle.Fill;
            logTextBox.Location = new System.Drawing.Point(0, 0);
            logTextBox.Multiline = true;
            logTextBox.Name = "logTextBox";
            logTextBox.ReadOnly = true;
            logTextBox.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.Items.AddRange(new RadItem[] { closeSimulationToolStripMenuItem, openSimulationSetupToolStripMenuItem, saveSimulationToolStripMenuItem, saveSimulationAsToolStripMenuItem, toolStripSeparator2, mnuExit });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Text = "File";
            // 
            // closeSimulationToolStripMenuItem
            // 
            closeSimulationToolStripMenuItem.Name = "closeSimulationToolStripMenuItem";
            closeSimulationToolStripMenuItem.Text = "New Simulation";
            closeSimulationToolStripMenuItem.Click += closeSimulationToolStripMenuItem_Click;
            // 
            // openSimulationSetupToolStripMenuItem
            // 
            openSimulationSetupToolStripMenuItem.Name = "openSimulationSetupToolStripMenuItem";
            openSimulationSetupToolStripMenuItem.Text = "Open Simulation";
            openSimulationSetupToolStripMenuItem.Click += openSimulationSetupToolStripMenuItem_Click;
            // 
            // saveSimulationToolStripMenuItem
            // 
            saveSimulationToolStripMenuItem.Name = "saveSimulationToolStripMenuItem";
            saveSimulationToolStripMenuItem.Text = "Save Simulation";
            saveSimulationToolStripMenuItem.Click += saveSimulationToolStripMenuItem_Click;
            // 
            // saveSimulationAsToolStripMenuItem
            // 
            saveSimulationAsToolStripMenuItem.Name = "saveSimulationAsToolStripMenuItem";
            saveSimulationAsToolStripMenuItem.Text = "Save Simulation As...";
            saveSimulationAsToolStripMenuItem.Click += saveSimulationAsToolStripMenuItem_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mnuExit
            // 
            mnuExit.Name = "mnuExit";
            mnuExit.Text = "Exit";
            mnuExit.Click += mnuExit_Click;
            // 
            // mnuSensor
            // 
            mnuSensor.Items.AddRange(new RadItem[] { mnuNew, mnuDuplicate, toolStripSeparator1, mnuDelete });
            mnuSensor.Name = "mnuSensor";
            mnuSensor.Text = "Sensor";
            // 
            // mnuNew
            // 
            mnuNew.Name = "mnuNew";
            mnuNew.Text = "Add New Sensor";
            mnuNew.Click += mnuNew_Click;
            // 
            // mnuDuplicate
            // 
            mnuDuplicate.Name = "mnuDuplicate";
            mnuDuplicate.Text = "Duplicate Sensor";
            mnuDuplicate.Click += mnuDuplicate_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mnuDelete
            // 
            mnuDelete.Name = "mnuDelete";
            mnuDelete.Text = "Delete Sensor";
            mnuDelete.Click += mnuDelete_Click;
            // 
            // mnuAction
            // 
            mnuAction.Items.AddRange(new RadItem[] { mnuConnect, mnuStart });
            mnuAction.Name = "mnuAction";
            mnuAction.Text = "Action";
            // 
            // mnuConnect
            // 
            mnuConnect.Name = "mnuConnect";
            mnuConnect.Text = "Connect to Broker";
            mnuConnect.Click += mnuConnect_Click;
            // 
            // mnuStart
            // 
            mnuStart.Name = "mnuStart";
            mnuStart.Text = "Start Streaming";
            mnuStart.Click += mnuStart_Click;
            // 
            // mnuOptions
            // 
            mnuOptions.Items.AddRange(new RadItem[] { mnuAutoStart, mnuLog, mnuInterface });
            mnuOptions.Name = "mnuOptions";
            mnuOptions.Text = "Options";
            // 
            // mnuAutoStart
            // 
            mnuAutoStart.Name = "mnuAutoStart";
            mnuAutoStart.Text = "Auto Start Simulation";
            mnuAutoStart.Click += mnuAutoStart_Click;
            // 
            // mnuInterfaceLight
            // 
            mnuInterfaceLight.Name = "mnuInterfaceLight";
            mnuInterfaceLight.Text = "Light";
            mnuInterfaceLight.Click += mnuLight_Click;
            // 
            // mnuInterfaceGray
            // 
            mnuInterfaceGray.Name = "mnuInterfaceGray";
            mnuInterfaceGray.Text = "Gray";
            mnuInterfaceGray.Click += mnuGray_Click;
            // 
            // mnuInterfaceDark
            // 
            mnuInterfaceDark.Name = "mnuInterfaceDark";
            mnuInterfaceDark.Text = "Dark";
            mnuInterfaceDark.Click += mnuDark_Click;
            // 
            // mnuInterface
            // 
            mnuInterface.Name = "mnuInterface";
            mnuInterface.Text = "Interface";
            mnuInterface.Items.AddRange(new RadItem[] { mnuInterfaceLight, mnuInterfaceGray, mnuInterfaceDark });
            // 
            // mnuLogCopy
            // 
            mnuLogCopy.Name = "mnuLogCopy";
            mnuLogCopy.Text = "Copy Current Log";
            mnuLogCopy.Click += mnuLogCopy_Click;
            // 
            // mnuLogClear
            // 
            mnuLogClear.Name = "mnuLogClear";
            mnuLogClear.Text = "Clear Current Log";
            mnuLogClear.Click += mnuLogClear_Click;
            // 
            // mnuLogAutoScrool
            // 
            mnuLogAutoScrool.Name = "mnuLogAutoScrool";
            mnuLogAutoScrool.Text = "Autoscrool Log";
            mnuLogAutoScrool.Click += mnuLogAutoScrool_Click;
            // 
            // mnuLog
            // 
            mnuLog.Name = "mnuLog";
            mnuLog.Text = "Log";
            mnuLog.Items.AddRange(new RadItem[] { mnuLogCopy, mnuLogClear, mnuLogAutoScrool });
            // 
            // mnuHelp
            // 
            mnuHelp.Items.AddRange(new RadItem[] { mnuAbout });
            mnuHelp.Name = "mnuHelp";
            mnuHelp.Text = "Help";
            mnuHelp.Click += mnuHelp_Click;
            // 
            // mnuAbout
            // 
            mnuAbout.Name = "mnuAbout";
            mnuAbout.Text = "About";
            mnuAbout.Click += mnuAbout_Click;
            // 
            // logTextBox
            // 
            logTextBox.RootElement.ControlBounds = new System.Drawing.Rectangle(0, 0, 100, 20);
            logTextBox.RootElement.StretchVertically = true;
            logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            logTextBox.Size = new Size(394, 355);
            logTextBox.TabIndex = 9;
            // 
            // sensorsMenu
            // 
            sensorsMenu.Items.AddRange(new RadItem[] { rcmCopy, rcmSettings, toolStripSeparator3, rcmAdd, rcmDuplicate, toolStripSeparator4, rcmDelete });
            // 
            // rcmCopy
            // 
            rcmCopy.Name = "rcmCopy";
            rcmCopy.Text = "Copy Sensor ID";
            rcmCopy.Click += rcmCopy_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rcmAdd
            // 
            rcmAdd.Name = "rcmAdd";
            rcmAdd.Text = "Add New Sensor";
            rcmAdd.Click += rcmAdd_Click;
            // 
            // rcmDuplicate
            // 
            rcmDuplicate.Name = "rcmDuplicate";
            rcmDuplicate.Text = "Duplicate This Sensor";
            rcmDuplicate.Click += rcmDuplicate_Click;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rcmDelete
            // 
            rcmDelete.Name = "rcmDelete";
            rcmDelete.Text = "Delete This Sensor";
            rcmDelete.Click += rcmDelete_Click;
            // 
            // rcmSettings
            // 
            rcmSettings.Name = "rcmSettings";
            rcmSettings.Text = "Device Settings";
            rcmSettings.Click += mnuSensorSettings_Click;
            // 
            // notifyIcon1
            // 
            notifyIcon1.ContextMenuStrip = ctxTrayMenu;
            notifyIcon1.Icon = xWaveSimulator.Properties.Resources.Simulator_Logo_32_Stopped;
            notifyIcon1.Text = "Dorberen Device Simulator - Stopped";
            notifyIcon1.Visible = true;
            notifyIcon1.DoubleClick += notifyIcon1_DoubleClick;
            // 
            // ctxTrayMenu
            // 
            ctxTrayMenu.Items.AddRange(new ToolStripItem[] { mnuTrayShow, mnuTraySep1, mnuTrayConnect, mnuTrayStart, mnuTraySep2, mnuTrayExit });
            ctxTrayMenu.Name = "ctxTrayMenu";
            ctxTrayMenu.Size = new Size(171, 104);
            // 
            // mnuTrayShow
            // 
            mnuTrayShow.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            mnuTrayShow.Name = "mnuTrayShow";
            mnuTrayShow.Size = new Size(170, 22);
            mnuTrayShow.Text = "Show";
            mnuTrayShow.Click += mnuTrayShow_Click;
            // 
            // mnuTraySep1
            // 
            mnuTraySep1.Name = "mnuTraySep1";
            mnuTraySep1.Size = new Size(167, 6);
            // 
            // mnuTrayConnect
            // 
            mnuTrayConnect.Name = "mnuTrayConnect";
            mnuTrayConnect.Size = new Size(170, 22);
            mnuTrayConnect.Text = "Connect to Broker";
            mnuTrayConnect.Click += mnuTrayConnect_Click;
            // 
            // mnuTrayStart
            // 
            mnuTrayStart.Name = "mnuTrayStart";
            mnuTrayStart.Size = new Size(170, 22);
            mnuTrayStart.Text = "Start Simulation";
            mnuTrayStart.Click += mnuTrayStart_Click;
            // 
            // mnuTraySep2
            // 
            mnuTraySep2.Name = "mnuTraySep2";
            mnuTraySep2.Size = new Size(167, 6);
            // 
            // mnuTrayExit
            // 
            mnuTrayExit.Name = "mnuTrayExit";
            mnuTrayExit.Size = new Size(170, 22);
            mnuTrayExit.Text = "Exit";
            mnuTrayExit.Click += mnuTrayExit_Click;
            // 
            // openFileDialog1
            // 
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "Simulation Files (*.sim)|*.sim|All files (*.*)|*.*";
            // 
            // saveFileDialog1
            // 
            saveFileDialog1.Filter = "Simulation Files (*.sim)|*.sim|All files (*.*)|*.*";
            // 
            // openFileDialog2
            // 
            openFileDialog2.FileName = "openFileDialog2";
            openFileDialog2.Filter = "Miniseed Files (*.mseed)|*.mseed|Ascii Files (*.ascii)|*.ascii|All files (*.*)|*.*";
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(12F, 25F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(420, 800);
            Controls.Add(splitContainer1);
            Controls.Add(statusStrip1);
            Controls.Add(menuStrip1);
            Icon = xWaveSimulator.Properties.Resources.Simulator_Logo_32;
            Margin = new Padding(6);
            Name = "Form1";
            StartPosition = FormStartPosition.Manual;
            Text = "Dorberen Device Simulator";
            RootElement.ApplyShapeToControl = true;
            FormClosing += Form1_FormClosing;
            ((ISupportInitialize)menuStrip1).EndInit();
            ((ISupportInitialize)statusStrip1).EndInit();
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)splitPanel1).EndInit();
            splitPanel1.ResumeLayout(false);
            ((ISupportInitialize)splitPanel2).EndInit();
            splitPanel2.ResumeLayout(false);
            splitPanel2.PerformLayout();
            ((ISupportInitialize)obsProperties).EndInit();
            ((ISupportInitialize)logTextBox).EndInit();
            ctxTrayMenu.ResumeLayout(false);
            ((ISupportInitialize)this).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
