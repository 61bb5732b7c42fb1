/*
 * Edits an InputField in place: entering enables and focuses the field and listens for the end of
 * editing. When editing ends, the field is disabled again, an undoable program diff is recorded
 * and this modus is popped from the canvas edit stack.
 */
using Managers;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Undo;
using Views;

namespace Modi
{
	public class TextEditModus : EditModus
	{
		InputField field;


		public TextEditModus(InputField field)
		{
			this.field = field;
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


		public override void OnEnter()
		{
			field.enabled = true;
			field.ActivateInputField();
			field.onEndEdit.AddListener(EndTextEditing);
		}


		void EndTextEditing(string value)
		{
			field.enabled = false;
			// The listener is removed each time so a later edit of the same field does not add a
			// second one.
			field.onEndEdit.RemoveListener(EndTextEditing);

			ActionManager.Instance.RecordAction(ProgramDiffAction.Get());

			ProgrammingCanvasModus activity;
			// Outside the programming canvas the modus is not popped.
			if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out activity)) {
				return;
			}
			activity.EditModus.PopModus();
		}


		public override void OnLeave()
		{
		}
	}
}
