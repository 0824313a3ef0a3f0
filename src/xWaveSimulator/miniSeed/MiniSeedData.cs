/*
 * Collects the samples of one source across records. The sample rate and start time are set from
 * the first record, and later records only append samples. ToArray fits the samples to a requested
 * length by cutting or zero-padding, and returns null when there is nothing to return.
 */
using System;
using System.Collections.Generic;

namespace xWaveSimulator.miniSeed
{
    internal class MiniSeedData
    {
        internal List<double> Data { get; }
        internal double SampleRate { get; set; }
        internal Int64 StartTime { get; set; }

        internal int Length => Data.Count;

        /// <summary>
        /// A null array is ignored, so the sample count stays unchanged.
        /// </summary>
        internal void AppendData(double[]? data)
        {
            if (data != null)
            {
                Data.AddRange(data);
            }
        }

        public MiniSeedData()
        {
            Data = new List<double>();
            SampleRate = 0;
            StartTime = 0;
        }

        internal MiniSeedData(double[]? data, double sampleRate, Int64 startTime) : this()
        {
            AppendData(data);
            SampleRate = sampleRate;
            StartTime = startTime;
        }

        /// <summary>
        /// With 3 samples and length 5 this returns [a, b, c, 0, 0]; with length 2 it returns [a,
        /// b]. It returns null for a length of 0 or less, or when there are no samples.
        /// </summary>
        internal double[]? ToArray(int length)
        {
            if (length <= 0)
            {
                return null;
            }

            if (Data == null || Data.Count == 0)
            {
                return null;
            }

            if (Data.Count == length)
            {
                // Every path returns a new array. Native scales that array in place, and Data
                // stays unchanged.
                return Data.ToArray();
            }

            double[] output = new double[length];
            int count = length;
            if (Data.Count < length)
            {
                count = Data.Count;
            }

            for (var i = 0; i < count; i++)
            {
                output[i] = Data[i];
            }

            return output;
        }
    }
}
