/*
 * Shows one case tab of a switch block and binds the tab's SwitchTab model and scope to this
 * view's canvases. Initialize loads sprites, builds the case parameter, picks an icon for the case
 * value and leaves the tab deselected. Select and Deselect swap the selected and unselected image
 * sets, show or hide the inner canvas, and reapply the block's disabled overlay, which is also
 * passed to the first inner instruction's view. Favorite icons appear only on the default tab
 * outside mode bool. A click on an unselected tab selects it and records an undo action; a click
 * on a selected tab may open a parameter adorner through ParameterEditModus. Initialize must run
 * first, because almost every member reads the block view or SwitchTab that it sets.
 */
using Managers;
using Modi;
using UnityEngine;
using UnityEngine.UI;
using BlockDefs;
using Model;
using Undo;

namespace Views
{
    public class SwitchCaseView : MonoBehaviour
    {
        [Header("Images")]
        public Image TabImage;
        public Image TabHighlightImage;
        public Image IconImage;
        public Image SelectedTabImage;
        public Image SelectedTabHighlightImage;
        public Image SelectedTabDisabledOverlayImage;
        public Image DisabledOverlayImage;
        public Image TabFadeLeftImage;
        public Image TabFadeRightImage;
        public Image SelectedFavorite;
        public Image SelectedFavoriteHighlight;
        public Image SelectedFavoriteDisabled;
        public Image SelectedFavoriteHighlightDisabled;

        /// <summary>
        /// The mode definition id passed to Initialize or UpdateTab; CreateParameter maps it to a
        /// parameter definition.
        /// </summary>
        private string BlockModeDefID;

        [Header("RectTransforms")]
        public RectTransform InnerCanvasGameObject;
        public RectTransform GhostParentGameObject;
        public RectTransform WireParentGameObject;

        /// <summary>
        /// The adorner made by CreateAdorner. Its destroy event sets this back to null, so it never
        /// points at a destroyed container.
        /// </summary>
        public AdornerContainerView adornerContainerView;

        /// <summary>
        /// In-range values use RegularIconHeight. The UnknownValue icon uses UnknownIconHeight plus
        /// UnknownIconOffsetY added to its Y position. For example, a selected tab with an unknown
        /// value sits at 8 + 5 = 13.
        /// </summary>
        private const float RegularIconHeight = 40f;
        private const float UnknownIconHeight = 32f;
        private const float SelectedIconOffsetY = 8f;
        private const float DeselectedIconOffsetY = 1f;
        private const float UnknownIconOffsetY = 5f;

        /// <summary>
        /// In UpdateTab the first tab's left fade gets the short width of 44, every other left fade
        /// gets 52, and the right fade always gets 52.
        /// </summary>
        private const float TabFadeLongWidth = 52f;
        private const float TabFadeShortWidth = 44f;

        public bool IsDefaultTab
        {
            get { return SwitchInstruction.DefaultTab == SwitchTab; }
        }

        public SwitchInstruction SwitchInstruction
        {
            // The as cast yields null if the block's instruction is not a SwitchInstruction, and
            // most members here would then throw.
            get { return SwitchInstructionBlockView.Instruction as SwitchInstruction; }
        }

        public SwitchInstructionBlockView SwitchInstructionBlockView { get; private set; }

        public SwitchTab SwitchTab { get; set; }

        public RectTransform InnerCanvas
        {
            // Reads through the scope's view, which Initialize points at InnerCanvasGameObject.
            get { return SwitchTab.Scope.View.InnerCanvas; }
        }

        public SwitchCaseParameter Parameter { get; private set; }

        private bool IsCaseValueWithinRange(EnumParameterType enumParamType)
        {
            // A null type is out of range, and so is the -1 that UpdateValue stores for a null
            // value. With two allowed values, only case values 0 and 1 pass.
            return enumParamType != null && SwitchTab.CaseValue > -1 && SwitchTab.CaseValue < enumParamType.AllowedValues().Length;
        }

        private bool IsSelected()
        {
            return SwitchInstructionBlockView.IsSelected(this);
        }

        private bool IsFirst()
        {
            // Throws if Tabs is empty, because it indexes element 0 without a check.
            return SwitchInstruction.Tabs[0].Equals(SwitchTab);
        }

        /// <summary>
        /// Order matters here: the scope view fields must be set before InnerCanvas is used, and
        /// CreateParameter and SetEnumIconImage need SwitchTab and the block view assigned.
        /// Deselect comes last and sets the visible state.
        /// </summary>
        public void Initialize(SwitchInstructionBlockView switchInstructionBlockView, SwitchTab switchTab, string blockModeDefID, bool useThinLeftTabFade)
        {
            name += ": " + blockModeDefID;
            BlockModeDefID = blockModeDefID;
            SwitchInstructionBlockView = switchInstructionBlockView;
            SwitchTab = switchTab;
            SwitchTab.View = this;

            // From here on InnerCanvas resolves to InnerCanvasGameObject, because the property
            // reads SwitchTab.Scope.View.InnerCanvas.
            SwitchTab.Scope.View.InnerCanvas = InnerCanvasGameObject;
            SwitchTab.Scope.View.GhostParent = GhostParentGameObject;
            SwitchTab.Scope.View.WireParent = WireParentGameObject;
            SwitchTab.Scope.View.ScopeClickHandler = InnerCanvasGameObject.GetComponent<ScopeClickHandler>();
            SwitchTab.Scope.View.ScopeClickHandler.parentView = switchInstructionBlockView;

            SpriteManager spriteManager = AppManager.Instance.SpriteManager;
            TabImage.sprite = spriteManager.Load("Tab_UnSelected", SpriteManager.use4x);
            TabHighlightImage.sprite = spriteManager.Load("Tab_UnSelectedHighlight", SpriteManager.use4x);
            SelectedTabImage.sprite = spriteManager.Load("Tab_Selected", SpriteManager.use4x);
            SelectedTabHighlightImage.sprite = spriteManager.Load("Tab_SelectedHighlight", SpriteManager.use4x);
            SelectedTabDisabledOverlayImage.sprite = spriteManager.Load("Tab_SelectedDisabledOverlay", SpriteManager.use4x);
            DisabledOverlayImage.sprite = spriteManager.Load("Tab_UnSelectedDisabledOverlay", SpriteManager.use4x);
            // The caller picks the thin or the normal left fade here; UpdateTab later picks it
            // again by whether this is the first tab.
            TabFadeLeftImage.sprite = spriteManager.Load(useThinLeftTabFade ? "TabFade_LeftThin" : "TabFade_Left", SpriteManager.use4x);
            TabFadeRightImage.sprite = spriteManager.Load("TabFade_Right", SpriteManager.use4x);
            SelectedFavorite.sprite = spriteManager.Load("Icon_Favorite", SpriteManager.use4x);
            SelectedFavoriteHighlight.sprite = spriteManager.Load("Icon_FavoriteHighlight", SpriteManager.use4x);
            SelectedFavoriteDisabled.sprite = spriteManager.Load("Icon_FavoriteDisabled", SpriteManager.use4x);
            SelectedFavoriteHighlightDisabled.sprite = spriteManager.Load("Icon_FavoriteHighlightDisabled", SpriteManager.use4x);

            CreateParameter();
            SetEnumIconImage();

            // The inner canvas moves into the block's case container and gets zero offsets, so it
            // fills that container. It then gets an InnerCanvas component that links back to the
            // tab's scope.
            InnerCanvas.SetParent(switchInstructionBlockView.CaseCanvasContainer);
            InnerCanvas.offsetMin = Vector2.zero;
            InnerCanvas.offsetMax = Vector2.zero;
            InnerCanvas.gameObject.AddComponent<InnerCanvas>();
            InnerCanvas.gameObject.GetComponent<InnerCanvas>().Scope = SwitchTab.Scope;

            // Only Z is reset to 0; X and Y keep their current values.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);

            Deselect();
        }

        private void CreateParameter()
        {
            // The parameter is built from the definition for BlockModeDefID, the current case
            // value and the current tab count, and UpdateTab rebuilds it when the mode changes.
            Parameter = new SwitchCaseParameter(GetParameterDefinition(BlockModeDefID), GetEnumParameterType(BlockModeDefID), SwitchInstruction, SwitchTab.CaseValue,
                SwitchInstruction.Tabs.Count, this);
        }

        /// <summary>
        /// Rebuilds the parameter, the icon and the favorite icons for a new mode, then resizes the
        /// fades. For example, the first tab gets a 44-wide thin left fade and later tabs get a
        /// 52-wide normal one.
        /// </summary>
        public void UpdateTab(string blockModeDefID)
        {
            BlockModeDefID = blockModeDefID;
            CreateParameter();
            SetEnumIconImage();
            UpdateFavoriteIcons(SwitchInstructionBlockView.IsHighlight);

            var isFirst = IsFirst();
            var tabFadeLeftWidth = isFirst ? TabFadeShortWidth : TabFadeLongWidth;

            TabFadeLeftImage.rectTransform.sizeDelta = new Vector2(tabFadeLeftWidth, TabFadeLeftImage.rectTransform.sizeDelta.y);
            TabFadeRightImage.rectTransform.sizeDelta = new Vector2(TabFadeLongWidth, TabFadeRightImage.rectTransform.sizeDelta.y);
            TabFadeLeftImage.sprite = AppManager.Instance.SpriteManager.Load(isFirst ? "TabFade_LeftThin" : "TabFade_Left", SpriteManager.use4x);
        }

        public void UpdateValue(EnumValue newValue)
        {
            // A null value becomes -1, which IsCaseValueWithinRange rejects, so the tab then shows
            // the UnknownValue icon.
            SwitchTab.CaseValue = newValue != null ? newValue.AsInt() : -1;
        }

        public void SetEnumIconImage()
        {
            IconImage.sprite = AppManager.Instance.SpriteManager.Load(CalcEnumIconImage(), SpriteManager.use4x);
        }

        /// <summary>
        /// Looks up the type by the instruction's active mode id, not by BlockModeDefID. Besides
        /// returning a sprite name, it resizes and moves IconImage. For example, a deselected tab
        /// with case value 5 but only two allowed values gets height 32 and Y 1 + 5 = 6.
        /// </summary>
        private string CalcEnumIconImage()
        {
            string iconName;
            EnumParameterType enumParamType = GetEnumParameterType(SwitchInstruction.ActiveMode.Definition.UniqueID());

            if (IsCaseValueWithinRange(enumParamType))
            {
                IconImage.rectTransform.sizeDelta = new Vector2(IconImage.rectTransform.sizeDelta.x, RegularIconHeight);

                // The icon name comes from the imageSuffix of the allowed value at the CaseValue
                // index; the range check above keeps that index valid.
                iconName = enumParamType.IconName(enumParamType.AllowedValues()[SwitchTab.CaseValue].imageSuffix);
            }
            else
            {
                IconImage.rectTransform.sizeDelta = new Vector2(IconImage.rectTransform.sizeDelta.x, UnknownIconHeight);

                iconName = "UnknownValue";
            }

            var selectionOffsetY = IsSelected() ? SelectedIconOffsetY : DeselectedIconOffsetY;
            IconImage.rectTransform.anchoredPosition = new Vector2(IconImage.rectTransform.anchoredPosition.x, GetIconOffset(selectionOffsetY));

            return iconName;
        }

        public void OnCaseViewTabClicked()
        {
            SwitchInstructionBlockView.SelectCase(SwitchTab);
        }

        public void Deselect()
        {
            // The tab is highlighted when its block is the active view in ViewManager.
            var isHighlight = AppManager.Instance.ViewManager.IsActiveView(SwitchInstructionBlockView);
            // SetHighlight picks its image pair from the block's current selection, so the
            // selected images are also switched off below, whatever pair it set.
            SetHighlight(isHighlight);

            SelectedTabImage.enabled = false;
            SelectedTabHighlightImage.enabled = false;
            TabFadeLeftImage.enabled = false;
            TabFadeRightImage.enabled = false;

            IconImage.rectTransform.anchoredPosition = new Vector2(IconImage.rectTransform.anchoredPosition.x, GetIconOffset(DeselectedIconOffsetY));
            // Check disabled overlay for non-selected tabs
            SetDisabledOverlay(SwitchInstructionBlockView.IsDisabledOverlay, false);
            InnerCanvas.gameObject.SetActive(false);
        }

        public void Select()
        {
            var isHighlight = AppManager.Instance.ViewManager.IsActiveView(SwitchInstructionBlockView);
            SetHighlight(isHighlight);

            // The unselected tab images are hidden even if SetHighlight just enabled one of them.
            TabImage.enabled = false;
            TabHighlightImage.enabled = false;
            TabFadeLeftImage.enabled = true;
            TabFadeRightImage.enabled = true;
            IconImage.rectTransform.anchoredPosition = new Vector2(IconImage.rectTransform.anchoredPosition.x, GetIconOffset(SelectedIconOffsetY));
            // Check disabled overlay for selected tab
            SetDisabledOverlay(SwitchInstructionBlockView.IsDisabledOverlay, true);
            InnerCanvas.gameObject.SetActive(true);
        }

        /// <summary>
        /// Decides whether the tab is selected by asking the block view.
        /// </summary>
        public void SetDisabledOverlay(bool isVisible)
        {
            SetDisabledOverlay(isVisible, IsSelected());
        }

        /// <summary>
        /// At most one of the two overlays is shown, chosen by selection. Favorites are refreshed
        /// because their variant depends on the overlay state. The overlay is forwarded only when
        /// the scope has a first inner instruction that has a view.
        /// </summary>
        private void SetDisabledOverlay(bool isVisible, bool isSelected)
        {
            if (isSelected)
            {
                SelectedTabDisabledOverlayImage.enabled = isVisible;
                DisabledOverlayImage.enabled = false;
            }
            else
            {
                DisabledOverlayImage.enabled = isVisible;
                SelectedTabDisabledOverlayImage.enabled = false;
            }

            UpdateFavoriteIcons(SwitchInstructionBlockView.IsHighlight);

            if (SwitchTab.Scope.FirstInnerInstruction != null && SwitchTab.Scope.FirstInnerInstruction.View != null)
            {
                SwitchTab.Scope.FirstInnerInstruction.View.SetDisabledOverlay(isVisible);
            }
        }

        /// <summary>
        /// In mode bool the adorner type definition is left unchanged, and only the icons are
        /// refreshed.
        /// </summary>
        public void UpdateFavouriteStatus(bool enableHighlight)
        {
            // Update icon in all modes as the tab can still be focused, while being non-default and not in mode bool.
            if (!SwitchInstructionBlockView.IsInModeBool())
            {
                Parameter.UpdateAdornerTypeDefinition(SwitchInstruction.Tabs.Count, this);
            }
            UpdateFavoriteIcons(enableHighlight);
        }

        /// <summary>
        /// At most one of the four favorite images is shown. For example, a default tab that is
        /// connected to start and highlighted shows only SelectedFavoriteHighlight. A disconnected
        /// default tab shows a disabled variant instead.
        /// </summary>
        private void UpdateFavoriteIcons(bool enableHighlight)
        {
            if (SwitchInstructionBlockView.IsInModeBool() || !IsDefaultTab)
            {
                SetFavoriteImagesEnabled(false, false, false, false);
                return;
            }

            // Show only "enabled" icon if wire is inserted, otherwise only the "disabled" icon
            if (SwitchInstruction.IsConnectedToStart)
            {
                SetFavoriteImagesEnabled(!enableHighlight, enableHighlight, false, false);
            }
            else
            {
                SetFavoriteImagesEnabled(false, false, !enableHighlight, enableHighlight);
            }

            // A selected tab puts its normal and highlight icons at Y 11.2 and 17.2; an unselected
            // tab puts them at 0 and 5.5.
            var normalOffsetY = !IsSelected() ? 0f : 11.2f;
            var highlightOffsetY = !IsSelected() ? 5.5f : 17.2f;

            SelectedFavorite.rectTransform.anchoredPosition = new Vector2(SelectedFavorite.rectTransform.anchoredPosition.x, normalOffsetY);
            SelectedFavoriteHighlight.rectTransform.anchoredPosition = new Vector2(SelectedFavoriteHighlight.rectTransform.anchoredPosition.x, highlightOffsetY);

            SelectedFavoriteDisabled.rectTransform.anchoredPosition = new Vector2(SelectedFavoriteDisabled.rectTransform.anchoredPosition.x, normalOffsetY);
            SelectedFavoriteHighlightDisabled.rectTransform.anchoredPosition = new Vector2(SelectedFavoriteHighlightDisabled.rectTransform.anchoredPosition.x,
                highlightOffsetY);
        }

        private void SetFavoriteImagesEnabled(bool favourite, bool favouriteHighlight, bool favouriteDisabled, bool favouriteHighlightDisabled)
        {
            SelectedFavorite.enabled = favourite;
            SelectedFavoriteHighlight.enabled = favouriteHighlight;
            SelectedFavoriteDisabled.enabled = favouriteDisabled;
            SelectedFavoriteHighlightDisabled.enabled = favouriteHighlightDisabled;
        }

        /// <summary>
        /// Only the pair that matches the current selection is switched; the other pair keeps its
        /// state.
        /// </summary>
        public void SetHighlight(bool enable)
        {
            if (IsSelected())
            {
                SelectedTabImage.enabled = !enable;
                SelectedTabHighlightImage.enabled = enable;
            }
            else
            {
                TabImage.enabled = !enable;
                TabHighlightImage.enabled = enable;
            }

            UpdateFavoriteIcons(enable);
        }

        public void OnClick()
        {
            ProgrammingCanvasModus switchProgrammingView;
            var isReplaced = false;
            // An open parameter editor is closed first, and isReplaced stops this same click from
            // opening a new adorner.
            if (AppManager.UIMainModus.IsInProgrammingCanvasMode(out switchProgrammingView))
            {
                if (switchProgrammingView.EditModus.Modus is ParameterEditModus)
                {
                    switchProgrammingView.EditModus.PopModus();
                    isReplaced = true;
                }
            }

            // The block becomes the only selected item before the tab logic runs.
            AppManager.Instance.SelectionManager.AddAsSingleItem(SwitchInstructionBlockView);
            // Only open adorner if the tab is selected, not the dropdown, is not in modebool mode.
            if (!IsSelected())
            {
                // The first click on a tab selects it and records an undo action, and does not
                // open the adorner.
                SwitchInstructionBlockView.SelectCase(SwitchTab);
                Undo.ActionManager.Instance.RecordAction();
            }
            else if (!SwitchInstructionBlockView.IsInModeBool() || SwitchInstructionBlockView.IsInModeBool() && SwitchInstruction.Tabs.Count > 2)
            {
                // Only show the adorner when no other adorner is shown
                if (!isReplaced && switchProgrammingView.CanTransitionTo(typeof(ParameterEditModus)))
                {
                    var adorner = CreateAdorner();
                    switchProgrammingView.EditModus.ReplaceTopModus(new ParameterEditModus(adorner, new GameObject[] { }, SwitchInstruction));
                }
            }
        }

        private AdornerContainerView CreateAdorner()
        {
            // Refreshes the type definition with the current tab count before the factory reads
            // it.
            Parameter.UpdateAdornerTypeDefinition(SwitchInstruction.Tabs.Count, this);

            AdornerContainerView adornerContainerView;
            AppManager.Instance.AdornerViewFactory.CreateAdorner(transform as RectTransform, Parameter, Parameter.AdornerTypeDefinition, out adornerContainerView,
                AdornerContainerView.AdjustPosition.ProgrammingCanvas);
            // In mode bool the header is hidden and the adorner is resized with 0f.
            adornerContainerView.HideHeader(SwitchInstructionBlockView.IsInModeBool());
            // Delete reference if the AdornerContainerView no longer exists
            adornerContainerView.SetDestroyEvent((a, view) => { this.adornerContainerView = null; });

            // Resizing the adorner window to be grayed out when accessed from Mode Bool block
            if (SwitchInstructionBlockView.IsInModeBool())
            {
                adornerContainerView.Resize(adornerContainerView.CurrentAdorner.LayoutParams, 0f);
            }

            // Stored only after setup, and the destroy callback above clears it again.
            this.adornerContainerView = adornerContainerView;
            return adornerContainerView;
        }

        /// <summary>
        /// Three known mode ids map to a parameter of a wait-compare block definition, at index 0,
        /// 0 and 1. Any other id, including null, gets a newly built Boolean enum definition with
        /// False and True values.
        /// </summary>
        private static IParameterDefinition GetParameterDefinition(string blockModeDefID)
        {
            IParameterDefinition parameterDefinition;
            switch (blockModeDefID)
            {
                case "BrickButton_Measure":
                    parameterDefinition = BlockDefs.BlockDefs.m_Wait_BrickButton_Compare.Parameters()[0];
                    break;
                case "ColorSensor_MeasureColor":
                    parameterDefinition = BlockDefs.BlockDefs.m_Wait_ColorSensor_CompareColor.Parameters()[0];
                    break;
                case "InfraredSensor_MeasureBeaconRemote":
                    parameterDefinition = BlockDefs.BlockDefs.m_Wait_InfraredSensor_CompareRemote.Parameters()[1];
                    break;
                default:
                    var falseValue =  new EnumValue("False", "0", "_False");
                    var trueValue = new EnumValue("True", "1", "_True");
                    
                    parameterDefinition = new ParameterDefinition(ParameterID.AMOUNT, "If-Then", "Switch",
                        new MyEnumParameterType("Boolean", false, false, "ValueDisplay_Boolean", 1, 1, new[] {falseValue, trueValue}), ParameterVisibility.NORMAL);
                    break;
            }

            return parameterDefinition;
        }

        private static EnumParameterType GetEnumParameterType(string blockModeDefID)
        {
            // Returns null when the definition's type is not an EnumParameterType, which makes
            // IsCaseValueWithinRange false.
            return GetParameterDefinition(blockModeDefID) == null ? null : GetParameterDefinition(blockModeDefID).ParameterType() as EnumParameterType;
        }

        public void OnDestroy()
        {
            // The inner canvas was moved under the block's container, so it is not a child of this
            // tab and must be destroyed here.
            Destroy(InnerCanvas.gameObject);
        }

        /// <summary>
        /// For example, a selected tab gets 8 for an in-range value and 8 + 5 = 13 for an
        /// out-of-range one.
        /// </summary>
        private float GetIconOffset(float baseOffsetY)
        {
            var offset = baseOffsetY;
            if (!IsCaseValueWithinRange(GetEnumParameterType(SwitchInstruction.ActiveMode.Definition.UniqueID())))
            {
                offset += UnknownIconOffsetY;
            }

            return offset;
        }
    }
}
