using Managers;
using UI;
using UnityEngine;
using Undo;

namespace Modi
{
	/// <summary>
	/// Modus class used when performing undo or redo. Inherited from EditModus
	/// </summary>
	public class UndoRedoModus : EditModus
	{
		bool undo;
		static LEGO.WelraLor.Logger.ILog logger = LEGO.WelraLor.Logger.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);


		public UndoRedoModus(bool undo)
		{
			this.undo = undo;
		}


		public override void OnEnter()
		{
			try {
				if (undo && ActionManager.Instance.CanUndo) {
					ActionManager.Instance.Undo();
				}
				else if (!undo && ActionManager.Instance.CanRedo) {
					ActionManager.Instance.Redo();
				}
			}
			catch (System.Exception e) {
				logger.Error("Undo/Redo failed with exception: \n" + e);
				// A failed undo or redo wipes the whole history so it cannot be replayed in a
				// broken state; the canvas as it is now becomes the baseline of the next diff.
				ActionManager.Instance.Clear();
				try {
					AppManager.Instance.PersistenceManager.UpdateSavedReference();
				}
				catch (System.Exception baselineException) {
					logger.Error("Cannot take the undo baseline", baselineException);
				}
			}

			AppManager.Instance.StartCoroutine(ExitUndoRedoModus());
		}


		System.Collections.IEnumerator ExitUndoRedoModus()
		{
			// Waits one frame so the replacement does not happen inside OnEnter, while this modus
			// is still being entered.
			yield return null;

			ProgrammingCanvasModus pcModus;
			AppManager.UIMainModus.IsInProgrammingCanvasMode(out pcModus);
			pcModus.EditModus.ReplaceTopModus(new IdleEditModus());
		}


		public override void OnLeave()
		{
		}


		public override bool IsInterruptable()
		{
			// Not interruptable, so the canvas cannot be left until the coroutine has replaced
			// this modus.
			return false;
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
