/*
 * Keeps a parameter editor open with its highlight objects shown. Pointer input is ignored, and
 * leaving the modus records one undoable program diff and tears the editor down.
 */
using Model;
using UI;
using UnityEngine;
using Undo;
using Views;

namespace Modi
{
	/// <summary>
	/// Modus for when a parameter is being edited
	/// </summary>
	public class ParameterEditModus : EditModus
	{
		readonly AdornerContainerView adornerContainer;
		readonly GameObject[] highlightObjects;
		readonly Instruction instruction;


		public ParameterEditModus(AdornerContainerView adornerContainer, GameObject[] highlightObjects, Instruction instruction)
		{
			this.adornerContainer = adornerContainer;
			this.highlightObjects = highlightObjects;
			this.instruction = instruction;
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
			// highlightObjects must not be null, since this loop and the one in OnLeave walk it
			// without a check.
			foreach (GameObject gameObject in highlightObjects) {
				gameObject.SetActive(true);
			}
		}


		public override void OnLeave()
		{
			ActionManager.Instance.RecordAction(ProgramDiffAction.Get());

			adornerContainer.DestroySelf(false);
			foreach (GameObject gameObject in highlightObjects) {
				gameObject.SetActive(false);
			}
			// The instruction is optional; without one, inactive parameters are left as they are.
			if (instruction != null) {
				instruction.ResetInactiveParameters();
			}
		}


		public override bool IsInterruptable()
		{
			return true;
		}
	}
}
