/*
 * Byte-valued levels from None (0) up to DO_10 (10). Each member's Description attribute is its
 * number written as two digits, so DO_07 = 7 carries "07" and None carries "00".
 */
namespace xWaveSimulator
{
    public enum AlarmingLevel : byte
    {
        [System.ComponentModel.Description("00")]
        None = 0,
        [System.ComponentModel.Description("01")]
        DO_01 = 1,
        [System.ComponentModel.Description("02")]
        DO_02 = 2,
        [System.ComponentModel.Description("03")]
        DO_03 = 3,
        [System.ComponentModel.Description("04")]
        DO_04 = 4,
        [System.ComponentModel.Description("05")]
        DO_05 = 5,
        [System.ComponentModel.Description("06")]
        DO_06 = 6,
        [System.ComponentModel.Description("07")]
        DO_07 = 7,
        [System.ComponentModel.Description("08")]
        DO_08 = 8,
        [System.ComponentModel.Description("09")]
        DO_09 = 9,
        [System.ComponentModel.Description("10")]
        DO_10 = 10
    }
}
