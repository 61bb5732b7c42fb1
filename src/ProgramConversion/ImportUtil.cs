/*
 * Static helpers that turn text and integer codes from an imported program into representation
 * values: port specs, enum lookups, integer and identifier lists, invariant-culture floats, and
 * scaled coordinates and bounds. Coordinates are multiplied by X_SCALE and Y_SCALE, whose negative
 * y factor flips the vertical axis, and DoBounds then moves the origin so that the height stays
 * positive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using EV3Programs.Representation;

namespace ProgramConversion {
	public class ImportUtil {
		public static float X_SCALE = 2f;
		public static float Y_SCALE = -2f;

		/// <summary>
		/// These tables map an integer code to an enum by array position; a code outside a table
		/// makes its From-Int method throw IndexOutOfRangeException.
		/// </summary>
		private static readonly ChangeDirection[] changeDirectionFromIntTable = new ChangeDirection[] {
			ChangeDirection.Increase, ChangeDirection.Decrease, ChangeDirection.AnyChange
		};
		private static readonly Comparison[] comparisonFromInt = new Comparison[] {
			Comparison.Equal, Comparison.NotEqual,
			Comparison.GreaterThan, Comparison.GreaterThanOrEqual,
			Comparison.LessThan, Comparison.LessThanOrEqual
		};
		private static readonly BrickLEDColor[] brickLEDColorFromInt = new BrickLEDColor[] {
			BrickLEDColor.GREEN, BrickLEDColor.ORANGE, BrickLEDColor.RED
		};
		private static readonly SoundPlayMode[] soundPlayModeFromInt = new SoundPlayMode[] {
			SoundPlayMode.WaitForCompletion, SoundPlayMode.Once, SoundPlayMode.Repeat
		};

		#region port specifications, regex for numbers

		// Matches a floating point number
		private static readonly string FLOAT_REGEX = @"([-+]?[0-9]*\.?[0-9]+(?:[eE][-+]?[0-9]+)?)";
		/// <summary>
		/// Four whitespace-separated numbers with optional surrounding whitespace; the capture
		/// groups hold x, y, w and h in that order.
		/// </summary>
		private static readonly string BOUNDS_REGEX = @"^\s*" + FLOAT_REGEX + @"\s+" + FLOAT_REGEX + @"\s+" + FLOAT_REGEX + @"\s+" + FLOAT_REGEX + @"\s*$";
		private static readonly string HOTSPOT_REGEX = @"^\s*" + FLOAT_REGEX + @"\s+" + FLOAT_REGEX + @"\s*$";

		public static InputPort ParseInputPortSpec(string spec) {
			// Matches an EV3 program port specification
			Match match = Regex.Match(spec, @"^1.([1-4])$");
			// Only the single digit after the leading 1 and one separator character reaches the
			// port lookup, so 1.3 passes 3.
			return RepresentationUtil.InputPortFromString(match.Groups[1].Value);
		}

		public static OutputPort ParseOutputPortSpec(string spec) {
			Match match = Regex.Match(spec, @"^1.([A-D])$");
			return RepresentationUtil.OutputPortFromString(match.Groups[1].Value);
		}

		public static void ParseOutputPortPairSpec(string spec, out OutputPort port1, out OutputPort port2) {
			Match match = Regex.Match(spec, @"^1.([A-D])\+([A-D])$");
			port1 = RepresentationUtil.OutputPortFromString(match.Groups[1].Value);
			port2 = RepresentationUtil.OutputPortFromString(match.Groups[2].Value);
		}

		#endregion

		public static ChangeDirection ChangeDirectionFromInt(int v) {
			return changeDirectionFromIntTable[v];
		}

		public static Comparison ComparisonFromInt(int nr) {
			return comparisonFromInt[nr];
		}

		public static BrickLEDColor BrickLEDColorFromInt(int nr) {
			return brickLEDColorFromInt[nr];
		}

		public static SoundPlayMode SoundPlayModeFromInt(int nr) {
			return soundPlayModeFromInt[nr];
		}

		public static List<int> ParseIntegerList(string s) {
			// Only the text between the outer brackets is scanned, and each whole run of digits
			// becomes one entry, so [3, 10, 7] gives 3, 10 and 7.
			var listMatch = Regex.Match(s, @"^\s*\[(.*)]\s*$");
			string innerTxt = listMatch.Groups[1].Value;
			var inner = Regex.Matches(innerTxt, @"\b(\d+)\b");
			var lst = new List<int>();
			foreach (Match m in inner) {
				lst.Add(Convert.ToInt32(m.Groups[1].Value));
			}

			return lst;
		}

		public static List<string> ParseIDList(string s) {
			// Each word, optionally followed by =word parts, becomes one entry, so a=b stays a
			// single item.
			var inner = Regex.Matches(s, @"\b(\w+(=\w+)*)\b");
			var lst = new List<string>();
			foreach (Match m in inner) {
				lst.Add(m.Groups[1].Value);
			}

			return lst;
		}

		public static float ToFloat(string s) {
			// Invariant culture keeps the period as the decimal separator whatever the machine's
			// locale.
			return Convert.ToSingle(s, CultureInfo.InvariantCulture);
		}

		// from "x y"; scale to square pixels units, invert y axis
		public static Point DoCoordinate(string coordText) {
			Match match = Regex.Match(coordText, HOTSPOT_REGEX);
			// With the default scales, the text 10 20 gives (20, -40).
			float x = X_SCALE * ToFloat(match.Groups[1].Value);
			float y = Y_SCALE * ToFloat(match.Groups[2].Value);
			return new Point(x, y);
		}

		// from "x y w h"; scale to square pixels units, invert y axis
		public static Bounds DoBounds(string boundsText) {
			Match match = Regex.Match(boundsText, BOUNDS_REGEX);
			float x = X_SCALE * ToFloat(match.Groups[1].Value);
			float y = Y_SCALE * ToFloat(match.Groups[2].Value);
			float w = X_SCALE * ToFloat(match.Groups[3].Value);
			float h = Y_SCALE * ToFloat(match.Groups[4].Value);
			// if the scaling factor to y is negative, then shift x and y
			// to the other corner and use positive h for bounds
			// this fix handles accuracy of block positions.
			if (Y_SCALE < 0) {
				// A negative y scale makes the scaled origin the opposite edge and h negative;
				// adding h moves the origin across. For example, 10 20 30 40 scales to y -40 and h
				// -80, which becomes y -120 and h 80.
				y += h;
				h = -h;
			}
			// safety check
			w = Math.Max(w, 0);
			h = Math.Max(h, 0);
			return new Bounds(new Point(x, y), w, h);
		}

		/// <summary>
		/// Only the parent height is added, so y -50 in a parent of height 80 becomes 30.
		/// </summary>
		public static void AdjustYCoordinateInParentScope(float py0, float ph, ref float y) {
			// in the now-flipped coordinate system, .. should equal to the difference of y and py0
			y = ph + y;
		}

		public static void AdjustYCoordinateInParentScope(int py0, int ph, ref int y) {
			y = ph + y;
		}

		public static void AdjustYCoordinateInParentScope(Bounds parentBounds, ref Point point) {
			point.y += parentBounds.h;
		}
	}
}
