/*
 * Runs mosquitto_sub against the local broker with hex output, decodes each output line back into
 * bytes, and queues the results. Tests take payloads in arrival order through Next. The
 * constructor starts the process and pauses, and Dispose kills it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;

namespace xWaveSimulator.Tests
{
    /// <summary>
    /// Debian's mosquitto_sub on one topic, handing over each payload whole.
    /// </summary>
    public sealed class Subscriber : IDisposable
    {
        private readonly Process _process;
        private readonly BlockingCollection<byte[]> _payloads = new BlockingCollection<byte[]>();

        public Subscriber(string topic)
        {
            _process = Process.Start(new ProcessStartInfo("mosquitto_sub", $"-h localhost -t {topic} -F %x")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            _process.OutputDataReceived += (s, e) =>
            {
                if (!string.IsNullOrEmpty(e.Data))
                    _payloads.Add(Enumerable.Range(0, e.Data.Length / 2).Select(i => Convert.ToByte(e.Data.Substring(i * 2, 2), 16)).ToArray());
            };
            _process.BeginOutputReadLine();
            // Blocks for 300 ms so the subscriber process has time to start before the constructor
            // returns.
            System.Threading.Thread.Sleep(300);
        }

        public byte[] Next(double seconds)
        {
            // Throws when no payload arrives within the given number of seconds.
            if (!_payloads.TryTake(out var payload, TimeSpan.FromSeconds(seconds)))
                throw new TimeoutException("nothing was published");
            return payload;
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, and that
            // case is ignored.
            try { _process.Kill(); } catch (InvalidOperationException) { }
        }
    }
}
