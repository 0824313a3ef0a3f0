using System.ComponentModel;

namespace xWaveSimulator
{
    /// <summary>
    /// Sine generator of one channel: Amplitude·sin(2π·Timeroll·Frequency / SPS) + Offset.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Singen
    {
        public double Amplitude { get; set; }

        [Description("Frequency in Hz (-499.99 to 499.99).")]
        public double Frequency { get; set; }

        public double Offset { get; set; }

        /// <summary>
        /// Sample counter that keeps the wave going from one packet to the next.
        /// </summary>
        [Browsable(false)]
        public long Timeroll { get; set; }

        public override string ToString()
        {
            return $"{Amplitude} × {Frequency} Hz";
        }
    }
}
