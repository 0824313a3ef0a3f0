// Stand-in for MQTTnet's TCP transport: MQTT 3.1.1 packet framing over one TCP connection.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Client;

namespace MQTTnet.Implementations
{
    /// <summary>
    /// One broker connection. Writes are serialised by a lock so packets from the publish loop,
    /// SubscribeAsync and the keep-alive never interleave; one reader reads.
    /// </summary>
    internal sealed class MqttTcpChannel : IDisposable
    {
        private readonly TcpClient _tcp = new TcpClient { NoDelay = true };
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        private NetworkStream _stream;

        public DateTime LastSent { get; private set; }

        /// <summary>
        /// Opens the TCP connection, sends CONNECT and waits for a CONNACK that accepts it.
        /// Cancelling the token closes the socket, which ends a pending connect or read.
        /// </summary>
        public async Task ConnectAsync(MqttClientOptions options, TimeSpan keepAlive, CancellationToken token)
        {
            using (token.Register(Dispose))
            {
                await _tcp.ConnectAsync(options.Host, options.Port);
                _stream = _tcp.GetStream();
                var seconds = (int)keepAlive.TotalSeconds;
                var variableHeader = new byte[] { 0, 4, (byte)'M', (byte)'Q', (byte)'T', (byte)'T', 4,
                    (byte)(options.CleanSession ? 0x02 : 0), (byte)(seconds >> 8), (byte)seconds };
                await SendAsync(0x10, variableHeader, EncodeString(options.ClientId));
                var (header, body) = await ReceiveAsync();
                if (header != 0x20 || body.Length < 2)
                    throw new InvalidDataException("The broker did not answer CONNECT with CONNACK.");
                if (body[1] != 0)
                    throw new IOException($"The broker refused the connection (CONNACK return code {body[1]}).");
            }
        }

        /// <summary>
        /// Sends one packet: the fixed header byte, the remaining length (1 to 4 bytes, 7 bits
        /// each, low group first) and the parts in order.
        /// </summary>
        public async Task SendAsync(byte header, params byte[][] parts)
        {
            int length = parts.Sum(p => p.Length);
            var packet = new MemoryStream(length + 5);
            packet.WriteByte(header);
            do
            {
                var digit = (byte)(length % 128);
                length /= 128;
                packet.WriteByte(length > 0 ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            foreach (var part in parts)
                packet.Write(part, 0, part.Length);

            await _writeLock.WaitAsync();
            try
            {
                await _stream.WriteAsync(packet.GetBuffer(), 0, (int)packet.Length);
                LastSent = DateTime.UtcNow;
            }
            finally
            {
                _writeLock.Release();
            }
        }

        /// <summary>
        /// Reads one packet: fixed header byte and body. Throws when the broker closes.
        /// </summary>
        public async Task<(byte Header, byte[] Body)> ReceiveAsync()
        {
            byte header = (await ReadExactAsync(1))[0];
            int length = 0, shift = 0;
            byte digit;
            do
            {
                digit = (await ReadExactAsync(1))[0];
                length |= (digit & 0x7F) << shift;
                shift += 7;
            } while ((digit & 0x80) != 0);
            return (header, await ReadExactAsync(length));
        }

        private async Task<byte[]> ReadExactAsync(int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = await _stream.ReadAsync(buffer, read, count - read);
                if (n == 0) throw new EndOfStreamException("The broker closed the connection.");
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// UTF-8 string with its 2-byte big-endian length in front.
        /// </summary>
        public static byte[] EncodeString(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text ?? "");
            return new[] { (byte)(bytes.Length >> 8), (byte)bytes.Length }.Concat(bytes).ToArray();
        }

        public void Dispose()
        {
            _tcp.Close();
        }
    }
}
