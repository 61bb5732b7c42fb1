/*
 * Maps the representation enums to the short strings the serializer writes into JSON. Each enum
 * gets a string array with one slot per member, filled once by the static constructor. Each
 * Convert overload indexes that array with the enum's integer value. The builder calls these
 * overloads whenever it stores a color, port, play mode, comparison, button check, font or
 * direction, so the strings here are the text that appears in the output.
 */
using Represent = EV3Programs.Representation;

namespace EV3Programs.Unparser {

    public static class EnumTranslations {

        /// <summary>
        /// Each array is indexed by a member's integer value, so the lookup only works while an
        /// enum's values run from 0 to its member count minus one; a larger or negative value
        /// throws IndexOutOfRangeException.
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
        /// Runs once before the first use of any array or Convert overload; a slot not assigned
        /// here stays null, and Convert then returns null for that member.
        /// </summary>
        static EnumTranslations() {
            // Only these three comment colors get names; if CommentColor has more members, their
            // slots stay null.
            CommentColorNames[(int)Represent.CommentColor.Green] = "green";
            CommentColorNames[(int)Represent.CommentColor.Yellow] = "yellow";
            CommentColorNames[(int)Represent.CommentColor.Purple] = "purple";


            BrickLEDColorNames[(int)Represent.BrickLEDColor.BLACK] = "black";
            BrickLEDColorNames[(int)Represent.BrickLEDColor.GREEN] = "green";
            BrickLEDColorNames[(int)Represent.BrickLEDColor.RED] = "red";
            BrickLEDColorNames[(int)Represent.BrickLEDColor.ORANGE] = "orange";

            BrickLEDPatternNames[(int)Represent.BrickLEDPattern.CONSTANT] = "constant";
            BrickLEDPatternNames[(int)Represent.BrickLEDPattern.FLASH] = "flash";
            BrickLEDPatternNames[(int)Represent.BrickLEDPattern.PULSE] = "pulse";

            SoundPlayModeNames[(int)Represent.SoundPlayMode.WaitForCompletion] = "wait";
            SoundPlayModeNames[(int)Represent.SoundPlayMode.Once] = "once";
            SoundPlayModeNames[(int)Represent.SoundPlayMode.Repeat] = "repeat";

            // Input ports become the digits 1 to 4 and output ports the letters A to D; the
            // builder writes either kind under the same "port" key.
            InputPortNames[(int)Represent.InputPort.Port1] = "1";
            InputPortNames[(int)Represent.InputPort.Port2] = "2";
            InputPortNames[(int)Represent.InputPort.Port3] = "3";
            InputPortNames[(int)Represent.InputPort.Port4] = "4";

            OutputPortNames[(int)Represent.OutputPort.PortA] = "A";
            OutputPortNames[(int)Represent.OutputPort.PortB] = "B";
            OutputPortNames[(int)Represent.OutputPort.PortC] = "C";
            OutputPortNames[(int)Represent.OutputPort.PortD] = "D";

            // Comparisons are written as operator symbols, with "<>" standing for not-equal.
            ComparisonNames[(int)Represent.Comparison.Equal] = "=";
            ComparisonNames[(int)Represent.Comparison.NotEqual] = "<>";
            ComparisonNames[(int)Represent.Comparison.GreaterThan] = ">";
            ComparisonNames[(int)Represent.Comparison.GreaterThanOrEqual] = ">=";
            ComparisonNames[(int)Represent.Comparison.LessThan] = "<";
            ComparisonNames[(int)Represent.Comparison.LessThanOrEqual] = "<=";

            ButtonCheckTypeNames[(int)Represent.ButtonCheckType.Released] = "released";
            ButtonCheckTypeNames[(int)Represent.ButtonCheckType.Pressed] = "pressed";
            ButtonCheckTypeNames[(int)Represent.ButtonCheckType.Bumped] = "bumped";

            FontIDNames[(int)Represent.FontID.NORMAL] = "normal";
            FontIDNames[(int)Represent.FontID.BOLD] = "bold";
            FontIDNames[(int)Represent.FontID.LARGE] = "large";

            ChangeDirectionNames[(int)Represent.ChangeDirection.Increase] = "inc";
            ChangeDirectionNames[(int)Represent.ChangeDirection.Decrease] = "dec";
            ChangeDirectionNames[(int)Represent.ChangeDirection.AnyChange] = "chg";


        }
        /// <summary>
        /// The overload is picked by the argument's static enum type; for example
        /// Convert(Comparison.NotEqual) reads ComparisonNames at index (int)Comparison.NotEqual and
        /// returns "&lt;&gt;".
        /// </summary>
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
