/*
 * Groups SnapArea values: IsInside holds for the two inner sides, and IsLeftOrMiddle holds for the
 * three left-side areas and Middle.
 */
namespace Model
	{
	public static class SnapAreaExtension
		{
		public static bool IsInside(this SnapArea snapArea)
			{
			return snapArea == SnapArea.InsideLeft || snapArea == SnapArea.InsideRight;
			}

		public static bool IsLeftOrMiddle(this SnapArea snapArea)
			{
			return snapArea == SnapArea.Left
				|| snapArea == SnapArea.Left2
                || snapArea == SnapArea.OuterLeft
				|| snapArea == SnapArea.Middle;
			}
		}
	}
