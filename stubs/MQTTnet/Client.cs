// Stand-in for the MQTTnet 4 client options and event argument types in MQTTnet.Client.
using System;

namespace MQTTnet.Client
{
    /// <summary>
    /// Where and how to connect: broker host and port, client id, clean session.
    /// </summary>
    public class MqttClientOptions
    {
        internal string ClientId { get; set; } = Guid.NewGuid().ToString("N");
        internal string Host { get; set; }
        internal int Port { get; set; } = 1883;
        internal bool CleanSession { get; set; } = true;
    }

    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions _options = new MqttClientOptions();

        public MqttClientOptionsBuilder WithClientId(string clientId)
        {
            _options.ClientId = clientId;
            return this;
        }

        /// <summary>
        /// The port is 1883 when none is given.
        /// </summary>
        public MqttClientOptionsBuilder WithTcpServer(string host, int? port = null)
        {
            _options.Host = host;
            _options.Port = port ?? 1883;
            return this;
        }

        public MqttClientOptionsBuilder WithCleanSession(bool value = true)
        {
            _options.CleanSession = value;
            return this;
        }

        public MqttClientOptions Build()
        {
            return _options;
        }
    }

    public class MqttClientConnectedEventArgs : EventArgs
    {
    }

    public class MqttClientDisconnectedEventArgs : EventArgs
    {
        public bool ClientWasConnected { get; internal set; }

        /// <summary>
        /// Why the connection ended; null after a stop.
        /// </summary>
        public Exception Exception { get; internal set; }
    }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessage ApplicationMessage { get; internal set; }
    }
}
