/*
 * Mutable rectangle value: an origin corner plus width and height, with the center and the left
 * and right edge midpoints worked out on each call.
 */
namespace ProgramConversion {
	// A simple mutable 2d bounds class
	public struct Bounds {
		public Point origin;
		public float w, h;
		public Bounds(Point origin, float w, float h) {
			this.origin = origin;
			this.w = w;
			this.h = h;
		}
		public float CenterX {
			// The center is half the width past the origin, so origin.x 10 with w 40 gives 30.
			get { return origin.x + 0.5f * w; }
		}
		public float CenterY {
			get { return origin.y + 0.5f * h; }
		}
		public Point Center() {
			return new Point(CenterX, CenterY);
		}
		public Point LeftCenter() {
			return new Point(origin.x, CenterY);
		}
		public Point RightCenter() {
			return new Point(origin.x + w, CenterY);
		}
		public override string ToString() {
			return origin + "+" + w + "x" + h;
		}
	}
}
