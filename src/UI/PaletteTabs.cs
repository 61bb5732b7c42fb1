/*
 * Switches the palette among its GREEN, ORANGE and PURPLE tabs. On init it stretches its own
 * RectTransform against the workspace width and links each button to UpdatePaletteView. A change
 * of tab redraws all three tab sprites, clears the selection and tells the PalettePanel to show
 * that state. The state is then stored, so clicking the current tab again does nothing.
 */
using UnityEngine;
using Managers;
using UnityEngine.UI;
using Vectrosity;
using Utils;

namespace UI
{
	public class PaletteTabs : BaseUIElement
	{
		public Button[] buttons;
		public Image[] images;

		private CanvasGroup canvasGroup;

		PalettePanel.PaletteViewState CurrentPaletteViewState;

		public PaletteTabs() {}
		
		public override void InitializeFromAwake()
		{
			canvasGroup = GetComponent<CanvasGroup>();

			// resize for non tablets (CanvasContentSizeManager)
			RectTransform workspace = GameObject.FindWithTag("PortViewCanvas").transform.GetChild(0).transform as RectTransform;
			// GetComponentInChildren checks this GameObject first, so this is the tab bar's own
			// RectTransform.
			RectTransform ResizeBar = GetComponentInChildren<RectTransform>();

			// This is the negative of the workspace's scaled width; for example, width 300 at
			// scale 2 gives -600, which puts the right edge 600 units left of its anchor while the
			// left edge stays on its anchor.
			float workspaceWidth = -1 * workspace.rect.width * workspace.localScale.x;

			ResizeBar.offsetMin = new Vector2(0f, ResizeBar.offsetMin.y);
			ResizeBar.offsetMax = new Vector2(workspaceWidth, ResizeBar.offsetMax.y);

			// setup button actions
			buttons[(int)PalettePanel.PaletteViewState.GREEN].onClick.AddListener(() => {
				UpdatePaletteView(PalettePanel.PaletteViewState.GREEN);
			});
			
			buttons[(int)PalettePanel.PaletteViewState.ORANGE].onClick.AddListener(() => {
				UpdatePaletteView(PalettePanel.PaletteViewState.ORANGE);
			});
			
			buttons[(int)PalettePanel.PaletteViewState.PURPLE].onClick.AddListener(() => {
				UpdatePaletteView(PalettePanel.PaletteViewState.PURPLE);
			});

		}


		/// <summary>
		/// Gives the colour part of the sprite names; any other state yields "UNKNOWN".
		/// </summary>
		private string SpriteNameForState(PalettePanel.PaletteViewState state)
		{
			switch (state)
			{
				case PalettePanel.PaletteViewState.GREEN:
					return "Green";
				case PalettePanel.PaletteViewState.ORANGE:
					return "Orange";
				case PalettePanel.PaletteViewState.PURPLE:
					return "Purple";
				default:
					return "UNKNOWN";
			}
		}

		public void UpdatePaletteView(PalettePanel.PaletteViewState paletteViewState) {

			// The stored state starts at the enum's default value, so a click on the tab with that
			// value does nothing until another tab has been chosen.
			if (CurrentPaletteViewState != paletteViewState) {

				ActivateTab(paletteViewState);
				UpdatePaletteViews(paletteViewState);

			}

		}

		private void UpdatePaletteViews(PalettePanel.PaletteViewState paletteViewState)
		{
			AppManager.Instance.SelectionManager.RemoveAll();
			AppManager.Instance.GUIManager.PalettePanel.UpdatePaletteViews(paletteViewState);


			CurrentPaletteViewState = paletteViewState;
		}

		private void ActivateTab(PalettePanel.PaletteViewState paletteViewState)
		{
			// Only the chosen tab gets up = true; the other two are drawn with their "_Down"
			// sprites.
			UpdateImgAndButton(PalettePanel.PaletteViewState.GREEN, paletteViewState == PalettePanel.PaletteViewState.GREEN);
			UpdateImgAndButton(PalettePanel.PaletteViewState.ORANGE, paletteViewState == PalettePanel.PaletteViewState.ORANGE);
			UpdateImgAndButton(PalettePanel.PaletteViewState.PURPLE, paletteViewState == PalettePanel.PaletteViewState.PURPLE);
			return;

		}

		private void UpdateImgAndButton(PalettePanel.PaletteViewState paletteViewState, bool up) {

			Image img = images[(int)paletteViewState];
			Button button = buttons[(int)paletteViewState];

			// For example, ORANGE gives "Palette_Tab_Orange" when active and
			// "Palette_Tab_Orange_Down" otherwise; the button's own Image then gets the same
			// sprite.
			img.sprite = AppManager.Instance.SpriteManager.Load ("Palette_Tab_" + SpriteNameForState(paletteViewState) + (up ? "" : "_Down"));

			buttons[(int)paletteViewState].GetComponent<Image>().sprite = img.sprite;

			// A new SpriteState replaces the whole state, so only the pressed sprite is set and
			// any other state sprites are cleared.
			SpriteState state = new SpriteState ();
			state.pressedSprite = AppManager.Instance.SpriteManager.Load ("Palette_Tab_Select"  + (up ? "" : "_Down"));
			button.spriteState = state;
		}

		public void ToggleInteraction(bool interactable)
		{
			// The CanvasGroup setting applies to all tabs under it at once.
			canvasGroup.interactable = interactable;	
		}
	}
}
