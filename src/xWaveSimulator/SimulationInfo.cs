namespace xWaveSimulator
{
    /// <summary>
    /// What is known of a sensor's simulation file.
    /// </summary>
    public class SimulationInfo
    {
        /// <summary>
        /// Length of one pass through the file's samples, in seconds.
        /// </summary>
        public int SimLoopInSeconds { get; set; }
    }
}
