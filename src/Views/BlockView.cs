using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Modi;
using UI;
using BlockDefs;
using LEGO.WelraLor.Logger;
using Managers;
using TMPro;
using Views.Ghosts;
using Views.Visitors;

namespace Views
{
    /// <summary>
    /// The main visual/presentational class for a block that can exist on the programming canvas.
    /// </summary>
    public abstract class BlockView : CanvasView
    {
        /// <summary>
        /// Bit flags that can be ORed together. SELF moves this block, NEXT_IN_STRIP moves the
        /// blocks chained after it, ACROSS_WIRES follows the wires leaving the right-most block of
        /// the strip, and INNER_WIRES follows the wires that go into this block's inner scope.
        /// </summary>
        public const int UPDATE_MODE_SELF = 1;
        public const int UPDATE_MODE_NEXT_IN_STRIP = 2;
        public const int UPDATE_MODE_ACROSS_WIRES = 4;
        public const int UPDATE_MODE_INNER_WIRES = 8;
        /// <summary>
        /// STRIP is SELF | NEXT_IN_STRIP (1 + 2 = 3).
        /// </summary>
        public const int UPDATE_MODE_STRIP = 3;
        /// <summary>
        /// ALL is SELF | NEXT_IN_STRIP | ACROSS_WIRES (1 + 2 + 4 = 7). It leaves out INNER_WIRES.
        /// </summary>
        public const int UPDATE_MODE_ALL = 7;
        /// <summary>
        /// ALL_AFTER is NEXT_IN_STRIP | ACROSS_WIRES (2 + 4 = 6). It moves everything after this
        /// block but leaves the block itself where it is.
        /// </summary>
        public const int UPDATE_MODE_ALL_AFTER = 6;

        /// <summary>
        /// The update modes used by the snap preview, cast to int where a mode is taken. Snap
        /// covers the offsets the ghost handler gives a candidate and everything after it, Ghost
        /// clears the offsets of a ghost's owner strip, and All commits every offset, including
        /// those given across the inner wires of a stretchable block.
        /// </summary>
        public enum DoTweenKeys
        {
            Snap = UPDATE_MODE_ALL,
            Ghost = UPDATE_MODE_ALL,
            All = UPDATE_MODE_ALL | UPDATE_MODE_INNER_WIRES,
        }

        protected const float SnapColliderExtraWidth = 175f;

        /// <summary>
        /// The id registered with the InstructionManager in Initialize and removed from it again in
        /// DestroySelf and CleanUpBeforeDestroy.
        /// </summary>
        private string id;

        /// <summary>
        /// The right attach point. This will change them width of the block during a mode change
        /// so it must be an object that lives on the block and moves with it.
        /// </summary>
        public RectTransform RightAttachPoint;

        /// <summary>
        /// True after 'Initialize' has been called.
        /// </summary>
        [NonSerialized] public bool IsInitialized;

        /// <summary>
        /// The game object's snap script; used to snap to appropriate wires when dropping while in the DragInProgress state.
        /// </summary>
        [NonSerialized] public Snap Snap;

        /// <summary>
        /// An instruction is the logical representation of the afore-mentioned visual presentation. Every program block has an
        /// instruction.
        /// </summary>
        [NonSerialized] public Instruction Instruction;

        /// <summary>
        /// Flag set in code only when this block is placed into the programming canvas
        /// and there are no other blocks in the users current program.
        /// </summary>
        public bool isFirstBlockInProgram;

        /// <summary>
        /// All blocks have an icon image.
        /// </summary>
        public Image IconImage;

        /// <summary>
        /// The image behind the mode buttons; its texture is taken from 'ButtonsBackgroundSprite'.
        /// </summary>
        public RawImage ButtonsBackgroundImage;

        /// <summary>
        /// The button that is used to change the mode when the block is in the programming canvas mode.
        /// This button is typically displayed as an adornment that extends beyond the edge of the block.
        /// </summary>
        public Button InstructionModesButton;

        /// <summary>
        /// The image used to represent the current mode selection on the 'InstructionModesButton'.
        /// </summary>
        public Image ModeIconImage;

        /// <summary>
        /// The button that triggers the special mode selector panel. This button is no longer used.
        /// </summary>
        public Button SpecialModeButton;

        /// <summary>
        /// Set in code: A reference to the text element on the special mode button.
        /// </summary>
        [NonSerialized] public TextMeshProUGUI SpecialModeText;

        /// <summary>
        /// An overlay used to highlight this block when attempting to connect to an existing program sequence or to
        /// connect a wire to a block.
        /// </summary>
        public Image SelectModeOverlayImage;

        /// <summary>
        /// This image contains the animated dots that move down stripe containers.
        /// </summary>
        public Image DotStripImage;

        /// <summary>
        /// The rect transform containing the dot strip animation.
        /// </summary>
        public RectTransform DotStripAnimationRectTransform;

        /// <summary>
        /// This image highlights the the stripe on special command blocks so that it's easier to tell them from
        /// standard ones.
        /// </summary>
        public Image SpecialModeOverlayImage;

        /// <summary>
        /// This stripe is overlaid onto just the stripe so that it's easier to tell them from standard ones.
        /// </summary>
        public Image SpecialModeStripeImage;

        /// <summary>
        /// This overlay covers just this block (the entire block, not just the overlay) when it is not reachable
        /// from the StartBlock instruction.
        /// </summary>
        public Image DisabledOverlayImage;

        /// <summary>
        /// Warning triangle when not the top block in a program; always set upright.
        /// </summary>
        public Image WarningImage;

        /// <summary>
        /// A visual component that is created as a child of the block that wires may attach to. Its location
        /// is determined by the blocks 'Stripe (BlockView)' function and it is in charge of drawing the bezier and adding it
        /// to the canvas.
        /// </summary>
        public WireStart RightWireTerminal;

        /// <summary>
        /// A visuall component that is created as a child of the block that wires may attach to. Its location
        /// is determined by the blocks 'Stripe (BlockView)' function.
        /// </summary>
        public WireEnd LeftWireTerminal;

        /// <summary>
        /// Set on instantiation; all blocks have an instance of a mode.
        /// </summary>
        [NonSerialized] public BlockModeView BlockModeView;

        /// <summary>
        /// The background set by the buttons background sprite when a mode has one. (Not all modes have background sprites.)
        /// </summary>
        private Sprite buttonsBackgroundSprite;

        /// <summary>
        /// Gameobject prefab of ghost of block
        /// </summary>
        public GameObject GhostPrefab;

        /// <summary>
        /// Created once per block in CreateInitialDisabledGhost and parented under the shared ghost
        /// container, not under this block, so CleanUpBeforeDestroy has to destroy it explicitly.
        /// </summary>
        [NonSerialized] private GhostView ghost;

        /// <summary>
        /// Rect transform of ghost
        /// </summary>
        [NonSerialized] protected RectTransform ghostRectTransform;

        /// <summary>
        /// Records whether the debug overlay currently exists. LateUpdate compares it with the
        /// static DebugBlockBounds flag to create or destroy the overlay.
        /// </summary>
        private bool canvasBoundsOn;
        private RectTransform debugBounds;
        private Text debugPrev;
        private Text debugNext;
        private Text debugScope;
        /// <summary>
        /// Component lists passed to the GameObject constructor, so each debug object is created
        /// with these components already attached.
        /// </summary>
        private System.Type[] colorRectPars = new[] { typeof(Image), typeof(CanvasGroup) };

        private System.Type[] whiteBgRectPars = new[] { typeof(Image) };
        private System.Type[] labelRectPars = new[] { typeof(Text) };

        protected BlockView()
        {
        }

        /// <summary>
        /// A single static logger, keyed by the declaring type, shared by every block view.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// When set, every block draws its bounds and neighbour information on the canvas.
        /// </summary>
        public static bool DebugBlockBounds = false;

        public BlockViewContainer BlockViewContainer { get; protected set; }

        /// <summary>
        /// Debug string showing visual id and short tostring().
        /// </summary>
        public string ShortID
        {
            // Ends with a trailing space so that ids joined in the debug labels stay apart.
            get { return Instruction.ShortId + " "; }
        }

        /// <summary>
        /// Accessor for the mode buttons background sprite.
        /// </summary>
        public Sprite ButtonsBackgroundSprite
        {
            get { return this.buttonsBackgroundSprite; }
            // The value must not be null, because its texture is read straight away. Every
            // assignment also re-runs the subclass sizing hook.
            set
            {
                this.buttonsBackgroundSprite = value;
                this.ButtonsBackgroundImage.texture = value.texture;
                this.UpdateButtonsBackgroundSize();
            }
        }

        /// <summary>
        /// Current visual width of the block based on its background image
        /// </summary>
        public virtual float VisualSizeX => SpriteManager.SpriteWidth( BackgroundImage.sprite, 100);

        /// <summary>
        /// Current visual height of block based on its background image
        /// </summary>
        public virtual float VisualSizeY => SpriteManager.SpriteHeight( BackgroundImage.sprite, 100);

        /// <summary>
        /// Bounding box of this block in screen coordinates
        /// </summary>
        public virtual Rect VisualBounds
        {
            // The rect is built downward from the position: y minus the height gives the bottom
            // edge, which treats the position as the top-left corner.
            get
            {
                var pos = VisualPosition();
                return new Rect(pos.x, pos.y - VisualSizeY, VisualSizeX, VisualSizeY);
            }
        }

        /// <summary>
        /// Returns ghost visual bounds if its visible; visual bounds otherwise
        /// </summary>
        public Rect GhostBounds
        {
            get
            {
                // Reads Ghost without a null check, so this must only be used after Initialize has
                // created the ghost.
                if (Ghost.IsVisible)
                {
                    return Ghost.VisualBounds;
                }
                else
                {
                    return VisualBounds;
                }
            }
        }

        /// <summary>
        /// Uses the logical container position instead of the visual transform. It can therefore
        /// differ from VisualBounds while a local drag offset is applied.
        /// </summary>
        public override Rect Bounds
        {
            get
            {
                var pos = Position();
                return new Rect(pos.x, pos.y - VisualSizeY, VisualSizeX, VisualSizeY);
            }
        }


        protected virtual void Start()
        {
        }

        /// <summary>
        /// Determines if it was the first program placed and then reacts to that by starting the pulsing animation.
        /// </summary>
        private void CheckIfWeAreTheFirstBlock()
        {
            // The first-block hint is only given in programming canvas mode. The start block
            // itself never counts as the first block.
            ProgrammingCanvasModus pcm;
            if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out pcm))
            {
                return;
            }

            if (this is StartBlockView)
            {
                return;
            }

            var hasSiblings = false;

            foreach (var iter in AppManager.Instance.PersistenceManager.FindSequences())
            {
                // A sequence qualifies when it is not this block and is either not the start block
                // or has something connected after it.
                hasSiblings |= (iter.NextInstruction != null || !(iter.View is StartBlockView)) && iter.View != this;
            }

            // FirstBlockPlaced is set once per canvas mode, so later drops do not trigger the hint
            // again.
            if (!pcm.FirstBlockPlaced && !hasSiblings)
            {
                pcm.FirstBlockPlaced = true;

                // The hint is only flagged here. PostFirstPlacement starts the animation, and only
                // if the icon carries a PulsingCircleAnimator.
                PulsingCircleAnimator pca = IconImage.GetComponent<PulsingCircleAnimator>();
                if (pca)
                {
                    isFirstBlockInProgram = true;
                }
            }
        }

        public virtual float BottomWhitespace
        {
            get { return 0; }
        }

        public float RightSideWhitespace
        {
            get { return 6; }
        }

        public float LeftSideWhitespace
        {
            get { return 6; }
        }

        /// <summary>
        /// Sets the CanvasViewRectTransform size based on the sprite size with no canvas scaling factor. This is done
        /// to let the editor and the game define block widths correctly and also so that the snap and wire nubs
        /// align properly.
        /// </summary>
        public virtual void SetBackgroundSize()
        {
            if (CanvasViewRectTransform)
            {
                // The scale factor is 100, matching VisualSizeX and VisualSizeY, so the rect size
                // and the collider sizes come from the same numbers.
                CanvasViewRectTransform.sizeDelta = SpriteManager.SpriteSize( BackgroundImage.sprite, 100);
            }
        }

        /// <summary>
        /// Public accessor for the 'ghost' component.
        /// </summary>
        public GhostView Ghost
        {
            get { return this.ghost; }
            set { this.ghost = value; }
        }

        /// <summary>
        /// Public accessor for the 'ghostHandler' component.
        /// </summary>
        public GhostHandler GhostHandler
        {
            get;
            private set;
        }

        // Needed for scoped instructions that need to create and size a new inner ghost
        protected abstract void ConfigureGhostSize();

        /// <summary>
        /// Instantiates the ghost at this block's pose and parents it to the shared ghost
        /// container, scaled by the view scale factor. All of its images start disabled, so nothing
        /// shows until a drag makes it visible.
        /// </summary>
        private void CreateInitialDisabledGhost()
        {
            var ghostGameObject = (GameObject.Instantiate(GhostPrefab, transform.position, transform.rotation) as GameObject);
            ghostGameObject.name = "Ghost: " + this.transform.name;
            Ghost = ghostGameObject.GetComponent<GhostView>();
            ghost.OwnerBlockView = this;
            ghost.transform.SetParent(AppManager.ProgrammingCanvasGhostContainer);
            ghost.transform.localScale = Vector3.one * AppManager.Instance.ViewManager.viewScaleFactor;
            ghostRectTransform = ghost.GetComponent<RectTransform>();

            Ghost.GhostImages.ToList().ForEach(gi => gi.enabled = false);
        }

        /// <summary>
        /// Configure a block after BlockView has been initialized
        /// </summary>
        public void PostFactoryInitialize()
        {
            // Subclasses size the ghost first. The ghost is then reset onto its parent's origin,
            // and the colliders are rebuilt from the final sprite size.
            ConfigureGhostSize();

            ghost.transform.transform.localPosition = Vector3.zero;
            UpdateColliders();
        }

        public override void PostFirstPlacement()
        {
            PulsingCircleAnimator pca = IconImage.GetComponent<PulsingCircleAnimator>();
            if (pca != null)
            {
                // The animation is played at most once. Its flag is cleared here, and if the user
                // program already exists the animator is disabled instead.
                if (isFirstBlockInProgram && !AppManager.Instance.UserProgramManager.CurrentUserProgram.Exists())
                {
                    pca.StartAnimation();
                    isFirstBlockInProgram = false;
                }
                else
                {
                    pca.enabled = false;
                }
            }
        }

        public virtual void UpdateActiveModeImages(string buttonBackgroundName)
        {
        }

        public virtual void UpdateUIForMode()
        {
        }

        public virtual void OnPostModeSizeChanged()
        {
        }

        public virtual void UpdateButtonsBackgroundSize()
        {
        }

        public virtual void UpdateActivePortString()
        {
        }

        public virtual void UpdatePortWarningVisibility()
        {
        }

        public virtual void OnPostPreviousWireChanged()
        {
        }

        public void Initialize(string id, Instruction instruction, BlockViewContainer blockViewContainer)
        {
            // The base initialiser runs first. IsInitialized stays false until OnPlacedOnCanvas
            // sets it.
            this.Initialize();
            
            IsInitialized = false;
            this.id = id;
            this.BlockViewContainer = blockViewContainer;
            Instruction = instruction;

            Snap = GetComponent<Snap>();
            GhostHandler = GetComponent<GhostHandler>();

            // The ghost must exist before wiring registration, because other code may use Ghost or
            // GhostBounds as soon as the block is registered.
            CreateInitialDisabledGhost();

            AppManager.Instance.WireManager.RegisterBlockForWiring(this);
            AppManager.Instance.InstructionManager.AddId(id, Instruction);
        }

        /// <summary>
        /// Initialize the block view.
        /// </summary>
        public virtual void Initialize(BlockViewContainer blockViewContainer, Instruction instruction)
        {
            this.ViewManager = AppManager.Instance.ViewManager;
        }

        public override void DestroySelf()
        {
            // Removes the id here too. Blocks destroyed through this path may not have gone
            // through CleanUpBeforeDestroy.
            base.DestroySelf();

            // remove our id from the instruction manager
            AppManager.Instance.InstructionManager.RemoveInstructionId(id);
        }

        public override void CleanUpBeforeDestroy()
        {
            // The block is detached from the instruction graph before it is unregistered from
            // wiring and has its id removed.
            Instruction.DisconnectFromGraph();
            AppManager.Instance.SelectionManager.TryRemoveItem(this);

            if (ghost != null)
            {
                UnityEngine.Object.Destroy(ghost.gameObject);
            }

            AppManager.Instance.WireManager.UnregisterBlockFromWiring(this);

            // remove our id from the instruction manager
            AppManager.Instance.InstructionManager.RemoveInstructionId(id);
        }

        /// <summary>
        /// Called after the block has been placed on a canvas.
        /// </summary>
        public void OnPlacedOnCanvas()
        {
            IsInitialized = true;
            CheckIfWeAreTheFirstBlock();

            AppManager.Instance.Flurry.LogEvent("Canvas Drop from Palette", null);
        }

        /// <summary>
        /// Make blocks look disabled
        /// </summary>
        public virtual void SetDisabledOverlay(bool isVisible)
        {
            if (DisabledOverlayImage != null)
            {
                this.DisabledOverlayImage.gameObject.SetActive(isVisible);
            }
        }

        /// <summary>
        /// DisabledOverlayImage must be set for this property. SetDisabledOverlay tolerates a null
        /// overlay, but this property does not.
        /// </summary>
        public bool IsDisabledOverlay => this.DisabledOverlayImage.gameObject.activeSelf;

        public void SetWarningVisible(bool enable)
        {
            if (WarningImage != null)
            {
                WarningImage.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Generate the list of mode adorner options for the modes of this block's definition.
        /// </summary>
        protected List<AdornerListOption> GenerateModeAdornerListOptions(ILocalizationHelper locHelper)
        {
            List<AdornerListOption> options = new List<AdornerListOption>();
            // Builds the options from the mode menu tree of the instruction's block definition.
            // Modes disabled by the FeatureManager are filtered out at every level.
            options.AddRange(GenerateModeAdornerListOptions(Instruction.BlockDefinition.BlockModes().menuItems, locHelper));
            return options;
        }

        /// <summary>
        /// Generate the list of mode adorner options for the given menu entries; sub menus become drill-down options.
        /// </summary>
        private List<AdornerListOption> GenerateModeAdornerListOptions(MenuOrItem<IBlockModeDefinition, IBlockModeSubMenu>[] menuOrItems, ILocalizationHelper locHelper)
        {
            List<AdornerListOption> options = new List<AdornerListOption>();
            for (int i = 0; i < menuOrItems.Length; i++)
            {
                AdornerListOption option;
                // A sub menu becomes a List adorner with no id, and its children become drill-down
                // options. A sub menu whose children are all disabled still appears, with no
                // drill-down options.
                if (menuOrItems[i] is SubMenu<IBlockModeDefinition, IBlockModeSubMenu>)
                {
                    var subMenu = menuOrItems[i] as SubMenu<IBlockModeDefinition, IBlockModeSubMenu>;
                    var subOptions = new List<AdornerListOption>();
                    subOptions.AddRange(GenerateModeAdornerListOptions(subMenu.menuItems, locHelper));
                    var subIconFile = subMenu.menuData.IconFileName();

                    option = new AdornerListOption(subMenu.menuData.DisplayName(locHelper),
                        null,
                        subIconFile,
                        AdornerType.List, false);

                    option.DrillDownOptions.AddRange(subOptions);
                }
                else
                {
                    var item = menuOrItems[i] as MenuItem<IBlockModeDefinition, IBlockModeSubMenu>;
                    // An entry that is neither a sub menu nor a menu item is skipped without an
                    // error.
                    if (item == null)
                    {
                        continue;
                    }

                    if (AppManager.Instance.FeatureManager.BlockModeDisabled(item.value))
                    {
                        continue;
                    }

                    var mode = item.value;
                    var description = mode.Description(locHelper);

                    // The icon path gets the "_Diagram" suffix, so a mode icon "foo" becomes
                    // "foo_Diagram".
                    option = new AdornerListOption(mode.DisplayName(locHelper), mode.UniqueID(), IconPath(mode.IconFileName()), AdornerType.Unknown, false, false, description);

                    logger.Debug("Adding block mode " + Managers.CurrentLanguage.GetBlockModeName(mode) + " with display name " + mode.DisplayName(locHelper) + " and icon filename " + IconPath(mode.IconFileName()) + ", context help: " + mode.Description(BuildConfigurationManager.Instance.LocalizationHelper));
                }
                options.Add(option);
            }
            return options;
        }

        private string IconPath(string iconFileName)
        {
            return iconFileName + "_Diagram";
        }

        /// <summary>
        /// Called after a wire is attached to the left collider.
        /// </summary>
        public virtual void OnPostPreviousInstructionModified()
        {
            if (Instruction == null)
            {
                return;
            }

            // A block with no predecessor of any kind keeps its current position.
            if (!Instruction.HasPredecessorOfAnyKind())
            {
                return;
            }

            // Both checks can apply. If the block is also the first inner block of a scope, the
            // inner attach point is applied last and wins.
            if (Instruction.PreviousInstruction != null)
            {
                var prevLineBlock = Instruction.PreviousInstruction;

                var inFlowPos = prevLineBlock.View.RightAttachPoint.position;
                SetPosition(UPDATE_MODE_ALL, inFlowPos);
            }

            if (Instruction.IsFirstInnerOfScope)
            {
                var innerFlowPos = Instruction.ParentInstruction.StretchableView.InnerAttachPoint.position;
                SetPosition(UPDATE_MODE_ALL, innerFlowPos);
            }
        }

        /// <summary>
        /// Called when the block is no longer reachable from the start block and therefore can't do anything
        /// when the 'Run' button is pressed.
        /// </summary>
        /// <param name="isReachable">Is reachable.</param>
        public void OnPostReachabilityChanged(bool isReachable)
        {
            SetDisabledOverlay(!isReachable);
        }

        private void OnEnable()
        {
            // When the block is re-enabled, the incoming wire is refreshed and the cached visual
            // scope is dropped, because the parent may have changed while the block was inactive.
            if (Instruction != null && Instruction.PreviousWire != null)
            {
                Instruction.PreviousWire.ScheduleUpdate();
            }

            ForceUpdateVisualScope();
        }

        /// <summary>
        /// Keeps the debug bounds overlay in sync with 'DebugBlockBounds' and refreshes its labels.
        /// </summary>
        private void LateUpdate()
        {
            // Follows the global flag every frame, so toggling DebugBlockBounds adds or removes
            // every block's overlay on the next LateUpdate.
            if (canvasBoundsOn != DebugBlockBounds)
            {
                EnableDebugBounds(DebugBlockBounds);
            }

            if (!canvasBoundsOn)
            {
                return;
            }

            var bounds = Bounds;
            var center = bounds.center;
            debugBounds.position = new Vector3(center.x, center.y, 0);
            debugBounds.sizeDelta = bounds.size;

            debugPrev.text = Instruction.PreviousInstruction == null ? string.Empty : "< " + Instruction.PreviousInstruction.View.ShortID;
            // A wire, shown with "~", overrides the strip neighbour, shown with "<", and
            // "FirstInner" overrides both.
            if (Instruction.PreviousWire != null)
            {
                debugPrev.text = "~ " + Instruction.PreviousWire.Origin.View.ShortID;
            }

            if (Instruction.NextWires.Count > 0)
            {
                debugNext.text = string.Empty;
                foreach (var wire in Instruction.NextWires)
                {
                    debugNext.text += "~ " + wire.Target.View.ShortID;
                }
            }
            else
            {
                debugNext.text = Instruction.NextInstruction == null ? string.Empty : Instruction.NextInstruction.View.ShortID + ">";
            }

            if (Instruction.IsFirstInnerOfScope)
            {
                debugPrev.text = "FirstInner";
            }

            // Uses ParentInstruction whenever ContainingScope is set, so it assumes a scoped
            // instruction always has a parent.
            debugScope.text = Instruction.ContainingScope == null
                ? string.Empty
                : "Scope: " + Instruction.ParentInstruction.View.ShortID + "#" + Instruction.ContainingScope.ScopeNumber;
        }

        /// <summary>
        /// Creates or destroys the debug overlay showing this block's bounds, id, neighbours and scope.
        /// </summary>
        private void EnableDebugBounds(bool enabled)
        {
            if (enabled)
            {
                debugBounds = new GameObject("block_debug", colorRectPars).transform as RectTransform;
                // Each block gets a random colour at 10% alpha so that overlapping bounds can be
                // told apart. CanvasGroup stops the overlay from catching input.
                var color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 0.1f);
                debugBounds.GetComponent<Image>().color = color;
                debugBounds.GetComponent<CanvasGroup>().blocksRaycasts = false;
                // The overlay is parented to the block's parent rather than the block, so
                // LateUpdate can position it in world space from Bounds.
                debugBounds.SetParent(transform.parent);
                debugBounds.anchorMin = Vector2.zero;
                debugBounds.anchorMax = Vector2.zero;

                var whiteBg = new GameObject("whitebg", whiteBgRectPars).transform as RectTransform;
                whiteBg.SetParent(debugBounds);
                whiteBg.pivot = new Vector2(0, 1);
                whiteBg.anchorMin = new Vector2(0, 1);
                whiteBg.anchorMax = new Vector2(0, 1);
                whiteBg.sizeDelta = new Vector2(130, 45);
                whiteBg.anchoredPosition3D = Vector3.zero;
                whiteBg.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);

                var labelRect = new GameObject("label", labelRectPars).transform as RectTransform;
                labelRect.SetParent(debugBounds);
                labelRect.anchorMin = Vector2.zero;
                labelRect.anchorMax = Vector2.one;
                labelRect.offsetMin = Vector2.zero;
                labelRect.offsetMax = Vector2.one;
                var label = labelRect.GetComponent<Text>();
                label.text = ShortID;
                label.alignment = TextAnchor.UpperLeft;
                label.color = Color.black;
                label.fontSize = 40;
                label.font = UnityEngine.Resources.GetBuiltinResource<Font>("Arial.ttf");

                debugPrev = CreateDebugText("prev", new Vector2(0, 0), new Vector2(0, 1), TextAnchor.LowerLeft);
                debugNext = CreateDebugText("next", new Vector2(1, 0), new Vector2(1, 1), TextAnchor.LowerRight);
                debugScope = CreateDebugText("next", new Vector2(1, 1), new Vector2(1, 0), TextAnchor.UpperRight);
                debugScope.rectTransform.sizeDelta = new Vector2(200, 40);
            }
            else
            {
                // Only reached when canvasBoundsOn was true, so debugBounds exists at this point.
                UnityEngine.Object.Destroy(debugBounds.gameObject);
                debugPrev = null;
                debugNext = null;
                debugScope = null;
            }

            canvasBoundsOn = enabled;
        }

        private Text CreateDebugText(string name, Vector2 pivot, Vector2 anchor, TextAnchor alignment)
        {
            var rect = new GameObject(name, labelRectPars).transform as RectTransform;
            rect.SetParent(debugBounds);
            rect.pivot = pivot;
            rect.anchorMin = anchor;
            rect.anchorMax = anchor;
            rect.anchoredPosition = Vector2.zero;

            var text = rect.GetComponent<Text>();
            text.text = string.Empty;
            text.alignment = alignment;
            text.color = Color.black;
            text.fontSize = 20;
            text.font = UnityEngine.Resources.GetBuiltinResource<Font>("Arial.ttf");
            return text;
        }

        /// <summary>
        /// This is the order inside 'UpdateColliders':
        /// 1) CanvasViewRectTransform.sizeDelta
        /// 2) collider.size
        /// 3) collider.offset
        /// 4) snapColliderRight.offset
        /// 5) snapColliderRight.size
        /// </summary>
        protected virtual void UpdateColliders()
        {
            this.UpdateCollidersInternal(VisualSizeX, VisualSizeY);
            this.BlockViewContainer.UpdateShapeCollider();
        }

        /// <summary>
        /// Updates the colliders based on the value in 'CanvasViewRectTransform.sizeDelta'.
        /// </summary>
        protected virtual void UpdateCollidersInternal(float sizeX, float sizeY)
        {
            // Assumes the container's Collider2D is a BoxCollider2D. The cast throws if it is not.
            var coll = (BoxCollider2D)this.BlockViewContainer.GetComponent<Collider2D>();
            coll.size = new Vector2(sizeX, sizeY);
            // Offsetting by half the size puts the box's top-left at the pivot. For example, a
            // 400×100 block gives an offset of (200, -50).
            coll.offset = new Vector2(coll.size.x * 0.5f, -coll.size.y * 0.5f);

            var front = this.BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.Right) as BoxCollider2D;
            // The right snap area starts at the block's right edge and extends 175 units beyond
            // it, which is the same number as SnapColliderExtraWidth.
            front.offset = coll.offset + new Vector2(coll.size.x * 0.5f, 0);
            front.size = new Vector2(SnapColliderExtraWidth, coll.size.y);

            // Only regular instructions get left and center snap areas. Other instruction kinds
            // keep whatever size their left and center colliders already have.
            if (Instruction is RegularInstruction)
            {
                var back = this.BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.Left) as BoxCollider2D;
                // For a 400-wide block, the left area is centred 26.25 units right of the left
                // edge (x = 26.25) and is 140 wide.
                back.offset = coll.offset + new Vector2(-coll.size.x * 0.5f + 26.250002f, 0);
                back.size = new Vector2(140, coll.size.y);

                var center = this.BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.Center) as BoxCollider2D;
                // 17.5 / 4 = 4.375, so the center area sits slightly right of the block's middle.
                // Its width is the block width minus 183.75, so a 400-wide block leaves 216.25.
                center.offset = new Vector2(coll.offset.x + 17.5f / 4, coll.offset.y);
                center.size = new Vector2(coll.size.x - 183.74998f, coll.size.y);
            }
        }

        /// <summary>
        /// World-space corners of the area this block covers when it looks for a snap target: its
        /// bounds, widened on the right by the reach of its right snap collider, as the trigger
        /// contacts of a dragged block would see them.
        /// </summary>
        public void GetCornersForSnap(out Vector2 min, out Vector2 max)
        {
            Rect bounds = Bounds;
            min = new Vector2(bounds.xMin, bounds.yMin);
            max = new Vector2(bounds.xMax + SnapColliderExtraWidth, bounds.yMax);
        }

        public Vector3 GetCenterWorldPosition()
        {
            Vector3[] corners = new Vector3[4];
            CanvasViewRectTransform.GetWorldCorners(corners);
            // Corner 1 is top-left in GetWorldCorners order. The code adds half the width and
            // subtracts half the height to reach the centre.
            var pos = corners[1];
            pos.x += Mathf.Abs(corners[1].x - corners[2].x)/2f;
            pos.y -= Mathf.Abs(corners[0].y - corners[1].y)/2f;
            return pos;
        }

        public override Vector3 GetLocalOffset()
        {
            return transform.localPosition;
        }

        /// <summary>
        /// Set local offset of pieces of a given instruction, of all instructions to the right, 
        /// or of all instructions to the right and those on wires extending from those (and recursively)
        /// </summary>
        public void SetLocalOffset(int mode, Vector3 offset)
        {
            // Wires always leave from the right-most instruction of the strip, not from this
            // block.
            Instruction ri = Instruction.RightMostInstruction;

            if ((mode & UPDATE_MODE_SELF) != 0)
            {
                if (transform.localPosition != offset)
                {
                    // A suspended instruction is never moved. A suspended block, or the first
                    // suspended block met in the strip, stops the rest of the propagation.
                    if (!Instruction.IsSuspended)
                    {
                        transform.localPosition = offset;
                        MarkAsDirtyForWiring();
                    }
                }
            }

            if (Instruction.IsSuspended)
            {
                return;
            }

            if ((mode & UPDATE_MODE_NEXT_IN_STRIP) != 0)
            {
                var ins = this.Instruction.NextInstruction;
                while (ins != null)
                {
                    BlockView bv = ins.View;
                    if (ins.IsSuspended)
                    {
                        return;
                    }

                    // Every block in the strip gets the same offset, not an accumulated one, so
                    // the strip shifts as a unit.
                    if (bv.transform.localPosition != offset && !ins.IsSuspended)
                    {
                        bv.transform.localPosition = offset;
                        bv.MarkAsDirtyForWiring();
                    }
                    ins = ins.NextInstruction;
                }
            }

            if ((mode & UPDATE_MODE_ACROSS_WIRES) != 0)
            {
                for (int i = 0; i < ri.NextWires.Count; i++)
                {
                    // Wire targets always get mode ALL, whatever mode was passed in, so the offset
                    // spreads recursively through every downstream strip.
                    ri.NextWires[i].Target.View.SetLocalOffset(UPDATE_MODE_ALL, offset);
                }
                // Wire terminals are reset only after all the targets have moved, so each wire is
                // rebuilt from the final endpoints.
                for (int i = 0; i < ri.NextWires.Count; i++)
                {
                    var wire = ri.NextWires[i];
                    AppManager.Instance.WireManager.ResetWireTerminals(wire);
                }
            }
        }

        public void ResetLocalOffset(int mode)
        {
            SetLocalOffset(mode, Vector3.zero);
        }

        /// <summary>
        /// Commit all local offsets - this is like a temporary "lock" placement, though it may be unlocked
        /// for dragging as the user drags each block - and explicitly set positions to those values
        /// </summary>
        public void AcceptVisualPosition(int mode)
        {
            var ri = Instruction.RightMostInstruction;
            if ((mode & UPDATE_MODE_SELF) != 0)
            {
                // Turns the temporary local offset into the real position: the container is moved
                // to where the block appears, and the offset is zeroed.
                SetPosition(VisualPosition());
                ResetLocalOffset(UPDATE_MODE_SELF);
            }
            if ((mode & UPDATE_MODE_NEXT_IN_STRIP) != 0)
            {
                var ins = this.Instruction.NextInstruction;
                while (ins != null)
                {
                    BlockView bv = ins.View;
                    bv.SetPosition(bv.VisualPosition());
                    bv.ResetLocalOffset(UPDATE_MODE_SELF);
                    ins = ins.NextInstruction;
                }
            }
            if ((mode & UPDATE_MODE_ACROSS_WIRES) != 0)
            {
                for (int i = 0; i < ri.NextWires.Count; i++)
                {
                    ri.NextWires[i].Target.View.AcceptVisualPosition(UPDATE_MODE_ALL);
                }
            }
            if (((mode & UPDATE_MODE_INNER_WIRES) != 0) && (this is StretchableInstructionBlockView))
            {
                // there can be wires additionally going into the inner scope that started here, so update them...
                Scope innerScope = (this as StretchableInstructionBlockView).ActiveScopeView.Scope;
                foreach (var innerIns in innerScope.InnerSequences)
                {
                    if (innerIns.PreviousWire != null && innerIns.PreviousWire.Origin == this.Instruction)
                    {
                        // 7 is UPDATE_MODE_ALL. Only inner sequences wired from this block are
                        // committed; sequences wired from elsewhere are left alone.
                        innerIns.View.AcceptVisualPosition(7);
                    }
                }
            }
        }

        /// <summary>
        /// Set position of the block, of all blocks to the right, or of all
        /// blocks anywhere to the right of those
        /// </summary>
        public void SetPosition(int mode, Vector3 p)
        {
            if ((mode & UPDATE_MODE_SELF) == 0)
            {
                // SELF is required because every other step places blocks relative to this block's
                // new attach point.
                throw new System.Exception("UPDATE_MODE must include SELF for SetPosition");
            }
            var ri = Instruction.RightMostInstruction;
            // The right-most attach point is recorded before anything moves. Wired children are
            // then shifted by the difference instead of being snapped to it.
            var riPos = ri.View.RightAttachPoint.position;

            // Set self
            SetPosition(p);
            // Clears any drag offset so the transform matches the new container position before
            // RightAttachPoint is read.
            ResetLocalOffset(UPDATE_MODE_SELF);

            // Set those to the right
            p = RightAttachPoint.transform.position;
            if ((mode & UPDATE_MODE_NEXT_IN_STRIP) != 0)
            {
                var ins = this.Instruction.NextInstruction;
                while (ins != null)
                {
                    BlockView bv = ins.View;
                    // Each block is placed on the previous block's right attach point, so a chain
                    // of blocks 100 and 150 wide starting at x = 0 puts the next block at x = 250.
                    bv.SetPosition(p);
                    bv.ResetLocalOffset(UPDATE_MODE_SELF);
                    p = bv.RightAttachPoint.transform.position;
                    ins = ins.NextInstruction;
                }
            }

            // And wires attached to that right-most instruction *and* those attached to its wires (and so on, recursively)
            if ((mode & UPDATE_MODE_ACROSS_WIRES) != 0)
            {
                Vector3 delta = ri.View.RightAttachPoint.position - riPos;
                for (int i = 0; i < ri.NextWires.Count; i++)
                {
                    var childView = ri.NextWires[i].Target.View;
                    // Wired children keep their relative layout. If the right-most attach point
                    // moved from x = 300 to x = 320, each child moves +20.
                    childView.SetPosition(UPDATE_MODE_ALL, childView.Position() + delta);
                }
                for (int i = 0; i < ri.NextWires.Count; i++)
                {
                    var wire = ri.NextWires[i];
                    AppManager.Instance.WireManager.ResetWireTerminals(wire);
                }
            }

            // Runs last so that the parent container can resize around the final positions.
            Instruction.AccommodateInParent();
        }

        public void PullStretchablesAtStartOfDrag(Vector3 offset)
        {
            var ri = Instruction.RightMostInstruction;

            // Downstream wired strips are handled first, so inner stretchables shrink before the
            // outer ones.
            for (int i = 0; i < ri.NextWires.Count; i++)
            {
                var child = ri.NextWires[i].Target;
                child.RightMostInstruction.View.PullStretchablesAtStartOfDrag(offset);
            }

            // if this right-most instruction is positioned just at the walls of a stretchable parent, then pull the parent
            // in as much as we can while also adjusting the 'scooch' amount from stretchable -> this right block 
            // we subtract the amount *after* resize to determine the final correct amount (because this instruction has shouldn't be moved here)
            if (ri.View.IsDirectlySnappedToExitOfScope(offset))
            {
                var parent = ri.ParentInstruction.View as StretchableInstructionBlockView;

                // The parent's change in width is measured around the shrink. The blocks after the
                // parent are pulled left by that amount, and the pull then continues from the
                // parent's own right-most block.
                var oldPersonalWidth = parent.VisualWidth;
                parent.ShrinkAtStartOfDrag(offset.x);
                var differenceInSize = new Vector3(oldPersonalWidth - parent.VisualWidth, 0, 0);
                parent.SetLocalOffset(BlockView.UPDATE_MODE_ALL_AFTER, -differenceInSize);
                parent.AcceptVisualPosition(BlockView.UPDATE_MODE_ALL_AFTER);

                parent.Instruction.RightMostInstruction.View.PullStretchablesAtStartOfDrag(differenceInSize);
            }
        }

        public void InternalSetStripPositionMaintainOffsets(Vector3 newPosition)
        {
            // first, set my position onto me as if I'm R1.
            SetPosition(newPosition);
            // now go through my neighbors and position them relative to *me* based on whatever offsets they need.

            Instruction next = Instruction.NextInstruction;
            Instruction curr = this.Instruction;

            while (next != null)
            {
                // Subtracting the previous block's local offset places the next block as if that
                // offset were not applied, so each block keeps its own offset.
                next.View.SetPosition( curr.View.RightAttachPoint.position - curr.View.transform.localPosition);
                curr = next;
                next = next.NextInstruction;
            }
        }

        public virtual void SetLocalOffsetsAcrossInnerWires(Vector3 offset)
        {
            // override to recursively iterate through inner sequences
        }

        /// <summary>
        /// Gets the (absolute) position of the block
        /// </summary>
        public override Vector3 Position()
        {
            return this.BlockViewContainer.transform.position;
        }

        public override void SetPosition(Vector3 position)
        {
            this.BlockViewContainer.SetPosition(position);
        }

        public override Transform Transform()
        {
            return this.BlockViewContainer.transform;
        }

        public override Transform ParentTransform()
        {
            return this.BlockViewContainer.transform.parent;
        }

        public override void SetParentTransform(Transform newTransform)
        {
            this.BlockViewContainer.transform.SetParent(newTransform);
        }

        public override Vector3 VisualPosition()
        {
            return transform.position;
        }

        /// <summary>
        /// Sets the visual position of the block
        /// </summary>
        public override void SetVisualPosition(Vector3 position)
        {
            if (transform.position == position)
            {
                return;
            }
            transform.position = position;
            MarkAsDirtyForWiring();
        }

        private Transform _oldParentTransf;
        private Scope _cachedVisualScope;

        public Scope VisualScope()
        {
            // The scope lookup walks the hierarchy, so its result is cached. It is recomputed only
            // when the parent transform changes or ForceUpdateVisualScope clears the cache.
            if (_oldParentTransf == null || _oldParentTransf != ParentTransform())
            {
                var ic = GetComponentInParent<InnerCanvas>();
                _cachedVisualScope = (ic == null) ? null : ic.Scope;
                _oldParentTransf = ParentTransform();
            }

            return _cachedVisualScope;
        }

        private void ForceUpdateVisualScope()
        {
            _oldParentTransf = null;
        }

        /// <summary>
        /// Gets or sets the relative position of the block
        /// </summary>
        public override Vector3 RelativePosition
        {
            get
            {
                if (Instruction.ParentInstruction != null)
                {
                    // Assumes the parent's view is a StretchableInstructionBlockView. Any other
                    // view type gives null and then throws.
                    var parent = Instruction.ParentInstruction.View as StretchableInstructionBlockView;
                    return parent.ToRelativePositionForChild(this.Position());
                }
                else
                {
                    return Position();
                }
            }
            set { SetPosition(ToAbsolutePosition(value)); }
        }

        public override Vector3 ToAbsolutePosition(Vector3 relativePos)
        {
            if (Instruction.ParentInstruction != null)
            {
                var parent = Instruction.ParentInstruction.View as StretchableInstructionBlockView;
                return parent.ToAbsolutePositionForChild(relativePos);
            }
            else
            {
                return relativePos;
            }
        }

        public virtual void EnableInnerInstructionsColliders(bool enable)
        {

        }

        /// <summary>
        /// Visitor design pattern
        /// </summary>
        public virtual void Accept(IBlockViewVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Disables input raycasts on left collider
        /// </summary>
        public void DisableLeftCollider(bool disable)
        {
            var back = this.BlockViewContainer.GetSnapCollider(BlockViewContainer.ColliderDesignation.Left) as BoxCollider2D;
            if (back != null)
            {
                back.enabled = !disable;
            }
        }

        /// <summary>
        /// Given the parent, is this block directly snapped to the exit?  We want to make sure it's explicitly
        /// attached to the edge, as opposed to inside and not attached.
        /// </summary>
        /// <returns><c>true</c>, if directly snapped to exit of scope was ised, <c>false</c> otherwise.</returns>
        public bool IsDirectlySnappedToExitOfScope(Vector3 offset)
        {
            if (Instruction.ContainingScope == null || Instruction.ContainingScope.MainStreetEnd != Instruction)
            {
                return false;
            }

            var stretchableParent = Instruction.ParentInstruction.View as StretchableInstructionBlockView;

            // The block counts as snapped to the exit only when its offset right attach point is
            // within 2 units of the parent's inner right wall and its y is within 1 unit of the
            // parent's y.
            if (stretchableParent.MaxX - stretchableParent.BackBlockWidth - (RightAttachPoint.position.x + offset.x) < 2)
            {
                var parentPosition = stretchableParent.Position();
                if (Mathf.Abs(parentPosition.y - Position().y) < 1)
                {
                    return true;
                }
            }

            return false;
        }

        public override Scope GetContainingScope()
        {
            return Instruction.ContainingScope;
        }

        public virtual void MarkAsDirtyForWiring(bool recursive = false)
        {
            AppManager.Instance.WireManager.MarkAsDirty(this);
        }

        public static float GetVisualWidthForInstructionsInStrip(BlockView startBlock, BlockView endBlock)
        {
            var startInstr = startBlock.Instruction;
            var endInstr = endBlock.Instruction;

            // Returns 0 when the end block is not to the right of the start block.
            if (!endInstr.IsSomewhereToTheRightOf(startInstr))
            {
                return 0;
            }

            // The end block's width is added first, and the loop stops before the end block, so
            // each block is counted exactly once. Blocks 100, 120 and 80 wide give 300.
            var size = endInstr.View.VisualSizeX;
            for (Instruction i = startInstr; i != endInstr; i = i.NextInstruction)
            {
                size += i.View.VisualSizeX;
            }

            return size;
        }
    }
}
