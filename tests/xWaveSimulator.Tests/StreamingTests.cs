using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace xWaveSimulator.Tests
{
    [Collection("Simulator")]
    public class StreamingTests
    {
        private readonly Simulator sim;

        public StreamingTests(Simulator sim)
        {
            this.sim = sim;
            sim.StopStreaming();
        }

        private static int Field(string line, string name) => int.Parse(line.Split(' ').First(w => w.StartsWith(name + "=")).Substring(name.Length + 1));

        /// <summary>
        /// Job 11: announcement, CMD D, time sync and CMD 1, then one packet a second with the
        /// header Form1 writes and the sine samples; a heartbeat every 5 s, whose fields keep
        /// their places on a machine that writes a decimal comma; Stop ends the tasks.
        /// </summary>
        [Fact]
        public void HandshakeThenUncompressedSinePackets() => Simulator.InCulture("de-DE", () =>
        {
            sim.SetSensors(Simulator.NewSensor("SINE000000001"));
            int mark = sim.Mark();
            sim.StartStreaming();
            sim.WaitForVoyager(mark, l => l == "ANNOUNCE SINE000000001 compression=0 channels=3 sps=200,200,200");
            sim.WaitForVoyager(mark, l => l == "ACK SINE000000001 D");
            sim.WaitForVoyager(mark, l => l == "PING SINE000000001 8 last=1");
            sim.WaitForVoyager(mark, l => l == "ACK SINE000000001 1");
            string first = sim.WaitForVoyager(mark, l => l.StartsWith("DATA SINE000000001 "));
            Assert.Equal(2407, Field(first, "length"));
            Assert.Equal(2419, Field(first, "bytes"));
            Assert.InRange(Field(first, "time"), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            // Timeroll starts at 1: 300·sin(2π·n·1.67/200) for n = 1..4, truncated.
            var expected = string.Join(",", Enumerable.Range(1, 4).Select(n => (int)(300 * Math.Sin(2 * Math.PI * n * 1.67 / 200))));
            Assert.EndsWith($"samples={expected}|{expected}|{expected}", first);
            string second = sim.WaitForVoyager(mark, l => l.StartsWith("DATA SINE000000001 ") && l != first);
            Assert.Equal((Field(first, "counter") + 1) % 256, Field(second, "counter"));
            Assert.Equal(Field(first, "time") + 1, Field(second, "time"));
            string hb = sim.WaitForVoyager(mark, l => l.StartsWith("HB SINE000000001 "), 8).Replace(" ", "");
            Assert.EndsWith("\"00000000\"]}", hb);
            Assert.Contains(",12.4,\"0.0\",", hb);
            Assert.Equal("Streaming", sim.Text("statusLabel"));

            sim.StopStreaming();
            Assert.Contains("Simulator → All sensors ended simulation.", sim.Log);
        });

        /// <summary>
        /// Job 11: compressed packets of a sine and of the ASCII file decode back to the samples
        /// sent (blocks of zigzag second differences, as the layout in xWaveCcode.c says), while
        /// a brown-noise sensor beside them streams a random walk of small steps.
        /// </summary>
        [Fact]
        public void CompressedPacketsDecodeAndBrownNoiseWalks()
        {
            var ascii = sim.SensorFromFile("CASCII000001", "test.ascii");
            ascii.Streamtype = StreamType.Compressed;
            sim.SetSensors(Simulator.NewSensor("CSINE0000001", StreamType.Compressed), Simulator.NewSensor("NOISE0000001", StreamType.Uncompressed, DataSimType.BrownNoise), ascii);
            using (var sub = new Subscriber("Cmd/FD/private/datastream/CSINE0000001"))
            using (var asciiSub = new Subscriber("Cmd/FD/private/datastream/CASCII000001"))
            {
                int mark = sim.Mark();
                sim.StartStreaming();
                sim.WaitForVoyager(mark, l => l == "ANNOUNCE CSINE0000001 compression=3 channels=3 sps=200,200,200");
                byte[] packet = sub.Next(20);
                int length = BitConverter.ToInt32(packet, 6);
                Assert.Equal(packet.Length - 12, length);
                Assert.Equal((length - 7) & 0xFFFF, BitConverter.ToUInt16(packet, 13));
                Assert.True(packet.Length < 19 + 2400);
                var sine = Enumerable.Range(1, 200).Select(n => (int)(300 * Math.Sin(2 * Math.PI * n * 1.67 / 200))).ToList();
                Assert.Equal(sine.Concat(sine).Concat(sine), Decode(packet, 19, 600));

                packet = asciiSub.Next(20);
                Assert.InRange(packet.Length, 20, 19 + 79);
                var samples = Decode(packet, 19, 20);
                Assert.Contains(Enumerable.Range(0, 3), k => AsciiSecond(k, 10).SelectMany(ch => ch).SequenceEqual(samples));

                var noise = Samples(sim.WaitForVoyager(mark, l => l.StartsWith("DATA NOISE0000001 "))).Split('|')
                    .Select(ch => ch.Split(',').Select(int.Parse).ToArray());
                Assert.All(noise, ch => Assert.All(ch.Skip(1).Select((v, i) => v - ch[i]), step => Assert.InRange(step, -2, 2)));
            }
        }

        /// <summary>
        /// Reads count samples in blocks of 16: a bit width w, then each zigzag second difference
        /// in w bits, least significant bit first, the block ending on a whole byte.
        /// </summary>
        public static List<int> Decode(byte[] data, int offset, int count)
        {
            var samples = new List<int>();
            long previous = 0, difference = 0;
            int i = offset;
            while (samples.Count < count)
            {
                int width = data[i++], bits = 0;
                ulong buffer = 0;
                for (int k = Math.Min(16, count - samples.Count); k > 0; k--)
                {
                    for (; bits < width; bits += 8)
                        buffer |= (ulong)data[i++] << bits;
                    ulong zigzag = buffer & ((1UL << width) - 1);
                    buffer >>= width;
                    bits -= width;
                    difference += (long)(zigzag >> 1) ^ -(long)(zigzag & 1);
                    previous += difference;
                    samples.Add((int)previous);
                }
            }
            Assert.Equal(data.Length, i);
            return samples;
        }

        /// <summary>
        /// Job 11: CMD 0 pauses the data and CMD 1 resumes it; T and 6 are acknowledged; a
        /// Missing request is answered with its number.
        /// </summary>
        [Fact]
        public void CommandsAreAcknowledgedAndMissingAnswered()
        {
            sim.SetSensors(Simulator.NewSensor("CMDS00000001"));
            int mark = sim.Mark();
            sim.StartStreaming();
            sim.WaitForVoyager(mark, l => l.StartsWith("DATA CMDS00000001 "));

            mark = sim.Mark();
            sim.SendToVoyager("0");
            sim.WaitForVoyager(mark, l => l == "ACK CMDS00000001 0");
            Simulator.WaitFor(() => sim.Log.Contains("Sensor[CMDS00000001] → Datastream: STOPPED from Voyager (CMD0)!"), 5, "data did not pause");
            int paused = sim.Mark();
            System.Threading.Thread.Sleep(1500);
            Assert.DoesNotContain(sim.VoyagerSince(paused), l => l.StartsWith("DATA CMDS00000001 "));

            sim.SendToVoyager("1");
            sim.WaitForVoyager(paused, l => l == "ACK CMDS00000001 1");
            sim.WaitForVoyager(paused, l => l.StartsWith("DATA CMDS00000001 "));

            sim.SendToVoyager("T");
            sim.SendToVoyager("6");
            sim.SendToVoyager("Missing 1234");
            sim.WaitForVoyager(paused, l => l == "ACK CMDS00000001 T");
            sim.WaitForVoyager(paused, l => l == "ACK CMDS00000001 6");
            sim.WaitForVoyager(paused, l => l == "MISSING CMDS00000001 1234");
        }

        private static string Samples(string line) => line.Substring(line.IndexOf("samples=") + 8);

        /// <summary>
        /// The first n samples of each channel in second k of test.ascii, scaled to full scale as
        /// the import does.
        /// </summary>
        private static IEnumerable<int>[] AsciiSecond(int k, int n) => new[]
        {
            Enumerable.Range(k * 10, n).Select(i => (int)((i - 16) * 134217727.0)),
            Enumerable.Range(k * 10, n).Select(i => (int)((i % 10 - 8) / 16.0 * 4294967264.0)),
        };

        /// <summary>
        /// Job 11: a sensor fed from the miniSEED file streams the file's samples in order, one
        /// second of each channel per packet.
        /// </summary>
        [Fact]
        public void MiniSeedSamplesStreamInOrder()
        {
            sim.SensorFromFile("MSEED0000001", "test.mseed");
            int mark = sim.Mark();
            sim.StartStreaming();
            sim.WaitForVoyager(mark, l => l == "ANNOUNCE MSEED0000001 compression=0 channels=3 sps=100,100,100");
            string first = sim.WaitForVoyager(mark, l => l.StartsWith("DATA MSEED0000001 "));
            Assert.Equal(1207, Field(first, "length"));
            Assert.Equal("1000,1001,1002,1003|2000,2001,2002,2003|3000,3001,3002,3003", Samples(first));
            string second = sim.WaitForVoyager(mark, l => l.StartsWith("DATA MSEED0000001 ") && l != first);
            Assert.Equal("1100,1101,1102,1103|2100,2101,2102,2103|3100,3101,3102,3103", Samples(second));
        }

        /// <summary>
        /// Job 11: a sensor fed from the ASCII file streams its scaled samples and starts again
        /// after the last one (30 samples at 10 SPS: every 3 s).
        /// </summary>
        [Fact]
        public void AsciiSamplesStreamAndLoop()
        {
            sim.SensorFromFile("ASCII0000001", "test.ascii");
            int mark = sim.Mark();
            sim.StartStreaming();
            var packets = new List<string>();
            Simulator.WaitFor(() => (packets = sim.VoyagerSince(mark).Where(l => l.StartsWith("DATA ASCII0000001 ")).ToList()).Count >= 4, 15, "fewer than 4 packets");
            // One second of each channel: rows 0..9, 10..19 and 20..29, then row 0 again.
            var seconds = Enumerable.Range(0, 3).Select(k => string.Join("|", AsciiSecond(k, 4).Select(ch => string.Join(",", ch)))).ToList();
            int first = seconds.IndexOf(Samples(packets[0]));
            Assert.True(first >= 0, string.Join("\n", packets));
            Assert.Equal(seconds[(first + 1) % 3], Samples(packets[1]));
            Assert.Equal(seconds[(first + 2) % 3], Samples(packets[2]));
            Assert.Equal(Samples(packets[0]), Samples(packets[3]));
        }
    }
}
