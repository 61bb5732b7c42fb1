using UnityEngine;

public partial class CanvasContentSizeManager
{
	/// <summary>
	/// Grows <paramref name="bounds"/> to take in <paramref name="rect"/>. The first rect (while
	/// <paramref name="set"/> is false) replaces the bounds and sets the flag, so the empty default
	/// Bounds at the origin is never part of the result. z stays 0.
	/// </summary>
	private void AddRectToBounds(Rect rect, ref Bounds bounds, ref bool set)
	{
		Vector2 min = rect.min;
		Vector2 max = rect.max;

		if (set)
		{
			min = new Vector2(Mathf.Min(min.x, bounds.min.x), Mathf.Min(min.y, bounds.min.y));
			max = new Vector2(Mathf.Max(max.x, bounds.max.x), Mathf.Max(max.y, bounds.max.y));
		}

		bounds = new Bounds((Vector3) ((min + max) * 0.5f), (Vector3) (max - min));
		set = true;
	}
}
