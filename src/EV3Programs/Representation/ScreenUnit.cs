/*
 * Names the two units a draw-text step takes for its x and y coordinates.
 */
namespace EV3Programs.Representation {
	public enum ScreenUnit {
        PIXELS,
        GRID,
	}
}
