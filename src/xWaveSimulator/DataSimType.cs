/*
 * Kinds of simulated data source, numbered from 1, so the default value 0 names no member.
 */
namespace xWaveSimulator
{
    public enum DataSimType
    {
        BrownNoise = 1,
        SineWave = 2,
        DataFromFile = 3,
    }
}
