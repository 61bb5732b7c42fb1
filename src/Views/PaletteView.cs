/*
 * Shows one block definition in the palette bar and turns pointer input on it into selection, a
 * tap popover or a drag. Pointer down puts a PaletteSelectionEditModus for this view and pointer
 * on top of the edit modus stack; a drag start then clones the entry into a PaletteDragIcon and
 * forwards the drag to the clone. Pointer up hands the release to the edit modus, then either
 * returns to idle after a drag or shows the palette popover after a plain tap. The selecting flag
 * carries that tap or drag state between the handlers.
 */
using UnityEngine;
using Managers;
using Model;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

using System;
using Modi;
using Utils;

namespace Views{
	public class PaletteView : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IPointerUpHandler, IDragHandler {

		public RectTransform rectTransform;
		public Image FadeImage;
		public Image BackgroundImage;
		public Image IconImage;
		public TextMeshProUGUI Text;
		public Image HighlightImage;
		/// <summary>
		/// Used both for the layout height and as the base size of the icon.
		/// </summary>
		public float ViewHeightInBottomBar = 90f;

		private GameObject dragClone;
		public BlockDefs.IBlockDefinition BlockDefinition {
			get;
			private set;
		}
		public BlockDefs.IParameterDefinition ParameterDefinition {
			get;
			private set;
		}

		/// <summary>
		/// Set on pointer down, cleared when a drag begins and again on pointer up; if still set at
		/// pointer up, the press counts as a tap.
		/// </summary>
		private bool selecting = false;

		void Awake() {
			this.rectTransform = this.transform as RectTransform;
		}
		void Start() {
			this.transform.localScale = Vector3.one;
		}

		public void Initialize(BlockDefs.IBlockDefinition blockDefinition) {
			this.BlockDefinition = blockDefinition;
			// Clearing the parameter definition means SetBackgroundSprite derives the width from
			// the sprite's aspect ratio.
			this.ParameterDefinition = null;
		}

		public void InstantiateView(Vector3 worldPosition, PointerEventData eventData, BlockView instantiation) {
			AppManager.Instance.ViewManager.InitiateInstructionDrag(worldPosition, eventData, instantiation);
		}

		public void InstantiateCommentView(Vector3 worldPosition, PointerEventData eventData, CanvasView instantiation) {
			AppManager.Instance.ViewManager.InitiateInstructionDrag(worldPosition, eventData, instantiation);
		}

		public void SetBackgroundSprite(Sprite sprite) {
			this.BackgroundImage.sprite = sprite;

			if(sprite)
			{
			    LayoutElement layout = gameObject.GetComponent<LayoutElement>();
			
			    layout.minHeight = this.ViewHeightInBottomBar;
			    
			    if(this.ParameterDefinition != null)
			    {
			    	layout.minWidth = layout.minHeight;	
			    }else
				{
    				// Example: a 200 by 100 sprite with height 90 gives a minimum width of 180,
    				// while the preferred size stays 90 by 90.
    				layout.minWidth = (SpriteManager.SpriteWidth(BackgroundImage.sprite) / SpriteManager.SpriteHeight(BackgroundImage.sprite)) * layout.minHeight;
    			}
			    
			    layout.preferredWidth = layout.minHeight;
			    layout.preferredHeight = layout.minHeight;	
			}	
		}

		public void SetIconSprite(Sprite sprite) {
			this.IconImage.sprite = sprite;
			this.IconImage.enabled = sprite != null;
			if (sprite != null) {
				this.SetIconSpritePosition();
			}
		}

		public void SetIconSpritePosition () {
			// The icon is square with side ViewHeightInBottomBar times icon width over background
			// width; a 50 wide icon on a 200 wide background gives 22.5; the background sprite
			// must already be set.
			float widthRatio = SpriteManager.SpriteWidth(this.IconImage.sprite) / SpriteManager.SpriteWidth(this.BackgroundImage.sprite);
			this.IconImage.rectTransform.sizeDelta = new Vector2(ViewHeightInBottomBar * widthRatio, ViewHeightInBottomBar * widthRatio);
			this.IconImage.rectTransform.anchoredPosition = new Vector2(1f, -1f);
		}

		public void ShowHighlight(Boolean show)
		{
			HighlightImage.gameObject.SetActive (show);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			ProgrammingCanvasModus uiModus;
			if (!AppManager.UIMainModus.IsInProgrammingCanvasMode (out uiModus)) { return; }
			EditModus editModus = uiModus.EditModus.Modus;

			// Presses are ignored outside programming canvas mode, when the current edit modus
			// cannot be interrupted unless it is already a palette selection, when this view is
			// already selected, or while a drag icon exists.
			if (!editModus.IsInterruptable() && !(editModus is PaletteSelectionEditModus)) { return; }
			if (editModus is PaletteSelectionEditModus)
			{
				PaletteSelectionEditModus _editModus = editModus as PaletteSelectionEditModus;
				if (_editModus.SelectedPaletteView == this) return;
				if (_editModus.PaletteDragIcon != null) return;
			}
			selecting = true;
			

			uiModus.EditModus.ReplaceTopModus(new PaletteSelectionEditModus(this, eventData.pointerId));
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			ProgrammingCanvasModus uiModus;
			if (!AppManager.UIMainModus.IsInProgrammingCanvasMode (out uiModus)
				|| !(uiModus.EditModus.Modus is PaletteSelectionEditModus)) {
				return;
			}
			PaletteSelectionEditModus editModus = uiModus.EditModus.Modus as PaletteSelectionEditModus;

            // A drag starts only for the selected view and the pointer that selected it, only
            // once, and not when more touches are down than MaxTouchCount allows.
            if (editModus.SelectedPaletteView != this ||
                editModus.PaletteDragIcon != null ||
                editModus.PointerID != eventData.pointerId ||
                editModus.MaxTouchCount < Input.touchCount)
            {
                return;
            }

            // Hide the description box
            AppManager.Instance.GUIManager.HidePalettePopover();

            // create a clone
            this.dragClone = GameObject.Instantiate(this.gameObject);
			this.dragClone.transform.position = this.transform.position;
			this.dragClone.transform.SetParent(AppManager.Instance.GUIManager.PalettePopover.transform.parent);
			this.dragClone.transform.localScale = Vector3.one;
			RectTransform newRT = this.dragClone.transform as RectTransform;
			newRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this.rectTransform.rect.width);
			newRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.rectTransform.rect.height);

			PaletteDragIcon icon = this.dragClone.AddComponent<PaletteDragIcon>();
			editModus.PaletteDragIcon = icon;
			// Clearing selecting makes the later pointer up return to idle instead of showing the
			// popover; SetEnabled(false) fades the original entry while its clone is dragged.
			selecting = false;
			this.SetEnabled(false);
			// Forwarding the event hands the ongoing drag to the clone.
			InputUtil.ForwardDragEvent(eventData, this.dragClone);
        }
				

		public void OnDrag(PointerEventData eventData) { }

		public void OnPointerUp(PointerEventData eventData)
		{
			ProgrammingCanvasModus uiModus;
			if (!AppManager.UIMainModus.IsInProgrammingCanvasMode (out uiModus)
                || !(uiModus.EditModus.Modus is PaletteSelectionEditModus)) {
                return;
            }

			PaletteSelectionEditModus editModus = uiModus.EditModus.Modus as PaletteSelectionEditModus;

			if (editModus.SelectedPaletteView != this || editModus.PointerID != eventData.pointerId) { return; }
			// The edit modus gets the touch count and the first two touch positions to finish its
			// own handling.
			editModus.HandlePointerUpEvent(Input.touchCount, PositionHelper.GetTouchPosition(0), PositionHelper.GetTouchPosition(1));

			// To make sure we didnt loose selectedPaletteView
			PaletteView selectedPaletteView = editModus.SelectedPaletteView;
            if (selectedPaletteView == this)
            {
				if (!selecting)
				{
					// After a drag the selection ends and the edit modus returns to idle.
					uiModus.EditModus.ReplaceTopModus(new IdleEditModus()); 
				}
				else
					AppManager.Instance.GUIManager.ShowPalettePopover(this); // When there ws no drag event, we show the PopOver
            }
			selecting = false;
		}	

		public void SetEnabled(Boolean enable) {
			// The fade overlay is shown while the entry is disabled and hidden when it is enabled.
			this.FadeImage.gameObject.SetActive(!enable);
		}
	}
}
