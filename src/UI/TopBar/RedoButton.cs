/*
 * Redo button that polls ActionManager each physics tick. On a click in programming canvas mode,
 * it enters UndoRedoModus with false when the canvas allows that transition.
 */
using UnityEngine;
using UnityEngine.UI;
using Undo;
using Managers;
using Modi;

namespace UI.TopBar
{
	public class RedoButton : TopBarButton
	{
		public Sprite onImage;
		public Sprite offImage;

		private void FixedUpdate()
		{
			// The button toggles only when its interactivity and CanRedo disagree, so the sprite
			// and color are not reassigned every tick.
			if (Button.IsInteractable() && !ActionManager.Instance.CanRedo) {
				ToggleButton (false);
			} else if (!Button.IsInteractable() && ActionManager.Instance.CanRedo){
				ToggleButton (true);
			}
		}

		private void ToggleButton (bool enable) 
		{
			Button.interactable = enable;
			Image.sprite = enable ? onImage : offImage;
			Image.color = enable ? Color.white : Consts.LightGrayColor;
		}
		protected override void Initialize()
		{
			this.SpriteName = "Menu_Redo_Active";
			base.Initialize ();
			// Whatever sprite the base class loaded is kept as the enabled image before the button
			// starts out disabled.
			onImage = Image.sprite;
			ToggleButton (false);
		}

		public override void OnClickCallback()
		{
			Logger.Debug("RedoOnClick");
			ProgrammingCanvasModus modus;
            if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out modus))
            {
                return;
            }

			if(modus.CanTransitionTo(typeof(Modi.UndoRedoModus)))
			{
				modus.EditModus.ReplaceTopModus(new Modi.UndoRedoModus(false));
			}
		}
	}
}
