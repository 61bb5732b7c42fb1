using Managers;
using UnityEngine;
using UI;

namespace Modi
{
	/// <summary>
	/// Modus for when certain popups are shown, restricts what the user can do. Popups: SettingsPopup, CategoriesSoundsToPlayPopup, CategoriesSoundsOverviewPopup, MyProgramsDeleteProgramsPopup, MyProgramsUnsavedProgramPopup
	/// </summary>
	public class SimplePopupModus : EditModus
	{
		public SimplePopupModus()
		{}


		public override void OnLeave()
		{
			AppManager.Instance.GUIManager.PopupController.DeactivateCurrentPopup();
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
			return new IdleEditModus();
		}


		public override bool IsInterruptable()
		{
			return true;
		}
	}
}
