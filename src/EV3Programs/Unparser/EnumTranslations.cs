using Represent = EV3Programs.Representation;

namespace EV3Programs.Unparser {

    /// <summary>
    /// Gives each enum value a fixed text name, so the saved file does not depend on how the enums
    /// are numbered.
    /// </summary>
    public static class EnumTranslations {

        /// <summary>
        /// Each array is sized by the number of values in its enum and indexed by (int)value. This
        /// assumes the values run from 0 to count-1; otherwise an index falls outside the array.
        /// </summary>
        public static readonly string[] CommentColorNames = new string[System.Enum.GetValues(typeof(Represent.CommentColor)).Length];
        public static readonly string[] BrickLEDColorNames = new string[System.Enum.GetValues(typeof(Represent.BrickLEDColor)).Length];
        public static readonly string[] BrickLEDPatternNames = new string[System.Enum.GetValues(typeof(Represent.BrickLEDPattern)).Length];
        public static readonly string[] SoundPlayModeNames = new string[System.Enum.GetValues(typeof(Represent.SoundPlayMode)).Length];
        public static readonly string[] InputPortNames = new string[System.Enum.GetValues(typeof(Represent.InputPort)).Length];
        public static readonly string[] OutputPortNames = new string[System.Enum.GetValues(typeof(Represent.OutputPort)).Length];
        public static readonly string[] ComparisonNames = new string[System.Enum.GetValues(typeof(Represent.Comparison)).Length];
        public static readonly string[] ButtonCheckTypeNames = new string[System.Enum.GetValues(typeof(Represent.ButtonCheckType)).Length];
        public static readonly string[] FontIDNames = new string[System.Enum.GetValues(typeof(Represent.FontID)).Length];
        public static readonly string[] ChangeDirectionNames = new string[System.Enum.GetValues(typeof(Represent.ChangeDirection)).Length];

        /// <summary>
        /// A value added to one of these enums but not given a name here converts to null.
        /// </summary>
        static EnumTranslations() {
            CommentColorNames[(int)Represent.CommentColor.OK] = "green";
            CommentColorNames[(int)Represent.CommentColor.Hmm] = "yellow";
            CommentColorNames[(int)Represent.CommentColor.Missing] = "purple";


            BrickLEDColorNames[(int)Represent.BrickLEDColor.Off] = "black";
            BrickLEDColorNames[(int)Represent.BrickLEDColor.Green] = "green";
            BrickLEDColorNames[(int)Represent.BrickLEDColor.Red] = "red";
            BrickLEDColorNames[(int)Represent.BrickLEDColor.Orange] = "orange";

            BrickLEDPatternNames[(int)Represent.BrickLEDPattern.Constant] = "constant";
            BrickLEDPatternNames[(int)Represent.BrickLEDPattern.Flash] = "flash";
            BrickLEDPatternNames[(int)Represent.BrickLEDPattern.Pulse] = "pulse";

            SoundPlayModeNames[(int)Represent.SoundPlayMode.Wait] = "wait";
            SoundPlayModeNames[(int)Represent.SoundPlayMode.Once] = "once";
            SoundPlayModeNames[(int)Represent.SoundPlayMode.Repeat] = "repeat";

            // Input ports are written as digit strings and output ports as letters, so the two
            // kinds of port stay distinct in the JSON.
            InputPortNames[(int)Represent.InputPort.S1] = "1";
            InputPortNames[(int)Represent.InputPort.S2] = "2";
            InputPortNames[(int)Represent.InputPort.S3] = "3";
            InputPortNames[(int)Represent.InputPort.S4] = "4";

            OutputPortNames[(int)Represent.OutputPort.A] = "A";
            OutputPortNames[(int)Represent.OutputPort.B] = "B";
            OutputPortNames[(int)Represent.OutputPort.C] = "C";
            OutputPortNames[(int)Represent.OutputPort.D] = "D";

            // Comparison names are operator symbols, and "<>" stands for not equal.
            ComparisonNames[(int)Represent.Comparison.EQ] = "=";
            ComparisonNames[(int)Represent.Comparison.NE] = "<>";
            ComparisonNames[(int)Represent.Comparison.GT] = ">";
            ComparisonNames[(int)Represent.Comparison.GE] = ">=";
            ComparisonNames[(int)Represent.Comparison.LT] = "<";
            ComparisonNames[(int)Represent.Comparison.LE] = "<=";

            ButtonCheckTypeNames[(int)Represent.ButtonCheckType.RELEASED] = "released";
            ButtonCheckTypeNames[(int)Represent.ButtonCheckType.PRESSED] = "pressed";
            ButtonCheckTypeNames[(int)Represent.ButtonCheckType.BUMPED] = "bumped";

            FontIDNames[(int)Represent.FontID.NORMAL] = "normal";
            FontIDNames[(int)Represent.FontID.BOLD] = "bold";
            FontIDNames[(int)Represent.FontID.LARGE] = "large";

            ChangeDirectionNames[(int)Represent.ChangeDirection.INC] = "inc";
            ChangeDirectionNames[(int)Represent.ChangeDirection.DEC] = "dec";
            ChangeDirectionNames[(int)Represent.ChangeDirection.CHG] = "chg";


        }
        public static string Convert(Represent.CommentColor v) { return CommentColorNames[(int)v]; }

        public static string Convert(Represent.BrickLEDColor v) { return BrickLEDColorNames[(int)v]; }
        public static string Convert(Represent.BrickLEDPattern v) { return BrickLEDPatternNames[(int)v]; }
        public static string Convert(Represent.SoundPlayMode v) { return SoundPlayModeNames[(int)v]; }

        public static string Convert(Represent.InputPort v) { return InputPortNames[(int)v]; }
        public static string Convert(Represent.OutputPort v) { return OutputPortNames[(int)v]; }
        public static string Convert(Represent.Comparison v) { return ComparisonNames[(int)v]; }
        public static string Convert(Represent.ButtonCheckType v) { return ButtonCheckTypeNames[(int)v]; }
        public static string Convert(Represent.FontID v) { return FontIDNames[(int)v]; }
        public static string Convert(Represent.ChangeDirection v) { return ChangeDirectionNames[(int)v]; }
    }

} // end namespace EV3Programs.Unparser
