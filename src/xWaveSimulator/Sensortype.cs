/*
 * Sensor kinds, numbered from 1, so the default value 0 names no member.
 */
namespace xWaveSimulator
{
    public enum Sensortype
    {
        xWave = 1,
        pulse = 2
    }
}
