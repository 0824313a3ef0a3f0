using System.IO;
using System.Linq;
using Xunit;

namespace xWaveSimulator.Tests
{
    [Collection("Simulator")]
    public class GridTests
    {
        private readonly Simulator sim;

        public GridTests(Simulator sim)
        {
            this.sim = sim;
            sim.StopStreaming();
        }

        /// <summary>
        /// Job 7: a channel's sine is edited through its row, but a frequency out of range is
        /// refused with the helper's message and the old value stays; a machine that writes a
        /// decimal comma has its value checked as the same number.
        /// </summary>
        [Fact]
        public void FrequencyIsCheckedAndKept()
        {
            var sensor = Simulator.NewSensor("GRID00000001");
            sim.SetSensors(sensor);
            sim.Edit(sim.Row("S01_Ch2", "SineGen", "Frequency"), 600.0);
            Assert.Equal("The value of Frequency must be between {-499.99} and {499.99}.", sim.AnswerMessageBox());
            Assert.Equal(1.67, sensor.Channels[1].SineGen.Frequency);

            sim.Edit(sim.Row("S01_Ch2", "SineGen", "Frequency"), 12.5);
            Simulator.WaitFor(() => sensor.Channels[1].SineGen.Frequency == 12.5, 5, "the frequency was not set");
            sim.Edit(sim.Row("S01_Ch2", "SPS"), (ushort)100);
            Simulator.WaitFor(() => sensor.Channels[1].SPS == 100, 5, "the SPS was not set");

            Simulator.InCulture("de-DE", () =>
            {
                sim.Edit(sim.Row("S01_Ch2", "SineGen", "Frequency"), 100.5);
                Simulator.WaitFor(() => sensor.Channels[1].SineGen.Frequency == 100.5, 5, "100.5 was refused");
            });
        }

        /// <summary>
        /// Job 7: the channel count is checked (0..100) and the channels are rebuilt; the device,
        /// stream and data types are set on the sensor.
        /// </summary>
        [Fact]
        public void ChannelCountAndTypes()
        {
            var sensor = Simulator.NewSensor("GRID00000002");
            sim.SetSensors(sensor);
            sim.Edit(sim.Row("S01_NumChannels"), (byte)101);
            Assert.Equal("The value of S01_NumChannels must be between {0} and {100}.", sim.AnswerMessageBox());
            Assert.Equal(3, sensor.Channels.Count);

            sim.Edit(sim.Row("S01_NumChannels"), (byte)5);
            Simulator.WaitFor(() => sensor.Channels.Count == 5, 5, "the channels were not rebuilt");
            Simulator.WaitFor(() => sim.Ui(() => sim.Form.obsProperties.Items.Any(i => i.Name == "S01_Ch5")), 5, "the grid does not show the new channels");

            sim.Edit(sim.Row("S01_DeviceType"), Sensortype.pulse);
            sim.Edit(sim.Row("S01_Streamtype"), StreamType.Compressed);
            sim.Edit(sim.Row("S01_Datasimtype"), DataSimType.BrownNoise);
            Simulator.WaitFor(() => sensor.Datasimtype == DataSimType.BrownNoise, 5, "the data type was not set");
            Assert.Equal(Sensortype.pulse, sensor.DeviceType);
            Assert.Equal(StreamType.Compressed, sensor.Streamtype);
            Assert.Equal(5, sensor.Channels.Count);
        }

        /// <summary>
        /// Job 7: while streaming the two upper levels are refused; channels fed from a file
        /// cannot be edited at all.
        /// </summary>
        [Fact]
        public void EditsRefusedWhileStreamingAndForFileChannels()
        {
            var sensor = Simulator.NewSensor("GRID00000003");
            var fromFile = Simulator.NewSensor("GRID00000004");
            fromFile.Datasimtype = DataSimType.DataFromFile;
            sim.SetSensors(sensor, fromFile);
            sim.Edit(sim.Row("S02_Ch1", "SineGen", "Amplitude"), 10.0);

            sim.StartStreaming();
            sim.Edit(sim.Row("S01_DeviceType"), Sensortype.pulse);
            sim.Edit(sim.Row("S01_Ch1", "SPS"), (ushort)50);
            sim.Ui(() => { });
            System.Threading.Thread.Sleep(300);
            sim.StopStreaming();
            Assert.Equal(Sensortype.xWave, sensor.DeviceType);
            Assert.Equal(200, sensor.Channels[0].SPS);
            Assert.Equal(300, fromFile.Channels[0].SineGen.Amplitude);
        }

        /// <summary>
        /// Job 7: Data From File with a miniSEED file takes its channels, SPS and the .dxm
        /// calibration; a file that is not miniSEED is refused and the grid shows the sine again.
        /// </summary>
        [Fact]
        public void DataFromMiniSeedFile()
        {
            var sensor = Simulator.NewSensor("FILE00000001");
            sim.SetSensors(sensor);
            sim.Edit(sim.Row("S01_Datasimtype"), DataSimType.DataFromFile);
            sim.AnswerFileDialog(Path.Combine(Simulator.Data, "bad.mseed"));
            Assert.Equal("Error reading Miniseed File.", sim.AnswerMessageBox());
            Simulator.WaitFor(() => sensor.Datasimtype == DataSimType.SineWave && DataSimType.SineWave.Equals(sim.Row("S01_Datasimtype").Value), 5, "the grid did not show the sine again");

            sensor = sim.SensorFromFile("FILE00000001", "test.mseed");
            Assert.Equal(FileTypes.Miniseed, sensor.FileTypeOpened);
            Assert.EndsWith("test.mseed", (string)sim.Row("S01_StreamFilePath").Value);
            Assert.Equal(new ushort[] { 100, 100, 100 }, sensor.Channels.Select(c => c.SPS));
            Assert.Equal(new[] { 0.001, 0.002, 0.004 }, sensor.Channels.Select(c => c.Scale));
            Assert.Equal(new[] { 0.5f, 1f, -1f }, sensor.Channels.Select(c => c.Offset));
            Assert.Equal(10, sensor.Siminfo.SimLoopInSeconds);
        }

        /// <summary>
        /// Job 7: Data From File with an ASCII file takes its channels, SPS, lengths and decimal
        /// samples, on a machine that writes a decimal comma too; a file with a value that is not
        /// a number, or a row too short, is refused and the grid shows the sine again.
        /// </summary>
        [Fact]
        public void DataFromAsciiFile()
        {
            foreach (string row in new[] { "1,x", "1" })
            {
                string bad = Path.Combine(sim.WorkDir, "bad.ascii");
                File.WriteAllText(bad, "CH1,CH2\n10,10\n30,30\n1,1\n" + row + "\n");
                var failing = Simulator.NewSensor("FILE00000003");
                sim.SetSensors(failing);
                sim.Edit(sim.Row("S01_Datasimtype"), DataSimType.DataFromFile);
                sim.AnswerFileDialog(bad);
                Simulator.WaitFor(() => failing.Datasimtype == DataSimType.SineWave && DataSimType.SineWave.Equals(sim.Row("S01_Datasimtype").Value), 5, "the grid did not show the sine again");
            }

            Sensor sensor = null;
            Simulator.InCulture("de-DE", () => sensor = sim.SensorFromFile("FILE00000002", "test.ascii"));
            Assert.Equal(FileTypes.Ascii, sensor.FileTypeOpened);
            Assert.Equal(new ushort[] { 10, 10 }, sensor.Channels.Select(c => c.SPS));
            Assert.Equal(new[] { 30, 30 }, sensor.Simulation.AsciiLength);
            Assert.Equal(3, sensor.Siminfo.SimLoopInSeconds);
            Assert.Equal(-16 * 134217727.0, sensor.AsciiBuffer[0][0]);
            Assert.Equal(2147483632.0 / 0.5, sensor.Channels[1].Scale);
        }

        /// <summary>
        /// Job 7: Expand all, then Collapse all.
        /// </summary>
        [Fact]
        public void ExpandAndCollapseAll()
        {
            sim.SetSensors(Simulator.NewSensor("GRID00000005"));
            sim.Click("btnExpandCollapse");
            Simulator.WaitFor(() => sim.Ui(() => ChannelRow().Expanded), 5, "not expanded");
            sim.Click("btnExpandCollapse");
            Simulator.WaitFor(() => !sim.Ui(() => ChannelRow().Expanded), 5, "not collapsed");
        }

        private System.Windows.Forms.GridItem ChannelRow() =>
            sim.GridRoot().GridItems[0].GridItems.Cast<System.Windows.Forms.GridItem>().First(g => g.Label == "Channel 1");
    }
}
