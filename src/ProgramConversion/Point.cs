/*
 * Mutable float and integer 2D points with component-wise addition and subtraction. Round converts
 * a float point to an IntPoint, and IntPoint adds value equality so it can serve as a hash key.
 */
using System;

namespace ProgramConversion {
	// A simple mutable Point class
	public struct Point {
		public float x, y;
		public Point(float x, float y) {
			this.x = x;
			this.y = y;
		}
		public IntPoint Round() {
			// Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
			return new IntPoint((int)Math.Round(x), (int)Math.Round(y));
		}
		public override string ToString() {
			return "(" + x + "," + y + ")";
		}

		public static Point operator+(Point a, Point b) {
			return new Point(a.x + b.x, a.y + b.y);
		}
		public static Point operator-(Point a, Point b) {
			return new Point(a.x - b.x, a.y - b.y);
		}
	}
	public struct IntPoint {
		public int x, y;
		public IntPoint(int x, int y) {
			this.x = x;
			this.y = y;
		}
		public override bool Equals(object other) {
			return other is IntPoint && this == (IntPoint)other;
		}
		public override int GetHashCode() {
			// Scales y by a fixed multiplier so points that differ only in y usually hash apart;
			// equal points always hash alike.
			return x + 6749 * y;
		}
		public override string ToString() {
			return "(" + x + "," + y + ")";
		}
		public static IntPoint operator+(IntPoint a, IntPoint b) {
			return new IntPoint(a.x + b.x, a.y + b.y);
		}
		public static IntPoint operator-(IntPoint a, IntPoint b) {
			return new IntPoint(a.x - b.x, a.y - b.y);
		}
		public static bool operator==(IntPoint a, IntPoint b) {
			return a.x == b.x && a.y == b.y;
		}
		public static bool operator!=(IntPoint a, IntPoint b) {
			return !(a == b);
		}
	}
}
