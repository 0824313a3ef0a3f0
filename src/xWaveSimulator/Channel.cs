using System.ComponentModel;

namespace xWaveSimulator
{
    /// <summary>
    /// One channel of a sensor: its rate and calibration, and the sine that feeds it.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Channel
    {
        [Description("Samples per second.")]
        public ushort SPS { get; set; }

        [Description("Scale sent in the announcement.")]
        public double Scale { get; set; }

        [Description("Offset sent in the announcement.")]
        public float Offset { get; set; }

        [DisplayName("Sine")]
        [Description("Sine generator settings.")]
        public Singen SineGen { get; set; } = new Singen();

        public override string ToString()
        {
            return $"{SPS} SPS";
        }
    }
}
