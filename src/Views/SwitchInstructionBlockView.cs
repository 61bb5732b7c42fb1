/*
 * Builds and maintains the program block for a switch instruction. It creates the case tabs, lays
 * them out in a row followed by an add-case button, and keeps the block's minimum width large
 * enough for that row. It also places snap colliders and the drag ghost around the front and back
 * containers. The SwitchInstruction model holds the tab list, active tab and default tab, and the
 * OnPost methods refresh labels, positions, width, selection and default stars after those change.
 * When the active mode's ID is in a fixed list of comparison modes, the switch is boolean: True
 * (1) and False (0) tabs are created and the add button is hidden. Initialize relies on Awake
 * having found the add button and filled that list.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;
using BlockDefs;
using Utils;
using Managers;
using UI;
using Modi;

namespace Views
{
    /// <summary>
    /// Block representing a switch instruction in a program. NOT to be confused
    /// with the switch instructions found in the world, which can be "switched"
    /// at runtime
    /// </summary>
    public class SwitchInstructionBlockView : StretchableInstructionBlockView
    {
        #region Private Constants
        /// <summary>
        /// Serves both as the gap between neighbouring tabs and as the inset of the upper and lower
        /// containers.
        /// </summary>
        private const float spacing = 10.0f;
        /// <summary>
        /// Extra width after the add button, added only in GetTotalTabsWidth.
        /// </summary>
        private const float caseTabButtonEndSpacing = 30.0f;
        private const float border = 60.0f;
        public const float TabSizeForMargin = 60.0f;
        #endregion

        #region Private Ghost RectTransforms
        /// <summary>
        /// Children of the ghost found by name on the first ConfigureGhostSize call and cached
        /// after that.
        /// </summary>
        private RectTransform blockGhostRT = null;
        private RectTransform middleUpperGhostRT = null;
        private RectTransform lowerGhostRT = null;
        #endregion

        #region Serialized Fields
        [SerializeField]
        public RectTransform resizableAnchor;
        [SerializeField]
        public Transform TabContainer;
        [SerializeField]
        public RectTransform CaseCanvasContainer;
        #endregion

        #region Private Fields
        /// <summary>
        /// Found among the children in Awake and used by every layout, highlight and overlay
        /// method, so the prefab must contain one.
        /// </summary>
        private SwitchAddTabButton AddCaseTabButton;
        private RectTransform AddCaseTabButtonRT;
        /// <summary>
        /// Filled by SetBoolModes in Awake; IsInModeBool checks it to decide whether the switch is
        /// boolean.
        /// </summary>
        private List<string> boolModes = new List<string>();
        /// <summary>
        /// Tab whose view is currently shown as selected, kept so OnPostActiveTabChanged can
        /// deselect it when another tab becomes active.
        /// </summary>
        private SwitchTab lastSelectedTab = null;
        #endregion

        #region View
        public override float FrontBlockWidth { get { return MainContainerTransform.sizeDelta.x; } }

        public override float BackBlockWidth { get { return SecondaryContainerTransform.sizeDelta.x; } }

        public override Vector4 Border() { return new Vector4(25.0f, 25.0f, 25.0f, 25.0f); }

        public override Vector4 BorderOffset() { return new Vector4(FrontBlockWidth - 46, 0.0f, 25.0f, 0.0f); }

        public override float UpperContainerMinHeight { get { return 38.0f; } } // 2-chip spacing

        public override float LowerContainerMinHeight { get { return 46.0f; } } // 1-chip spacing + 1 pixel

        public override float UpperContainerInset { get { return spacing; } }

        public override float LowerContainerInset { get { return spacing; } }

        public override float InnerCanvasMarginTop { get { return 8; } }

        public override float InnerCanvasMarginLeft { get { return FrontBlockWidth - 40; } } // drawn over block arrows

        /// <summary>
        /// Null while no tab is active; ConfigureGhostSize returns early and
        /// GetActiveCanvasWorldCorners falls back to fixed corners in that case.
        /// </summary>
        public override ScopeView ActiveScopeView { get { return SwitchInstruction.ActiveTab != null ? SwitchInstruction.ActiveTab.Scope.View : null; } }

        /// <summary>
        /// Uses the scope number as an index into Tabs, so a scope's number must equal its tab's
        /// position in the list.
        /// </summary>
        public override RectTransform ViewForScope(Scope scope)
        {
            return SwitchInstruction.Tabs[scope.ScopeNumber].View.InnerCanvas;
        }

        /// <summary>
        /// The resizable area starts this far inside the front block; for a front width of 200 it
        /// sits at 124. Min width, ghost positions and resize buttons all build on this value.
        /// </summary>
        public float GetResizableOffsetX() { return FrontBlockWidth - 76; }

        /// <summary>
        /// For a back width of 100 this gives 62.
        /// </summary>
        private float GetSecondaryOffset() { return 20.0f + BackBlockWidth - 58; }
        #endregion

        #region Properties
        public SwitchInstruction SwitchInstruction { get { return ((SwitchInstruction)Instruction); } }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the case-structure frame sprites into the inherited arrow sprite fields and fills
        /// the boolean mode list before any tab logic runs.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            AddCaseTabButton = GetComponentInChildren<SwitchAddTabButton>();
            AddCaseTabButtonRT = AddCaseTabButton.transform as RectTransform;

            var spriteManager = AppManager.Instance.SpriteManager;
            upperArrowNormal = spriteManager.Load("CaseStructureUpperFrame", BaseSpriteManager.use4x);
            upperArrowHightlight = spriteManager.Load("CaseStructureUpperFrameHighlight", BaseSpriteManager.use4x);
            upperArrowDisabled = spriteManager.Load("CaseStructureUpperFrameDisabled", BaseSpriteManager.use4x);
            upperArrowHightlightDisabled = spriteManager.Load("CaseStructureUpperFrameHighlightDisabled", BaseSpriteManager.use4x);
            lowerArrowNormal = spriteManager.Load("CaseStructureLowerFrame", BaseSpriteManager.use4x);
            lowerArrowHightlight = spriteManager.Load("CaseStructureLowerFrameHighlight", BaseSpriteManager.use4x);
            lowerArrowDisabled = spriteManager.Load("CaseStructureLowerFrameDisabled", BaseSpriteManager.use4x);
            lowerArrowHightlightDisabled = spriteManager.Load("CaseStructureLowerFrameHighlightDisabled", BaseSpriteManager.use4x);
            SetBoolModes();
        }

        /// <summary>
        /// CreateDefaultTabs must come after base.Initialize, because IsInModeBool reads the
        /// Instruction that the base sets.
        /// </summary>
        public override void Initialize(BlockViewContainer blockViewContainer, Instruction instruction)
        {
            base.Initialize(blockViewContainer, instruction);
            resizableAnchor.offsetMin = new Vector2(GetResizableOffsetX(), 0.0f);
            CreateDefaultTabs();
            UpdateMinWidth();
        }

        /// <summary>
        /// Places every snap collider relative to the block's main collider.
        /// </summary>
        protected override void UpdateCollidersInternal(float sizeX, float sizeY)
        {
            base.UpdateCollidersInternal(sizeX, sizeY);

            var collider = BlockViewContainer.GetComponent<Collider2D>() as BoxCollider2D;

            var sx = collider.size.x;
            var halfSx = collider.size.x * 0.5f;

            var rightX = 87.5f;
            var leftX = 87.5f;

            // Height covers the upper arrow, back container and lower arrow. The offset centres
            // that height below the upper arrow's top: with heights 38, 100 and 46 the total is
            // 184 and the offset is 38 - 92 = -54.
            var height = UpperArrowContainer.sizeDelta.y + SecondaryContainerTransform.sizeDelta.y + LowerArrowContainer.sizeDelta.y;
            var offset = UpperArrowContainer.sizeDelta.y - height * 0.5f;

            var rightTriggerCollider = BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.Right) as BoxCollider2D;
            rightTriggerCollider.offset = new Vector2(collider.offset.x + 70 + MainContainerTransform.sizeDelta.x * 0.5f, offset);
            rightTriggerCollider.size = new Vector2(sx + 140 - MainContainerTransform.sizeDelta.x, height);

            var leftTriggerCollider = BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.Left) as BoxCollider2D;
            // Centred 87.5 left of the main collider's left edge with width 175, so it covers the
            // 175 units just outside that edge.
            leftTriggerCollider.offset = collider.offset - new Vector2(halfSx + leftX, 0.0f);
            leftTriggerCollider.size = new Vector2(175, collider.size.y);

            var left2TriggerCollider = BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.Left2) as BoxCollider2D;
            // Centred at the front block's right edge minus half the back width, and sized to half
            // the back width.
            left2TriggerCollider.offset = new Vector2(collider.offset.x - halfSx + MainContainerTransform.sizeDelta.x - SecondaryContainerTransform.sizeDelta.x * 0.5f, offset);
            left2TriggerCollider.size = new Vector2(SecondaryContainerTransform.sizeDelta.x * 0.5f, height);

            var centerTrigger = BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.Center) as BoxCollider2D;
            centerTrigger.offset = collider.offset - new Vector2(halfSx - MainContainerTransform.sizeDelta.x * 0.5f, 0.0f);
            centerTrigger.size = MainContainerTransform.sizeDelta;

            var insideLeftCollider = BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.InsideLeft) as BoxCollider2D;
            // Covers the 175 units starting at the front block's right edge.
            insideLeftCollider.offset = collider.offset + new Vector2(-halfSx + leftX + MainContainerTransform.sizeDelta.x, 0.0f);
            insideLeftCollider.size = new Vector2(175, collider.size.y);

            var insideRightCollider = BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.InsideRight) as BoxCollider2D;
            // Covers the 175 units ending where the back container begins on the right.
            insideRightCollider.offset = collider.offset + new Vector2(halfSx - rightX - SecondaryContainerTransform.sizeDelta.x, 0f);
            insideRightCollider.size = new Vector2(175, collider.size.y);

            var outerLeftCollider = BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.OuterLeft) as BoxCollider2D;
            // Size is set first because the offset uses it to line the collider's left edge up
            // with the main collider's left edge.
            outerLeftCollider.size = new Vector2(VisualSizeX - 140, VisualSizeY);
            outerLeftCollider.offset = new Vector2(collider.offset.x - halfSx + outerLeftCollider.size.x * 0.5f, offset);
        }

        /// <summary>
        /// Sizes and places the ghost parts to match the block's current front, upper, back and
        /// lower containers. It does nothing while there is no active inner canvas.
        /// </summary>
        protected override void ConfigureGhostSize()
        {
            if (ActiveScopeView == null || ActiveScopeView.InnerCanvas == null)
                return;

            ghostRectTransform.sizeDelta = new Vector2(VisualSizeX, VisualSizeY);
            if (blockGhostRT == null) { blockGhostRT = ghostRectTransform.FindChild("Block") as RectTransform; }
            if (middleUpperGhostRT == null) { middleUpperGhostRT = ghostRectTransform.FindChild("MiddleUpper") as RectTransform; }
            if (lowerGhostRT == null) { lowerGhostRT = ghostRectTransform.FindChild("Lower") as RectTransform; }

            blockGhostRT.sizeDelta = MainContainerTransform.sizeDelta;
            lowerGhostRT.sizeDelta = LowerArrowContainer.rect.size + new Vector2(LowerArrowContainer.offsetMin.x, 0);

            var width = (UpperArrowContainer.rect.size.x - UpperArrowContainer.offsetMax.x);
            // The middle part spans the upper arrow's width and is as tall as the back container
            // and upper arrow plus 48.
            middleUpperGhostRT.sizeDelta = new Vector2(width, SecondaryContainerTransform.sizeDelta.y + UpperArrowContainer.sizeDelta.y + 48);
            middleUpperGhostRT.anchoredPosition = new Vector2(GetResizableOffsetX() + UpperArrowContainer.offsetMin.x, LowerArrowContainer.anchoredPosition.y - blockGhostRT.sizeDelta.y);
            lowerGhostRT.anchoredPosition = new Vector2(GetResizableOffsetX() + LowerArrowContainer.offsetMin.x, -blockGhostRT.sizeDelta.y + LowerArrowContainer.anchoredPosition.y);
        }

        /// <summary>
        /// Passes the highlight to every tab view and the add button, then re-sizes the ghost so it
        /// matches the highlighted frame.
        /// </summary>
        public override void SetHighlight(bool enable)
        {
            base.SetHighlight(enable);
            UpdateOutline();

            for (int i = 0; i < SwitchInstruction.Tabs.Count; i++)
            {
                SwitchInstruction.Tabs[i].View.SetHighlight(enable);
            }
            AddCaseTabButton.SetHighlight(enable);
            ConfigureGhostSize();
        }

        /// <summary>
        /// The new tab gets its own scope under ScopeOwningInstruction and starts with case value
        /// -1.
        /// </summary>
        public void AddCaseView()
        {
            var tab = CreateSwitchTab(-1);
            SwitchInstruction.AddTab(tab, -1);
        }

        private SwitchTab CreateSwitchTab(int caseValue)
        {
            var newScope = new Scope(ScopeOwningInstruction);
            return new SwitchTab(newScope, caseValue);
        }

        /// <summary>
        /// Sets tab labels and case values for the current mode and shows the add button only
        /// outside boolean mode. An empty tab list returns before the button is touched.
        /// </summary>
        private void UpdateTabs()
        {
            var tabs = SwitchInstruction.Tabs;
            if (tabs.Count == 0) return;
            if (IsInModeBool())
            {
                for (int i = 0; i < tabs.Count; i++)
                {
                    if (tabs[i].View == null) continue;
                    if (i == 0)
                    {
                        // In boolean mode position decides meaning: index 0 is always True with
                        // value 1, index 1 is always False with value 0, and any further tab is
                        // labelled Unknown.
                        tabs[0].CaseValue = 1;
                        tabs[0].View.UpdateTab("True");
                    }
                    else if (i == 1)
                    {
                        tabs[1].CaseValue = 0;
                        tabs[1].View.UpdateTab("False");
                    }
                    else
                    {
                        tabs[i].View.UpdateTab("Unknown");
                    }
                }
            }
            else
            {
                for (int i = 0; i < tabs.Count; i++)
                {
                    if (tabs[i].View == null) continue;
                    // Outside boolean mode every tab gets the active mode's unique ID.
                    tabs[i].View.UpdateTab(SwitchInstruction.ActiveMode.Definition.UniqueID());
                }
            }
            AddCaseTabButton.gameObject.SetActive(!IsInModeBool());
        }

        /// <summary>
        /// Places tabs left to right, each at its index times spacing plus its own width. Three
        /// tabs 80 wide land at 0, 90 and 180.
        /// </summary>
        private void UpdateTabsPositions()
        {
            var tabs = SwitchInstruction.Tabs;
            var pitch = spacing + AddCaseTabButtonRT.sizeDelta.x;
            for (int i = 0; i < tabs.Count; i++)
            {
                if (tabs[i].View == null) continue;
                var tabRT = tabs[i].View.transform as RectTransform;
                pitch = spacing + tabRT.sizeDelta.x;
                tabRT.anchoredPosition = new Vector2(i * pitch, 0.0f);
            }

            // Moving the button to the last sibling keeps it after the tabs in sibling order,
            // including tabs added later.
            AddCaseTabButtonRT.SetAsLastSibling();
            // Placed one slot past the last tab, with the pitch taken from the tabs' width.
            AddCaseTabButtonRT.anchoredPosition = new Vector2(SwitchInstruction.Tabs.Count * pitch, 0.0f);
        }

        public void SetCaseAsDefault(SwitchTab switchTab)
        {
            SwitchInstruction.DefaultTab = switchTab;
        }

        /// <summary>
        /// Only boolean mode gets tabs here. True is added before False so it takes index 0, which
        /// UpdateTabs treats as True, and True becomes both the selected and the default tab.
        /// </summary>
        private void CreateDefaultTabs()
        {
            if (IsInModeBool())
            {
                var trueTab = CreateSwitchTab(1);
                SwitchInstruction.AddTab(trueTab, -1);

                var falseTab = CreateSwitchTab(0);
                SwitchInstruction.AddTab(falseTab, -1);

                SelectCase(trueTab);
                SetCaseAsDefault(trueTab);
            }

            AddCaseTabButton.Initialize(this);
            AddCaseTabButton.gameObject.SetActive(!IsInModeBool());
            UpdateTabsPositions();
        }

        public void SelectCase(SwitchTab switchTab)
        {
            SwitchInstruction.ActiveTab = switchTab;
        }

        /// <summary>
        /// A new tab can change labels, row positions and required width, so all three are
        /// refreshed in that order.
        /// </summary>
        public void OnPostTabAdded(SwitchTab tab)
        {
            UpdateTabs();
            UpdateTabsPositions();
            UpdateMinWidth();
        }

        public void OnPostTabRemoved(SwitchTab tab)
        {
            // The removed tab's scope and view object are torn down here, before the remaining
            // tabs are relabelled and re-laid out.
            tab.Scope.OnPreDestroy();
            Object.Destroy(tab.View.gameObject);

            UpdateTabs();
            UpdateTabsPositions();
            UpdateMinWidth();
        }

        /// <summary>
        /// Deselects the previous tab only when a different tab became active. Re-activating the
        /// same tab changes nothing.
        /// </summary>
        public void OnPostActiveTabChanged()
        {
            SwitchTab activeCase = SwitchInstruction.ActiveTab;
            if ( (lastSelectedTab != null) && (lastSelectedTab != activeCase) )
            {
                lastSelectedTab.View.Deselect();
            }
            if(lastSelectedTab != activeCase)
            {
                activeCase.View.Select();
                lastSelectedTab = activeCase;
            }
        }

        /// <summary>
        /// Updates the "default" state of the switch tabs that updates which one should be selected at startup in the EV3 Brick
        /// </summary>
        public void OnPostDefaultTabChanged(SwitchTab prevDefaultTab = null)
        {
            // Both the new and the previous default tab redraw their star using the block's
            // current highlight state.
            SwitchTab activeCase = SwitchInstruction.DefaultTab;
            if (activeCase != null)
            {
                if (activeCase.View != null)
                {
                    // let the new default tab know it should display itself in the full color variant of the star SVG instead
                    activeCase.View.UpdateFavouriteStatus(IsHighlight);
                }
            }
            if (prevDefaultTab != null)
            {
                // Let the previous default tab know it should display itself in the faded variant of the star SVG
                prevDefaultTab.View.UpdateFavouriteStatus(IsHighlight);
            }
        }
        public bool IsSelected(SwitchCaseView caseView)
        {
            return SwitchInstruction.ActiveTab == caseView.SwitchTab;
        }

        /// <summary>
        /// Height is the span between minY and maxY less the block's base height and
        /// shrinkInnerCanvasBy, and the container is centred on the span's midpoint. With minY 0,
        /// maxY 400, base 150 and shrink 10, it is 240 high at y 200; z is reset to 0.
        /// </summary>
        protected override void UpdateInnerCanvas(float minY, float maxY)
        {
            float height = (maxY - minY) - BaseVisualSizeY - shrinkInnerCanvasBy;
            CaseCanvasContainer.sizeDelta = new Vector2(CaseCanvasContainer.sizeDelta.x, height);
            CaseCanvasContainer.position = new Vector2(CaseCanvasContainer.position.x, (maxY + minY) * 0.5f);
            CaseCanvasContainer.AdjustLocalPositionZ(0.0f);
        }

        /// <summary>
        /// A mode change can switch between boolean and other modes, so the anchor, labels,
        /// positions, min width and resize buttons are all refreshed. Existing tabs are neither
        /// added nor removed.
        /// </summary>
        public override void UpdateUIForMode()
        {
            base.UpdateUIForMode();
            resizableAnchor.offsetMin = new Vector2(GetResizableOffsetX(), 0.0f);
            UpdateTabs();
            UpdateTabsPositions();
            UpdateMinWidth();
            if (resizer)
            {
                resizer.UpdateButtonOffsets();
            }
        }

        /// <summary>
        /// Applies the same overlay state to every tab view and to the add button.
        /// </summary>
        public override void SetDisabledOverlay(bool isVisible)
        {
            base.SetDisabledOverlay(isVisible);
            for (int i = 0; i < SwitchInstruction.Tabs.Count; ++i)
            {
                SwitchInstruction.Tabs[i].View.SetDisabledOverlay(isVisible);
            }
            AddCaseTabButton.SetDisabledOverlay(isVisible);
        }

        protected override void GetActiveCanvasWorldCorners(out Vector3[] worldCorners)
        {
            RectTransform activeCanvas = ActiveScopeView != null ? ActiveScopeView.InnerCanvas : null;
            if (activeCanvas != null)
            {
                worldCorners = new Vector3[4];
                activeCanvas.GetWorldCorners(worldCorners);
            }
            else
            {
                // With no active canvas, fixed corners spanning zero to one are returned instead.
                worldCorners = new Vector3[] {
                    Vector3.zero, Vector3.zero,
                    Vector3.one, Vector3.one, };
            }
        }

        /// <summary>
        /// Estimates the tab row's width from the first tab's width times the tab count, plus the
        /// add button, one spacing and the end spacing. Three tabs 80 wide with a 60-wide button
        /// give 270 + 70 + 30 = 370. It returns 0 when there are no tabs or the first has no view.
        /// </summary>
        float GetTotalTabsWidth()
        {
            var totalTabsWidth = 0.0f;
            RectTransform oneTabRT = null;
            var tabs = SwitchInstruction.Tabs;
            if (tabs.Count > 0 && tabs[0].View != null)
            {
                oneTabRT = tabs[0].View.transform as RectTransform;
                totalTabsWidth = tabs.Count * (spacing + oneTabRT.sizeDelta.x);
                totalTabsWidth += AddCaseTabButtonRT.sizeDelta.x + spacing; //Size of plus button + reverse spacing
                totalTabsWidth += caseTabButtonEndSpacing;
            }
            return totalTabsWidth;
        }

        /// <summary>
        /// Adds the resizable offset, minus half the upper arrow width, the tab container's x
        /// position and the tab row width. The last two terms always reduce to 58 - 20 = 38,
        /// whatever the back width.
        /// </summary>
        private void UpdateMinWidth()
        {
            MinWidth = GetResizableOffsetX() +
                       UpperArrowContainer.sizeDelta.x * -0.5f +
                       (TabContainer as RectTransform).anchoredPosition.x + GetTotalTabsWidth() +
                       BackBlockWidth - GetSecondaryOffset();
        }

        private void SetBoolModes()
        {
            boolModes.AddRange(new string[]{ "BrickButton_Compare",
            "ColorSensor_CompareColor", "ColorSensor_CompareReflectedLight", "ColorSensor_CompareAmbientLight",
            "Gyro_CompareAngle", "Gyro_CompareRate",
            "InfraredSensor_CompareProximity", "InfraredSensor_CompareBeaconSeekerHeading",
            "InfraredSensor_CompareBeaconSeekerProximity", "InfraredSensor_CompareRemote",
            "RotationSensor_CompareDegrees", "RotationSensor_CompareRotation", "RotationSensor_CompareCurrentSpeed",
            "TouchSensor_Compare",
            "UltrasonicSensor_CompareCentimeters", "UltrasonicSensor_CompareInches", "UltrasonicSensor_ComparePresence"});
        }

        /// <summary>
        /// Exact string match of the active mode's unique ID against the list filled in Awake.
        /// </summary>
        public bool IsInModeBool()
        {
            return boolModes.Contains(Instruction.ActiveMode.Definition.UniqueID());
        }

        public void RemoveCaseView(SwitchCaseView view)
        {
            // Read before removal, because afterwards the view's tab is no longer in the model.
            bool wasDefaultTab = view.IsDefaultTab;
            SwitchInstruction.RemoveTab(view);
            if(wasDefaultTab)
            {
                // Default status passes to whichever tab is now first, which requires at least one
                // tab to remain.
                SetCaseAsDefault(SwitchInstruction.Tabs[0]);
            }

            ProgrammingCanvasModus programmingCanvasModus;
            // When the programming canvas is in a parameter edit modus, that modus is popped after
            // the removal.
            if (AppManager.UIMainModus.IsInProgrammingCanvasMode(out programmingCanvasModus))
            {
                var currentEditModus = programmingCanvasModus.EditModus.Modus;
                if (currentEditModus is ParameterEditModus)
                {
                    programmingCanvasModus.EditModus.PopModus();
                }
            }
        }

        /// <summary>
        /// Only x is shifted: left corners move left by the resizable offset plus 18, and right
        /// corners move 18 right.
        /// </summary>
        public override Vector3 ResizeButtonOffset(Vector2 corner)
        {
            Vector3 offset = Vector3.zero;
            offset.x = (corner.x < 0.0f) ? (-GetResizableOffsetX() - 18.0f) : 18.0f;
            return offset;
        }
        #endregion
    }
}
