using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace xWaveSimulator
{
    /// <summary>
    /// One simulated device. Saved in .sim sessions by XmlSerializer, so every saved member is a
    /// public property and the class keeps a parameterless constructor.
    /// </summary>
    public class Sensor
    {
        private ModuleTypes _modules;

        [DisplayName("UID")]
        [Description("Unique ID of the sensor: the prefix followed by a 10-digit number.")]
        public string UID { get; set; }

        [DisplayName("Device Type")]
        [Description("Type of the simulated device.")]
        public Sensortype DeviceType { get; set; }

        /// <summary>
        /// The shown name stays "NumberOfChannels": DxPropertyGridHelper validates the row by it.
        /// </summary>
        [DisplayName("NumberOfChannels")]
        [Description("Number of channels (0 to 100).")]
        public byte NumberOfChannels { get; set; }

        [DisplayName("Stream Type")]
        [Description("Datastream sent uncompressed or compressed.")]
        public StreamType Streamtype { get; set; }

        [DisplayName("Data Type")]
        [Description("Sine wave, brown noise or data from a miniSEED or ASCII file.")]
        public DataSimType Datasimtype { get; set; }

        [DisplayName("Stream File")]
        [Description("File the samples are read from.")]
        public string StreamFilePath { get; set; }

        public FileTypes FileTypeOpened { get; set; }

        /// <summary>
        /// Samples of an ASCII file: one row per sample time, one column per channel.
        /// </summary>
        public double[][] AsciiBuffer { get; set; }

        [DisplayName("Alarming")]
        [Description("Alarming level, sent as two digits.")]
        public string Alarming { get; set; } = "00";

        [DisplayName("GSM")]
        [Description("GSM modem present.")]
        public string GSM { get; set; } = "0";

        /// <summary>
        /// Device type character followed by the 7 module characters; the last heartbeat field.
        /// </summary>
        public string TypeInHB { get; set; }

        /// <summary>
        /// The modules are read from and written to TypeInHB, so they are not saved apart.
        /// </summary>
        [XmlIgnore]
        public ModuleTypes Modules => _modules ??= new ModuleTypes(this);

        public SimulationInfo Siminfo { get; set; } = new SimulationInfo();

        public SimulationControl Simulation { get; set; } = new SimulationControl();

        public List<Channel> Channels { get; set; } = new List<Channel>();
    }
}
