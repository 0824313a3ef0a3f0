using System.Collections.Generic;
using System.Xml.Serialization;

namespace xWaveSimulator
{
    /// <summary>
    /// Run state of one sensor's task. The Received_* flags are set by the MQTT handler and
    /// polled by the sensor task, which sends the replies.
    /// </summary>
    public class SimulationControl
    {
        public bool Cmd_Stop { get; set; }

        /// <summary>
        /// Read position per file channel.
        /// </summary>
        public List<int> MiniseedRoll { get; set; } = new List<int>();

        /// <summary>
        /// Sample count per ASCII channel.
        /// </summary>
        public List<int> AsciiLength { get; set; } = new List<int>();

        [XmlIgnore] public bool Streaming { get; set; }
        [XmlIgnore] public bool Received_CMD_D { get; set; }
        [XmlIgnore] public bool Received_CMD_T { get; set; }
        [XmlIgnore] public bool Received_CMD_ZERO { get; set; }
        [XmlIgnore] public bool Received_CMD_ONE { get; set; }
        [XmlIgnore] public bool Received_CMD_SIX { get; set; }
        [XmlIgnore] public bool Received_TS_Init { get; set; }
        [XmlIgnore] public bool Received_MissingRequest { get; set; }
        [XmlIgnore] public byte Received_PONG_Value { get; set; }

        /// <summary>
        /// Send time in Unix ms of this sensor's timed ping (index 4), read when its PONG comes.
        /// </summary>
        [XmlIgnore] public ulong PingSentAt { get; set; }
        [XmlIgnore] public uint Received_Missing_Value { get; set; }

        /// <summary>
        /// Streaming start in Unix seconds, reported in every heartbeat.
        /// </summary>
        [XmlIgnore] public uint LastRestart { get; set; }
        [XmlIgnore] public int PacketsSent { get; set; }
        [XmlIgnore] public int TotStreamBytes { get; set; }

        /// <summary>
        /// Packet counter in byte 5 of the datastream header; wraps after 255.
        /// </summary>
        [XmlIgnore] public byte increment { get; set; }
    }
}
