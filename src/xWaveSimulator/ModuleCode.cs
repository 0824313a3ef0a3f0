/*
 * Byte codes for mezzanine modules, each equal to the ASCII code of one character. '0' means no
 * module, 'A' to 'P' name the known modules and 'Z' means unknown. ModuleTypes writes these bytes
 * as characters of a string, so every value must fit in one byte and match the letter in its
 * Description.
 */
using System.ComponentModel;

namespace xWaveSimulator
{
    /// <summary>
    /// Module code enumeration
    /// Encoded as one byte with decimal value (e.g. 65 = 'A', 78 = 'N')
    /// </summary>
    public enum ModuleCode : byte
    {
        /// <summary>
        /// None is the digit '0' (48), not numeric zero. default(ModuleCode) is therefore 0, which
        /// is not a defined member.
        /// </summary>
        [Description("0 = No mezzanine")]
        None = 0x30,          // 48

        [Description("A = xWave_M2440")]
        xWave_M2440_A = 0x41, // 65

        [Description("B = xWave_M2440")]
        xWave_M2440_B = 0x42, // 66

        [Description("C = xWave_M2508")]
        xWave_M2508 = 0x43,   // 67

        [Description("D = xSense")]
        xSense = 0x44,        // 68

        [Description("E = xStrain")]
        xStrain = 0x45,       // 69

        [Description("F = xAlarm")]
        xAlarm = 0x46,        // 70

        [Description("G = xMet")]
        xMet = 0x47,          // 71

        [Description("H = xWave_A2500")]
        xWave_A2500 = 0x48,   // 72

        [Description("I = xWave_A2508")]
        xWave_A2508 = 0x49,   // 73

        [Description("J = xWave_C2440")]
        xWave_C2440 = 0x4A,   // 74

        [Description("K = xWave_C2500")]
        xWave_C2500 = 0x4B,   // 75

        [Description("L = xWave_C2508")]
        xWave_C2508 = 0x4C,   // 76

        [Description("M = xWave_P2500")]
        xWave_P2500 = 0x4D,   // 77

        [Description("N = xWave_P2508")]
        xWave_P2508 = 0x4E,   // 78

        [Description("O = DM212")]
        DM212 = 0x4F,         // 79

        [Description("P = xInc")]
        xInc = 0x50,          // 80

        /// <summary>
        /// The codes 'Q' to 'Y' are not defined, and ModuleTypes reads any undefined byte as None.
        /// </summary>
        [Description("Z = unknown")]
        Unknown = 0x5A,       // 90
    }
}
