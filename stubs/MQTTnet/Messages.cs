// Stand-in for the MQTTnet 4 message and topic filter types that Form1 builds.
using MQTTnet.Packets;
using MQTTnet.Protocol;

namespace MQTTnet
{
    /// <summary>
    /// The managed client comes from an extension method in MQTTnet.Extensions.ManagedClient.
    /// </summary>
    public class MqttFactory
    {
    }

    /// <summary>
    /// One message, sent or received. Everything travels at QoS 0.
    /// </summary>
    public class MqttApplicationMessage
    {
        public string Topic { get; set; }
        public byte[] Payload { get; set; }
        internal bool Retain { get; set; }
    }

    public class MqttApplicationMessageBuilder
    {
        private readonly MqttApplicationMessage _message = new MqttApplicationMessage();

        public MqttApplicationMessageBuilder WithTopic(string topic)
        {
            _message.Topic = topic;
            return this;
        }

        public MqttApplicationMessageBuilder WithPayload(byte[] payload)
        {
            _message.Payload = payload;
            return this;
        }

        /// <summary>
        /// The level is not kept: messages are published at QoS 0.
        /// </summary>
        public MqttApplicationMessageBuilder WithQualityOfServiceLevel(MqttQualityOfServiceLevel level)
        {
            return this;
        }

        public MqttApplicationMessageBuilder WithRetainFlag(bool retain)
        {
            _message.Retain = retain;
            return this;
        }

        public MqttApplicationMessage Build()
        {
            return _message;
        }
    }

    public class MqttTopicFilterBuilder
    {
        private readonly MqttTopicFilter _filter = new MqttTopicFilter();

        public MqttTopicFilterBuilder WithTopic(string topic)
        {
            _filter.Topic = topic;
            return this;
        }

        /// <summary>
        /// The level is not kept: subscriptions ask for QoS 0.
        /// </summary>
        public MqttTopicFilterBuilder WithQualityOfServiceLevel(MqttQualityOfServiceLevel level)
        {
            return this;
        }

        public MqttTopicFilter Build()
        {
            return _filter;
        }
    }
}

namespace MQTTnet.Packets
{
    /// <summary>
    /// A subscription; + and # wildcards are matched by the broker.
    /// </summary>
    public class MqttTopicFilter
    {
        public string Topic { get; internal set; }
    }
}

namespace MQTTnet.Protocol
{
    public enum MqttQualityOfServiceLevel
    {
        AtMostOnce = 0,
        AtLeastOnce = 1,
        ExactlyOnce = 2
    }
}
