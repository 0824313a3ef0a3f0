// Stand-in for MQTTnet.Extensions.ManagedClient (MQTTnet 4): a client that keeps itself connected.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Client;
using MQTTnet.Implementations;
using MQTTnet.Packets;

namespace MQTTnet.Extensions.ManagedClient
{
    public static class MqttFactoryExtensions
    {
        public static IManagedMqttClient CreateManagedMqttClient(this MqttFactory factory)
        {
            return new ManagedMqttClient();
        }
    }

    public class ManagedMqttClientOptions
    {
        internal MqttClientOptions ClientOptions { get; set; }
        internal TimeSpan AutoReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);
    }

    public class ManagedMqttClientOptionsBuilder
    {
        private readonly ManagedMqttClientOptions _options = new ManagedMqttClientOptions();

        public ManagedMqttClientOptionsBuilder WithClientOptions(MqttClientOptions options)
        {
            _options.ClientOptions = options;
            return this;
        }

        public ManagedMqttClientOptionsBuilder WithAutoReconnectDelay(TimeSpan delay)
        {
            _options.AutoReconnectDelay = delay;
            return this;
        }

        public ManagedMqttClientOptions Build()
        {
            return _options;
        }
    }

    public class ConnectingFailedEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }

    public class ManagedProcessFailedEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }

    public interface IManagedMqttClient
    {
        /// <summary>
        /// True from StartAsync until StopAsync, connected or not.
        /// </summary>
        bool IsStarted { get; }

        event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        event Func<ConnectingFailedEventArgs, Task> ConnectingFailedAsync;
        event Func<ManagedProcessFailedEventArgs, Task> SynchronizingSubscriptionsFailedAsync;
        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        Task StartAsync(ManagedMqttClientOptions options);
        Task StopAsync();
        Task EnqueueAsync(MqttApplicationMessage applicationMessage);
        Task SubscribeAsync(MqttTopicFilter topicFilter);
    }

    /// <summary>
    /// A background loop connects, retries after the reconnect delay, sends every subscription
    /// again on each connect and publishes the queue in order. Messages queued while
    /// disconnected wait for the next connection. Everything is sent at QoS 0.
    /// </summary>
    internal sealed class ManagedMqttClient : IManagedMqttClient
    {
        private static readonly TimeSpan KeepAlive = TimeSpan.FromSeconds(15);

        private readonly ConcurrentQueue<MqttApplicationMessage> _queue = new ConcurrentQueue<MqttApplicationMessage>();
        private readonly SemaphoreSlim _queued = new SemaphoreSlim(0);
        private readonly List<MqttTopicFilter> _filters = new List<MqttTopicFilter>();
        private readonly object _sync = new object();
        private MqttTcpChannel _channel; // set while connected
        private CancellationTokenSource _stop;
        private Task _loop;
        private int _packetId;

        public bool IsStarted { get; private set; }

        public event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        public event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        public event Func<ConnectingFailedEventArgs, Task> ConnectingFailedAsync;
        public event Func<ManagedProcessFailedEventArgs, Task> SynchronizingSubscriptionsFailedAsync;
        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        /// <summary>
        /// Returns at once; the loop reports through ConnectedAsync or ConnectingFailedAsync.
        /// Messages left queued from an earlier run are dropped.
        /// </summary>
        public Task StartAsync(ManagedMqttClientOptions options)
        {
            if (IsStarted) throw new InvalidOperationException("The managed client is already started.");
            while (_queue.TryDequeue(out _)) { }
            _stop = new CancellationTokenSource();
            IsStarted = true;
            _loop = Task.Run(() => MaintainAsync(options, _stop.Token));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends DISCONNECT when connected and waits for the loop to end, which raises
        /// DisconnectedAsync.
        /// </summary>
        public async Task StopAsync()
        {
            if (!IsStarted) return;
            _stop.Cancel();
            await _loop;
            IsStarted = false;
        }

        public Task EnqueueAsync(MqttApplicationMessage applicationMessage)
        {
            _queue.Enqueue(applicationMessage);
            _queued.Release();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Remembers the filter for every later connect and, when connected, subscribes at once.
        /// A known topic is already subscribed, so nothing is sent.
        /// </summary>
        public async Task SubscribeAsync(MqttTopicFilter topicFilter)
        {
            MqttTcpChannel channel;
            lock (_sync)
            {
                if (_filters.Any(f => f.Topic == topicFilter.Topic)) return;
                _filters.Add(topicFilter);
                channel = _channel;
            }
            if (channel != null)
                await SendSubscribeAsync(channel, new[] { topicFilter });
        }

        private async Task MaintainAsync(ManagedMqttClientOptions options, CancellationToken stop)
        {
            bool announced = false;
            while (!stop.IsCancellationRequested)
            {
                var channel = new MqttTcpChannel();
                try
                {
                    await channel.ConnectAsync(options.ClientOptions, KeepAlive, stop);
                }
                catch (Exception ex)
                {
                    channel.Dispose();
                    if (stop.IsCancellationRequested) break;
                    await RaiseAsync(ConnectingFailedAsync, new ConnectingFailedEventArgs { Exception = ex });
                    await Task.Delay(options.AutoReconnectDelay, stop).ContinueWith(t => { }); // a stop ends the wait
                    continue;
                }
                await RunConnectionAsync(channel, stop);
                announced = stop.IsCancellationRequested;
            }
            // A stop while not connected still reports the end of the session.
            if (!announced)
                await RaiseAsync(DisconnectedAsync, new MqttClientDisconnectedEventArgs());
        }

        /// <summary>
        /// Serves one connection until it drops or the client stops, then raises
        /// DisconnectedAsync.
        /// </summary>
        private async Task RunConnectionAsync(MqttTcpChannel channel, CancellationToken stop)
        {
            Exception error = null;
            using (var dropped = CancellationTokenSource.CreateLinkedTokenSource(stop))
            {
                var reader = Task.Run(async () =>
                {
                    try
                    {
                        while (true)
                            await HandlePacketAsync(await channel.ReceiveAsync());
                    }
                    catch (Exception ex)
                    {
                        error = error ?? ex;
                        dropped.Cancel();
                    }
                });

                MqttTopicFilter[] filters;
                lock (_sync)
                {
                    _channel = channel;
                    filters = _filters.ToArray();
                }
                try
                {
                    if (filters.Length > 0) await SendSubscribeAsync(channel, filters);
                    await RaiseAsync(ConnectedAsync, new MqttClientConnectedEventArgs());
                    while (true)
                    {
                        // Peek first, so a message whose send fails stays queued.
                        while (_queue.TryPeek(out var m))
                        {
                            await channel.SendAsync((byte)(m.Retain ? 0x31 : 0x30), MqttTcpChannel.EncodeString(m.Topic), m.Payload ?? new byte[0]);
                            _queue.TryDequeue(out _);
                        }
                        var idle = KeepAlive - (DateTime.UtcNow - channel.LastSent);
                        if (idle <= TimeSpan.Zero)
                            await channel.SendAsync(0xC0); // PINGREQ
                        else
                            await _queued.WaitAsync(idle, dropped.Token);
                    }
                }
                catch (Exception ex)
                {
                    error = error ?? ex;
                }

                lock (_sync) _channel = null;
                if (stop.IsCancellationRequested)
                    await channel.SendAsync(0xE0).ContinueWith(t => { }); // DISCONNECT; a failure is ignored
                channel.Dispose();
                await reader;
            }
            await RaiseAsync(DisconnectedAsync, new MqttClientDisconnectedEventArgs
            {
                ClientWasConnected = true,
                Exception = stop.IsCancellationRequested ? null : error
            });
        }

        private async Task SendSubscribeAsync(MqttTcpChannel channel, MqttTopicFilter[] filters)
        {
            var id = (ushort)(Interlocked.Increment(ref _packetId) % 65535 + 1);
            var parts = new List<byte[]> { new[] { (byte)(id >> 8), (byte)id } };
            foreach (var filter in filters)
            {
                parts.Add(MqttTcpChannel.EncodeString(filter.Topic));
                parts.Add(new byte[] { 0 }); // requested QoS 0
            }
            try
            {
                await channel.SendAsync(0x82, parts.ToArray());
            }
            catch (Exception ex)
            {
                // The filters are kept and go out again on the next connect.
                await RaiseAsync(SynchronizingSubscriptionsFailedAsync, new ManagedProcessFailedEventArgs { Exception = ex });
            }
        }

        /// <summary>
        /// PUBLISH goes to ApplicationMessageReceivedAsync. SUBACK and PINGRESP need nothing.
        /// </summary>
        private async Task HandlePacketAsync((byte Header, byte[] Body) packet)
        {
            if (packet.Header >> 4 != 3) return;
            var body = packet.Body;
            int topicLength = body[0] << 8 | body[1];
            int start = 2 + topicLength + ((packet.Header & 0x06) != 0 ? 2 : 0); // packet id at QoS > 0
            var message = new MqttApplicationMessage
            {
                Topic = Encoding.UTF8.GetString(body, 2, topicLength),
                Payload = body.Skip(start).ToArray()
            };
            await RaiseAsync(ApplicationMessageReceivedAsync, new MqttApplicationMessageReceivedEventArgs { ApplicationMessage = message });
        }

        /// <summary>
        /// Calls each handler in turn. A handler that throws is skipped, so it cannot end the
        /// connect or read loops.
        /// </summary>
        private static async Task RaiseAsync<T>(Func<T, Task> handlers, T args)
        {
            if (handlers == null) return;
            foreach (Func<T, Task> handler in handlers.GetInvocationList())
            {
                try
                {
                    await handler(args);
                }
                catch (Exception) { }
            }
        }
    }
}
