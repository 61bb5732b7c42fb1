/*
 * Holds shared UI constants: default texts for the parameter fields, a set of Color values, and
 * two nested static classes of image-name strings. ImageName holds whole names and name prefixes,
 * and Suffix holds endings that are added to them by plain string concatenation. For example,
 * PaletteKeyword followed by Suffix.Yellow gives "Palette_Yellow". The string members are const,
 * so their values are copied into every caller at compile time, and changing one means rebuilding
 * whatever reads it. The Color fields are static readonly and are set once by the class's type
 * initializer before their first read. Nothing here has methods or mutable state, so no call order
 * matters.
 */
namespace UI
{
	using UnityEngine;

	/// <summary>
	/// Constant values for MonoBehaviours to reference.
	/// </summary>
	public static class Consts
	{
        /// <summary>
        /// This will be the default text in the parameter text field.
        /// </summary>
        public const string ParameterTextDefaultText = "abc";

        /// <summary>
        /// This will be the default text in the parameter integer field (string version of integer).
        /// </summary>
        public const string ParameterIntegerDefaultText = "123";

        /// <summary>
        /// Color used in tabs and other elements
        /// </summary>
        public static readonly Color LightGrayColor = new Color32(211, 211, 211, 255);

        /// <summary>
        /// light gray border color
        /// </summary>
        public static readonly Color DarkerGrayColor = new Color32(153, 153, 153, 255);

		/// <summary>
		/// Color used in tabs and other elements
		/// </summary>
		public static readonly Color LightBlueColor = new Color32(69, 167, 222, 255);

		/// <summary>
		/// color for preview overlay at start
		/// </summary>
		public static readonly Color LightGreenColor = new Color32(175, 223, 44, 255);

        /// <summary>
        /// wire grey
        /// </summary>
        public static readonly Color WireGrey = new Color32(167, 167, 167, 255);

        /// <summary>
        /// gray text like the blue area
        /// </summary>
        public static readonly Color GrayTextColor = new Color32(103, 103, 103, 255);

        /// <summary>
        /// light gray text
        /// </summary>
        public static readonly Color LightGrayTextColor = new Color32(179, 179, 179, 255);

        /// <summary>
        /// dark gray text
        /// </summary>
        public static readonly Color DarkGrayTextColor = new Color32(53, 53, 53, 255);

        /// <summary>
        /// text used in some places like "undo"
        /// </summary>
        public static readonly Color BlueTextColor = new Color32(69, 167, 222, 255);

        /// <summary>
        /// white
        /// </summary>
        public static readonly Color WhiteColor = new Color32(255, 255, 255, 255);

        /// <summary>
        /// black, used for a shadow
        /// </summary>
        public static readonly Color BlackColor = new Color32(0, 0, 0, 255);

        // waveform color from JColor.java
        public static readonly Color WaveformColor = new Color32(41, 170, 238, 255);

        /// <summary>
        /// Pure red. The Color32 channel bytes 255, 0, 0, 255 become the Color (1, 0, 0, 1) through
        /// Unity's implicit conversion, which divides each byte by 255. Color is a struct, so each
        /// read of this field hands the caller a copy. Changing that copy's channels leaves the
        /// shared field as it is.
        /// </summary>
        public static readonly Color RedColor = new Color32(255, 0, 0, 255);

        /// <summary>
        /// Channels of 36 become about 0.141 (36/255) after the Color32-to-Color conversion. The
        /// name is close to DarkerGrayColor (153) and DarkGrayTextColor (53), but all three hold
        /// different channel values, so they cannot be swapped for one another without a visible
        /// change.
        /// </summary>
        public static readonly Color DarkGrayColor  = new Color32(36, 36, 36, 255);

		/// <summary>
		/// These are the image names - prefixes to the various permutations
		/// Underscores are supposed to not be in these, but there was a lot of the older naming that used them, and changing everything to not have could cause code breaks
		/// </summary>
		public static class ImageName
		{
			public const string BlockKeywordNormal = "";

			/// <summary>
			/// This keyword has no leading underscore, while Suffix.Highlight is "_Highlight".
			/// "Block" + Suffix.Highlight gives "Block_Highlight", but "Block" + this constant
			/// gives "BlockHighlight". The separator therefore has to come from the calling code
			/// when this keyword is used.
			/// </summary>
			public const string BlockKeywordHighlight = "Highlight"; 											// Block_Highlight, Block_Highlight_On, etc

			public const string BlockKeywordLiftUp = "LiftUp"; 													// Block_LiftUp, Block_LiftUp_On, etc

			/// <summary>
			/// The Palette_ names further down (Palette_Background through Palette_Tab_Select) all
			/// begin with this text plus an underscore. A StartsWith test against this keyword
			/// therefore matches those names as well as composed ones such as "Palette_Orange".
			/// Suffix.Palette is the separate value "_Palette", used as an ending.
			/// </summary>
			public const string PaletteKeyword = "Palette"; 													//Palette_Yellow_Disabled, Palette_Orange, etc

			/// <summary>
			/// From here to the Identification base name, each value begins with "Identification_".
			/// The constants run in rough alphabetical order of their values, so related names such
			/// as the single letters A, B, C and D sit apart from each other, between longer names
			/// that start with the same letter.
			/// </summary>
			public const string IdentificationA = "Identification_A";

			/// <summary>
			/// Four names cover each pairing of direction (In, Out) with element type (Boolean,
			/// Numeric). The type words match Suffix.Boolean and Suffix.Numeric without their
			/// leading underscore, so these names cannot be built by simply appending those
			/// suffixes to a shared prefix.
			/// </summary>
			public const string IdentificationArrayInBoolean = "Identification_ArrayInBoolean";

			public const string IdentificationArrayInNumeric = "Identification_ArrayInNumeric";

			public const string IdentificationArrayOutBoolean = "Identification_ArrayOutBoolean";

			public const string IdentificationArrayOutNumeric = "Identification_ArrayOutNumeric";

			public const string IdentificationB = "Identification_B";

			public const string IdentificationBlackWhite = "Identification_BlackWhite";

			/// <summary>
			/// Both names share the "Identification_BrakeAtEnd_" stem and differ only in the final
			/// word, Brake or Coast. Code that tells them apart must compare the whole string or
			/// the part after the last underscore.
			/// </summary>
			public const string IdentificationBrakeAtEndBrake = "Identification_BrakeAtEnd_Brake";

			public const string IdentificationBrakeAtEndCoast = "Identification_BrakeAtEnd_Coast";

			public const string IdentificationC = "Identification_C";

			public const string IdentificationCelcius = "Identification_Celcius";

			public const string IdentificationClearScreen = "Identification_ClearScreen";

			public const string IdentificationColor = "Identification_Color";

			public const string IdentificationCompareResult = "Identification_CompareResult";

			/// <summary>
			/// The ComparisonType2 set has two endings, Equal and NotEqual. The ComparisonType set
			/// below has six: Equal, GreaterEqual, GreaterThan, LessEqual, LessThan and NotEqual.
			/// "Identification_ComparisonType2_Equal" does not start with
			/// "Identification_ComparisonType_", so a prefix test with the underscore keeps the two
			/// sets apart, but a test without the underscore matches both.
			/// </summary>
			public const string IdentificationComparisonType2Equal = "Identification_ComparisonType2_Equal";

			public const string IdentificationComparisonType2NotEqual = "Identification_ComparisonType2_NotEqual";

			public const string IdentificationComparisonTypeEqual = "Identification_ComparisonType_Equal";

			public const string IdentificationComparisonTypeGreaterEqual = "Identification_ComparisonType_GreaterEqual";

			public const string IdentificationComparisonTypeGreaterThan = "Identification_ComparisonType_GreaterThan";

			public const string IdentificationComparisonTypeLessEqual = "Identification_ComparisonType_LessEqual";

			public const string IdentificationComparisonTypeLessThan = "Identification_ComparisonType_LessThan";

			public const string IdentificationComparisonTypeNotEqual = "Identification_ComparisonType_NotEqual";

			public const string IdentificationConnectToText = "Identification_ConnectToText";

			public const string IdentificationConstantValue = "Identification_ConstantValue";

			public const string IdentificationCount = "Identification_Count";

			public const string IdentificationCurrentPower = "Identification_CurrentPower";

			public const string IdentificationCurrent = "Identification_Current";

			public const string IdentificationD = "Identification_D";

			public const string IdentificationDatalogRate = "Identification_DatalogRate";

			public const string IdentificationDb = "Identification_Db";

			public const string IdentificationDba = "Identification_Dba";

			/// <summary>
			/// Seventeen angle names step by 45 from Minus360 through 0 to Plus360. The sign is
			/// spelled out as Minus or Plus in both the value and the identifier. Each angle except
			/// 0 therefore has two names, for example Minus90 and Plus90, and zero has a single
			/// one.
			/// </summary>
			public const string IdentificationDegreesAngle0 = "Identification_DegreesAngle_0";

			public const string IdentificationDegreesAngleMinus135 = "Identification_DegreesAngle_Minus135";

			public const string IdentificationDegreesAngleMinus180 = "Identification_DegreesAngle_Minus180";

			public const string IdentificationDegreesAngleMinus225 = "Identification_DegreesAngle_Minus225";

			public const string IdentificationDegreesAngleMinus270 = "Identification_DegreesAngle_Minus270";

			public const string IdentificationDegreesAngleMinus315 = "Identification_DegreesAngle_Minus315";

			public const string IdentificationDegreesAngleMinus360 = "Identification_DegreesAngle_Minus360";

			public const string IdentificationDegreesAngleMinus45 = "Identification_DegreesAngle_Minus45";

			public const string IdentificationDegreesAngleMinus90 = "Identification_DegreesAngle_Minus90";

			public const string IdentificationDegreesAnglePlus135 = "Identification_DegreesAngle_Plus135";

			public const string IdentificationDegreesAnglePlus180 = "Identification_DegreesAngle_Plus180";

			public const string IdentificationDegreesAnglePlus225 = "Identification_DegreesAngle_Plus225";

			public const string IdentificationDegreesAnglePlus270 = "Identification_DegreesAngle_Plus270";

			public const string IdentificationDegreesAnglePlus315 = "Identification_DegreesAngle_Plus315";

			public const string IdentificationDegreesAnglePlus360 = "Identification_DegreesAngle_Plus360";

			public const string IdentificationDegreesAnglePlus45 = "Identification_DegreesAngle_Plus45";

			public const string IdentificationDegreesAnglePlus90 = "Identification_DegreesAngle_Plus90";

			public const string IdentificationDistanceCM = "Identification_DistanceCM";

			public const string IdentificationDistanceInches = "Identification_DistanceInches";

			public const string IdentificationExponent = "Identification_Exponent";

			public const string IdentificationFahrenheit = "Identification_Fahrenheit";

			public const string IdentificationFileName = "Identification_FileName";
			
			public const string Identification = "Identification"; 												//Identification_Bumped, Identification_Moved, etc

			/// <summary>
			/// The numbered FontSize names 0, 1 and 2 all start with the text of
			/// IdentificationFontSize ("Identification_FontSize"). A StartsWith test against the
			/// base name matches all four, so an exact equality check is needed to pick out the
			/// base name alone.
			/// </summary>
			public const string IdentificationFontSize0 = "Identification_FontSize_0";

			public const string IdentificationFontSize1 = "Identification_FontSize_1";

			public const string IdentificationFontSize2 = "Identification_FontSize_2";

			public const string IdentificationFontSize = "Identification_FontSize";

			public const string IdentificationHeight = "Identification_Height";

			public const string IdentificationHz = "Identification_Hz";

			public const string IdentificationIndex = "Identification_Index";

			/// <summary>
			/// Five InvertColor names carry a shape word (Circle, Line, Point, Rect, Text) joined
			/// with no underscore. InvertColor_0/_1 and Invert_0/_1 use an underscore and a digit.
			/// Because "Identification_InvertColor" is a prefix of all seven InvertColor names,
			/// prefix matching alone cannot tell the shape-specific ones from the numbered ones.
			/// </summary>
			public const string IdentificationInvertColorCircle = "Identification_InvertColorCircle";

			public const string IdentificationInvertColorLine = "Identification_InvertColorLine";

			public const string IdentificationInvertColorPoint = "Identification_InvertColorPoint";

			public const string IdentificationInvertColorRect = "Identification_InvertColorRect";

			public const string IdentificationInvertColorText = "Identification_InvertColorText";

			public const string IdentificationInvertColor0 = "Identification_InvertColor_0";

			public const string IdentificationInvertColor1 = "Identification_InvertColor_1";

			public const string IdentificationInvert0 = "Identification_Invert_0";

			public const string IdentificationInvert1 = "Identification_Invert_1";

			public const string IdentificationJoule = "Identification_Joule";

			public const string IdentificationLEDColor = "Identification_LEDColor";

			public const string IdentificationLength = "Identification_Length";

			public const string IdentificationLowerBound = "Identification_LowerBound";

			public const string IdentificationMeasuredColor = "Identification_MeasuredColor";

			public const string IdentificationMeasuredLight = "Identification_MeasuredLight";

			/// <summary>
			/// The measuring-mode pair differs only after the "Identification_MeasuringMode_" stem:
			/// Continuous or Ping.
			/// </summary>
			public const string IdentificationMeasuringModeContinuous = "Identification_MeasuringMode_Continuous";

			public const string IdentificationMeasuringModePing = "Identification_MeasuringMode_Ping";

			public const string IdentificationMessageTitle = "Identification_MessageTitle";

			public const string IdentificationMessage = "Identification_Message";

			public const string IdentificationMotorRotation = "Identification_MotorRotation";

			public const string IdentificationNote = "Identification_Note";

			public const string IdentificationNumberOfDecimals = "Identification_NumberOfDecimals";

			public const string IdentificationNumberRotations = "Identification_NumberRotations";

			public const string IdentificationOutVolts = "Identification_OutVolts";

			public const string IdentificationOutWatts = "Identification_OutWatts";

			public const string IdentificationOutpuNumberDegrees = "Identification_OutpuNumberDegrees";

			public const string IdentificationOutputBoolean = "Identification_OutputBoolean";

			/// <summary>
			/// The BrickButtonID names run from 0 to 5. The unnumbered
			/// IdentificationOutputBrickButtonID sits between 2 and 3 in the listing, and its value
			/// is a prefix of all six numbered values. For example,
			/// "Identification_OutputBrickButtonID" + "_3" gives
			/// IdentificationOutputBrickButtonID3.
			/// </summary>
			public const string IdentificationOutputBrickButtonID0 = "Identification_OutputBrickButtonID_0";

			public const string IdentificationOutputBrickButtonID1 = "Identification_OutputBrickButtonID_1";

			public const string IdentificationOutputBrickButtonID2 = "Identification_OutputBrickButtonID_2";

			public const string IdentificationOutputBrickButtonID = "Identification_OutputBrickButtonID";

			public const string IdentificationOutputBrickButtonID3 = "Identification_OutputBrickButtonID_3";

			public const string IdentificationOutputBrickButtonID4 = "Identification_OutputBrickButtonID_4";

			public const string IdentificationOutputBrickButtonID5 = "Identification_OutputBrickButtonID_5";

			/// <summary>
			/// Twelve ButtonID names cover 0 through 11 and are listed in ordinal string order, so
			/// _10 and _11 come right after _0 and before _1. Building one from a number, such as
			/// 10 giving "Identification_OutputButtonID_10", works because the digits are written
			/// without padding.
			/// </summary>
			public const string IdentificationOutputButtonID0 = "Identification_OutputButtonID_0";

			public const string IdentificationOutputButtonID10 = "Identification_OutputButtonID_10";

			public const string IdentificationOutputButtonID11 = "Identification_OutputButtonID_11";

			public const string IdentificationOutputButtonID1 = "Identification_OutputButtonID_1";

			public const string IdentificationOutputButtonID2 = "Identification_OutputButtonID_2";

			public const string IdentificationOutputButtonID3 = "Identification_OutputButtonID_3";

			public const string IdentificationOutputButtonID4 = "Identification_OutputButtonID_4";

			public const string IdentificationOutputButtonID5 = "Identification_OutputButtonID_5";

			public const string IdentificationOutputButtonID6 = "Identification_OutputButtonID_6";

			public const string IdentificationOutputButtonID7 = "Identification_OutputButtonID_7";

			public const string IdentificationOutputButtonID8 = "Identification_OutputButtonID_8";

			public const string IdentificationOutputButtonID9 = "Identification_OutputButtonID_9";

			public const string IdentificationOutputChannel = "Identification_OutputChannel";

			public const string IdentificationOutputCompareResult1 = "Identification_OutputCompareResult_1";

			public const string IdentificationOutputCompare = "Identification_OutputCompare";

			public const string IdentificationOutputDistance = "Identification_OutputDistance";

			public const string IdentificationOutputHeading = "Identification_OutputHeading";

			public const string IdentificationOutputNumeric = "Identification_OutputNumeric";

			/// <summary>
			/// Three play-type names share the "Identification_PlayType_" stem: PlayOnce, Repeat
			/// and WaitForCompletion.
			/// </summary>
			public const string IdentificationPlayTypePlayOnce = "Identification_PlayType_PlayOnce";

			public const string IdentificationPlayTypeRepeat = "Identification_PlayType_Repeat";

			public const string IdentificationPlayTypeWaitForCompletion = "Identification_PlayType_WaitForCompletion";

			public const string IdentificationPort = "Identification_Port";

			public const string IdentificationProbabilityOfTrue = "Identification_ProbabilityOfTrue";

			public const string IdentificationPulse = "Identification_Pulse";

			public const string IdentificationRadius = "Identification_Radius";

			public const string IdentificationRandomValue = "Identification_RandomValue";

			/// <summary>
			/// The RateUnit names use a digit ending (_0, _1), while IdentificationRate below is a
			/// separate base word. "Identification_Rate" is a prefix of both RateUnit values, so
			/// only exact comparison isolates it.
			/// </summary>
			public const string IdentificationRateUnit0 = "Identification_RateUnit_0";

			public const string IdentificationRateUnit1 = "Identification_RateUnit_1";

			public const string IdentificationRate = "Identification_Rate";

			public const string IdentificationReceivingBrickName = "Identification_ReceivingBrickName";

			public const string IdentificationRecordSound = "Identification_RecordSound";

			public const string IdentificationResult = "Identification_Result";

			/// <summary>
			/// SensorPort names are numbered 0 to 3, but the SetOfChannels names below are numbered
			/// 1 to 4. Code that maps a loop index to one of these names has to offset by one for
			/// SetOfChannels: index 0 gives "Identification_SetOfChannels_1", not "_0".
			/// </summary>
			public const string IdentificationSensorPort0 = "Identification_SensorPort_0";

			public const string IdentificationSensorPort1 = "Identification_SensorPort_1";

			public const string IdentificationSensorPort2 = "Identification_SensorPort_2";

			public const string IdentificationSensorPort3 = "Identification_SensorPort_3";

			public const string IdentificationSetOfChannels1 = "Identification_SetOfChannels_1";

			public const string IdentificationSetOfChannels2 = "Identification_SetOfChannels_2";

			public const string IdentificationSetOfChannels3 = "Identification_SetOfChannels_3";

			public const string IdentificationSetOfChannels4 = "Identification_SetOfChannels_4";

			/// <summary>
			/// Nine speed names step by 25 from Minus100 to Plus100, with 0 between them. The
			/// values appear in string order (100, 25, 50, 75), not numeric order, within each
			/// sign.
			/// </summary>
			public const string IdentificationSpeed0 = "Identification_Speed_0";

			public const string IdentificationSpeedMinus100 = "Identification_Speed_Minus100";

			public const string IdentificationSpeedMinus25 = "Identification_Speed_Minus25";

			public const string IdentificationSpeedMinus50 = "Identification_Speed_Minus50";

			public const string IdentificationSpeedMinus75 = "Identification_Speed_Minus75";

			public const string IdentificationSpeedPlus100 = "Identification_Speed_Plus100";

			public const string IdentificationSpeedPlus25 = "Identification_Speed_Plus25";

			public const string IdentificationSpeedPlus50 = "Identification_Speed_Plus50";

			public const string IdentificationSpeedPlus75 = "Identification_Speed_Plus75";

			/// <summary>
			/// The value text uses the literal characters "+" and "-" (for example
			/// "Identification_Steering_Backward_+1"), while the identifier has to spell them Plus
			/// and Minus, because C# identifiers cannot contain those characters. Backward and
			/// Forward each have nine names: 0 and plus or minus 1 to 4.
			/// </summary>
			public const string IdentificationSteeringBackwardPlus1 = "Identification_Steering_Backward_+1";

			public const string IdentificationSteeringBackwardPlus2 = "Identification_Steering_Backward_+2";

			public const string IdentificationSteeringBackwardPlus3 = "Identification_Steering_Backward_+3";

			public const string IdentificationSteeringBackwardPlus4 = "Identification_Steering_Backward_+4";

			public const string IdentificationSteeringBackwardMinus1 = "Identification_Steering_Backward_-1";

			public const string IdentificationSteeringBackwardMinus2 = "Identification_Steering_Backward_-2";

			public const string IdentificationSteeringBackwardMinus3 = "Identification_Steering_Backward_-3";

			public const string IdentificationSteeringBackwardMinus4 = "Identification_Steering_Backward_-4";

			public const string IdentificationSteeringBackward0 = "Identification_Steering_Backward_0";

			public const string IdentificationSteeringForwardPlus1 = "Identification_Steering_Forward_+1";

			public const string IdentificationSteeringForwardPlus2 = "Identification_Steering_Forward_+2";

			public const string IdentificationSteeringForwardPlus3 = "Identification_Steering_Forward_+3";

			public const string IdentificationSteeringForwardPlus4 = "Identification_Steering_Forward_+4";

			public const string IdentificationSteeringForwardMinus1 = "Identification_Steering_Forward_-1";

			public const string IdentificationSteeringForwardMinus2 = "Identification_Steering_Forward_-2";

			public const string IdentificationSteeringForwardMinus3 = "Identification_Steering_Forward_-3";

			public const string IdentificationSteeringForwardMinus4 = "Identification_Steering_Forward_-4";

			public const string IdentificationSteeringForward0 = "Identification_Steering_Forward_0";

			public const string IdentificationStringA = "Identification_StringA";

			public const string IdentificationStringB = "Identification_StringB";

			public const string IdentificationStringC = "Identification_StringC";

			public const string IdentificationTest = "Identification_Test";

			public const string IdentificationText = "Identification_Text";

			/// <summary>
			/// Twenty threshold names follow one pattern: "Identification_Threshold_" + relation
			/// (Equal, Greater, Less, NotEqual) + "_" + offset (+1, +2, -1, -2, 0). As with
			/// steering, the offset in the string keeps its sign character.
			/// "Identification_Threshold_Equal_-2" is held by IdentificationThresholdEqualMinus2.
			/// </summary>
			public const string IdentificationThresholdEqualPlus1 = "Identification_Threshold_Equal_+1";

			public const string IdentificationThresholdEqualPlus2 = "Identification_Threshold_Equal_+2";

			public const string IdentificationThresholdEqualMinus1 = "Identification_Threshold_Equal_-1";

			public const string IdentificationThresholdEqualMinus2 = "Identification_Threshold_Equal_-2";

			public const string IdentificationThresholdEqual0 = "Identification_Threshold_Equal_0";

			public const string IdentificationThresholdGreaterPlus1 = "Identification_Threshold_Greater_+1";

			public const string IdentificationThresholdGreaterPlus2 = "Identification_Threshold_Greater_+2";

			public const string IdentificationThresholdGreaterMinus1 = "Identification_Threshold_Greater_-1";

			public const string IdentificationThresholdGreaterMinus2 = "Identification_Threshold_Greater_-2";

			public const string IdentificationThresholdGreater0 = "Identification_Threshold_Greater_0";

			public const string IdentificationThresholdLessPlus1 = "Identification_Threshold_Less_+1";

			public const string IdentificationThresholdLessPlus2 = "Identification_Threshold_Less_+2";

			public const string IdentificationThresholdLessMinus1 = "Identification_Threshold_Less_-1";

			public const string IdentificationThresholdLessMinus2 = "Identification_Threshold_Less_-2";

			public const string IdentificationThresholdLess0 = "Identification_Threshold_Less_0";

			public const string IdentificationThresholdNotEqualPlus1 = "Identification_Threshold_NotEqual_+1";

			public const string IdentificationThresholdNotEqualPlus2 = "Identification_Threshold_NotEqual_+2";

			public const string IdentificationThresholdNotEqualMinus1 = "Identification_Threshold_NotEqual_-1";

			public const string IdentificationThresholdNotEqualMinus2 = "Identification_Threshold_NotEqual_-2";

			public const string IdentificationThresholdNotEqual0 = "Identification_Threshold_NotEqual_0";

			public const string IdentificationTime = "Identification_Time";

			/// <summary>
			/// Eight timer names run from _0 to _7, with no padding on the digit.
			/// </summary>
			public const string IdentificationTimerID0 = "Identification_TimerID_0";

			public const string IdentificationTimerID1 = "Identification_TimerID_1";

			public const string IdentificationTimerID2 = "Identification_TimerID_2";

			public const string IdentificationTimerID3 = "Identification_TimerID_3";

			public const string IdentificationTimerID4 = "Identification_TimerID_4";

			public const string IdentificationTimerID5 = "Identification_TimerID_5";

			public const string IdentificationTimerID6 = "Identification_TimerID_6";

			public const string IdentificationTimerID7 = "Identification_TimerID_7";

			/// <summary>
			/// Three names share the "Identification_Touch" beginning: TouchState2, TouchState and
			/// Touch. "Identification_Touch" is a prefix of both TouchState values, and
			/// "Identification_TouchState" is a prefix of TouchState2. Only exact string equality
			/// separates them.
			/// </summary>
			public const string IdentificationTouchState2 = "Identification_TouchState2";

			public const string IdentificationTouchState = "Identification_TouchState";

			public const string IdentificationTouch = "Identification_Touch";

			public const string IdentificationTrueFalse = "Identification_TrueFalse";

			public const string IdentificationUltrasoundDetected = "Identification_UltrasoundDetected";

			public const string IdentificationUntil = "Identification_Until";

			public const string IdentificationUpperBound = "Identification_UpperBound";

			public const string IdentificationValid = "Identification_Valid";

			public const string IdentificationValue = "Identification_Value";

			/// <summary>
			/// Five volume names cover 0, 25, 50, 75 and 100. They are listed in string order, so
			/// _100 appears between _0 and _25.
			/// </summary>
			public const string IdentificationVolume0 = "Identification_Volume_0";

			public const string IdentificationVolume100 = "Identification_Volume_100";

			public const string IdentificationVolume25 = "Identification_Volume_25";

			public const string IdentificationVolume50 = "Identification_Volume_50";

			public const string IdentificationVolume75 = "Identification_Volume_75";

			/// <summary>
			/// "Identification_WaitForChange" is a prefix of "Identification_WaitForChange_Both".
			/// Appending "_Both" to the base name gives the other value.
			/// </summary>
			public const string IdentificationWaitForChangeBoth = "Identification_WaitForChange_Both";

			public const string IdentificationWaitForChange = "Identification_WaitForChange";

			public const string IdentificationWidth = "Identification_Width";

			/// <summary>
			/// These coordinate and angle names keep lowercase first letters in both value and
			/// identifier. Case-sensitive comparison treats "Identification_angle" and
			/// "Identification_Angle" as different strings.
			/// </summary>
			public const string Identificationangle = "Identification_angle";

			public const string Identificationx1 = "Identification_x1";

			public const string Identificationx2 = "Identification_x2";

			public const string IdentificationxColumn = "Identification_xColumn";

			public const string Identificationx = "Identification_x";

			public const string Identificationy1 = "Identification_y1";

			public const string Identificationy2 = "Identification_y2";

			public const string IdentificationyRow = "Identification_yRow";

			public const string Identificationy = "Identification_y";

			/// <summary>
			/// Block names in this class follow "PolyGroup_" + block word. Modes add "_Mode_" +
			/// mode word, and sub-categories add "_PolyCategory_" + word. For example,
			/// "PolyGroup_ArrayOperations" + "_Mode_" + "Append" gives
			/// PolyGroupArrayOperationsModeAppend. Five array modes follow: Append, Length,
			/// ReadAtIndex, SplitAtIndex and WriteAtIndex.
			/// </summary>
			public const string PolyGroupArrayOperations = "PolyGroup_ArrayOperations";

			public const string PolyGroupArrayOperationsModeAppend = "PolyGroup_ArrayOperations_Mode_Append";

			public const string PolyGroupArrayOperationsModeLength = "PolyGroup_ArrayOperations_Mode_Length";

			public const string PolyGroupArrayOperationsModeReadAtIndex = "PolyGroup_ArrayOperations_Mode_ReadAtIndex";

			public const string PolyGroupArrayOperationsModeSplitAtIndex = "PolyGroup_ArrayOperations_Mode_SplitAtIndex";

			public const string PolyGroupArrayOperationsModeWriteAtIndex = "PolyGroup_ArrayOperations_Mode_WriteAtIndex";

			/// <summary>
			/// The five PolyCategory names reuse the same five words as the modes above. A mode
			/// name and a category name for one word differ only in "Mode" versus "PolyCategory".
			/// </summary>
			public const string PolyGroupArrayOperationsPolyCategoryAppend = "PolyGroup_ArrayOperations_PolyCategory_Append";

			public const string PolyGroupArrayOperationsPolyCategoryLength = "PolyGroup_ArrayOperations_PolyCategory_Length";

			public const string PolyGroupArrayOperationsPolyCategoryReadAtIndex = "PolyGroup_ArrayOperations_PolyCategory_ReadAtIndex";

			public const string PolyGroupArrayOperationsPolyCategorySplitAtIndex = "PolyGroup_ArrayOperations_PolyCategory_SplitAtIndex";

			public const string PolyGroupArrayOperationsPolyCategoryWriteAtIndex = "PolyGroup_ArrayOperations_PolyCategory_WriteAtIndex";

			/// <summary>
			/// The Bluetooth block has four mode endings: Clear, Initiate, Off and On.
			/// </summary>
			public const string PolyGroupBluetooth = "PolyGroup_Bluetooth";

			public const string PolyGroupBluetoothModeClear = "PolyGroup_Bluetooth_Mode_Clear";

			public const string PolyGroupBluetoothModeInitiate = "PolyGroup_Bluetooth_Mode_Initiate";

			public const string PolyGroupBluetoothModeOff = "PolyGroup_Bluetooth_Mode_Off";

			public const string PolyGroupBluetoothModeOn = "PolyGroup_Bluetooth_Mode_On";

			/// <summary>
			/// The mode endings here are And, Not, Or and XOR. XOR is all upper case in the value,
			/// so a case-sensitive lookup for "Xor" finds nothing.
			/// </summary>
			public const string PolyGroupBooleanOperations = "PolyGroup_BooleanOperations";

			public const string PolyGroupBooleanOperationsModeAnd = "PolyGroup_BooleanOperations_Mode_And";

			public const string PolyGroupBooleanOperationsModeNot = "PolyGroup_BooleanOperations_Mode_Not";

			public const string PolyGroupBooleanOperationsModeOr = "PolyGroup_BooleanOperations_Mode_Or";

			public const string PolyGroupBooleanOperationsModeXOR = "PolyGroup_BooleanOperations_Mode_XOR";

			/// <summary>
			/// Several blocks have a "_Category" name separate from their "_PolyCategory_" names.
			/// "PolyGroup_BrickButton_Category" begins with the base value "PolyGroup_BrickButton",
			/// so the base is a prefix of the Category name and of the three mode names
			/// (ChangeBrickButton, Compare, Measure).
			/// </summary>
			public const string PolyGroupBrickButtonCategory = "PolyGroup_BrickButton_Category";

			public const string PolyGroupBrickButton = "PolyGroup_BrickButton";

			public const string PolyGroupBrickButtonModeChangeBrickButton = "PolyGroup_BrickButton_Mode_ChangeBrickButton";

			public const string PolyGroupBrickButtonModeCompare = "PolyGroup_BrickButton_Mode_Compare";

			public const string PolyGroupBrickButtonModeMeasure = "PolyGroup_BrickButton_Mode_Measure";

			public const string PolyGroupCaseSelector = "PolyGroup_CaseSelector";

			public const string PolyGroupCaseSelectorMode = "PolyGroup_CaseSelector_Mode";

			/// <summary>
			/// Twelve color-sensor modes fall into four verb groups of three: Calibrate (MaxColor,
			/// MinColor, ResetColor), and Change, Compare and Measure, each followed by
			/// AmbientLight, Color or ReflectedLight. The calibrate mode words end in Color, while
			/// the other groups use the light word as written.
			/// </summary>
			public const string PolyGroupColorSensorCategory = "PolyGroup_ColorSensor_Category";

			public const string PolyGroupColorSensor = "PolyGroup_ColorSensor";

			public const string PolyGroupColorSensorModeCalibrateMaxColor = "PolyGroup_ColorSensor_Mode_CalibrateMaxColor";

			public const string PolyGroupColorSensorModeCalibrateMinColor = "PolyGroup_ColorSensor_Mode_CalibrateMinColor";

			public const string PolyGroupColorSensorModeCalibrateResetColor = "PolyGroup_ColorSensor_Mode_CalibrateResetColor";

			public const string PolyGroupColorSensorModeChangeAmbientLight = "PolyGroup_ColorSensor_Mode_ChangeAmbientLight";

			public const string PolyGroupColorSensorModeChangeColor = "PolyGroup_ColorSensor_Mode_ChangeColor";

			public const string PolyGroupColorSensorModeChangeReflectedLight = "PolyGroup_ColorSensor_Mode_ChangeReflectedLight";

			public const string PolyGroupColorSensorModeCompareAmbientLight = "PolyGroup_ColorSensor_Mode_CompareAmbientLight";

			public const string PolyGroupColorSensorModeCompareColor = "PolyGroup_ColorSensor_Mode_CompareColor";

			public const string PolyGroupColorSensorModeCompareReflectedLight = "PolyGroup_ColorSensor_Mode_CompareReflectedLight";

			public const string PolyGroupColorSensorModeMeasureAmbientLight = "PolyGroup_ColorSensor_Mode_MeasureAmbientLight";

			public const string PolyGroupColorSensorModeMeasureColor = "PolyGroup_ColorSensor_Mode_MeasureColor";

			public const string PolyGroupColorSensorModeMeasureReflectedLight = "PolyGroup_ColorSensor_Mode_MeasureReflectedLight";

			public const string PolyGroupColorSensorPolyCategoryCalibrate = "PolyGroup_ColorSensor_PolyCategory_Calibrate";

			/// <summary>
			/// This value contains an "@" character ("ReflectedLight@Calibrate") in place of the
			/// word "At" that the identifier uses. Any code that splits these names on underscores
			/// sees "ReflectedLight@Calibrate" as a single segment.
			/// </summary>
			public const string PolyGroupColorSensorPolyCategoryReflectedLightAtCalibrate = "PolyGroup_ColorSensor_PolyCategory_ReflectedLight@Calibrate";

			public const string PolyGroupCommentBlock = "PolyGroup_CommentBlock";

			/// <summary>
			/// Six comparison modes: Equal, GreaterOrEqual, GreaterThan, LessOrEqual, LessThan and
			/// NotEqual. These use "Or" where the Identification_ComparisonType names use no
			/// joining word (GreaterEqual), so the two sets cannot be converted into each other by
			/// swapping prefixes alone.
			/// </summary>
			public const string PolyGroupCompare = "PolyGroup_Compare";

			public const string PolyGroupCompareModeEqual = "PolyGroup_Compare_Mode_Equal";

			public const string PolyGroupCompareModeGreaterOrEqual = "PolyGroup_Compare_Mode_GreaterOrEqual";

			public const string PolyGroupCompareModeGreaterThan = "PolyGroup_Compare_Mode_GreaterThan";

			public const string PolyGroupCompareModeLessOrEqual = "PolyGroup_Compare_Mode_LessOrEqual";

			public const string PolyGroupCompareModeLessThan = "PolyGroup_Compare_Mode_LessThan";

			public const string PolyGroupCompareModeNotEqual = "PolyGroup_Compare_Mode_NotEqual";

			/// <summary>
			/// Besides the three named modes (BooleanArray, NumericArray, Text),
			/// PolyGroupConstantMode is the bare "PolyGroup_Constant_Mode", a prefix of every
			/// Constant mode name. Appending "_Text" to it gives PolyGroupConstantModeText.
			/// </summary>
			public const string PolyGroupConstant = "PolyGroup_Constant";

			public const string PolyGroupConstantModeBooleanArray = "PolyGroup_Constant_Mode_BooleanArray";

			public const string PolyGroupConstantMode = "PolyGroup_Constant_Mode";

			public const string PolyGroupConstantModeNumericArray = "PolyGroup_Constant_Mode_NumericArray";

			public const string PolyGroupConstantModeText = "PolyGroup_Constant_Mode_Text";

			/// <summary>
			/// Datalogging has five modes: OnForTimeMinute, OnForTimeSeconds, On, SingleMeasurement
			/// and Stop. "PolyGroup_Datalogging_Mode_On" is a prefix of both OnForTime modes. The
			/// PolyCategory name has a second version with "_Mouseover" appended, which makes it a
			/// prefix of that version too.
			/// </summary>
			public const string PolyGroupDatalogging = "PolyGroup_Datalogging";

			public const string PolyGroupDataloggingModeOnForTimeMinute = "PolyGroup_Datalogging_Mode_OnForTimeMinute";

			public const string PolyGroupDataloggingModeOnForTimeSeconds = "PolyGroup_Datalogging_Mode_OnForTimeSeconds";

			public const string PolyGroupDataloggingModeOn = "PolyGroup_Datalogging_Mode_On";

			public const string PolyGroupDataloggingModeSingleMeasurement = "PolyGroup_Datalogging_Mode_SingleMeasurement";

			public const string PolyGroupDataloggingModeStop = "PolyGroup_Datalogging_Mode_Stop";

			public const string PolyGroupDataloggingPolyCategoryOnForTime = "PolyGroup_Datalogging_PolyCategory_OnForTime";

			public const string PolyGroupDataloggingPolyCategoryOnForTimeMouseover = "PolyGroup_Datalogging_PolyCategory_OnForTime_Mouseover";

			/// <summary>
			/// Seven named display modes (Circle, Clear, File, Line, Point, Rectangle, StringGrid)
			/// plus the bare "PolyGroup_Display_Mode". The Shapes and Text PolyCategory names
			/// follow below.
			/// </summary>
			public const string PolyGroupDisplay = "PolyGroup_Display";

			public const string PolyGroupDisplayModeCircle = "PolyGroup_Display_Mode_Circle";

			public const string PolyGroupDisplayModeClear = "PolyGroup_Display_Mode_Clear";

			public const string PolyGroupDisplayModeFile = "PolyGroup_Display_Mode_File";

			public const string PolyGroupDisplayModeLine = "PolyGroup_Display_Mode_Line";

			public const string PolyGroupDisplayModePoint = "PolyGroup_Display_Mode_Point";

			public const string PolyGroupDisplayModeRectangle = "PolyGroup_Display_Mode_Rectangle";

			public const string PolyGroupDisplayModeStringGrid = "PolyGroup_Display_Mode_StringGrid";

			public const string PolyGroupDisplayMode = "PolyGroup_Display_Mode";

			public const string PolyGroupDisplayPolyCategoryShapes = "PolyGroup_Display_PolyCategory_Shapes";

			public const string PolyGroupDisplayPolyCategoryText = "PolyGroup_Display_PolyCategory_Text";

			/// <summary>
			/// The energy meter has seven Change modes, seven Compare modes and eight Measure
			/// modes. Their wording differs between groups: ChangeInWatt against MeasureInWatts,
			/// ChangeJoule against CompareOutJoule. A name cannot reliably be built by swapping
			/// only the verb, so each must be taken from its own constant.
			/// </summary>
			public const string PolyGroupEnergyMeterCategory = "PolyGroup_EnergyMeter_Category";

			public const string PolyGroupEnergyMeter = "PolyGroup_EnergyMeter";

			public const string PolyGroupEnergyMeterModeChangeInCurrent = "PolyGroup_EnergyMeter_Mode_ChangeInCurrent";

			public const string PolyGroupEnergyMeterModeChangeInVoltage = "PolyGroup_EnergyMeter_Mode_ChangeInVoltage";

			public const string PolyGroupEnergyMeterModeChangeInWatt = "PolyGroup_EnergyMeter_Mode_ChangeInWatt";

			public const string PolyGroupEnergyMeterModeChangeJoule = "PolyGroup_EnergyMeter_Mode_ChangeJoule";

			public const string PolyGroupEnergyMeterModeChangeOutCurrent = "PolyGroup_EnergyMeter_Mode_ChangeOutCurrent";

			public const string PolyGroupEnergyMeterModeChangeOutVoltage = "PolyGroup_EnergyMeter_Mode_ChangeOutVoltage";

			public const string PolyGroupEnergyMeterModeChangeOutWatt = "PolyGroup_EnergyMeter_Mode_ChangeOutWatt";

			public const string PolyGroupEnergyMeterModeCompareInCurrent = "PolyGroup_EnergyMeter_Mode_CompareInCurrent";

			public const string PolyGroupEnergyMeterModeCompareInVoltage = "PolyGroup_EnergyMeter_Mode_CompareInVoltage";

			public const string PolyGroupEnergyMeterModeCompareInWatt = "PolyGroup_EnergyMeter_Mode_CompareInWatt";

			public const string PolyGroupEnergyMeterModeCompareOutCurrent = "PolyGroup_EnergyMeter_Mode_CompareOutCurrent";

			public const string PolyGroupEnergyMeterModeCompareOutJoule = "PolyGroup_EnergyMeter_Mode_CompareOutJoule";

			public const string PolyGroupEnergyMeterModeCompareOutVoltage = "PolyGroup_EnergyMeter_Mode_CompareOutVoltage";

			public const string PolyGroupEnergyMeterModeCompareOutWatt = "PolyGroup_EnergyMeter_Mode_CompareOutWatt";

			public const string PolyGroupEnergyMeterModeMeasureInCurrent = "PolyGroup_EnergyMeter_Mode_MeasureInCurrent";

			public const string PolyGroupEnergyMeterModeMeasureInVoltage = "PolyGroup_EnergyMeter_Mode_MeasureInVoltage";

			public const string PolyGroupEnergyMeterModeMeasureInWatts = "PolyGroup_EnergyMeter_Mode_MeasureInWatts";

			public const string PolyGroupEnergyMeterModeMeasureJoule = "PolyGroup_EnergyMeter_Mode_MeasureJoule";

			public const string PolyGroupEnergyMeterModeMeasureOutCurrent = "PolyGroup_EnergyMeter_Mode_MeasureOutCurrent";

			/// <summary>
			/// MeasureOutVolt and MeasureOutVoltage are two distinct values.
			/// "PolyGroup_EnergyMeter_Mode_MeasureOutVolt" is a prefix of the other, so prefix
			/// matching on the shorter one also hits the longer.
			/// </summary>
			public const string PolyGroupEnergyMeterModeMeasureOutVolt = "PolyGroup_EnergyMeter_Mode_MeasureOutVolt";

			public const string PolyGroupEnergyMeterModeMeasureOutVoltage = "PolyGroup_EnergyMeter_Mode_MeasureOutVoltage";

			public const string PolyGroupEnergyMeterModeMeasureOutWatts = "PolyGroup_EnergyMeter_Mode_MeasureOutWatts";

			/// <summary>
			/// FileAccess has Close, Delete and Text modes, a bare "_Mode" name and a bare
			/// "_PolyCategory" name with no word after it.
			/// </summary>
			public const string PolyGroupFileAccess = "PolyGroup_FileAccess";

			public const string PolyGroupFileAccessModeClose = "PolyGroup_FileAccess_Mode_Close";

			public const string PolyGroupFileAccessModeDelete = "PolyGroup_FileAccess_Mode_Delete";

			public const string PolyGroupFileAccessMode = "PolyGroup_FileAccess_Mode";

			public const string PolyGroupFileAccessModeText = "PolyGroup_FileAccess_Mode_Text";

			public const string PolyGroupFileAccessPolyCategory = "PolyGroup_FileAccess_PolyCategory";

			/// <summary>
			/// Eight gyro modes: ChangeAngle, ChangeRate, CompareAngle, CompareRate,
			/// MeasureAngleAndRate, MeasureAngle, MeasureRate and Reset.
			/// "PolyGroup_Gyro_Mode_MeasureAngle" is a prefix of "…MeasureAngleAndRate".
			/// </summary>
			public const string PolyGroupGyroCategory = "PolyGroup_Gyro_Category";

			public const string PolyGroupGyro = "PolyGroup_Gyro";

			public const string PolyGroupGyroModeChangeAngle = "PolyGroup_Gyro_Mode_ChangeAngle";

			public const string PolyGroupGyroModeChangeRate = "PolyGroup_Gyro_Mode_ChangeRate";

			public const string PolyGroupGyroModeCompareAngle = "PolyGroup_Gyro_Mode_CompareAngle";

			public const string PolyGroupGyroModeCompareRate = "PolyGroup_Gyro_Mode_CompareRate";

			public const string PolyGroupGyroModeMeasureAngleAndRate = "PolyGroup_Gyro_Mode_MeasureAngleAndRate";

			public const string PolyGroupGyroModeMeasureAngle = "PolyGroup_Gyro_Mode_MeasureAngle";

			public const string PolyGroupGyroModeMeasureRate = "PolyGroup_Gyro_Mode_MeasureRate";

			public const string PolyGroupGyroModeReset = "PolyGroup_Gyro_Mode_Reset";

			/// <summary>
			/// Each manual input or output name here ends in Blank. The matching NoSensor names for
			/// the same two blocks appear further down, after the BlockInterface names, rather than
			/// next to these.
			/// </summary>
			public const string PolyGroupHWPageManualInputModeBlank = "PolyGroup_HWPageManualInput_Mode_Blank";

			public const string PolyGroupHWPageManualOutputModeBlank = "PolyGroup_HWPageManualOutput_Mode_Blank";

			/// <summary>
			/// Thirteen infrared modes share the "PolyGroup_InfraredSensor_Mode_" stem.
			/// MeasureBeaconSeeker is a prefix of the two MeasureBeaconSeekerDatalogging names, so
			/// those three need exact comparison to be told apart.
			/// </summary>
			public const string PolyGroupInfraredSensorCategory = "PolyGroup_InfraredSensor_Category";

			public const string PolyGroupInfraredSensor = "PolyGroup_InfraredSensor";

			public const string PolyGroupInfraredSensorModeChangeBeaconProximity = "PolyGroup_InfraredSensor_Mode_ChangeBeaconProximity";

			public const string PolyGroupInfraredSensorModeChangeHeading = "PolyGroup_InfraredSensor_Mode_ChangeHeading";

			public const string PolyGroupInfraredSensorModeChangeProximity = "PolyGroup_InfraredSensor_Mode_ChangeProximity";

			public const string PolyGroupInfraredSensorModeChangeRemote = "PolyGroup_InfraredSensor_Mode_ChangeRemote";

			public const string PolyGroupInfraredSensorModeCompareBeaconSeekerHeading = "PolyGroup_InfraredSensor_Mode_CompareBeaconSeekerHeading";

			public const string PolyGroupInfraredSensorModeCompareBeaconSeekerProximity = "PolyGroup_InfraredSensor_Mode_CompareBeaconSeekerProximity";

			public const string PolyGroupInfraredSensorModeCompareProximity = "PolyGroup_InfraredSensor_Mode_CompareProximity";

			public const string PolyGroupInfraredSensorModeCompareRemote = "PolyGroup_InfraredSensor_Mode_CompareRemote";

			public const string PolyGroupInfraredSensorModeMeasureBeaconRemote = "PolyGroup_InfraredSensor_Mode_MeasureBeaconRemote";

			public const string PolyGroupInfraredSensorModeMeasureBeaconSeekerDataloggingHeading = "PolyGroup_InfraredSensor_Mode_MeasureBeaconSeekerDataloggingHeading";

			public const string PolyGroupInfraredSensorModeMeasureBeaconSeekerDataloggingProximity = "PolyGroup_InfraredSensor_Mode_MeasureBeaconSeekerDataloggingProximity";

			public const string PolyGroupInfraredSensorModeMeasureBeaconSeeker = "PolyGroup_InfraredSensor_Mode_MeasureBeaconSeeker";

			public const string PolyGroupInfraredSensorModeMeasureProximity = "PolyGroup_InfraredSensor_Mode_MeasureProximity";

			/// <summary>
			/// Interrupt, InvertMotor and KeepAlive each pair a base name with a single mode whose
			/// word repeats the block word, for example "PolyGroup_Interrupt" + "_Mode_" +
			/// "Interrupt".
			/// </summary>
			public const string PolyGroupInterrupt = "PolyGroup_Interrupt";

			public const string PolyGroupInterruptModeInterrupt = "PolyGroup_Interrupt_Mode_Interrupt";

			public const string PolyGroupInvertMotor = "PolyGroup_InvertMotor";

			public const string PolyGroupInvertMotorModeInvert = "PolyGroup_InvertMotor_Mode_Invert";

			public const string PolyGroupKeepAlive = "PolyGroup_KeepAlive";

			public const string PolyGroupKeepAliveModeKeepAlive = "PolyGroup_KeepAlive_Mode_KeepAlive";

			/// <summary>
			/// The LED block has a "_Help" name besides its three modes (Off, On, Reset). The Help
			/// name is not a mode and does not contain "_Mode_".
			/// </summary>
			public const string PolyGroupLED = "PolyGroup_LED";

			public const string PolyGroupLEDHelp = "PolyGroup_LED_Help";

			public const string PolyGroupLEDModeOff = "PolyGroup_LED_Mode_Off";

			public const string PolyGroupLEDModeOn = "PolyGroup_LED_Mode_On";

			public const string PolyGroupLEDModeReset = "PolyGroup_LED_Mode_Reset";

			/// <summary>
			/// LoopCondition has the bare "_Mode" name and three endings: Count, Time and
			/// Unlimited.
			/// </summary>
			public const string PolyGroupLoopCondition = "PolyGroup_LoopCondition";

			public const string PolyGroupLoopConditionMode = "PolyGroup_LoopCondition_Mode";

			public const string PolyGroupLoopConditionModeCount = "PolyGroup_LoopCondition_Mode_Count";

			public const string PolyGroupLoopConditionModeTime = "PolyGroup_LoopCondition_Mode_Time";

			public const string PolyGroupLoopConditionModeUnlimited = "PolyGroup_LoopCondition_Mode_Unlimited";

			/// <summary>
			/// Eight math modes: AbsoluteValue, Add, Advanced, Divide, Exponent, Multiply,
			/// SquareRoot and Subtract.
			/// </summary>
			public const string PolyGroupMath = "PolyGroup_Math";

			public const string PolyGroupMathModeAbsoluteValue = "PolyGroup_Math_Mode_AbsoluteValue";

			public const string PolyGroupMathModeAdd = "PolyGroup_Math_Mode_Add";

			public const string PolyGroupMathModeAdvanced = "PolyGroup_Math_Mode_Advanced";

			public const string PolyGroupMathModeDivide = "PolyGroup_Math_Mode_Divide";

			public const string PolyGroupMathModeExponent = "PolyGroup_Math_Mode_Exponent";

			public const string PolyGroupMathModeMultiply = "PolyGroup_Math_Mode_Multiply";

			public const string PolyGroupMathModeSquareRoot = "PolyGroup_Math_Mode_SquareRoot";

			public const string PolyGroupMathModeSubtract = "PolyGroup_Math_Mode_Subtract";

			/// <summary>
			/// MediumMotor and Motor (below) use the same nine mode words: Advanced, Degrees,
			/// MeasureCurrentSpeed, MeasureDegrees, MeasureRotation, Rotations, Stop, Time and
			/// Unlimited. Only Motor also has a "_Help" name. "PolyGroup_Motor" is not a prefix of
			/// "PolyGroup_MediumMotor", so the two sets do not overlap under StartsWith.
			/// </summary>
			public const string PolyGroupMediumMotorCategory = "PolyGroup_MediumMotor_Category";

			public const string PolyGroupMediumMotor = "PolyGroup_MediumMotor";

			public const string PolyGroupMediumMotorModeAdvanced = "PolyGroup_MediumMotor_Mode_Advanced";

			public const string PolyGroupMediumMotorModeDegrees = "PolyGroup_MediumMotor_Mode_Degrees";

			public const string PolyGroupMediumMotorModeMeasureCurrentSpeed = "PolyGroup_MediumMotor_Mode_MeasureCurrentSpeed";

			public const string PolyGroupMediumMotorModeMeasureDegrees = "PolyGroup_MediumMotor_Mode_MeasureDegrees";

			public const string PolyGroupMediumMotorModeMeasureRotation = "PolyGroup_MediumMotor_Mode_MeasureRotation";

			public const string PolyGroupMediumMotorModeRotations = "PolyGroup_MediumMotor_Mode_Rotations";

			public const string PolyGroupMediumMotorModeStop = "PolyGroup_MediumMotor_Mode_Stop";

			public const string PolyGroupMediumMotorModeTime = "PolyGroup_MediumMotor_Mode_Time";

			public const string PolyGroupMediumMotorModeUnlimited = "PolyGroup_MediumMotor_Mode_Unlimited";

			/// <summary>
			/// Messaging has six Change modes (Boolean, Numeric or Text, each with Update or Value)
			/// and three each of Compare, Receive and Send. The bare "…_Mode_Send" at the end is a
			/// prefix of all three typed Send names.
			/// </summary>
			public const string PolyGroupMessagingCategory = "PolyGroup_Messaging_Category";

			public const string PolyGroupMessaging = "PolyGroup_Messaging";

			public const string PolyGroupMessagingModeChangeBooleanUpdate = "PolyGroup_Messaging_Mode_ChangeBooleanUpdate";

			public const string PolyGroupMessagingModeChangeBooleanValue = "PolyGroup_Messaging_Mode_ChangeBooleanValue";

			public const string PolyGroupMessagingModeChangeNumericUpdate = "PolyGroup_Messaging_Mode_ChangeNumericUpdate";

			public const string PolyGroupMessagingModeChangeNumericValue = "PolyGroup_Messaging_Mode_ChangeNumericValue";

			public const string PolyGroupMessagingModeChangeTextUpdate = "PolyGroup_Messaging_Mode_ChangeTextUpdate";

			public const string PolyGroupMessagingModeChangeTextValue = "PolyGroup_Messaging_Mode_ChangeTextValue";

			public const string PolyGroupMessagingModeCompareBoolean = "PolyGroup_Messaging_Mode_CompareBoolean";

			public const string PolyGroupMessagingModeCompareNumeric = "PolyGroup_Messaging_Mode_CompareNumeric";

			public const string PolyGroupMessagingModeCompareText = "PolyGroup_Messaging_Mode_CompareText";

			public const string PolyGroupMessagingModeReceiveBoolean = "PolyGroup_Messaging_Mode_ReceiveBoolean";

			public const string PolyGroupMessagingModeReceiveNumeric = "PolyGroup_Messaging_Mode_ReceiveNumeric";

			public const string PolyGroupMessagingModeReceiveText = "PolyGroup_Messaging_Mode_ReceiveText";

			public const string PolyGroupMessagingModeSendBoolean = "PolyGroup_Messaging_Mode_SendBoolean";

			public const string PolyGroupMessagingModeSendNumeric = "PolyGroup_Messaging_Mode_SendNumeric";

			public const string PolyGroupMessagingModeSendText = "PolyGroup_Messaging_Mode_SendText";

			public const string PolyGroupMessagingModeSend = "PolyGroup_Messaging_Mode_Send";

			/// <summary>
			/// The two PolyCategory names split messaging into Receive and Send. The Change and
			/// Compare modes have no PolyCategory name of their own.
			/// </summary>
			public const string PolyGroupMessagingPolyCategoryReceive = "PolyGroup_Messaging_PolyCategory_Receive";

			public const string PolyGroupMessagingPolyCategorySend = "PolyGroup_Messaging_PolyCategory_Send";

			public const string PolyGroupMotorCategory = "PolyGroup_Motor_Category";

			public const string PolyGroupMotor = "PolyGroup_Motor";

			public const string PolyGroupMotorHelp = "PolyGroup_Motor_Help";

			public const string PolyGroupMotorModeAdvanced = "PolyGroup_Motor_Mode_Advanced";

			public const string PolyGroupMotorModeDegrees = "PolyGroup_Motor_Mode_Degrees";

			public const string PolyGroupMotorModeMeasureCurrentSpeed = "PolyGroup_Motor_Mode_MeasureCurrentSpeed";

			public const string PolyGroupMotorModeMeasureDegrees = "PolyGroup_Motor_Mode_MeasureDegrees";

			public const string PolyGroupMotorModeMeasureRotation = "PolyGroup_Motor_Mode_MeasureRotation";

			public const string PolyGroupMotorModeRotations = "PolyGroup_Motor_Mode_Rotations";

			public const string PolyGroupMotorModeStop = "PolyGroup_Motor_Mode_Stop";

			public const string PolyGroupMotorModeTime = "PolyGroup_Motor_Mode_Time";

			public const string PolyGroupMotorModeUnlimited = "PolyGroup_Motor_Mode_Unlimited";

			/// <summary>
			/// MoveTank and Move each have a base name, a Help name and six modes: Advanced,
			/// Degrees, Rotations, Stop, Time and Unlimited.
			/// </summary>
			public const string PolyGroupMoveTank = "PolyGroup_MoveTank";

			public const string PolyGroupMoveTankHelp = "PolyGroup_MoveTank_Help";

			public const string PolyGroupMoveTankModeAdvanced = "PolyGroup_MoveTank_Mode_Advanced";

			public const string PolyGroupMoveTankModeDegrees = "PolyGroup_MoveTank_Mode_Degrees";

			public const string PolyGroupMoveTankModeRotations = "PolyGroup_MoveTank_Mode_Rotations";

			public const string PolyGroupMoveTankModeStop = "PolyGroup_MoveTank_Mode_Stop";

			public const string PolyGroupMoveTankModeTime = "PolyGroup_MoveTank_Mode_Time";

			public const string PolyGroupMoveTankModeUnlimited = "PolyGroup_MoveTank_Mode_Unlimited";

			/// <summary>
			/// "PolyGroup_Move" is a prefix of every MoveTank value above. A StartsWith test
			/// against this base name therefore matches both blocks, and only exact or
			/// longer-prefix comparison keeps Move apart.
			/// </summary>
			public const string PolyGroupMove = "PolyGroup_Move";

			public const string PolyGroupMoveHelp = "PolyGroup_Move_Help";

			public const string PolyGroupMoveModeAdvanced = "PolyGroup_Move_Mode_Advanced";

			public const string PolyGroupMoveModeDegrees = "PolyGroup_Move_Mode_Degrees";

			public const string PolyGroupMoveModeRotations = "PolyGroup_Move_Mode_Rotations";

			public const string PolyGroupMoveModeStop = "PolyGroup_Move_Mode_Stop";

			public const string PolyGroupMoveModeTime = "PolyGroup_Move_Mode_Time";

			public const string PolyGroupMoveModeUnlimited = "PolyGroup_Move_Mode_Unlimited";

			/// <summary>
			/// Random has only its base name and the bare "_Mode" name. Range has Inside and
			/// Outside. RawSensorValue has the single mode Raw.
			/// </summary>
			public const string PolyGroupRandom = "PolyGroup_Random";

			public const string PolyGroupRandomMode = "PolyGroup_Random_Mode";

			public const string PolyGroupRange = "PolyGroup_Range";

			public const string PolyGroupRangeModeInside = "PolyGroup_Range_Mode_Inside";

			public const string PolyGroupRangeModeOutside = "PolyGroup_Range_Mode_Outside";

			public const string PolyGroupRawSensorValue = "PolyGroup_RawSensorValue";

			public const string PolyGroupRawSensorValueModeRaw = "PolyGroup_RawSensorValue_Mode_Raw";

			/// <summary>
			/// Ten rotation-sensor modes: three Change, three Compare, three Measure and Reset. The
			/// Compare and Measure speed modes say CurrentSpeed, while the Change mode says only
			/// Speed.
			/// </summary>
			public const string PolyGroupRotationSensorCategory = "PolyGroup_RotationSensor_Category";

			public const string PolyGroupRotationSensor = "PolyGroup_RotationSensor";

			public const string PolyGroupRotationSensorModeChangeDegrees = "PolyGroup_RotationSensor_Mode_ChangeDegrees";

			public const string PolyGroupRotationSensorModeChangeRotation = "PolyGroup_RotationSensor_Mode_ChangeRotation";

			public const string PolyGroupRotationSensorModeChangeSpeed = "PolyGroup_RotationSensor_Mode_ChangeSpeed";

			public const string PolyGroupRotationSensorModeCompareCurrentSpeed = "PolyGroup_RotationSensor_Mode_CompareCurrentSpeed";

			public const string PolyGroupRotationSensorModeCompareDegrees = "PolyGroup_RotationSensor_Mode_CompareDegrees";

			public const string PolyGroupRotationSensorModeCompareRotation = "PolyGroup_RotationSensor_Mode_CompareRotation";

			public const string PolyGroupRotationSensorModeMeasureCurrentSpeed = "PolyGroup_RotationSensor_Mode_MeasureCurrentSpeed";

			public const string PolyGroupRotationSensorModeMeasureDegrees = "PolyGroup_RotationSensor_Mode_MeasureDegrees";

			public const string PolyGroupRotationSensorModeMeasureRotation = "PolyGroup_RotationSensor_Mode_MeasureRotation";

			public const string PolyGroupRotationSensorModeReset = "PolyGroup_RotationSensor_Mode_Reset";

			/// <summary>
			/// Round has the bare "_Mode" name and two endings, Nearest and Truncate.
			/// </summary>
			public const string PolyGroupRound = "PolyGroup_Round";

			public const string PolyGroupRoundMode = "PolyGroup_Round_Mode";

			public const string PolyGroupRoundModeNearest = "PolyGroup_Round_Mode_Nearest";

			public const string PolyGroupRoundModeTruncate = "PolyGroup_Round_Mode_Truncate";

			/// <summary>
			/// The sound-sensor mode words mix letter case: ChangeDb and ChangeDba, ComparedB and
			/// ComparedbA, MeasuredB and MeasuredBa. The strings differ in case, so a lookup must
			/// use each exact value. The PolyCategory name at the end again uses "@" inside a
			/// segment.
			/// </summary>
			public const string PolyGroupSoundSensorCategory = "PolyGroup_SoundSensor_Category";

			public const string PolyGroupSoundSensor = "PolyGroup_SoundSensor";

			public const string PolyGroupSoundSensorModeCalibrateMaxSound = "PolyGroup_SoundSensor_Mode_CalibrateMaxSound";

			public const string PolyGroupSoundSensorModeCalibrateMinSound = "PolyGroup_SoundSensor_Mode_CalibrateMinSound";

			public const string PolyGroupSoundSensorModeCalibrateResetSound = "PolyGroup_SoundSensor_Mode_CalibrateResetSound";

			public const string PolyGroupSoundSensorModeChangeDb = "PolyGroup_SoundSensor_Mode_ChangeDb";

			public const string PolyGroupSoundSensorModeChangeDba = "PolyGroup_SoundSensor_Mode_ChangeDba";

			public const string PolyGroupSoundSensorModeComparedB = "PolyGroup_SoundSensor_Mode_ComparedB";

			public const string PolyGroupSoundSensorModeComparedbA = "PolyGroup_SoundSensor_Mode_ComparedbA";

			public const string PolyGroupSoundSensorModeMeasuredB = "PolyGroup_SoundSensor_Mode_MeasuredB";

			public const string PolyGroupSoundSensorModeMeasuredBa = "PolyGroup_SoundSensor_Mode_MeasuredBa";

			public const string PolyGroupSoundSensorPolyCategoryCalibrate = "PolyGroup_SoundSensor_PolyCategory_Calibrate";

			public const string PolyGroupSoundSensorPolyCategorydBAtCalibrate = "PolyGroup_SoundSensor_PolyCategory_dB@Calibrate";

			/// <summary>
			/// "PolyGroup_Sound" is a prefix of every SoundSensor value above, so StartsWith on
			/// this base name also matches the sensor names. Sound's own names are Help and the
			/// modes File, Note, Record, Stop and Tone.
			/// </summary>
			public const string PolyGroupSound = "PolyGroup_Sound";

			public const string PolyGroupSoundHelp = "PolyGroup_Sound_Help";

			public const string PolyGroupSoundModeFile = "PolyGroup_Sound_Mode_File";

			public const string PolyGroupSoundModeNote = "PolyGroup_Sound_Mode_Note";

			public const string PolyGroupSoundModeRecord = "PolyGroup_Sound_Mode_Record";

			public const string PolyGroupSoundModeStop = "PolyGroup_Sound_Mode_Stop";

			public const string PolyGroupSoundModeTone = "PolyGroup_Sound_Mode_Tone";

			/// <summary>
			/// Both names are a base name only, with no modes.
			/// </summary>
			public const string PolyGroupStartBlock = "PolyGroup_StartBlock";

			public const string PolyGroupStopBlock = "PolyGroup_StopBlock";

			/// <summary>
			/// Besides the Celsius and Fahrenheit Change, Compare and Measure modes,
			/// ChangeFahrenheit also appears with a lowercase f, and one compare name carries an
			/// extra "_PolyDiagram" segment after the mode word. Code splitting these names on
			/// underscores gets one more segment for that name.
			/// </summary>
			public const string PolyGroupTemperatureSensorCategory = "PolyGroup_TemperatureSensor_Category";

			public const string PolyGroupTemperatureSensor = "PolyGroup_TemperatureSensor";

			public const string PolyGroupTemperatureSensorModeChangeCelsius = "PolyGroup_TemperatureSensor_Mode_ChangeCelsius";

			public const string PolyGroupTemperatureSensorModeChangeFahrenheit = "PolyGroup_TemperatureSensor_Mode_ChangeFahrenheit";

			public const string PolyGroupTemperatureSensorModeChangefahrenheit = "PolyGroup_TemperatureSensor_Mode_Changefahrenheit";

			public const string PolyGroupTemperatureSensorModeCompareCelsius = "PolyGroup_TemperatureSensor_Mode_CompareCelsius";

			public const string PolyGroupTemperatureSensorModeCompareFahrenheit = "PolyGroup_TemperatureSensor_Mode_CompareFahrenheit";

			public const string PolyGroupTemperatureSensorModeFahrenhetComparePolyDiagram = "PolyGroup_TemperatureSensor_Mode_FahrenhetCompare_PolyDiagram";

			public const string PolyGroupTemperatureSensorModeMeasureCelsius = "PolyGroup_TemperatureSensor_Mode_MeasureCelsius";

			public const string PolyGroupTemperatureSensorModeMeasureFahrenheit = "PolyGroup_TemperatureSensor_Mode_MeasureFahrenheit";

			/// <summary>
			/// The Text block has a single mode, Merge.
			/// </summary>
			public const string PolyGroupText = "PolyGroup_Text";

			public const string PolyGroupTextModeMerge = "PolyGroup_Text_Mode_Merge";

			/// <summary>
			/// "PolyGroup_Timer" is a prefix of "PolyGroup_TimerSensor", so a StartsWith test on
			/// the Timer base name also matches the sensor. Timer's own modes are ChangeTime,
			/// CompareTime, MeasureTime and Reset.
			/// </summary>
			public const string PolyGroupTimerSensor = "PolyGroup_TimerSensor";

			public const string PolyGroupTimerCategory = "PolyGroup_Timer_Category";

			public const string PolyGroupTimer = "PolyGroup_Timer";

			public const string PolyGroupTimerModeChangeTime = "PolyGroup_Timer_Mode_ChangeTime";

			public const string PolyGroupTimerModeCompareTime = "PolyGroup_Timer_Mode_CompareTime";

			public const string PolyGroupTimerModeMeasureTime = "PolyGroup_Timer_Mode_MeasureTime";

			public const string PolyGroupTimerModeReset = "PolyGroup_Timer_Mode_Reset";

			/// <summary>
			/// The touch sensor has three modes: ChangeState, Compare and Measure.
			/// </summary>
			public const string PolyGroupTouchSensorCategory = "PolyGroup_TouchSensor_Category";

			public const string PolyGroupTouchSensor = "PolyGroup_TouchSensor";

			public const string PolyGroupTouchSensorModeChangeState = "PolyGroup_TouchSensor_Mode_ChangeState";

			public const string PolyGroupTouchSensorModeCompare = "PolyGroup_TouchSensor_Mode_Compare";

			public const string PolyGroupTouchSensorModeMeasure = "PolyGroup_TouchSensor_Mode_Measure";

			/// <summary>
			/// Eleven ultrasonic modes. Centimeters and Inches appear both on their own and inside
			/// CompareCentimeters, MeasureInches and similar names. The Change modes use the
			/// shorter "Cm" and "Inch", so the unit word is not the same in every group.
			/// </summary>
			public const string PolyGroupUltrasonicSensorCategory = "PolyGroup_UltrasonicSensor_Category";

			public const string PolyGroupUltrasonicSensor = "PolyGroup_UltrasonicSensor";

			public const string PolyGroupUltrasonicSensorModeCentimeters = "PolyGroup_UltrasonicSensor_Mode_Centimeters";

			public const string PolyGroupUltrasonicSensorModeChangeDistanceCm = "PolyGroup_UltrasonicSensor_Mode_ChangeDistanceCm";

			public const string PolyGroupUltrasonicSensorModeChangeDistanceInch = "PolyGroup_UltrasonicSensor_Mode_ChangeDistanceInch";

			public const string PolyGroupUltrasonicSensorModeChangeListen = "PolyGroup_UltrasonicSensor_Mode_ChangeListen";

			public const string PolyGroupUltrasonicSensorModeCompareCentimeters = "PolyGroup_UltrasonicSensor_Mode_CompareCentimeters";

			public const string PolyGroupUltrasonicSensorModeCompareInches = "PolyGroup_UltrasonicSensor_Mode_CompareInches";

			public const string PolyGroupUltrasonicSensorModeComparePresence = "PolyGroup_UltrasonicSensor_Mode_ComparePresence";

			public const string PolyGroupUltrasonicSensorModeInches = "PolyGroup_UltrasonicSensor_Mode_Inches";

			public const string PolyGroupUltrasonicSensorModeMeasureCentimeters = "PolyGroup_UltrasonicSensor_Mode_MeasureCentimeters";

			public const string PolyGroupUltrasonicSensorModeMeasureInches = "PolyGroup_UltrasonicSensor_Mode_MeasureInches";

			public const string PolyGroupUltrasonicSensorModeMeasurePresence = "PolyGroup_UltrasonicSensor_Mode_MeasurePresence";

			public const string PolyGroupUltrasonicSensorPolyCategoryAdvanced = "PolyGroup_UltrasonicSensor_PolyCategory_Advanced";

			/// <summary>
			/// This mode value begins "PolyGroup_" with an upper-case G, while the three
			/// UnregulatedMotor names after the Wait block begin "Polygroup_". A case-sensitive
			/// StartsWith("PolyGroup_") matches this one but not those three.
			/// </summary>
			public const string PolyGroupUnregulatedMotorModeUnregulatedMotor = "PolyGroup_UnregulatedMotor_Mode_UnregulatedMotor";

			/// <summary>
			/// The Variable block has five Read and five Write modes over BooleanArray, Boolean,
			/// NumericArray, Numeric and Text, plus a bare PolyCategory name. "…ReadBoolean" is a
			/// prefix of "…ReadBooleanArray", and likewise for Numeric and for the Write forms.
			/// </summary>
			public const string PolyGroupVariable = "PolyGroup_Variable";

			public const string PolyGroupVariableModeReadBooleanArray = "PolyGroup_Variable_Mode_ReadBooleanArray";

			public const string PolyGroupVariableModeReadBoolean = "PolyGroup_Variable_Mode_ReadBoolean";

			public const string PolyGroupVariableModeReadNumericArray = "PolyGroup_Variable_Mode_ReadNumericArray";

			public const string PolyGroupVariableModeReadNumeric = "PolyGroup_Variable_Mode_ReadNumeric";

			public const string PolyGroupVariableModeReadText = "PolyGroup_Variable_Mode_ReadText";

			public const string PolyGroupVariableModeWriteBooleanArray = "PolyGroup_Variable_Mode_WriteBooleanArray";

			public const string PolyGroupVariableModeWriteBoolean = "PolyGroup_Variable_Mode_WriteBoolean";

			public const string PolyGroupVariableModeWriteNumericArray = "PolyGroup_Variable_Mode_WriteNumericArray";

			public const string PolyGroupVariableModeWriteNumeric = "PolyGroup_Variable_Mode_WriteNumeric";

			public const string PolyGroupVariableModeWriteText = "PolyGroup_Variable_Mode_WriteText";

			public const string PolyGroupVariablePolyCategory = "PolyGroup_Variable_PolyCategory";

			/// <summary>
			/// Wait has only the Timer mode here.
			/// </summary>
			public const string PolyGroupWait = "PolyGroup_Wait";

			public const string PolyGroupWaitModeTimer = "PolyGroup_Wait_Mode_Timer";
			/// <summary>
			/// These three values start with "Polygroup_" (lowercase g). Any code that filters or
			/// parses names by the "PolyGroup_" prefix with case-sensitive comparison skips them.
			/// The palette name adds "_Palette_Mouseover" after the block word.
			/// </summary>
			public const string PolygroupUnregulatedMotor = "Polygroup_UnregulatedMotor";

			public const string PolygroupUnregulatedMotorHelp = "Polygroup_UnregulatedMotor_Help";

			public const string PolygroupUnregulatedMotorPaletteMouseover = "Polygroup_UnregulatedMotor_Palette_Mouseover";

			/// <summary>
			/// Appending a word with an underscore gives the full names, for example "ValueDisplay"
			/// + "_Compare".
			/// </summary>
			public const string ValueDisplay = "ValueDisplay"; 													//ValueDisplay_Default, ValueDisplay_Compare, etc
			
			/// <summary>
			/// The four BlockInterface category names share the form "BlockInterface_" + verb +
			/// "_Category", with the verbs Change, Compare, Measure and Update.
			/// </summary>
			public const string BlockInterfaceChangeCategory = "BlockInterface_Change_Category";

			public const string BlockInterfaceCompareCategory = "BlockInterface_Compare_Category";

			public const string BlockInterfaceMeasureCategory = "BlockInterface_Measure_Category";

			public const string BlockInterfaceUpdateCategory = "BlockInterface_Update_Category";

			/// <summary>
			/// These NoSensor names pair with the Blank names for the same two manual blocks listed
			/// earlier in the class.
			/// </summary>
			public const string PolyGroupHWPageManualInputModeNoSensor = "PolyGroup_HWPageManualInput_Mode_NoSensor";

			public const string PolyGroupHWPageManualOutputModeNoSensor = "PolyGroup_HWPageManualOutput_Mode_NoSensor";

			/// <summary>
			/// Appending Suffix.Down or Suffix.Up gives "PolyGroup_SwitchTabbed_Down" or
			/// "PolyGroup_SwitchTabbed_Up".
			/// </summary>
			public const string PolyGroupSwitchTabbed = "PolyGroup_SwitchTabbed"; 												//PolyGroup_SwitchTabbed_Down, PolyGroup_SwitchTabbed_Up

			/// <summary>
			/// From here on, most values no longer carry a group word. The identifier prefix
			/// (Adorner, Controls, Diagram and so on) groups them in code only and is absent from
			/// the string, so "CornerMoveThumb" is the whole name.
			/// </summary>
			public const string AdornerCornerMoveThumb = "CornerMoveThumb";

			public const string AdornerDownArrow = "DownArrow";

			public const string AdornerEdgeMoveThumb = "EdgeMoveThumb";

			public const string AdornerLeftArrow = "LeftArrow";

			public const string AdornerResetZoom = "ResetZoom";

			public const string AdornerRightArrow = "RightArrow";

			public const string AdornerUpArrow = "UpArrow";

			public const string ControlsBlueBorder = "BlueBorder";

			public const string ControlsBlueClear = "BlueClear";

			public const string ControlsContextHelpIcon = "ContextHelpIcon";

			public const string ControlsGreyBorder = "GreyBorder";

			public const string ControlsGreyClear = "GreyClear";

			/// <summary>
			/// Several controls icons come as a pair whose grey version adds "_Gry" to the same
			/// stem. For example, "Icon_Back" + "_Gry" gives ControlsIconBackGry. Suffix.Grey is
			/// "_Grey" and so does not build these names.
			/// </summary>
			public const string ControlsIconBackGry = "Icon_Back_Gry";

			public const string ControlsIconBack = "Icon_Back";

			public const string ControlsIconKeypadGry = "Icon_Keypad_Gry";

			public const string ControlsIconKeypad = "Icon_Keypad";

			public const string ControlsIconPopupDelete = "Icon_Popup_Delete";

			/// <summary>
			/// "Icon_Popup_Favorite" is a prefix of "Icon_Popup_Favorite_Empty", so the two need
			/// exact comparison to be told apart.
			/// </summary>
			public const string ControlsIconPopupFavorite = "Icon_Popup_Favorite";

			public const string ControlsIconPopupFavoriteEmpty = "Icon_Popup_Favorite_Empty";

			public const string ControlsIconSliderGry = "Icon_Slider_Gry";

			public const string ControlsIconSlider = "Icon_Slider";

			public const string ControlsKeyboardBlk = "Keyboard_Blk";

			public const string ControlsKeyboardWhiteKey = "Keyboard_White_Key";

			/// <summary>
			/// The keypad button has three names: plain, "_Dark" and "_Disabled". The last uses
			/// "Disabled", not Suffix.Disable's "_Disable".
			/// </summary>
			public const string ControlsKeypadButton = "Keypad_Button";

			public const string ControlsKeypadButtonDark = "Keypad_Button_Dark";

			public const string ControlsKeypadButtonDisabled = "Keypad_Button_Disabled";

			public const string ControlsListAdornerMask = "ListAdornerMask";

			/// <summary>
			/// Three page-indicator colors, Blue, Grey and White, are joined to the stem without an
			/// underscore.
			/// </summary>
			public const string ControlsPageIndicatorBlue = "PageIndicatorBlue";

			public const string ControlsPageIndicatorGrey = "PageIndicatorGrey";

			public const string ControlsPageIndicatorWhite = "PageIndicatorWhite";

			public const string ControlsRedBorder = "RedBorder";

			public const string ControlsSliderThumb = "Slider_Thumb";

			public const string ControlsThinBlueBorder = "ThinBlueBorder";

			/// <summary>
			/// AddTab state words (Highlight, Disabled, HighlightDisabled) are appended with no
			/// underscore, unlike the underscored Suffix values. "AddTab" + Suffix.Highlight gives
			/// "AddTab_Highlight", not DiagramAddTabHighlight.
			/// </summary>
			public const string DiagramAddTabDisabled = "AddTabDisabled";

			public const string DiagramAddTabHighlightDisabled = "AddTabHighlightDisabled";

			public const string DiagramAddTabHighlight = "AddTabHighlight";

			public const string DiagramAddTab = "AddTab";

			public const string DiagramBlockBackground = "BlockBackground";

			public const string DiagramBlockDisabledOverlay = "BlockDisabledOverlay";

			public const string DiagramBlockExecutionHighlightingOverlay = "BlockExecutionHighlightingOverlay";

			public const string DiagramBlockGhost = "BlockGhost";

			public const string DiagramBlockPortWarningIcon = "BlockPortWarningIcon";

			/// <summary>
			/// The left and right half outlines both begin with the text of
			/// DiagramBlockSelectionOutline, so that name is a prefix of both halves.
			/// </summary>
			public const string DiagramBlockSelectionOutlineLeftHalf = "BlockSelectionOutlineLeftHalf";

			public const string DiagramBlockSelectionOutlineRightHalf = "BlockSelectionOutlineRightHalf";

			public const string DiagramBlockSelectionOutline = "BlockSelectionOutline";

			public const string DiagramBlockStripedBackground = "BlockStripedBackground";

			/// <summary>
			/// The case-structure frames use the form Upper or Lower + "Frame" + state, with the
			/// states none, Highlight, Disabled and HighlightDisabled, which gives eight names. The
			/// loop frames below use the same scheme.
			/// </summary>
			public const string DiagramCaseStructureLowerFrameDisabled = "CaseStructureLowerFrameDisabled";

			public const string DiagramCaseStructureLowerFrameHighlightDisabled = "CaseStructureLowerFrameHighlightDisabled";

			public const string DiagramCaseStructureLowerFrameHighlight = "CaseStructureLowerFrameHighlight";

			public const string DiagramCaseStructureLowerFrame = "CaseStructureLowerFrame";

			public const string DiagramCaseStructureUpperFrameDisabled = "CaseStructureUpperFrameDisabled";

			public const string DiagramCaseStructureUpperFrameHighlightDisabled = "CaseStructureUpperFrameHighlightDisabled";

			public const string DiagramCaseStructureUpperFrameHighlight = "CaseStructureUpperFrameHighlight";

			public const string DiagramCaseStructureUpperFrame = "CaseStructureUpperFrame";

			/// <summary>
			/// This name spells "Hilight", as the DotStrip names below do. A search for "Highlight"
			/// does not find these, but does find the frame and tab names.
			/// </summary>
			public const string DiagramCommentBackgroundHilight = "Comment_Background_Hilight";

			public const string DiagramComment = "Comment";

			/// <summary>
			/// Eleven execution frames run from 0 to 10 with the number joined directly after
			/// "Hilight". They are listed in string order, so 10 comes between 0 and 1.
			/// </summary>
			public const string DiagramDotStrip = "DotStrip";

			public const string DiagramDotStripExecutionHilight0 = "DotStrip_ExecutionHilight0";

			public const string DiagramDotStripExecutionHilight10 = "DotStrip_ExecutionHilight10";

			public const string DiagramDotStripExecutionHilight1 = "DotStrip_ExecutionHilight1";

			public const string DiagramDotStripExecutionHilight2 = "DotStrip_ExecutionHilight2";

			public const string DiagramDotStripExecutionHilight3 = "DotStrip_ExecutionHilight3";

			public const string DiagramDotStripExecutionHilight4 = "DotStrip_ExecutionHilight4";

			public const string DiagramDotStripExecutionHilight5 = "DotStrip_ExecutionHilight5";

			public const string DiagramDotStripExecutionHilight6 = "DotStrip_ExecutionHilight6";

			public const string DiagramDotStripExecutionHilight7 = "DotStrip_ExecutionHilight7";

			public const string DiagramDotStripExecutionHilight8 = "DotStrip_ExecutionHilight8";

			public const string DiagramDotStripExecutionHilight9 = "DotStrip_ExecutionHilight9";

			public const string DiagramDotStripStartBlock = "DotStrip_StartBlock";

			/// <summary>
			/// Favorite icon states follow the AddTab scheme: no underscore before Disabled,
			/// Highlight or HighlightDisabled.
			/// </summary>
			public const string DiagramIconFavoriteDisabled = "Icon_FavoriteDisabled";

			public const string DiagramIconFavoriteHighlightDisabled = "Icon_FavoriteHighlightDisabled";

			public const string DiagramIconFavoriteHighlight = "Icon_FavoriteHighlight";

			public const string DiagramIconFavorite = "Icon_Favorite";

			public const string DiagramIconRecord = "Icon_Record";

			public const string DiagramLoopLowerFrameDisabled = "LoopLowerFrameDisabled";

			public const string DiagramLoopLowerFrameHighlightDisabled = "LoopLowerFrameHighlightDisabled";

			public const string DiagramLoopLowerFrameHighlight = "LoopLowerFrameHighlight";

			public const string DiagramLoopLowerFrame = "LoopLowerFrame";

			public const string DiagramLoopUpperFrameDisabled = "LoopUpperFrameDisabled";

			public const string DiagramLoopUpperFrameHighlightDisabled = "LoopUpperFrameHighlightDisabled";

			public const string DiagramLoopUpperFrameHighlight = "LoopUpperFrameHighlight";

			public const string DiagramLoopUpperFrame = "LoopUpperFrame";

			public const string DiagramModeBackground = "ModeBackground";

			public const string DiagramModeSimpleBackground = "ModeSimpleBackground";

			public const string DiagramSequenceTerminal = "SequenceTerminal";

			public const string DiagramSmallBackground = "SmallBackground";

			public const string DiagramSpecialTerminalBackground = "SpecialTerminalBackground";

			public const string DiagramSpecialTerminalShine = "SpecialTerminalShine";

			public const string DiagramSpecialTerminal = "SpecialTerminal";

			public const string DiagramStartBlockBackground = "StartBlockBackground";

			public const string DiagramStartBlockGhost = "StartBlockGhost";

			public const string DiagramStartBlockSelectionOutline = "StartBlockSelectionOutline";

			public const string DiagramStartBlockMainIcon = "StartBlock_MainIcon";

			/// <summary>
			/// "TabFade_Left" is a prefix of "TabFade_LeftThin".
			/// </summary>
			public const string DiagramTabFadeLeftThin = "TabFade_LeftThin";

			public const string DiagramTabFadeLeft = "TabFade_Left";

			public const string DiagramTabFadeRight = "TabFade_Right";

			/// <summary>
			/// Tab names mix joined state words (SelectedHighlight, UnSelectedDisabledOverlay) with
			/// the underscore after "Tab". "Tab" itself is a prefix of every tab name here and also
			/// of the TabFade names above.
			/// </summary>
			public const string DiagramTabSelectedDisabledOverlay = "Tab_SelectedDisabledOverlay";

			public const string DiagramTabSelectedHighlight = "Tab_SelectedHighlight";

			public const string DiagramTab = "Tab";

			public const string DiagramTabUnSelectedDisabledOverlay = "Tab_UnSelectedDisabledOverlay";

			public const string DiagramTabUnSelectedHighlight = "Tab_UnSelectedHighlight";

			public const string DiagramTabUnSelected = "Tab_UnSelected";

			public const string DiagramTempMainIcon = "TempMainIcon";

			public const string DiagramTempModeIcon = "TempModeIcon";

			public const string DiagramTerminalSocket = "TerminalSocket";

			public const string DiagramTerminal = "Terminal";

			public const string DiagramUnknownValue = "UnknownValue";

			/// <summary>
			/// Wiring pieces share the "Wiring_" stem: BlobEnd, BlobStart, LeftNub and RightNub.
			/// </summary>
			public const string DiagramWiringBlobEnd = "Wiring_BlobEnd";

			public const string DiagramWiringBlobStart = "Wiring_BlobStart";

			public const string DiagramWiringLeftNub = "Wiring_LeftNub";

			public const string DiagramWiringRightNub = "Wiring_RightNub";

			/// <summary>
			/// The case and loop ghost names each have versions 1 and 2, with the digit joined
			/// directly to the word.
			/// </summary>
			public const string DiagramCaseGhost1 = "CaseGhost1";

			public const string DiagramCaseGhost2 = "CaseGhost2";

			public const string DiagramLoopGhost1 = "LoopGhost1";

			public const string DiagramLoopGhost2 = "LoopGhost2";

			public const string DiagramLoopInnerCanvasMask = "LoopInnerCanvasMask";

			/// <summary>
			/// "BlankEyes" and "DizzyEye" are separate from the word "Dizzy" in the eyes set below,
			/// and none of these names is a prefix of another.
			/// </summary>
			public const string HardwarePageBlankEyes = "BlankEyes";

			public const string HardwarePageDizzyEye = "DizzyEye";

			//Expression graphics 
			public const string ExpressionsBigsmile = "Big smile";
			/// <summary>
			/// Names from here through the system set contain spaces and mixed case, for example
			/// "Heart large". The identifiers drop the spaces and lowercase the later words. Any
			/// code matching these must use the spaced value exactly.
			/// </summary>
			public const string ExpressionsHeartlarge = "Heart large";
			public const string ExpressionsHeartsmall = "Heart small";
			public const string ExpressionsMouth1open = "Mouth 1 open";
			public const string ExpressionsMouth1shut = "Mouth 1 shut";
			public const string ExpressionsMouth2open = "Mouth 2 open";
			public const string ExpressionsMouth2shut = "Mouth 2 shut";
			public const string ExpressionsSad = "Sad";
			public const string ExpressionsSick = "Sick";
			public const string ExpressionsSmile = "Smile";
			public const string ExpressionsSwearing = "Swearing";
			public const string ExpressionsTalking = "Talking";
			public const string ExpressionsWink = "Wink";
			public const string ExpressionsZZZ = "ZZZ";

			/// <summary>
			/// Twenty-nine eye names. Some share a word and differ by position (Bottom left, Middle
			/// right, Pinch middle, Tired left), so the first word alone does not pick out one
			/// name. "Down" and "Up" equal Suffix.Down and Suffix.Up without the underscore.
			/// </summary>
			public const string EyesAngry = "Angry";
			public const string EyesAwake = "Awake";
			public const string EyesBlackeye = "Black eye";
			public const string EyesBottomleft = "Bottom left";
			public const string EyesBottomright = "Bottom right";
			public const string EyesCrazy1 = "Crazy 1";
			public const string EyesCrazy2 = "Crazy 2";
			public const string EyesDisappointed = "Disappointed";
			public const string EyesDizzy = "Dizzy";
			public const string EyesDown = "Down";
			public const string EyesEvil = "Evil";
			public const string EyesHurt = "Hurt";
			public const string EyesKnockedout = "Knocked out";
			public const string EyesLove = "Love";
			public const string EyesMiddleleft = "Middle left";
			public const string EyesMiddleright = "Middle right";
			public const string EyesNeutral = "Neutral";
			public const string EyesNuclear = "Nuclear";
			public const string EyesPinchleft = "Pinch left";
			public const string EyesPinchmiddle = "Pinch middle";
			public const string EyesPinchright = "Pinch right";
			public const string EyesSleeping = "Sleeping";
			public const string EyesTear = "Tear";
			public const string EyesTiredleft = "Tired left";
			public const string EyesTiredmiddle = "Tired middle";
			public const string EyesTiredright = "Tired right";
			public const string EyesToxic = "Toxic";
			public const string EyesUp = "Up";
			public const string EyesWinking = "Winking";

			/// <summary>
			/// Thirteen information names. "Accept" here is a prefix of the "Accept 1" and "Accept
			/// 2" system names further down, and "Decline" is a prefix of "Decline 1" and "Decline
			/// 2".
			/// </summary>
			public const string InformationAccept = "Accept";
			public const string InformationBackward = "Backward";
			public const string InformationDecline = "Decline";
			public const string InformationForward = "Forward";
			public const string InformationLeft = "Left";
			public const string InformationNogo = "No go";
			public const string InformationQuestionmark = "Question mark";
			public const string InformationRight = "Right";
			public const string InformationStop1 = "Stop 1";
			public const string InformationStop2 = "Stop 2";
			public const string InformationThumbsdown = "Thumbs down";
			public const string InformationThumbsup = "Thumbs up";
			public const string InformationWarning = "Warning";

			/// <summary>
			/// Fourteen names for hardware pieces and marks, spaced like the groups above. "EV3" is
			/// a prefix of "EV3 icon" and of the system name "EV3 small".
			/// </summary>
			public const string LEGOColorsensor = "Color sensor";
			public const string LEGOEV3icon = "EV3 icon";
			public const string LEGOEV3 = "EV3";
			public const string LEGOGyrosensor = "Gyro sensor";
			public const string LEGOIRbeacon = "IR beacon";
			public const string LEGOIRsensor = "IR sensor";
			public const string LEGOLEGO = "LEGO";
			public const string LEGOLargemotor = "Large motor";
			public const string LEGOMINDSTORMS = "MINDSTORMS";
			public const string LEGOMediummotor = "Medium motor";
			public const string LEGOSoundsensor = "Sound sensor";
			public const string LEGOTempsensor = "Temp sensor";
			public const string LEGOTouchsensor = "Touch sensor";
			public const string LEGOUSsensor = "US sensor";

			/// <summary>
			/// Twelve object names. "Light off", "Light on" and "Lightning" all start with "Light".
			/// </summary>
			public const string ObjectsBomb = "Bomb";
			public const string ObjectsBoom = "Boom";
			public const string ObjectsFire = "Fire";
			public const string ObjectsFlowers = "Flowers";
			public const string ObjectsForest = "Forest";
			public const string ObjectsLightoff = "Light off";
			public const string ObjectsLighton = "Light on";
			public const string ObjectsLightning = "Lightning";
			public const string ObjectsNight = "Night";
			public const string ObjectsPirate = "Pirate";
			public const string ObjectsSnow = "Snow";
			public const string ObjectsTarget = "Target";

			/// <summary>
			/// Progress animation frames are numbered from 0, with a space before the digit. Bar,
			/// Dial and Timer have five frames each (0–4), Dots and Water level four (0–3), and
			/// Hourglass three (0–2). A frame index i maps to, say, "Dial " + i, so i = 3 gives
			/// "Dial 3".
			/// </summary>
			public const string ProgressBar0 = "Bar 0";
			public const string ProgressBar1 = "Bar 1";
			public const string ProgressBar2 = "Bar 2";
			public const string ProgressBar3 = "Bar 3";
			public const string ProgressBar4 = "Bar 4";
			public const string ProgressDial0 = "Dial 0";
			public const string ProgressDial1 = "Dial 1";
			public const string ProgressDial2 = "Dial 2";
			public const string ProgressDial3 = "Dial 3";
			public const string ProgressDial4 = "Dial 4";
			public const string ProgressDots0 = "Dots 0";
			public const string ProgressDots1 = "Dots 1";
			public const string ProgressDots2 = "Dots 2";
			public const string ProgressDots3 = "Dots 3";
			public const string ProgressHourglass0 = "Hourglass 0";
			public const string ProgressHourglass1 = "Hourglass 1";
			public const string ProgressHourglass2 = "Hourglass 2";
			public const string ProgressTimer0 = "Timer 0";
			public const string ProgressTimer1 = "Timer 1";
			public const string ProgressTimer2 = "Timer 2";
			public const string ProgressTimer3 = "Timer 3";
			public const string ProgressTimer4 = "Timer 4";
			public const string ProgressWaterlevel0 = "Water level 0";
			public const string ProgressWaterlevel1 = "Water level 1";
			public const string ProgressWaterlevel2 = "Water level 2";
			public const string ProgressWaterlevel3 = "Water level 3";

			/// <summary>
			/// System names include numbered pairs (Accept, Busy, Decline) and two dot states, "Dot
			/// empty" and "Dot full".
			/// </summary>
			public const string SystemAccept1 = "Accept 1";
			public const string SystemAccept2 = "Accept 2";
			public const string SystemAlert = "Alert";
			public const string SystemBox = "Box";
			public const string SystemBusy0 = "Busy 0";
			public const string SystemBusy1 = "Busy 1";
			public const string SystemDecline1 = "Decline 1";
			public const string SystemDecline2 = "Decline 2";
			public const string SystemDotempty = "Dot empty";
			public const string SystemDotfull = "Dot full";
			public const string SystemEV3small = "EV3 small";
			public const string SystemPlay = "Play";
			/// <summary>
			/// Nine slider frames, "Slider 0" through "Slider 8", follow the same space-and-digit
			/// form as the progress frames.
			/// </summary>
			public const string SystemSlider0 = "Slider 0";
			public const string SystemSlider1 = "Slider 1";
			public const string SystemSlider2 = "Slider 2";
			public const string SystemSlider3 = "Slider 3";
			public const string SystemSlider4 = "Slider 4";
			public const string SystemSlider5 = "Slider 5";
			public const string SystemSlider6 = "Slider 6";
			public const string SystemSlider7 = "Slider 7";
			public const string SystemSlider8 = "Slider 8";

			/// <summary>
			/// "Gallery" itself is a prefix of every "Gallery_" name in this set.
			/// "Gallery_CreateNew" is a prefix of "Gallery_CreateNewDisabled".
			/// </summary>
			public const string LobbyGalleryArrow = "Gallery_Arrow";

			public const string LobbyGalleryBlueGradientRetail = "Gallery_BlueGradient_Retail";

			public const string LobbyGalleryBottomGradientRetail = "Gallery_BottomGradient_Retail";

			public const string LobbyGalleryCreateNew = "Gallery_CreateNew";

			public const string LobbyGalleryCreateNewDisabled = "Gallery_CreateNewDisabled";

			public const string LobbyGalleryFileGraphic = "Gallery_FileGraphic";

			public const string LobbyGallery = "Gallery";

			public const string LobbyGallerySectionBackgroundsRetail = "Gallery_SectionBackgrounds_Retail";

			public const string LobbyGalleryTutorial = "Gallery_Tutorial";

			/// <summary>
			/// Five mask names number 0 to 4, each followed by "v2", plus the unmasked background.
			/// The identifier repeats "Lobby" because the value itself starts with "Lobby_".
			/// </summary>
			public const string LobbyLobbyBackgroundRetailMask0v2 = "Lobby_Background_Retail_Mask_0v2";

			public const string LobbyLobbyBackgroundRetailMask1v2 = "Lobby_Background_Retail_Mask_1v2";

			public const string LobbyLobbyBackgroundRetailMask2v2 = "Lobby_Background_Retail_Mask_2v2";

			public const string LobbyLobbyBackgroundRetailMask3v2 = "Lobby_Background_Retail_Mask_3v2";

			public const string LobbyLobbyBackgroundRetailMask4v2 = "Lobby_Background_Retail_Mask_4v2";

			public const string LobbyLobbyBackgroundRetailv2 = "Lobby_Background_Retail_v2";

			public const string LobbyRenameButton = "Rename_Button";

			/// <summary>
			/// "Tab_Button" is a prefix of the Education and Retail versions.
			/// </summary>
			public const string LobbyTabButton = "Tab_Button";

			public const string LobbyTabButtonEducation = "Tab_Button_Education";

			public const string LobbyTabButtonRetail = "Tab_Button_Retail";

			/// <summary>
			/// The tutorial forward-angle button has a plain and a "_Highlight" name, the latter
			/// placed before the trailing "_Retail". That is why appending Suffix.Highlight to the
			/// plain name does not give the other value.
			/// </summary>
			public const string LobbyTutorialButtonForwardAngleHighlightRetail = "TutorialButton_ForwardAngle_Highlight_Retail";

			public const string LobbyTutorialButtonForwardAngleRetail = "TutorialButton_ForwardAngle_Retail";

			public const string LobbyTutorialNoImage = "Tutorial_NoImage";

			/// <summary>
			/// Eight mini-hardware names end in 1–4 or A–D, each with a "_Disabled" partner.
			/// Appending Suffix.Disable to "MiniHardware_1" gives "MiniHardware_1_Disable", which
			/// is not MiniHardwareMiniHardware1Disabled.
			/// </summary>
			public const string MiniHardwareMiniHardware1 = "MiniHardware_1";

			public const string MiniHardwareMiniHardware1Disabled = "MiniHardware_1_Disabled";

			public const string MiniHardwareMiniHardware2 = "MiniHardware_2";

			public const string MiniHardwareMiniHardware2Disabled = "MiniHardware_2_Disabled";

			public const string MiniHardwareMiniHardware3 = "MiniHardware_3";

			public const string MiniHardwareMiniHardware3Disabled = "MiniHardware_3_Disabled";

			public const string MiniHardwareMiniHardware4 = "MiniHardware_4";

			public const string MiniHardwareMiniHardware4Disabled = "MiniHardware_4_Disabled";

			public const string MiniHardwareMiniHardwareA = "MiniHardware_A";

			public const string MiniHardwareMiniHardwareADisabled = "MiniHardware_A_Disabled";

			public const string MiniHardwareMiniHardwareB = "MiniHardware_B";

			public const string MiniHardwareMiniHardwareBDisabled = "MiniHardware_B_Disabled";

			public const string MiniHardwareMiniHardwareC = "MiniHardware_C";

			public const string MiniHardwareMiniHardwareCDisabled = "MiniHardware_C_Disabled";

			public const string MiniHardwareMiniHardwareD = "MiniHardware_D";

			public const string MiniHardwareMiniHardwareDDisabled = "MiniHardware_D_Disabled";

			public const string MiniHardwarePortViewerTouch = "PortViewerTouch";

			/// <summary>
			/// Twelve palette names all begin with PaletteKeyword followed by an underscore.
			/// "Palette_Tab" is a prefix of "Palette_Tab_Select".
			/// </summary>
			public const string PalettePaletteBackground = "Palette_Background";

			public const string PalettePaletteComment = "Palette_Comment";

			public const string PalettePaletteGradient = "Palette_Gradient";

			public const string PalettePaletteIndicator = "Palette_Indicator";

			public const string PalettePaletteLoop = "Palette_Loop";

			public const string PalettePaletteNabTab = "Palette_NabTab";

			public const string PalettePaletteNavIcon = "Palette_NavIcon";

			public const string PalettePaletteStandard = "Palette_Standard";

			public const string PalettePaletteStart = "Palette_Start";

			public const string PalettePaletteSwitch = "Palette_Switch";

			public const string PalettePaletteTab = "Palette_Tab";

			public const string PalettePaletteTabSelect = "Palette_Tab_Select";

			/// <summary>
			/// Six animation frames, poof0 to poof5, with the digit joined directly and the word in
			/// lowercase.
			/// </summary>
			public const string Palettepoof0 = "poof0";

			public const string Palettepoof1 = "poof1";

			public const string Palettepoof2 = "poof2";

			public const string Palettepoof3 = "poof3";

			public const string Palettepoof4 = "poof4";

			public const string Palettepoof5 = "poof5";

			/// <summary>
			/// Every sound-recorder name begins with "Record__", with two underscores. Splitting on
			/// "_" gives an empty segment between "Record" and the rest.
			/// </summary>
			public const string SoundRecorderRecordAudioBar = "Record__AudioBar";

			public const string SoundRecorderRecordBKG = "Record__BKG";

			public const string SoundRecorderRecordButton = "Record__Button";

			public const string SoundRecorderRecordButtonDown = "Record__ButtonDown";

			public const string SoundRecorderRecordEV3Logo = "Record__EV3Logo";

			public const string SoundRecorderRecordMic = "Record__Mic";

			public const string SoundRecorderRecordMicDisabled = "Record__MicDisabled";

			public const string SoundRecorderRecordPlay = "Record__Play";

			public const string SoundRecorderRecordPlayBlue = "Record__PlayBlue";

			public const string SoundRecorderRecordPlayDisabled = "Record__PlayDisabled";

			public const string SoundRecorderRecordPlayGrey = "Record__PlayGrey";

			public const string SoundRecorderRecordRec = "Record__Rec";

			public const string SoundRecorderRecordRecordBlue = "Record__RecordBlue";

			public const string SoundRecorderRecordRecordDisabled = "Record__RecordDisabled";

			/// <summary>
			/// Eight level frames, Record__Sound0 to Record__Sound7, with no separator before the
			/// digit.
			/// </summary>
			public const string SoundRecorderRecordSound0 = "Record__Sound0";

			public const string SoundRecorderRecordSound1 = "Record__Sound1";

			public const string SoundRecorderRecordSound2 = "Record__Sound2";

			public const string SoundRecorderRecordSound3 = "Record__Sound3";

			public const string SoundRecorderRecordSound4 = "Record__Sound4";

			public const string SoundRecorderRecordSound5 = "Record__Sound5";

			public const string SoundRecorderRecordSound6 = "Record__Sound6";

			public const string SoundRecorderRecordSound7 = "Record__Sound7";

			public const string SoundRecorderRecordStop = "Record__Stop";

			public const string SoundRecorderRecordStopDisabled = "Record__StopDisabled";

			public const string SoundRecorderRecordTextCell = "Record__TextCell";

			/// <summary>
			/// Toolbar names use joined words, except for the underscored Extra_Icon, Menu_Redo,
			/// Menu_Undo and SelectIcon_white. "SelectIcon" is a prefix of "SelectIcon_white".
			/// </summary>
			public const string ToolbarCircleQuestionMark = "CircleQuestionMark";

			public const string ToolbarDeleteIcon = "DeleteIcon";

			public const string ToolbarDownloadIcon = "DownloadIcon";

			public const string ToolbarDownloadRunDisconnected = "DownloadRunDisconnected";

			public const string ToolbarExtraIcon = "Extra_Icon";

			public const string ToolbarHelpIcon = "HelpIcon";

			public const string ToolbarHomeIcon = "HomeIcon";

			public const string ToolbarMenuRedo = "Menu_Redo";

			public const string ToolbarMenuUndo = "Menu_Undo";

			public const string ToolbarRunIcon = "RunIcon";

			public const string ToolbarSelectIcon = "SelectIcon";

			public const string ToolbarSelectIconwhite = "SelectIcon_white";

			public const string ToolbarShareIcon = "ShareIcon";

			public const string ToolbarStopIcon = "StopIcon";

            /// <summary>
            /// Five frames number 0 to 4 joined directly after "EV3Mustache".
            /// </summary>
            public const string HardwarePageEV3Mustache0 = "EV3Mustache0";

			public const string HardwarePageEV3Mustache1 = "EV3Mustache1";

			public const string HardwarePageEV3Mustache2 = "EV3Mustache2";

			public const string HardwarePageEV3Mustache3 = "EV3Mustache3";

			public const string HardwarePageEV3Mustache4 = "EV3Mustache4";

			/// <summary>
			/// The HWPage port-style names end in 1–4 and A–D, the same endings as the MiniHardware
			/// names. Here they have no Disabled partner.
			/// </summary>
			public const string HardwarePageHWPage1 = "HWPage_1";

			public const string HardwarePageHWPage2 = "HWPage_2";

			public const string HardwarePageHWPage3 = "HWPage_3";

			public const string HardwarePageHWPage4 = "HWPage_4";

			public const string HardwarePageHWPageA = "HWPage_A";

			public const string HardwarePageHWPageAvailableBricksButtonBackground = "HWPage_AvailableBricksButtonBackground";

			public const string HardwarePageHWPageAvailableBricksButtonBackgroundNoBricks = "HWPage_AvailableBricksButtonBackground_NoBricks";

			public const string HardwarePageHWPageB = "HWPage_B";

			/// <summary>
			/// Battery levels have five names: Empty, 1Bar, 2Bars, 3Bars and Full. The number and
			/// the singular or plural "Bar" both change, so these cannot be built from a count with
			/// a single pattern.
			/// </summary>
			public const string HardwarePageHWPageBattery1Bar = "HWPage_Battery_1Bar";

			public const string HardwarePageHWPageBattery2Bars = "HWPage_Battery_2Bars";

			public const string HardwarePageHWPageBattery3Bars = "HWPage_Battery_3Bars";

			public const string HardwarePageHWPageBatteryEmpty = "HWPage_Battery_Empty";

			public const string HardwarePageHWPageBatteryFull = "HWPage_Battery_Full";

			public const string HardwarePageHWPageBrickOn = "HWPage_Brick_On";

			public const string HardwarePageHWPageBrickZzz = "HWPage_Brick_Zzz";

			public const string HardwarePageHWPageButtonBackground = "HWPage_ButtonBackground";

			public const string HardwarePageHWPageC = "HWPage_C";

			public const string HardwarePageHWPageConfigurePortSelectorIcon = "HWPage_ConfigurePortSelectorIcon";

			public const string HardwarePageHWPageConfigurePortSelectorIconActive = "HWPage_ConfigurePortSelectorIconActive";

			public const string HardwarePageHWPageD = "HWPage_D";

			public const string HardwarePageHWPageDisconnect = "HWPage_Disconnect";

			/// <summary>
			/// The Connected and NotConnected backgrounds each have a second version with "_16x10"
			/// appended, so each plain name is a prefix of its 16x10 version.
			/// </summary>
			public const string HardwarePageHWPageHardwareBackgroundConnectedRetail = "HWPage_Hardware_Background_Connected_Retail";

			public const string HardwarePageHWPageHardwareBackgroundConnectedRetail16x10 = "HWPage_Hardware_Background_Connected_Retail_16x10";

			public const string HardwarePageHWPageHardwareBackgroundNotConnectedRetail = "HWPage_Hardware_Background_NotConnected_Retail";

			public const string HardwarePageHWPageHardwareBackgroundNotConnectedRetail16x10 = "HWPage_Hardware_Background_NotConnected_Retail_16x10";

			public const string HardwarePageHWPageMemoryBar = "HWPage_MemoryBar";

			/// <summary>
			/// Top and bottom plug names each have an "_On" version made by appending "_On" to the
			/// plain name.
			/// </summary>
			public const string HardwarePageHWPagePlugBottom = "HWPage_PlugBottom";

			public const string HardwarePageHWPagePlugBottomOn = "HWPage_PlugBottom_On";

			public const string HardwarePageHWPagePlugTop = "HWPage_PlugTop";

			public const string HardwarePageHWPagePlugTopOn = "HWPage_PlugTop_On";

			/// <summary>
			/// "PortSelectorBackground_Configured" is a prefix of its Manual and Sensor versions,
			/// but not of NotConfigured.
			/// </summary>
			public const string HardwarePagePortSelectorBackgroundConfigured = "PortSelectorBackground_Configured";

			public const string HardwarePagePortSelectorBackgroundConfiguredManual = "PortSelectorBackground_Configured_Manual";

			public const string HardwarePagePortSelectorBackgroundConfiguredSensor = "PortSelectorBackground_Configured_Sensor";

			public const string HardwarePagePortSelectorBackgroundNotConfigured = "PortSelectorBackground_NotConfigured";

			/// <summary>
			/// Twenty-four overlay names. The numbered pairs (BlockAreas1/2, SelectToEnd1/2) join
			/// the digit directly, and the arrow names pair a side or direction with Arrow or
			/// ArrowSmall.
			/// </summary>
			public const string HelpOverlayBlockAreas1 = "BlockAreas1";

			public const string HelpOverlayBlockAreas2 = "BlockAreas2";

			public const string HelpOverlayDownArrowSmall = "DownArrowSmall";

			public const string HelpOverlayEditMenuAppear = "EditMenuAppear";

			public const string HelpOverlayEditMenuPaste = "EditMenuPaste";

			public const string HelpOverlayEditMenuTap = "EditMenuTap";

			public const string HelpOverlayLeftArrowSmall = "LeftArrowSmall";

			public const string HelpOverlayLeftBottomArrow = "LeftBottomArrow";

			public const string HelpOverlayLeftTopArrow = "LeftTopArrow";

			public const string HelpOverlayMultiSelect = "MultiSelect";

			public const string HelpOverlayPortLine = "PortLine";

			public const string HelpOverlayResetGyros = "ResetGyros";

			public const string HelpOverlayResetMotors = "ResetMotors";

			public const string HelpOverlayRightArrowSmall = "RightArrowSmall";

			public const string HelpOverlayRightBottomArrow = "RightBottomArrow";

			public const string HelpOverlayRightTopArrow = "RightTopArrow";

			public const string HelpOverlaySelectToEnd1 = "SelectToEnd1";

			public const string HelpOverlaySelectToEnd2 = "SelectToEnd2";

			public const string HelpOverlaySwipeRight = "SwipeRight";

			public const string HelpOverlaySwoopArrow = "SwoopArrow";

			public const string HelpOverlayUpArrowSmall = "UpArrowSmall";

			public const string HelpOverlayUpRightArrow = "UpRightArrow";

			public const string HelpOverlayWireDestination = "WireDestination";

			public const string HelpOverlayWireSource = "WireSource";
          }

		/// <summary>
		/// Suffixes used for images
		/// </summary>
		public static class Suffix
		{
			
			/// <summary>
			/// Every Suffix value except the three Wire ones starts with an underscore, so it can
			/// be appended straight to an ImageName prefix. For example, PaletteKeyword + Yellow
			/// gives "Palette_Yellow". "_Selected" is not a substring of "_Unselected", because of
			/// the leading underscore.
			/// </summary>
			public const string Selected = "_Selected";

			public const string Unselected = "_Unselected";

			/// <summary>
			/// A boolean can pick its ending with a conditional, such as value ? True : False,
			/// which gives "_True" or "_False".
			/// </summary>
			public const string True = "_True";

			public const string False = "_False";

			/// <summary>
			/// Read and Write match the Read and Write verbs in the Variable mode names. Appending
			/// them gives a separate underscored form, not those mode names.
			/// </summary>
			public const string Read = "_Read";

			public const string Write = "_Write";

			public const string Action = "_Action";

			public const string FlowControl = "_FlowControl";

			/// <summary>
			/// The disabled ending here is "_Disable". Names such as the MiniHardware ones end in
			/// "_Disabled", so appending this suffix does not reproduce them.
			/// </summary>
			public const string Active = "_Active";

			public const string Normal = "_Normal";

			public const string Disable = "_Disable";

			/// <summary>
			/// "_Down" and "_Up" combine with PolyGroupSwitchTabbed to give the two names its
			/// trailing comment lists. "_Highlight" differs from BlockKeywordHighlight only by its
			/// leading underscore.
			/// </summary>
			public const string Down = "_Down";

			public const string Highlight = "_Highlight";

			public const string Up = "_Up";

			public const string MouseOver = "_MouseOver";

			/// <summary>
			/// "_Palette" is an ending, while ImageName.PaletteKeyword is the prefix "Palette".
			/// "Palette" + "_Palette" would give "Palette_Palette".
			/// </summary>
			public const string Diagram = "_Diagram";

			public const string Palette = "_Palette";

            public const string Hardware = "_Hardware";

			/// <summary>
			/// These three Wire values have no leading underscore, so appending one directly to a
			/// prefix joins the words. "Block" + WireOn gives "BlockWire_On". A separator has to be
			/// added by the caller when one is wanted.
			/// </summary>
			public const string WireDisconnected = "Wire_Disconnected";

			public const string WireNotConnected = "Wire_NotConnected";

			public const string WireOn = "Wire_On";

			/// <summary>
			/// "_NotConnected" does not end with "_Connected", because of the "t" before
			/// "Connected". A plain Contains("Connected") check still matches both.
			/// </summary>
			public const string Connected = "_Connected";

			public const string NotConnected = "_NotConnected";

			public const string Array = "_Array";

			/// <summary>
			/// "_Bool" is a prefix of "_Boolean". A StartsWith or Contains test for "_Bool" on a
			/// composed name also matches names built with Boolean.
			/// </summary>
			public const string Bool = "_Bool";

			public const string Boolean = "_Boolean";

			public const string Numeric = "_Numeric";

			public const string String = "_String";

			public const string Pressed = "_Pressed";

			public const string Released = "_Released";

			public const string Bumped = "_Bumped";

			/// <summary>
			/// Eleven color endings, including "_NoColor". Names built from them, such as
			/// PaletteKeyword + Orange giving "Palette_Orange", match the examples in the
			/// PaletteKeyword comment.
			/// </summary>
			public const string Black = "_Black";

			public const string Blue = "_Blue";

			public const string Brown = "_Brown";

			public const string NoColor = "_NoColor";

			public const string Red = "_Red";

			public const string White = "_White";

			public const string Yellow = "_Yellow";

			public const string Green = "_Green";

			public const string Grey = "_Grey";

			public const string Orange = "_Orange";

			public const string Purple = "_Purple";

			/// <summary>
			/// "_Hollow" is a prefix of "_HollowDown", so an EndsWith("_Hollow") test does not
			/// match a name that ends in "_HollowDown", while a Contains test matches both.
			/// </summary>
			public const string Fill = "_Fill";

			public const string HollowDown = "_HollowDown";

			public const string Hollow = "_Hollow";

			/// <summary>
			/// The identifier is X2, but the value puts the digit first: "_2x". Appending it gives
			/// names such as "Tab_2x".
			/// </summary>
			public const string X2 = "_2x";
        }
    }
}
