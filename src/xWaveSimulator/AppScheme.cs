namespace xWaveSimulator
{
    /// <summary>
    /// Values run from 0 to 2; 0 is the default, Light_Dorberen2024.
    /// </summary>
    public enum AppScheme
    {
        Light_Dorberen2024 = 0,
        Gray_Dorberen2024 = 1,
        Dark_Dorberen2024 = 2,
    }
}
