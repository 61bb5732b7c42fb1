/*
 * Holds a block resize until the pointer is lifted, then replaces itself with IdleEditModus.
 * Leaving commits the resize and afterwards records an undoable program diff.
 */
using Managers;
using UI;
using UnityEngine;
using Undo;
using Views;

namespace Modi
{
	/// <summary>
	/// Modus class for when resizing a resizeable block (wired variable block)
	/// </summary>
	public class ResizeStretchableModus : EditModus
	{
		readonly BlockResizer resizer;


		public ResizeStretchableModus(BlockResizer resizer)
		{
			this.resizer = resizer;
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
			ProgrammingCanvasModus activity;
			// The result is not checked, so this assumes the programming canvas is the active main
			// modus.
			AppManager.UIMainModus.IsInProgrammingCanvasMode(out activity);
			activity.EditModus.ReplaceTopModus(new IdleEditModus());
			// Returns the new top from the state rather than this instance.
			return activity.EditModus.Modus;
		}


		public override void OnLeave()
		{
			resizer.OnResizeButtonCommit();

			ActionManager.Instance.RecordAction(ProgramDiffAction.Get());
		}
	}
}
