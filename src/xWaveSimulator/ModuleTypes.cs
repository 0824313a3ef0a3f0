/*
 * Exposes characters 1 to 7 of a parent Sensor's TypeInHB string as ModuleCode properties for a
 * property grid. Character 0 is never read or written here. Every getter decodes one character of
 * a padded copy obtained through Raw. Every setter replaces one character and writes the whole
 * string back through UpdateRaw. No state is kept in this object, so reads and writes always
 * reflect the parent's current string.
 */
using System.ComponentModel;

namespace xWaveSimulator
{
    /// <summary>
    /// Helper wrapper around Sensor.TypeInHB (8 characters reserved for modules).
    /// Indices:
    /// 0 -> fixed
    /// 1 -> Slot 1
    /// 2 -> Slot 2
    /// 3 -> Slot 3
    /// 4 -> Slot 4
    /// 5 -> Slot 5
    /// 6 -> Slot 6
    /// 7 -> Slot 7
    /// Values are ASCII codes; undefined codes read as None ('0').
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ModuleTypes
    {
        /// <summary>
        /// The sensor whose TypeInHB holds the module characters; it is the only storage these
        /// properties use.
        /// </summary>
        private readonly Sensor _parent;

        public ModuleTypes(Sensor parent)
        {
            // A null parent throws here, so _parent is never null afterwards.
            _parent = parent ?? throw new System.ArgumentNullException(nameof(parent));
            // Ensure TypeInHB has length 8.
            if (string.IsNullOrEmpty(_parent.TypeInHB))
            {
                // An empty or null TypeInHB becomes eight '0' characters, which means no module in
                // any slot.
                _parent.TypeInHB = "00000000";
            }
            // A shorter string is padded with '0', so "0A" becomes "0A000000". A longer string is
            // left as it is until a setter runs.
            if (_parent.TypeInHB.Length < 8)
            {
                _parent.TypeInHB = _parent.TypeInHB.PadRight(8, '0');
            }
        }

        /// <summary>
        /// Pads without writing back, so indexes 1 to 7 are valid even if TypeInHB was set to null
        /// or shortened after construction.
        /// </summary>
        private string Raw
        {
            get
            {
                string s = _parent.TypeInHB ?? "";
                return s.PadRight(8, '0');
            }
        }

        private void UpdateRaw(string v)
        {
            // Pads and then cuts to exactly eight characters. "0AB" becomes "0AB00000", and a
            // ten-character value loses its last two characters on any setter.
            _parent.TypeInHB = v.PadRight(8, '0').Substring(0, 8);
        }

        [Category("Modules")]
        [DisplayName("Module 1")]
        [Description("Char[1] of TypeInHB")]
        public ModuleCode Module1
        {
            get
            {
                // The cast keeps the low byte of the character. 'A' gives 65, which is
                // xWave_M2440_A. An undefined code, such as '1' (49) or 'Q' (81), reads as None.
                byte b = (byte)Raw[1];
                // IsDefined is given a byte, which matches the enum's underlying type. An int here
                // would make it throw instead of returning false.
                return System.Enum.IsDefined(typeof(ModuleCode), b)
                    ? (ModuleCode)b
                    : ModuleCode.None;
            }
            set
            {
                // Copies the padded string, changes only index 1 and writes all eight characters
                // back, so the other slots keep their current characters.
                char[] arr = Raw.ToCharArray();
                // The value is written as its byte. For example, xWave_P2508 becomes 'N', and an
                // undefined cast value is stored unchanged.
                arr[1] = (char)(byte)value;
                UpdateRaw(new string(arr));
            }
        }

        [Category("Modules")]
        [DisplayName("Module 2")]
        [Description("Char[2] of TypeInHB")]
        public ModuleCode Module2
        {
            get
            {
                // Decodes index 2 the same way as Module1; this pattern repeats for Modules 3 to
                // 7.
                byte b = (byte)Raw[2];
                return System.Enum.IsDefined(typeof(ModuleCode), b)
                    ? (ModuleCode)b
                    : ModuleCode.None;
            }
            set
            {
                char[] arr = Raw.ToCharArray();
                arr[2] = (char)(byte)value;
                UpdateRaw(new string(arr));
            }
        }

        [Category("Modules")]
        [DisplayName("Module 3")]
        [Description("Char[3]")]
        public ModuleCode Module3
        {
            get
            {
                byte b = (byte)Raw[3];
                return System.Enum.IsDefined(typeof(ModuleCode), b)
                    ? (ModuleCode)b
                    : ModuleCode.None;
            }
            set
            {
                char[] arr = Raw.ToCharArray();
                arr[3] = (char)(byte)value;
                UpdateRaw(new string(arr));
            }
        }

        [Category("Modules")]
        [DisplayName("Module 4")]
        [Description("Char[4]")]
        public ModuleCode Module4
        {
            get
            {
                byte b = (byte)Raw[4];
                return System.Enum.IsDefined(typeof(ModuleCode), b)
                    ? (ModuleCode)b
                    : ModuleCode.None;
            }
            set
            {
                char[] arr = Raw.ToCharArray();
                arr[4] = (char)(byte)value;
                UpdateRaw(new string(arr));
            }
        }

        [Category("Modules")]
        [DisplayName("Module 5")]
        [Description("Char[5]")]
        public ModuleCode Module5
        {
            get
            {
                byte b = (byte)Raw[5];
                return System.Enum.IsDefined(typeof(ModuleCode), b)
                    ? (ModuleCode)b
                    : ModuleCode.None;
            }
            set
            {
                char[] arr = Raw.ToCharArray();
                arr[5] = (char)(byte)value;
                UpdateRaw(new string(arr));
            }
        }

        [Category("Modules")]
        [DisplayName("Module 6")]
        [Description("Char[6]")]
        public ModuleCode Module6
        {
            get
            {
                byte b = (byte)Raw[6];
                return System.Enum.IsDefined(typeof(ModuleCode), b)
                    ? (ModuleCode)b
                    : ModuleCode.None;
            }
            set
            {
                char[] arr = Raw.ToCharArray();
                arr[6] = (char)(byte)value;
                UpdateRaw(new string(arr));
            }
        }

        [Category("Modules")]
        [DisplayName("Module 7")]
        [Description("Char[7] of TypeInHB")]
        public ModuleCode Module7
        {
            get
            {
                byte b = (byte)Raw[7];
                return System.Enum.IsDefined(typeof(ModuleCode), b)
                    ? (ModuleCode)b
                    : ModuleCode.None;
            }
            set
            {
                char[] arr = Raw.ToCharArray();
                // Index 7 is the last character UpdateRaw keeps.
                arr[7] = (char)(byte)value;
                UpdateRaw(new string(arr));
            }
        }
    }
}
