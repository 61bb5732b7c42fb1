using Managers;
using UI;
using UnityEngine;
using Undo;
using Views;

namespace Modi
{
	/// <summary>
	/// Modus located in the hardware page for moving multiple blocks at the same time
	/// </summary>
	public class SelectModi : EditModus
	{
		public Views.CanvasView RootElement = null;

		public SelectModi() {}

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

		public override bool IsInterruptable()
		{
			return true;
		}
	}
}
