using UnityEngine;


namespace Modi
{
	/// <summary>
	/// Item to suppress editing activities without changing the undo/redo stack
	/// </summary>
	public class OverlayModus : EditModus
	{
		public OverlayModus()
		{
		}


		public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			return this;
		}


		public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			return this;
		}


		public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			return this;
		}
	}
}
