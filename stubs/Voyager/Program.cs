// Plain stand-in for the Voyager data-acquisition server, not the real one: it takes the simulated
// devices through the handshake and time sync, prints what they send and relays typed commands.
using System.Buffers;
using System.Collections.Concurrent;
using System.Text;
using MQTTnet;

namespace Voyager
{
    /// <summary>
    /// A device as its announcement on Cmd/FD/public described it.
    /// </summary>
    internal class Device
    {
        public int Compression;
        public ushort[] Sps = Array.Empty<ushort>();
    }

    internal static class Program
    {
        private static readonly ConcurrentDictionary<string, Device> devices = new();
        private static IMqttClient client;

        /// <summary>
        /// Arguments: broker host (default localhost) and port (default 1883). Every event is
        /// printed as one line that starts with a keyword and the UID.
        /// </summary>
        private static async Task Main(string[] args)
        {
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            string host = args.Length > 0 ? args[0] : "localhost";
            int port = args.Length > 1 ? int.Parse(args[1]) : 1883;
            client = new MqttClientFactory().CreateMqttClient();
            client.ApplicationMessageReceivedAsync += e =>
                OnMessage(e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray());
            var options = new MqttClientOptionsBuilder()
                .WithTcpServer(host, port)
                .WithClientId("Voyager-" + Guid.NewGuid().ToString("N"))
                .WithCleanSession(true)
                .Build();
            _ = Task.Run(ReadInput);
            // Connects, and reconnects every 2 s after the broker drops.
            while (true)
            {
                if (!client.IsConnected)
                {
                    try
                    {
                        await client.ConnectAsync(options);
                        await client.SubscribeAsync("Cmd/FD/#");
                        Console.WriteLine("READY");
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("Connect failed: " + ex.Message);
                    }
                }
                await Task.Delay(2000);
            }
        }

        /// <summary>
        /// Each stdin line "0", "1", "T" or "6" sends that command, and "Missing N" sends N, to
        /// every known device. At the end of input the program keeps running.
        /// </summary>
        private static async Task ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                foreach (var uid in devices.Keys)
                {
                    if (line.StartsWith("Missing ") && uint.TryParse(line[8..].Trim(), out uint n))
                        await Send(uid, "Missing", BitConverter.GetBytes(n), "Missing " + n);
                    else if (line is "0" or "1" or "T" or "6")
                        await SendCmd(uid, line[0]);
                }
            }
        }

        private static async Task Send(string uid, string topic, byte[] payload, string what)
        {
            await client.PublishBinaryAsync($"Cmd/FX/private/{uid}/{topic}", payload);
            if (what != null)
                Console.WriteLine($"SENT {uid} {what}");
        }

        /// <summary>
        /// A command is "CMD /x": the device reads "CMD" in bytes 0..2 and the letter in byte 5.
        /// </summary>
        private static Task SendCmd(string uid, char letter) =>
            Send(uid, "CMD", Encoding.ASCII.GetBytes("CMD /" + letter), "CMD " + letter);

        private static async Task OnMessage(string topic, byte[] p)
        {
            string[] t = topic.Split('/');
            if (topic == "Cmd/FD/public")
            {
                await OnAnnounce(p);
            }
            else if (t.Length == 5 && t[3] == "ACK" && p.Length > 5)
            {
                string uid = t[4];
                Console.WriteLine($"ACK {uid} {(char)p[5]}");
                if (p[5] == 'D')
                    await Send(uid, "TimeSync/Init", new byte[1], "Init");
            }
            else if (topic.EndsWith("/TimeSync/PING") && p.Length >= 2)
            {
                string uid = t[3];
                Console.WriteLine($"PING {uid} {p[0]} last={p[1]}");
                // The closing ping of the first sync is not answered; streaming is started instead.
                if (p[1] == 1)
                {
                    await SendCmd(uid, '1');
                    return;
                }
                // PONG: the ping's index in byte 0, this clock in Unix ms in bytes 10..17.
                var pong = new byte[18];
                pong[0] = p[0];
                BitConverter.GetBytes((ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).CopyTo(pong, 10);
                await Send(uid, "TimeSync/PONG", pong, null);
            }
            else if (t.Length == 5 && t[3] == "datastream" && p.Length >= 19)
            {
                OnData(t[4], p);
            }
            else if (topic.EndsWith("/HB"))
            {
                string json = Encoding.ASCII.GetString(p).Replace("\r", "").Replace("\n", "");
                Console.WriteLine($"HB {t[3]} {json}");
            }
            else if (topic.EndsWith("/Missing/ACK") && p.Length >= 5)
            {
                Console.WriteLine($"MISSING {t[3]} {BitConverter.ToUInt32(p, 1)}");
            }
        }

        /// <summary>
        /// The announcement is text lines starting with '#': firmware, UID, addresses,
        /// compressionType and more, closed by a run of empty "\n#" lines. The channel table comes
        /// right after: a count byte, then per channel SPS (2 bytes), scale (double), offset (float).
        /// </summary>
        private static async Task OnAnnounce(byte[] p)
        {
            string text = Encoding.ASCII.GetString(p);
            string[] lines = text.Split('\n');
            if (lines.Length < 2 || lines[1].Length < 2)
                return;
            string uid = lines[1][1..];
            var dev = new Device();
            int c = text.IndexOf("#compressionType:\t");
            if (c >= 0)
                dev.Compression = text[c + 18] - '0';
            // Skip to the end of the last text line, then over the empty "\n#" lines. A count
            // byte that happens to be '\n' is told apart by the table filling the rest.
            int i = text.IndexOf('\n', Math.Max(0, text.IndexOf("#SD Card:")));
            while (i >= 0 && i + 1 < p.Length && p[i] == '\n' && p[i + 1] == '#' && i + 1 + 14 * p[i] != p.Length)
                i += 2;
            if (i < 0 || i >= p.Length)
                return;
            int n = p[i];
            dev.Sps = new ushort[n];
            for (int ch = 0; ch < n && i + 3 + ch * 14 <= p.Length; ch++)
                dev.Sps[ch] = BitConverter.ToUInt16(p, i + 1 + ch * 14);
            devices[uid] = dev;
            Console.WriteLine($"ANNOUNCE {uid} compression={dev.Compression} channels={n} sps={string.Join(",", dev.Sps)}");
            await SendCmd(uid, 'D');
        }

        /// <summary>
        /// Header: byte 5 packet counter, bytes 6..9 length, bytes 15..18 Unix seconds. Samples of
        /// an uncompressed device follow from byte 19 as Int32, channel after channel.
        /// </summary>
        private static void OnData(string uid, byte[] p)
        {
            string line = $"DATA {uid} counter={p[5]} length={BitConverter.ToUInt32(p, 6)} bytes={p.Length} time={BitConverter.ToUInt32(p, 15)}";
            if (devices.TryGetValue(uid, out var dev) && dev.Compression == 0)
            {
                var chans = new List<string>();
                int at = 19;
                foreach (ushort sps in dev.Sps)
                {
                    var s = new List<int>();
                    for (int k = 0; k < Math.Min(4, (int)sps) && at + k * 4 + 4 <= p.Length; k++)
                        s.Add(BitConverter.ToInt32(p, at + k * 4));
                    chans.Add(string.Join(",", s));
                    at += sps * 4;
                }
                line += " samples=" + string.Join("|", chans);
            }
            Console.WriteLine(line);
        }
    }
}
