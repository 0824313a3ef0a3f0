using System;

namespace xWaveSimulator
{
    /// <summary>
    /// Brown noise: a random walk whose every step is drawn evenly between min and max.
    /// </summary>
    public class BrownNoiseGenerator
    {
        private readonly Random _random = new Random(Guid.NewGuid().GetHashCode());
        private readonly double _min;
        private readonly double _max;
        private double _value;

        public BrownNoiseGenerator(double min, double max)
        {
            _min = min;
            _max = max;
        }

        /// <summary>
        /// Adds one step to the walk and returns the new value.
        /// </summary>
        public double NextSample()
        {
            _value += _min + _random.NextDouble() * (_max - _min);
            return _value;
        }
    }
}
