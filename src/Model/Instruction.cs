/*
 * Models one block of a visual program as a node in a graph. Each instruction sits in a doubly
 * linked strip of previous and next links, may belong to a Scope owned by a parent instruction,
 * and may be joined to other strips by one incoming wire and any number of outgoing wires. The
 * public editing operations (SetToNextOf, SetToPreviousOf, tree snapping, first or loose inner
 * placement, wiring and disconnecting) first check that no cycle or conflicting wire would result.
 * They then rewire links through private helpers, bracketed by ModelInvariants.Suspend/Unsuspend,
 * and keep the scope's main-street end consistent. Only at the end do they fire the OnPost hooks,
 * which update the attached BlockView and recompute reachability from start instructions. Block
 * modes are built once from the definition's mode menu, and switching the active mode rebuilds
 * parameter views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using UnityEngine;
using LEGO.WelraLor.Logger;
using BlockDefs;
using Views;
using Managers;

#pragma warning disable 219
#pragma warning disable 414

namespace Model
{
    /// <summary>
    /// Abstract base for every block in the model; subclasses override IsStart, IsScopeOwning and
    /// the virtual Do/Update hooks, while all link, scope and wire bookkeeping lives here and must
    /// go through these methods so the paired fields on both ends stay consistent.
    /// </summary>
    public abstract class Instruction : IAdornable
    {
        #region Private

        /// <summary>
        /// Horizontal distance, in view units, that OnPostDetachedFromPreviousWithWire shifts a
        /// block to the right when its predecessor link is turned into a wire, so the two resulting
        /// strips do not overlap on screen.
        /// </summary>
        private const float STRIP_SPLIT_MOVE_OFFSET = 50.0f;

        /// <summary>
        /// One logger shared by all instances; it is only written to when the DEBUG_MODEL feature
        /// is enabled.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared empty collection returned by NextWires whenever nextWires is null, so callers can
        /// read Count and index without null checks and without a new allocation per call.
        /// </summary>
        private static ReadOnlyCollection<Wire> NO_WIRES = new List<Wire>().AsReadOnly();

        #endregion

        #region Internal/Protected

        #endregion

        #region Public

        #region state knowledge
        /// <summary>
        /// Returns the cached flag kept by SetIsReachable; it is not recomputed on read, so it is
        /// only current after UpdateIsReachable has run with updates not suspended.
        /// </summary>
        public bool IsReachable
        {
            get
            {
                return isReachable;
            }
        }
        public bool IsSuspended
        {
            get
            {
                return updatesAreSuspended;
            }
        }
        /// <summary>
        /// While suspended, UpdateIsReachable returns immediately, so a batch of edits can run
        /// without recomputing reachability after each step.
        /// </summary>
        public void StartSuspending()
        {
            updatesAreSuspended = true;
        }
        /// <summary>
        /// Recomputes reachability once on resume, but only if suspension was actually active; a
        /// call without a prior StartSuspending does nothing.
        /// </summary>
        public void EndSuspending()
        {
            if (updatesAreSuspended)
            {
                updatesAreSuspended = false;
                UpdateIsReachable();
            }
        }
        public bool AccommodatesAreSuspended
        {
            get
            {
                return accommodatesAreSuspended;
            }
        }
        /// <summary>
        /// This flag only gates AccommodateInParent; ending the suspension does not replay an
        /// accommodation that was skipped while it was set.
        /// </summary>
        public void StartSuspendingAccommodation()
        {
            accommodatesAreSuspended = true;
        }
        /// <summary>
        /// Only clears the flag; callers that need a relayout must call AccommodateInParent
        /// themselves afterwards.
        /// </summary>
        public void EndSuspendingAccommodation()
        {
            if (accommodatesAreSuspended)
            {
                accommodatesAreSuspended = false;
            }
        }
        /// <summary>
        /// Asks the parent's stretchable view to lay out the rest of the strip from this
        /// instruction on. It does nothing when suspended, when the instruction is top-level (no
        /// scope), or when the parent's view is not a StretchableInstructionBlockView.
        /// </summary>
        public void AccommodateInParent()
        {
            if (accommodatesAreSuspended)
            {
                return;
            }
            if (ContainingScope != null)
            {
                StretchableInstructionBlockView piv = ContainingScope.OwningInstruction.View as StretchableInstructionBlockView;
                if (piv != null)
                {
                    piv.AccommodateRestOfStrip(this, false);
                }
            }
        }

        /// <summary>
        /// The view is told first and reachability is recomputed second, so the view handler sees
        /// the new links but the old reachability flag until OnPostReachabilityChanged follows.
        /// </summary>
        private void OnPostPreviousInstructionChanged()
        {
            if (View != null)
            {
                View.OnPostPreviousInstructionModified();
            }
            UpdateIsReachable();
        }
        /// <summary>
        /// Used when this may have gained or lost the first-inner slot of its scope; if it now
        /// holds that slot, its view is moved onto the parent's inner attach point so it sits at
        /// the scope's entry.
        /// </summary>
        private void OnPostOtherPredecessorChange()
        {
            UpdateIsReachable();
            if (IsFirstInnerOfScope && View != null)
            {
                View.SetPosition(BlockView.UPDATE_MODE_ALL, ParentInstruction.StretchableView.InnerAttachPoint.position);
            }
        }
        /// <summary>
        /// Fired after the incoming wire is created, removed or retargeted; it mirrors
        /// OnPostPreviousInstructionChanged but notifies the view through its wire-specific
        /// handler.
        /// </summary>
        private void OnPostPreviousWireChanged()
        {
            if (View != null)
            {
                View.OnPostPreviousWireChanged();
            }
            UpdateIsReachable();
        }
        /// <summary>
        /// Re-parents the view's transform after ContainingScope changed: top-level instructions go
        /// onto the programming canvas, and scoped ones into the container the parent view provides
        /// for that particular scope, since a parent may own several scopes.
        /// </summary>
        private void OnPostParentChange()
        {
            UpdateIsReachable();
            if (View != null)
            {
                Transform parentView;
                if (ContainingScope == null)
                {
                    parentView = AppManager.ProgrammingBlockCanvas;
                }
                else
                {
                    // Unlike AccommodateInParent this is a direct cast, so whenever a view exists
                    // here the parent's view must be a StretchableInstructionBlockView or the cast
                    // throws.
                    StretchableInstructionBlockView sibView = (StretchableInstructionBlockView)ContainingScope.OwningInstruction.View;
                    parentView = sibView.ViewForScope(ContainingScope);
                }
                View.SetParentTransform(parentView);
            }
        }
        /// <summary>
        /// Invoked on the old parent by InternalSetContainingScope before the child's scope field
        /// changes, so the override still sees the child inside lostFromScope.
        /// </summary>
        private void OnPreLoseChild(Instruction oldChild, Scope lostFromScope)
        {
            DoOnPreLoseChild(oldChild, lostFromScope);
        }
        /// <summary>
        /// Override point for scope-owning subclasses that must react before a child leaves one of
        /// their scopes; the base version does nothing.
        /// </summary>
        protected virtual void DoOnPreLoseChild(Instruction oldChild, Scope lostFromScope)
        {
            //do nothing
        }
        /// <summary>
        /// Runs on the block that just lost its positional predecessor and received a wire instead
        /// (see ReplacePredecessorRelationWithWire); the view is shifted right by
        /// STRIP_SPLIT_MOVE_OFFSET before the wire terminals are reset, so they attach at the new
        /// position.
        /// </summary>
        private void OnPostDetachedFromPreviousWithWire()
        {
            if (View != null)
            {
                View.SetPosition(BlockView.UPDATE_MODE_ALL, View.Position() + Vector3.right * (STRIP_SPLIT_MOVE_OFFSET));
            }
            if (PreviousWire != null) //that can happen when deleting blocks
            {
                AppManager.Instance.WireManager.ResetWireTerminals(PreviousWire);
            }
        }
        /// <summary>
        /// Pushes the current flag to the view; it does nothing before a view is attached, such as
        /// during construction.
        /// </summary>
        private void OnPostReachabilityChanged()
        {
            if (View != null)
            {
                View.OnPostReachabilityChanged(isReachable);
            }
        }

        /// <summary>
        /// Recalculates, whether this instruction is reachable from the START and updates the internal flag accordingly.
        /// <para>
        /// If this is a strip-follower (i.e. there is a port to tie this instruction to), then it is reachable iff its predecessor is reachable.
        /// </para>
        /// <para>
        /// If this instruction is a start, it is reachable.
        /// </para>
        /// <para>
        /// Otherwise it is unreachable.
        /// </para>
        /// </summary>
        public void UpdateIsReachable()
        {
            // Skipped entirely while suspended; EndSuspending performs the deferred recomputation.
            if (updatesAreSuspended)
            {
                return;
            }
            bool calc = CalcIsReachable();
            SetIsReachable(calc);
        }
        /// <summary>
        /// Example: the block right after a start in its strip has the start as predecessor, which
        /// is reachable, so it yields true; a loose block with no previous, no first-inner slot and
        /// no wire has no predecessor and yields false.
        /// </summary>
        private bool CalcIsReachable()
        {
            if (IsStart)
            {
                return true;
            }
            // PredecessorOfAnyKind checks, in order, the previous instruction, the parent when
            // this is first inner, and the wire origin, so reachability flows along all three
            // kinds of links.
            Instruction pred = PredecessorOfAnyKind();
            return pred != null && pred.isReachable;
        }
        /// <summary>
        /// Walks right along the strip from this, flipping each instruction whose flag differs and
        /// stopping at the first one that already matches, so unchanged tails are not revisited.
        /// Only the last flipped instruction's outgoing wires are then followed, recursively
        /// applying the same value to each wire target and its strip. Example: strip A-B-C with a
        /// wire C→D turns unreachable: A, B and C flip, changedRoot is C, and
        /// D.SetIsReachable(false) then handles D's strip. Inner scopes are not descended into
        /// here.
        /// </summary>
        private void SetIsReachable(bool newIsReachable)
        {
            Instruction changedRoot = null;
            for (Instruction ins = this; ins != null && ins.isReachable != newIsReachable; ins = ins.NextInstruction)
            {
                ins.isReachable = newIsReachable;
                ins.OnPostReachabilityChanged();
                // Per-instruction hook, called after the view was notified, for subclasses that
                // must propagate the change further.
                ins.UpdateReachabilityExtraActions();
                changedRoot = ins;
            }
            // Stays null when this instruction already had the requested value, in which case no
            // wires are followed.
            if (changedRoot != null)
            {
                ReadOnlyCollection<Wire> nws = changedRoot.NextWires;
                for (int i = 0; i < nws.Count; i++)
                {
                    nws[i].Target.SetIsReachable(newIsReachable);
                }
            }
        }
        /// <summary>
        /// Override point called once for every instruction whose reachability flag actually
        /// flipped.
        /// </summary>
        protected virtual void UpdateReachabilityExtraActions()
        {
            //do nothing
        }
        #endregion

        #region editor functions

        /// <summary>
        /// Exposes the active mode as the UniqueID of its definition. The setter picks the first
        /// available mode whose id equals the given string; a non-string value or an unknown id
        /// matches nothing and leaves the mode unchanged. Every available mode is cast to
        /// BlockMode, so they are all expected to be BlockMode instances.
        /// </summary>
        public object RawValue
        {
            get
            {
                return activeMode.Definition.UniqueID();
            }
            set
            {
                string sval = value as string;
                foreach (IBlockMode bmp in AvailableModes)
                {
                    BlockMode bm = (BlockMode)bmp;
                    if (bm.Definition.UniqueID() == sval)
                    {
                        ActiveMode = bm;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Taken from the block definition's default mode rather than from the DefaultMode
        /// property, which falls back to the first built mode when the definition's default was not
        /// built.
        /// </summary>
        public object DefaultRawValue
        {
            get
            {
                return BlockDefinition.DefaultMode().UniqueID();
            }
        }
        /// <summary>
        /// The value range is unbounded in both directions; a mode selection has no numeric limit.
        /// </summary>
        public float MinValue
        {
            get
            {
                return Single.MinValue;
            }
        }
        public float MaxValue
        {
            get
            {
                return Single.MaxValue;
            }
        }
        /// <summary>
        /// Null until a view is attached; every hook that touches the view checks for null first,
        /// so a model-only instruction can be edited without one.
        /// </summary>
        public BlockView View
        {
            get;
            set;
        }
        public IBlockDefinition BlockDefinition
        {
            get;
            private set;
        }
        public IBlockMode[] AvailableModes
        {
            get;
            private set;
        }
        /// <summary>
        /// Setting a mode stores it first and only does view work when the new mode is non-null and
        /// a view exists. On a real change of instance, every parameter view of the previous mode
        /// is destroyed immediately and an InstructionBlockView builds views for the new mode.
        /// Because modes share IParameter objects, a parameter in both modes is destroyed and
        /// recreated too. Assigning the same instance skips that and only reactivates views and
        /// refreshes the UI. The reactivation loop dereferences p.View, so every active parameter
        /// must have a view by then.
        /// </summary>
        public IBlockMode ActiveMode
        {
            get
            {
                return activeMode;
            }
            set
            {
                IBlockMode prevActiveMode = activeMode;
                activeMode = value;
                if ((activeMode != null) && (View != null))
                {
                    if (! ReferenceEquals(prevActiveMode, activeMode))
                    {
                        //destroy all parameters of prevActiveMode (one of them is invalid now) (to new parameters will be created on demand (otherwise we would mess up the xml))
                        if (prevActiveMode != null)
                        {
                            // DestroyImmediate is used so the old views are gone before
                            // CreateParametersForMode builds replacements in the same call.
                            foreach (IParameter p in prevActiveMode.Parameters)
                            {
                                if (p.View != null)
                                {
                                    GameObject.DestroyImmediate(p.View.gameObject);
                                }
                            }
                        }
                        //create new parameters
                        if (View is InstructionBlockView)
                        {
                            (View as InstructionBlockView).CreateParametersForMode(activeMode as BlockMode);
                        }
                    }
                    // Runs for an unchanged mode as well, re-enabling any parameter view that was
                    // deactivated elsewhere.
                    foreach (IParameter p in activeMode.Parameters) //reactivate
                    {
                        p.View.gameObject.SetActive(true);
                    }
                    View.UpdateUIForMode();
                }
            }
        }
        public IBlockMode DefaultMode
        {
            get;
            private set;
        }
        /// <summary>
        /// Computed on every read by walking back to the leftmost instruction across strips, scopes
        /// and wires; unlike IsReachable it ignores suspension and the cached flag.
        /// </summary>
        public bool IsConnectedToStart
        {
            get
            {
                return LeftMostInstructionAcrossWires.IsStart;
            }
        }
        #endregion

        #region metric

        /// <summary>
        /// Called only from the constructor, when View is still null, so assigning ActiveMode
        /// through the property does no view work and OnPostReachabilityChanged has no view to
        /// notify. isReachable starts true regardless of the graph; the real value is set by a
        /// later UpdateIsReachable.
        /// </summary>
        private void Initialize(IBlockDefinition blockDefinition, string id)
        {
            BlockDefinition = blockDefinition;
            Id = id;
            // Kept local and shadowing the field so the out parameter does not write the field
            // directly; the property setter then assigns it.
            IBlockMode activeMode; //local so no propertychanged is fired
            AvailableModes = CreateBlockModes(this, out activeMode);
            ActiveMode = activeMode;
            DefaultMode = activeMode;
            isReachable = true;
            OnPostReachabilityChanged();
        }
        /// <summary>
        /// Returns null when the definition has no mode menu, leaving AvailableModes and the active
        /// mode null. The two dictionaries are passed through every recursive call, so modes with
        /// the same parameter or port definition share one object; that sharing is what
        /// ResetInactiveParameters and the ActiveMode setter rely on. The fallback takes the first
        /// built mode, so at least one mode must survive the feature filter.
        /// </summary>
        private IBlockMode[] CreateBlockModes(Instruction instruction, out IBlockMode defaultBlockMode)
        {
            defaultBlockMode = null;
            Menu<IBlockModeDefinition, IBlockModeSubMenu> menu = instruction.BlockDefinition.BlockModes();
            if (menu == null)
            {
                return null;
            }
            Dictionary<IParameterDefinition, IParameter> existingParameters = new Dictionary<IParameterDefinition, IParameter>(); //share same parameters among all modes
            Dictionary<IPortParameterDefinition, Port> existingPorts = new Dictionary<IPortParameterDefinition, Port>(); //share same ports (but not port-parameters) among all modes
            List<IBlockMode> blockModes = new List<IBlockMode>();
            blockModes.AddRange(CreateBlockModes(menu.menuItems, instruction, existingParameters, existingPorts));
            // Matches by definition equality against the definition's default; when several match,
            // the first in menu order wins.
            defaultBlockMode = blockModes.Where(mode => mode.Definition == instruction.BlockDefinition.DefaultMode()).ToList().FirstOrDefault();
            if (defaultBlockMode == null)
            {
                defaultBlockMode = blockModes[0];
            }
            return blockModes.ToArray();
        }
        /// <summary>
        /// Flattens the menu depth-first in menu order: submenus are expanded in place, items whose
        /// mode is disabled by the feature manager are skipped, and entries that are neither a
        /// submenu nor a menu item are ignored.
        /// </summary>
        private List<IBlockMode> CreateBlockModes(
            MenuOrItem<IBlockModeDefinition, IBlockModeSubMenu>[] menuOrItems,
            Instruction instruction,
            Dictionary<IParameterDefinition, IParameter> existingParameters,
            Dictionary<IPortParameterDefinition, Port> existingPorts)
        {
            List<IBlockMode> ret = new List<IBlockMode>();
            for (int i = 0; i < menuOrItems.Length; i++)
            {
                if (menuOrItems[i] is SubMenu<IBlockModeDefinition, IBlockModeSubMenu>)
                {
                    SubMenu<IBlockModeDefinition, IBlockModeSubMenu> sub = (menuOrItems[i] as SubMenu<IBlockModeDefinition, IBlockModeSubMenu>);
                    ret.AddRange(CreateBlockModes(sub.menuItems, instruction, existingParameters, existingPorts));
                }
                else
                {
                    MenuItem<IBlockModeDefinition, IBlockModeSubMenu> item = (menuOrItems[i] as MenuItem<IBlockModeDefinition, IBlockModeSubMenu>);
                    if (item != null)
                    {
                        if (AppManager.Instance.FeatureManager.BlockModeDisabled(item.value))
                        {
                            continue;
                        }
                        ret.Add(CreateBlockMode(item.value, instruction, existingParameters, existingPorts));
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Delegates construction to the factory singleton and passes the shared dictionaries
        /// through, so the factory can reuse existing parameters and ports.
        /// </summary>
        private IBlockMode CreateBlockMode(IBlockModeDefinition definition,
            Instruction instruction,
            Dictionary<IParameterDefinition, IParameter> existingParameters,
            Dictionary<IPortParameterDefinition, Port> existingPorts)
        {
            return BlockModeFactory.Instance.CreateBlockMode(instruction, definition, existingParameters, existingPorts);
        }

        /// <summary>
        /// Returns every inactive mode's port and parameters to their defaults, except objects
        /// shared with the active mode, which keep their current values. Example: two modes that
        /// share one port leave that port untouched, while a parameter only the inactive mode uses
        /// is reset. AvailableModes and the active mode must be non-null.
        /// </summary>
        public void ResetInactiveParameters()
        {
            foreach (IBlockMode bm in AvailableModes)
            {
                if (ReferenceEquals(bm, activeMode))
                {
                    continue;
                }
                //port stays if same (like switch true <-> false) then it will be reset by child code
                if (!ReferenceEquals(activeMode.Port, bm.Port))
                {
                    bm.Port.RawValue = bm.Port.DefaultRawValue;
                }
                foreach (IParameter p in bm.Parameters)
                {
                    if (!activeMode.Parameters.Contains(p))
                    {
                        p.RawValue = p.DefaultRawValue;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Example: Id "abcdef123" with a view named "Block" gives "Ins(abcdef1/Block)"; without a
        /// view it gives "Ins(abcdef1)".
        /// </summary>
        public override string ToString()
        {
            return "Ins(" + ShortId + (View != null ? "/" + View.name : String.Empty) + ")";
        }

        #region internal/public hook access methods
        /// <summary>
        /// Lets other model classes trigger the first-inner hook on this instruction, which
        /// recomputes reachability and, if it still holds the slot, repositions its view.
        /// </summary>
        public void InternalDemoteFromFirstInner()
        {
            OnPostOtherPredecessorChange();
        }
        #endregion
        #endregion

        /// <summary>
        /// All state comes from Initialize; links, scope and wires start empty, so the new
        /// instruction is an isolated, top-level strip of one.
        /// </summary>
        public Instruction(IBlockDefinition blockDefinition, string id)
        {
            Initialize(blockDefinition, id);
        }

        public string Id
        {
            get;
            protected set;
        }
        public string ShortId
        {
            // Ids longer than seven characters are truncated to their first seven; shorter ids and
            // null are returned unchanged.
            get => Id != null && Id.Length > 7 ? Id.Substring(0, 7) : Id;
        }
        /// <summary>
        /// Only start instructions override this to true; starts are the roots of reachability and
        /// can never be wire targets or loose inner blocks.
        /// </summary>
        public virtual bool IsStart
        {
            get
            {
                return false;
            }
        }
        public Instruction PreviousInstruction
        {
            get
            {
                return previousInstruction;
            }
        }
        public Instruction NextInstruction
        {
            get
            {
                return nextInstruction;
            }
        }
        /// <summary>
        /// Stays within the strip: only previous links are followed, never parents or wires.
        /// </summary>
        public Instruction LeftMostInstruction
        {
            get
            {
                return FindLeftMostInstruction(this);
            }
        }

        /// <summary>
        /// Climbs through previous links, parent-of-first-inner and wire origins until nothing
        /// precedes. The loop has no visited set, so it relies on the cycle checks in the editing
        /// methods to keep the graph acyclic. CanBeWired compares these roots to find out whether
        /// two blocks are already connected.
        /// </summary>
        public Instruction LeftMostInstructionAcrossWires
        {
            get
            {
                Instruction ins = this;
                while (true)
                {
                    Instruction pred = ins.PredecessorOfAnyKind();
                    if (pred != null)
                    {
                        ins = pred;
                    }
                    else if (ins.PreviousWire != null)
                    {
                        ins = ins.PreviousWire.Origin;
                    }
                    else
                    {
                        break;
                    }
                }
                return ins;
            }
        }

        /// <summary>
        /// The empty-bodied loop advances until the head of the strip is reached.
        /// </summary>
        private static Instruction FindLeftMostInstruction(Instruction ins)
        {
            for (; ins.PreviousInstruction != null; ins = ins.PreviousInstruction) ;
            return ins;
        }

        /// <summary>
        /// Assigning the property directly fires no hooks; callers such as
        /// SnapInstructionTreeBeforeThis follow it with OnPostPreviousWireChanged to refresh
        /// reachability.
        /// </summary>
        public Wire PreviousWire { get; set; } //for all instructions after strip but only tail instructions - otherwise different strips could be inconsistent (in the case that an instruction has more than one incoming wire - usually not possible)

        /**
        * for one single instruction there can be multiple following wires forming a tree
        */
        public ReadOnlyCollection<Wire> NextWires
        {
            // AsReadOnly wraps the live list without copying, so a collection obtained earlier
            // reflects later additions and removals until the list is dropped on becoming empty.
            get
            {
                return nextWires == null ? NO_WIRES : nextWires.AsReadOnly();
            }
        }
        /// <summary>
        /// Drops the list once empty so NextWires falls back to the shared empty collection; it
        /// must only be called while at least one wire is registered, since nextWires is null
        /// otherwise.
        /// </summary>
        public void InternalRemoveFromNextWires(Wire w)
        {
            nextWires.Remove(w);
            if (nextWires.Count == 0)
            {
                nextWires = null;
            }
        }
        /// <summary>
        /// Allocated lazily with room for two wires, since most tails fan out to only a few strips.
        /// </summary>
        public void InternalAddToNextWires(Wire w)
        {
            if (nextWires == null)
            {
                nextWires = new List<Wire>(2);
            }
            nextWires.Add(w);
        }
        public void InternalOnPostPreviousWireChanged()
        {
            OnPostPreviousWireChanged();
        }
        public void InternalOnPostPreviousInstructionChanged()
        {
            OnPostPreviousInstructionChanged();
        }
        /// <summary>
        /// Public bridge to the splice; it fires no hooks, so callers must call
        /// OnPostPreviousInstructionChanged on the inserted head and on the returned former
        /// follower.
        /// </summary>
        public Instruction InternalInsertStripAfterThis(Instruction toBeInserted)
        {
            return InsertStripAfterThis(toBeInserted);
        }


        /// <summary>
        /// Splices the whole strip headed by toBeInserted between this and its old next: A-B with
        /// X-Y gives A-X-Y-B. The head must really head its strip and must not hold a first-inner
        /// slot, and this must not lie within that strip. Scope bookkeeping follows, and the
        /// main-street end moves to the inserted tail when it was this. It returns the old follower
        /// (B, or null) and fires no hooks.
        /// </summary>
        private Instruction InsertStripAfterThis(Instruction toBeInserted) //only local changes
        {
            if (toBeInserted == null)
            {
                throw new ArgumentException("ins==null");
            }
            if (toBeInserted.previousInstruction != null)
            {
                throw new ArgumentException("ins not first in strip");
            }
            if (toBeInserted.ContainingScope != null && toBeInserted.ContainingScope.FirstInnerInstruction == toBeInserted)
            {
                throw new ArgumentException("ins not first in strip (is first of parent)");
            }
            // True when this is the inserted head itself or one of its followers; linking would
            // then close the strip into a loop.
            if (IsSomewhereToTheRightOf(toBeInserted))
            {
                throw new ArgumentException("cycle");
            }
            // Taken before any links change, since the inserted strip's tail is where the old
            // follower must be attached.
            Instruction tbiRightMostInstruction = toBeInserted.RightMostInstruction;

            ModelInvariants.Mark(toBeInserted.RightMostInstruction);
            Instruction followerAfter = nextInstruction;
            toBeInserted.previousInstruction = this;
            tbiRightMostInstruction.nextInstruction = nextInstruction;
            if (followerAfter != null)
            {
                followerAfter.previousInstruction = tbiRightMostInstruction;
            }
            nextInstruction = toBeInserted;
            //adjust parenting if necessary. don't do anything if toBeInserted was disconnected previously (indicated by no allocated scope)
            if (toBeInserted.ContainingScope != null)
            {
                // A strip coming from another scope is disowned there; one from the same scope
                // only loses its loose-head entry, since it is no longer a strip head.
                if (! ReferenceEquals(toBeInserted.ContainingScope, ContainingScope))
                {
                    toBeInserted.ContainingScope.InternalDisown(toBeInserted);
                }
                else
                {
                    toBeInserted.ContainingScope.InternalRemoveFromFirsts(toBeInserted);
                }
            }
            // InternalSetContainingScope walks forward from the inserted head and stops at the
            // first instruction already in the target scope. Here that is the old follower, so
            // only the inserted strip is moved.
            toBeInserted.InternalSetContainingScope(ContainingScope);

            // Example: with A as the scope's main-street end, inserting X-Y after A makes Y the
            // end, so the main street still runs to the strip's tail.
            if (ContainingScope!=null && ContainingScope.MainStreetEnd==this)
            {
                ContainingScope.InternalSetMainStreetEnd(tbiRightMostInstruction);
            }

            return followerAfter;
        }

        /// <summary>
        /// When this has a previous, the work is done by the previous's InsertStripAfterThis, and
        /// hooks fire for the displaced follower (this) and the new head. Otherwise this heads its
        /// strip: the inserted strip's tail is linked to this, the inserted head takes over this's
        /// first-inner or loose-head role in the scope, and this gets its hook because its previous
        /// changed.
        /// </summary>
        private void InsertStripBeforeThis(Instruction toBeInserted)
        {
            if (toBeInserted == null)
            {
                throw new ArgumentException("ins==null");
            }
            if (toBeInserted.previousInstruction != null)
            {
                throw new ArgumentException("ins not first in strip");
            }
            if (toBeInserted.ContainingScope != null && toBeInserted.ContainingScope.FirstInnerInstruction == toBeInserted)
            {
                throw new ArgumentException("ins not first in strip (is first of parent)");
            }
            if (IsSomewhereToTheRightOf(toBeInserted))
            {
                throw new ArgumentException("cycle");
            }
            if (previousInstruction != null)
            {
                Instruction inChain = previousInstruction.InsertStripAfterThis(toBeInserted);
                if (inChain != null)
                {
                    inChain.OnPostPreviousInstructionChanged();
                }
                toBeInserted.OnPostPreviousInstructionChanged();
            }
            else
            {
                Instruction tbiRightMostInstruction = toBeInserted.RightMostInstruction;
                ModelInvariants.Mark(toBeInserted.RightMostInstruction);
                tbiRightMostInstruction.nextInstruction = this;
                previousInstruction = tbiRightMostInstruction;
                Scope scopeBefore = ContainingScope;
                // Captured before the scope lists change, since InternalRemoveFromFirsts below
                // would otherwise hide whether this held the first-inner slot.
                bool iAmFirstOfScopeBefore = scopeBefore != null && ReferenceEquals(scopeBefore.FirstInnerInstruction, this);
                if (toBeInserted.ContainingScope != null)
                {
                    if (! ReferenceEquals(toBeInserted.ContainingScope, ContainingScope))
                    {
                        toBeInserted.ContainingScope.InternalDisown(toBeInserted);
                    }
                    else
                    {
                        toBeInserted.ContainingScope.InternalRemoveFromFirsts(toBeInserted);
                    }
                }
                if (scopeBefore != null)
                {
                    // This is no longer a strip head, so it leaves the scope's list of heads
                    // before the inserted head is registered in its place.
                    scopeBefore.InternalRemoveFromFirsts(this);
                    if (iAmFirstOfScopeBefore)
                    {
                        scopeBefore.InternalAdoptAsFirst(toBeInserted);
                        toBeInserted.OnPostOtherPredecessorChange(); //can't call promote on toBeInserted (since it is not connected yet)
                    }
                    else
                    {
                        scopeBefore.InternalAdoptAsLoose(toBeInserted);
                    }
                }
                else
                {
                    // Top-level case: the walk moves only the inserted strip out of any old scope
                    // and stops at this, which already has a null scope.
                    toBeInserted.InternalSetContainingScope(scopeBefore);
                }
                OnPostPreviousInstructionChanged();
            }
        }
        /// <summary>
        /// Only cuts the link to the previous instruction. Inside a scope it recalculates the
        /// main-street end from the old previous when this was on the main street, and registers
        /// this as a loose head. It returns false and changes nothing when there was no previous,
        /// and it fires no hooks.
        /// </summary>
        private bool DisconnectFromPrevious()
        {
            if (previousInstruction == null)
            {
                return false;
            }
            Instruction prev = previousInstruction;
            ModelInvariants.Suspend();
            ModelInvariants.Mark(new Instruction[] { this, previousInstruction, nextInstruction });
            // Must be read before the links are cut, because IsOnMainStreet walks back from the
            // end through predecessors.
            bool wasOnMainStreet = IsOnMainStreet;
            previousInstruction.nextInstruction = null;
            previousInstruction = null;
            if (ContainingScope != null)
            {
                if (wasOnMainStreet)
                {
                    AdjustMainStreetEnd(prev);
                }
                ContainingScope.InternalAdoptAsLoose(this);
            }
            ModelInvariants.Unsuspend();
            return true;
        }

        /// <summary>
        /// The scope derives the new end from the candidate, normally the instruction that was just
        /// cut off or the wire origin that was removed.
        /// </summary>
        private void AdjustMainStreetEnd(Instruction candidate)
        {
            ContainingScope.InternalSetMainStreetEnd(ContainingScope.CalcNewMainStreetEnd(candidate));
        }
        /// <summary>
        /// Tolerant variant of RemovePrevWire, which throws when there is no wire.
        /// </summary>
        private void UnplugPreviousWire()
        {
            if (PreviousWire != null)
            {
                RemovePrevWire();
            }
        }
        /// <summary>
        /// Each RemovePrevWire on a target removes that wire from this list, so the loop re-reads
        /// the first entry until Count reaches zero.
        /// </summary>
        private void UnplugNextWires()
        {
            while (NextWires.Count > 0)
            {
                ModelInvariants.Suspend();
                ModelInvariants.Mark(new Instruction[] { this, NextWires[0].Target });
                NextWires[0].Target.RemovePrevWire();
                ModelInvariants.Unsuspend();
            }
        }

        /// <summary>
        /// Null means the instruction sits at the top level of the programming canvas.
        /// </summary>
        public Scope ContainingScope //keep state (not only hook/service) for painting!!
        {
            get;
            private set;
        }
        /// <summary>
        /// Moves this and every following instruction of its strip into scope, stopping at the
        /// first one already there. Each moved instruction's old parent is notified first, then its
        /// scope is set and its view re-parented. Wires cannot span the change, so the outgoing
        /// wires of the last moved instruction and this instruction's incoming wire are unplugged.
        /// Example: in X-Y-B with B already in scope, X and Y move, Y's outgoing wires and X's
        /// incoming wire are removed. It is a no-op when this already has scope.
        /// </summary>
        public void InternalSetContainingScope(Scope scope)
        {
            if (ReferenceEquals(ContainingScope, scope))
            {
                return;
            }
            ModelInvariants.Suspend();
            ModelInvariants.Mark(new Instruction[] { this, previousInstruction, nextInstruction });
            ModelInvariants.Mark(new Scope[] { ContainingScope, scope });
            Instruction tbi = this;
            Instruction beforeTbi = null;
            for (; tbi != null; tbi = tbi.NextInstruction)
            {
                if (ReferenceEquals(tbi.ContainingScope, scope))
                {
                    break;
                }
                beforeTbi = tbi;
                ScopeOwningInstruction oldParent = tbi.ParentInstruction;
                if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
                {
                    logger.Debug("oldParent: " + oldParent + ", ins: " + tbi);
                }
                if (oldParent != null)
                {
                    oldParent.OnPreLoseChild(tbi, tbi.ContainingScope);
                }
                tbi.ContainingScope = scope;
                tbi.OnPostParentChange();
            }
            if (beforeTbi != null)
            {
                beforeTbi.UnplugNextWires();
            }
            UnplugPreviousWire();
            ModelInvariants.Unsuspend();
        }
        /// <summary>
        /// Makes this strip follow instructionToBeNextOf: its former follower is reattached after
        /// this strip's tail. The checks reject cycles along the strip, through parents and mixed,
        /// an incoming wire from anything else, and outgoing wires that would end up mid-strip or
        /// clash at the tail. A wire already running from the target to this is replaced by the
        /// direct link. The target's outgoing wires then move to the new tail.
        /// </summary>
        public void SetToNextOf(Instruction instructionToBeNextOf)
        {
            if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
            {
                logger.Debug("SetToNextOf - " + this + " - of " + instructionToBeNextOf);
            }
            if (instructionToBeNextOf == null || ReferenceEquals(instructionToBeNextOf, this))
            {
                throw new ArgumentException("ins=" + instructionToBeNextOf);
            }
            if (IsTransitivePredecessorOfWithinScope(instructionToBeNextOf))
            {
                throw new ArgumentException("will not build cycles.");
            }
            if (instructionToBeNextOf.IsDescendantOf(this))
            {
                throw new ArgumentException("will not build parent cycles.");
            }
            if (IsSomewhereUpOrToTheLeftOf(instructionToBeNextOf))
            {
                throw new ArgumentException("will not build hybrid cycles.");
            }
            if (PreviousWire != null && !ReferenceEquals(PreviousWire.Origin, instructionToBeNextOf))
            {
                throw new ArgumentException("Previous-wire is in the way");
            }
            // The wire that will become the direct link does not count. Example: the target has
            // wires to this and to Z, so the count drops from 2 to 1, and any wire at this strip's
            // tail then throws.
            int nextWiresToBeNextOf = instructionToBeNextOf.NextWires.Count;
            if (PreviousWire != null && ReferenceEquals(PreviousWire.Origin, instructionToBeNextOf))
            {
                nextWiresToBeNextOf--;
            }
            int nextWiresRightMost = RightMostInstruction.NextWires.Count;
            if (nextWiresToBeNextOf > 0 && nextWiresRightMost > 0)
            {
                throw new ArgumentException("Can't combine next-wires");
            }
            // The target's old follower will be attached after this strip's tail, so that tail's
            // own outgoing wires would end up in the middle of a strip.
            if (instructionToBeNextOf.NextInstruction != null && nextWiresRightMost > 0)
            {
                throw new ArgumentException("Can't combine next-wires with next");
            }
            // Already in place; returning here avoids disconnecting and re-splicing for nothing.
            if (ReferenceEquals(instructionToBeNextOf.NextInstruction, this))
            {
                return;
            } //no-op
            // Hooks are suppressed here; they fire once at the end, after the new links exist.
            DisconnectFromPredecessors(false);
            if (PreviousWire != null && ReferenceEquals(PreviousWire.Origin, instructionToBeNextOf))
            {
                UnplugPreviousWire();
            }
            ModelInvariants.Suspend();
            ModelInvariants.Mark(new Instruction[] { this, previousInstruction, nextInstruction, instructionToBeNextOf });
            ModelInvariants.Mark(ContainingScope);
            Instruction rightmost = RightMostInstruction;
            Instruction btbsFollowerAfter = instructionToBeNextOf.InsertStripAfterThis(this); //before is, after is not okay in this case!
            // The target is no longer a strip tail, so its remaining outgoing wires continue from
            // this strip's tail. Example: T had a wire to Z; after T-this-…-R the wire becomes
            // R→Z.
            instructionToBeNextOf.MoveNextWires(rightmost);
            ModelInvariants.Unsuspend();
            OnPostPreviousInstructionChanged();
            if (btbsFollowerAfter != null)
            {
                btbsFollowerAfter.OnPostPreviousInstructionChanged();
            }
        }
        /// <summary>
        /// Places this strip directly before bePreviousOf. Its tail must have no outgoing
        /// continuation left, not counting a wire to bePreviousOf that the direct link replaces; a
        /// main-street end counts as one. bePreviousOf's incoming wire moves to this strip's head.
        /// When this has an incoming wire and shares bePreviousOf's scope, the scope's main-street
        /// end is captured beforehand and restored if the splice changed it.
        /// </summary>
        public void SetToPreviousOf(Instruction bePreviousOf)
        {
            if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
            {
                logger.Debug("SetToPreviousOf - " + this + " - of " + bePreviousOf);
            }
            if (bePreviousOf == null || ReferenceEquals(bePreviousOf, this))
            {
                throw new ArgumentException("ins=" + bePreviousOf);
            }
            if (bePreviousOf.IsTransitivePredecessorOfWithinScope(this))
            {
                throw new ArgumentException("will not build cycles.");
            }
            if (bePreviousOf.IsDescendantOf(this))
            {
                throw new ArgumentException("will not build parent cycles.");
            }
            if (IsSomewhereUpOrToTheLeftOf(bePreviousOf))
            {
                throw new ArgumentException("will not build hybrid cycles.");
            }
            Instruction origOfBePreviousOf = bePreviousOf.PredecessorOfAnyKind();
            if (PreviousWire != null && origOfBePreviousOf != null && !ReferenceEquals(origOfBePreviousOf, this))
            {
                throw new ArgumentException("Previous-wire is in the way");
            }
            Instruction bePrevMainStreetEnd = (bePreviousOf.ContainingScope != null
                && PreviousWire != null && ReferenceEquals(ContainingScope, bePreviousOf.ContainingScope)
                ) ? bePreviousOf.ContainingScope.MainStreetEnd : null; //stays the same
            Instruction rightMost = RightMostInstruction;
            bool unpluggedPrevToBePrev = false;

            // Counts the tail's outgoing continuations; example: a tail that is main-street end
            // with one wire to bePreviousOf counts 0+1-1 = 0 and may proceed.
            int nextWiresRightMost = rightMost.NextWires.Count;
            if (rightMost.ContainingScope != null && rightMost.ContainingScope.MainStreetEnd == rightMost)
            {
                nextWiresRightMost++;
            }
            if (bePreviousOf.PreviousWire != null && ReferenceEquals(bePreviousOf.PreviousWire.Origin, rightMost))
            {
                nextWiresRightMost--;
                unpluggedPrevToBePrev = true;
            }
            if (nextWiresRightMost > 0)
            {
                throw new ArgumentException("Rightmost's next-wires are in the way");
            }
            // Remembered so the hook can fire at the end if this lost its previous without gaining
            // a new one.
            Instruction prevPrev = previousInstruction;
            DisconnectFromPredecessors(false);
            if (unpluggedPrevToBePrev)
            {
                bePreviousOf.UnplugPreviousWire();
            }
            ModelInvariants.Suspend();
            ModelInvariants.Mark(new Instruction[] { this, PreviousInstruction, NextInstruction, bePreviousOf });
            ModelInvariants.Mark(ContainingScope);
            bePreviousOf.InsertStripBeforeThis(this);
            // bePreviousOf no longer heads a strip, so its incoming wire is handed to this strip's
            // head; a wire that would start at this is dropped instead.
            bePreviousOf.MovePreviousWire(this);
            if (bePrevMainStreetEnd != null && !ReferenceEquals(bePrevMainStreetEnd, bePreviousOf.ContainingScope.MainStreetEnd)) //was autmatically updated if bePrevMainStreetEnd was in a scope of to-be-prev or the rightmost was the main-street-end. reset this restriction
            {
                bePrevMainStreetEnd.SetAsMainStreetEnd();
            }
            ModelInvariants.Unsuspend();
            // When bePreviousOf had a previous, InsertStripBeforeThis already fired this
            // instruction's hook; this covers the case where this ends up with no previous after
            // having had one.
            if (prevPrev != null && previousInstruction == null)
            {
                OnPostPreviousInstructionChanged();
            }
        }
        /// <summary>
        /// Attaches a selected tree (root strip plus nested leaves) after this. If this already has
        /// a follower or its tail has an outgoing continuation, the tree must have exactly one
        /// leaf, because the old follower or wires are reattached after that single right leaf. The
        /// tree is detached, moved into this scope if needed, and spliced in. The main-street end
        /// moves to the right leaf if this was the end. Invariants are verified before the hooks
        /// fire.
        /// </summary>
        public void SnapInstructionTreeAfterThis(InstructionTreeSelection tree)
        {
            if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
            {
                logger.Debug("InsertInstructionTreeAfterThis - " + this + " - tree: " + tree.Root);
            }
            if (tree == null || tree.Root == null || ReferenceEquals(tree.Root, this))
            {
                throw new ArgumentException("tree=" + tree);
            }
            Instruction root = tree.Root;
            if (ReferenceEquals(NextInstruction, root))
            {
                return;
            }
            // Lets the selection reject a transfer into this scope before anything is modified.
            tree.CheckScopeTransferIfDisconnected(ContainingScope);
            if (root.IsTransitivePredecessorOf(this))
            {
                throw new ArgumentException("will not build cycles.");
            }
            if (root.IsSomewhereUpOrToTheLeftOf(this))
            {
                throw new ArgumentException("will not build hybrid cycles.");
            }
            if (root.PreviousWire != null && !ReferenceEquals(root.PreviousWire.Origin, this))
            {
                throw new ArgumentException("Previous-wire is in the way");
            }
            Instruction rightMost = RightMostInstruction;
            int nextWiresRightMost = rightMost.NextWires.Count;
            if (rightMost.IsMainStreetEnd)
            {
                nextWiresRightMost++;
            }
            if (NextInstruction != null || nextWiresRightMost > 0)
            {
                if (tree.LeafCount > 1)
                {
                    throw new ArgumentException("cannot connect this tree in between instructions.");
                }
            }

            // The leftmost leaf's outgoing wires would conflict with this instruction's follower
            // or wires at the join.
            int nextWiresLeafLeft = tree.Leaves[0].NextWires.Count;
            if (!ReferenceEquals(root.ContainingScope, ContainingScope))
            {
                // A tree moving in from another scope loses its wires during the move, so they
                // cannot conflict.
                nextWiresLeafLeft = 0;
            }
            // A wire from this to the root is replaced by the direct link, so it no longer
            // occupies the tail.
            if (root.PreviousWire != null && ReferenceEquals(root.PreviousWire.Origin, this))
            {
                nextWiresRightMost--;
            }
            if (nextWiresRightMost > 0 && nextWiresLeafLeft > 0)
            { //rightmost conditions
                throw new ArgumentException("wires in the way");
            }
            if (NextInstruction != null && nextWiresLeafLeft > 0)
            {
                throw new ArgumentException("wires in the way");
            }

            // Read before anything moves, while the selection still describes the tree's original
            // shape.
            Instruction rightLeafBeforeMotion = tree.SingleRightLeaf;
            ModelInvariants.Suspend();

            if (root.PreviousWire != null)
            {
                root.RemovePrevWire();
            }
            tree.Root.DisconnectFromPredecessors();
            if (!ReferenceEquals(ContainingScope, root.ContainingScope))
            {
                tree.Root.OnPostPreviousInstructionChanged();
                tree.MoveToScope(ContainingScope);
            }
            tree.InternalDisconnectLeavesFromStrips(true);
            bool wasMainStreetEnd = IsMainStreetEnd;
            Instruction oldNextInstruction = NextInstruction;
            // When this is its strip's tail, its outgoing wires now continue from the tree's right
            // leaf.
            if (ReferenceEquals(this, rightMost))
            {
                MoveNextWires(rightLeafBeforeMotion);
                //rightMost wire belongs to strip to be moved so no special case for end of main street
            }
            if (oldNextInstruction != null)
            {
                oldNextInstruction.DisconnectFromPredecessors();
            }
            InsertStripAfterThis(root);
            // The old follower is reattached after the tree, so A-B with tree R…L becomes A-R…L-B.
            if (oldNextInstruction != null)
            {
                rightLeafBeforeMotion.InsertStripAfterThis(oldNextInstruction);
            }
            // SetAsMainStreetEnd requires the leaf to already be linked into the scope behind the
            // owner and to have no next, so this must come after both inserts.
            if (wasMainStreetEnd) //after inserts!
            {
                rightLeafBeforeMotion.SetAsMainStreetEnd();
            }
            ModelInvariants.Unsuspend();
            ModelInvariants.Verify();
            root.OnPostPreviousInstructionChanged();
            if (oldNextInstruction != null)
            {
                oldNextInstruction.OnPostPreviousInstructionChanged();
            }
        }
        /// <summary>
        /// Delegates when this has a previous (snap after it) or holds the first-inner slot (snap
        /// as first inner of the scope). Otherwise this heads a loose or top-level strip: a
        /// single-leaf tree is placed in front of it, and any incoming wire of this, unless it
        /// comes from the right leaf, is recreated on the tree's root.
        /// </summary>
        public void SnapInstructionTreeBeforeThis(InstructionTreeSelection tree)
        {
            if (PreviousInstruction != null)
            {
                PreviousInstruction.SnapInstructionTreeAfterThis(tree);
                return;
            }
            else if (IsFirstInnerOfScope)
            {
                tree.SnapAsFirstInnerOf(ContainingScope);
                return;
            }
            if (tree == null || tree.Root == null || ReferenceEquals(tree.Root, this))
            {
                throw new ArgumentException("tree=" + tree);
            }
            if (IsStart)
            {
                throw new ArgumentException("receiver is start");
            }
            if (tree.LeafCount != 1)
            {
                throw new ArgumentException("cannot connect this tree as previous of...");
            }
            tree.CheckScopeTransferIfDisconnected(ContainingScope);
            Instruction root = tree.Root;
            Instruction rightLeaf = tree.SingleRightLeaf;
            if (ReferenceEquals(PreviousInstruction, rightLeaf))
            {
                return; //no-op
            }
            if (IsTransitivePredecessorOf(rightLeaf))
            {
                throw new ArgumentException("will not build cycles.");
            }
            if (IsSomewhereUpOrToTheLeftOf(rightLeaf))
            {
                throw new ArgumentException("will not build hybrid cycles.");
            }
            // Rejects when the root already precedes this but the right leaf does not; the new
            // link would then form a loop.
            if (root.IsTransitivePredecessorOf(this) && !rightLeaf.IsTransitivePredecessorOf(this))
            {
                throw new ArgumentException("will not build cycles.");
            }

            // Wire counts as 0 or 1. Example: a wire from the right leaf to this gives 0 for this
            // and one fewer for the leaf, because the direct link replaces that wire.
            int prevWireLeft = PreviousWire == null ? 0 : 1;
            int prevWireRoot = root.PreviousWire == null ? 0 : 1;
            int nextWiresLeaf = rightLeaf.NextWires.Count;
            if (PreviousWire != null && ReferenceEquals(PreviousWire.Origin, rightLeaf))
            {
                prevWireLeft--;
                nextWiresLeaf--;
            }
            // A tree from another scope loses its wires when it is moved, so its counts are
            // cleared.
            if (!ReferenceEquals(root.ContainingScope, ContainingScope))
            {
                prevWireRoot = nextWiresLeaf = 0;
            }
            if (prevWireLeft > 0 && prevWireRoot > 0)
            {
                throw new ArgumentException("Previous-wire is in the way");
            }
            if (nextWiresLeaf > 0)
            {
                throw new ArgumentException("Previous-wire is in the way");
            }
            // After the splice the wire origin would lie inside the tree that now precedes this,
            // which would loop back.
            if (prevWireLeft > 0 && tree.Instructions.Contains(PreviousWire.Origin))
            {
                throw new ArgumentException("Previous-wire is in the way");
            }

            ModelInvariants.Suspend();
            root.DisconnectFromPredecessors();
            if (!ReferenceEquals(root.ContainingScope, ContainingScope))
            {
                if (root.PreviousWire != null)
                {
                    root.RemovePrevWire();
                }
                tree.MoveToScope(ContainingScope);
            }
            tree.InternalDisconnectLeavesFromStrips(true);
            Instruction oldWireOrigin = null;
            if (PreviousWire != null)
            {
                if (!ReferenceEquals(PreviousWire.Origin, rightLeaf)) //also reconnect prevwire if it is the PreviousWire.Origin
                {
                    oldWireOrigin = PreviousWire.Origin;
                }
                RemovePrevWire();
            }
            DisconnectFromPredecessors();
            rightLeaf.InsertStripAfterThis(this);
            if (oldWireOrigin != null)
            {
                // The incoming wire moves from this, now mid-strip, to the new strip head; the new
                // wire is assigned directly, so the hook is called explicitly.
                root.PreviousWire = new Wire(oldWireOrigin, root);
                root.OnPostPreviousWireChanged(); //for update of m_reachable
            }
            ModelInvariants.Unsuspend();
            ModelInvariants.Verify();
            OnPostPreviousInstructionChanged();
        }
        /// <summary>
        /// Retargets this instruction's incoming wire to newTarget and notifies both ends. Example:
        /// wire O→this becomes O→N. If newTarget is the wire's own origin, the wire would point at
        /// itself and is removed instead.
        /// </summary>
        private void MovePreviousWire(Instruction newTarget)
        {
            if (PreviousWire != null)
            {
                Wire w = PreviousWire; //clone wire. when order of instructions change this->oldPrev->newTarget->oldPrev is not working with same wire
                if (!ReferenceEquals(w.Origin, newTarget))
                {
                    Instruction oldTarget = w.Target;
                    w.Target = newTarget;
                    newTarget.OnPostPreviousWireChanged();
                    oldTarget.OnPostPreviousWireChanged();
                }
                else
                {
                    w.InternalRemove();
                }
            }
        }
        /// <summary>
        /// Gives all outgoing wires the new origin, except those that already target newOrigin;
        /// these would become self-loops and are removed instead. The wires are sorted into two
        /// lists first because changing an origin or removing a wire alters NextWires during
        /// iteration; each affected target recomputes reachability.
        /// </summary>
        private void MoveNextWires(Instruction newOrigin)
        {
            if (NextWires.Count > 0)
            {
                List<Wire> notOverlapping = new List<Wire>();
                List<Wire> overlapping = new List<Wire>();
                for (int i = 0; i < NextWires.Count; i++)
                {
                    Wire w = NextWires[i];
                    if (!ReferenceEquals(w.Target, newOrigin))
                    {
                        notOverlapping.Add(w);
                    }
                    else
                    {
                        overlapping.Add(w);
                    }
                }
                for (int i = notOverlapping.Count - 1; i >= 0; i--) //modifies NextWires, backwards
                {
                    notOverlapping[i].Origin = newOrigin;
                    notOverlapping[i].Target.OnPostPreviousWireChanged();
                }
                for (int i = overlapping.Count - 1; i >= 0; i--) //modifies NextWires, backwards
                {
                    overlapping[i].InternalRemove(); //don't disconnect but keep connected after loop
                    overlapping[i].Target.OnPostPreviousWireChanged();
                }
            }
        }
        /// <summary>
        /// A wire may only end at a strip head that has no previous, no wire, is not a start and is
        /// not this. The two ends must lie in different wire-connected groups, judged by their
        /// leftmost roots. The target must share this scope (outer wire) or, for an inner wire, sit
        /// in a scope this instruction owns.
        /// </summary>
        public bool CanBeWired(Instruction target, bool inner = false)
        {
            //no start as target and no prev or prev-wires otherwise could lead to double ins target
            if (ReferenceEquals(target, this) || target.IsStart || target.PreviousInstruction != null || target.PreviousWire != null)
            {
                return false;
            }
            //prevent wire cycles
            if (ReferenceEquals(LeftMostInstructionAcrossWires, target.LeftMostInstructionAcrossWires))
            {
                return false;
            }
            //target is free
            if (!inner && ReferenceEquals(target.ContainingScope, ContainingScope))
            {
                return true;
            }
            // IsScopeOwning is checked first, so the as-cast to ScopeOwningInstruction is expected
            // to succeed here.
            if (inner && IsScopeOwning && target.ContainingScope != null && ((this as ScopeOwningInstruction).Scopes).Contains(target.ContainingScope))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Makes this strip the first inner sequence of scope. It rejects parent cycles, mixed
        /// cycles and a non-inner incoming wire inside the same scope; an inner wire is unplugged
        /// instead. The main-street end is reset to this strip's tail when it was the owner itself
        /// (empty main street) or is no longer reachable from the owner.
        /// </summary>
        public void SetToFirstInnerOf(Scope scope)
        {
            if (scope == null)
            {
                throw new ArgumentException("scope=" + scope);
            }
            if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
            {
                logger.Debug("SetToFirstInnerOf - " + this + " - of " + scope.OwningInstruction);
            }
            if (scope.OwningInstruction.IsDescendantOf(this))
            {
                throw new ArgumentException("cycle=");
            }
            if (IsSomewhereUpOrToTheLeftOf(scope.OwningInstruction))
            {
                throw new ArgumentException("will not build hybrid cycles.");
            }
            if (PreviousWire != null && ReferenceEquals(ContainingScope, scope) && !PreviousWire.IsInnerWire)
            {
                throw new ArgumentException("prev-wire is in the way");
            }
            if (ReferenceEquals(scope.FirstInnerInstruction, this))
            {
                return; //no-op
            }
            ModelInvariants.Suspend();
            ModelInvariants.Mark(new Instruction[] { this, PreviousInstruction, NextInstruction });
            ModelInvariants.Mark(new Scope[] { ContainingScope, scope });
            DisconnectFromPredecessors(false);
            if (PreviousWire != null)
            {
                UnplugPreviousWire();
            }
            scope.InternalAdoptAsFirst(this);
            // Example: a fresh scope whose end is its owner gets this strip's tail as end; an end
            // still reached from the owner through the new first strip is kept.
            if (ReferenceEquals(scope.MainStreetEnd, scope.OwningInstruction) || !scope.OwningInstruction.IsTransitivePredecessorOf(scope.MainStreetEnd))
            {
                scope.InternalSetMainStreetEnd(RightMostInstruction);
            }
            OnPostOtherPredecessorChange();
            ModelInvariants.Unsuspend();
            OnPostPreviousInstructionChanged();
        }
        /// <summary>
        /// Moves this strip into scope as a loose sequence with no predecessor. It is a no-op when
        /// the strip is already one of the scope's inner sequences or when this is a start, since
        /// starts may not be loose inner blocks.
        /// </summary>
        public void SetToLooseInnerOf(Scope scope)
        {
            if (scope == null)
            {
                throw new ArgumentException("scope=" + scope);
            }
            if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
            {
                logger.Debug("SetToLooseInnerOf - " + this + " - of " + scope.OwningInstruction);
            }
            if (scope.OwningInstruction.IsDescendantOf(this))
            {
                throw new ArgumentException("cycle=");
            }
            if (IsSomewhereUpOrToTheLeftOf(scope.OwningInstruction))
            {
                throw new ArgumentException("will not build hybrid cycles.");
            }
            if (scope.InnerSequences.Contains(this))
            {
                return; //no-op
            }
            if (IsStart)
            {
                return;
            } //no-op
            ModelInvariants.Mark(new Instruction[] { this, PreviousInstruction, NextInstruction });
            ModelInvariants.Mark(new Scope[] { ContainingScope, scope });
            DisconnectFromPredecessors(true);
            scope.InternalAdoptAsLoose(this);
            ModelInvariants.Verify();
        }
        /// <summary>
        /// Public form that fires the previous-instruction hook when a link was actually cut.
        /// </summary>
        public void DisconnectFromPredecessors()
        {
            if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
            {
                logger.Debug("DisconnectFromPredecessors - " + this);
            }
            DisconnectFromPredecessors(true);
        }
        /// <summary>
        /// Cuts the previous link and always re-registers this as a loose head of its scope, even
        /// without a previous, because it may have held the first-inner slot. The main-street end
        /// is recalculated only when no incoming wire keeps this on the main street.
        /// callPrevHook=false lets composite operations fire the hook once at the end.
        /// </summary>
        private void DisconnectFromPredecessors(bool callPrevHook)
        {
            Instruction prev = previousInstruction;
            bool wasOnMainStreet = IsOnMainStreet;
            bool didDisconnectFromPrev = DisconnectFromPrevious();
            ModelInvariants.Suspend();
            ModelInvariants.Mark(new Instruction[] { this, PreviousInstruction, NextInstruction });
            ModelInvariants.Mark(ContainingScope);
            if (ContainingScope != null)
            {
                ContainingScope.InternalAdoptAsLoose(this); //re-set as loose since it had no PreviousInstruction anymore (might have been as first or in main-street)
                if (wasOnMainStreet && PreviousWire == null)
                {
                    AdjustMainStreetEnd(prev);
                }
            }
            ModelInvariants.Unsuspend();
            if (didDisconnectFromPrev)
            {
                if (callPrevHook)
                {
                    OnPostPreviousInstructionChanged();
                }
            }
        }
        /// <summary>
        /// Cuts predecessors, has the scope disown this, then moves the strip to top level. The
        /// followers come along because they still carry the old scope, and wires across the
        /// boundary are unplugged by InternalSetContainingScope.
        /// </summary>
        public void DisconnectFromContainingScope()
        {
            if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
            {
                logger.Debug("DisconnectFromContainingScope - " + this);
            }
            ModelInvariants.Suspend();
            ModelInvariants.Mark(new Instruction[] { this, PreviousInstruction, NextInstruction });
            ModelInvariants.Mark(ContainingScope);
            DisconnectFromPredecessors();
            bool hadContainingScope = ContainingScope != null;
            if (hadContainingScope)
            {
                ContainingScope.InternalDisown(this);
            }
            InternalSetContainingScope(null);
            ModelInvariants.Unsuspend();
        }
        /// <summary>
        /// Isolates this strip completely: links and scope first, then any outgoing wires still on
        /// the strip tail and the incoming wire, which are unplugged tolerantly because the scope
        /// change may already have removed them.
        /// </summary>
        public void DisconnectFromGraph()
        {
            DisconnectFromPredecessors();
            DisconnectFromContainingScope();
            RightMostInstruction.UnplugNextWires();
            UnplugPreviousWire();
        }
        /// <summary>
        /// Turns the positional link (previous, or parent when first inner) into a wire from the
        /// same instruction. The main-street end is saved first and restored afterwards because
        /// disconnecting recalculates it.
        /// </summary>
        public void ReplacePrevInstructionWithWire()
        {
            if (!HasPositionalPredecessor)
            {
                throw new ArgumentException("no predecessor to wire to");
            }
            Instruction mainStreetEnd = !IsOnMainStreet ? null : ContainingScope.MainStreetEnd;
            Instruction posPred = PositionalPredecessor();
            DisconnectFromPredecessors();
            AddPrevWire(posPred);
            if (mainStreetEnd != null)
            {
                ContainingScope.InternalSetMainStreetEnd(mainStreetEnd);
            }
        }
        /// <summary>
        /// Checks that the wire is new, that this has no positional predecessor, that no loop
        /// results and that origin shares this scope or owns it. The wire is then created, and
        /// origin's existing positional follower (its next, or the scope's first inner when origin
        /// is the parent) is itself converted to a wire. Origin thus ends up fanning out through
        /// wires instead of a strip link.
        /// </summary>
        public void AddPrevWire(Instruction origin) //for dragNdrop/bindings
        {
            if (origin == null || ReferenceEquals(origin, this))
            {
                throw new ArgumentException("origin=" + origin);
            }
            if (PreviousWire != null)
            {
                throw new ArgumentException("already has PreviousWire");
            }
            if (HasPositionalPredecessor)
            {
                throw new ArgumentException("already has predecessor");
            }
            if (IsTransitivePredecessorOf(origin))
            {
                throw new ArgumentException("would lead to loop");
            }
            // An inner wire runs from the parent into one of its scopes; any other wire must stay
            // within one scope.
            bool inner = ContainingScope != null && ReferenceEquals(ContainingScope.OwningInstruction, origin);
            if (!ReferenceEquals(origin.ContainingScope, ContainingScope) && !inner)
            {
                throw new ArgumentException("wire-prev must be parent or have same parent");
            }

            ModelInvariants.Suspend();
            ModelInvariants.Mark(new Instruction[] { this, PreviousInstruction, NextInstruction });
            ModelInvariants.Mark(ContainingScope);
            PreviousWire = new Wire(origin, this);
            if (ReferenceEquals(origin, ParentInstruction))
            {
                if (ContainingScope.FirstInnerInstruction != null)
                {
                    // Example: parent P with first inner F gets a wire to this; F is detached and
                    // given its own wire from P, so P fans out to both.
                    ReplacePredecessorRelationWithWire(ContainingScope.FirstInnerInstruction);
                }
            }
            else
            {
                if (origin.NextInstruction != null)
                {
                    ReplacePredecessorRelationWithWire(origin.NextInstruction);
                }
            }
            ModelInvariants.Unsuspend();
            OnPostPreviousWireChanged();
        }
        /// <summary>
        /// Replaces ins's positional link with a wire from the same predecessor while keeping the
        /// scope's main-street end. The recursive AddPrevWire finds the old predecessor without a
        /// follower and stops. The view is then nudged right so the split strips do not overlap.
        /// </summary>
        private static void ReplacePredecessorRelationWithWire(Instruction ins)
        {
            Instruction oldPred = ins.PreviousInstruction == null ? ins.ParentInstruction : ins.PreviousInstruction;
            Instruction mainStreetEnd = ins.ContainingScope == null ? null : ins.ContainingScope.MainStreetEnd;
            ins.DisconnectFromPredecessors();
            ins.AddPrevWire(oldPred);
            if (ins.ContainingScope != null && !ReferenceEquals(ins.ContainingScope.MainStreetEnd, mainStreetEnd))
            {
                ins.ContainingScope.InternalSetMainStreetEnd(mainStreetEnd);
            }
            ins.OnPostDetachedFromPreviousWithWire();
        }
        /// <summary>
        /// Throws when there is no wire. When this was on the main street, the end is recalculated
        /// from the former origin after removal.
        /// </summary>
        public void RemovePrevWire()
        {
            if (PreviousWire == null)
            {
                throw new ArgumentException("has no PreviousWire");
            }
            ModelInvariants.Suspend();
            ModelInvariants.Mark(new Instruction[] { this, PreviousInstruction, NextInstruction });
            ModelInvariants.Mark(ContainingScope);
            Instruction wireOrigin = PreviousWire.Origin;
            bool wasOnMainStreet = IsOnMainStreet;
            PreviousWire.InternalRemove();
            if (wasOnMainStreet)
            {
                AdjustMainStreetEnd(wireOrigin);
            }
            ModelInvariants.Unsuspend();
            OnPostPreviousWireChanged();
        }
        /// <summary>
        /// The end must be in a scope, have no next, and be reachable from the scope's owner,
        /// because the main street runs from the owner to the end.
        /// </summary>
        public void SetAsMainStreetEnd()
        {
            Scope scope = ContainingScope;
            if (scope == null)
            {
                throw new ArgumentException("not in a scope");
            }
            if (nextInstruction != null)
            {
                throw new ArgumentException("has next");
            }
            if (!scope.OwningInstruction.IsTransitivePredecessorOf(this))
            {
                throw new ArgumentException("not a valid MainStreeEnd");
            }
            if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
            {
                logger.Debug("SetAsMainStreetEnd - " + this + "scope=" + scope + " parent=" + scope.OwningInstruction);
            }
            scope.InternalSetMainStreetEnd(this);
        }

        /// <summary>
        /// The owner of the containing scope, or null at top level.
        /// </summary>
        public ScopeOwningInstruction ParentInstruction
        {
            get
            {
                return ContainingScope != null ? ContainingScope.OwningInstruction : null;
            }
        }

        /// <summary>
        /// Walks right from other including other itself, so an instruction counts as being right
        /// of itself.
        /// </summary>
        public bool IsSomewhereToTheRightOf(Instruction other)
        {
            if (other == null)
            {
                return false;
            }
            for (Instruction next = other; next != null; next = next.NextInstruction)
            {
                if (ReferenceEquals(next, this))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Walks left along strips and climbs to the owner at each strip head; wires are not
        /// followed. other itself counts as a match.
        /// </summary>
        public bool IsSomewhereUpOrToTheLeftOf(Instruction other)
        {
            if (other == null)
            {
                return false;
            }
            Instruction anc = other;
            while (anc != null)
            {
                if (ReferenceEquals(anc, this))
                {
                    return true;
                }
                if (anc.PreviousInstruction != null)
                {
                    anc = anc.PreviousInstruction;
                }
                else
                {
                    anc = anc.ContainingScope != null ? anc.ContainingScope.OwningInstruction : null;
                }
            }
            return false;
        }
        /// <summary>
        /// Collects this and all its ancestors, then walks back from other through predecessors of
        /// any kind. It returns true only if one of those ancestors is met before the walk leaves
        /// other's scope; leaving the scope, including reaching its owner, returns false.
        /// </summary>
        public bool IsConnectedMagicallyForPushingViaWire(Instruction other)
        {
            if (other == null)
            {
                return false;
            }
            HashSet<Instruction> parents = new HashSet<Instruction>();
            Instruction ap1 = this;
            for (; ap1 != null; ap1 = ap1.ParentInstruction)
            {
                parents.Add(ap1);
            }
            ap1 = other;
            Scope atScope = ap1.ContainingScope;
            for (; ap1 != null; ap1 = ap1.PredecessorOfAnyKind())
            {
                if (!ReferenceEquals(ap1.ContainingScope, atScope))
                {
                    return false;
                }
                if (parents.Contains(ap1))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Follows predecessors of any kind (previous, parent of a first inner, wire origin) and
        /// counts other itself as a match.
        /// </summary>
        public bool IsTransitivePredecessorOf(Instruction other)
        {
            if (other == null)
            {
                return false;
            }
            for (Instruction pred = other; pred != null; pred = pred.PredecessorOfAnyKind())
            {
                if (ReferenceEquals(pred, this))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Like IsTransitivePredecessorOf but without parents or inner wires: only previous links
        /// and outer wires are followed, so the walk stays inside one scope.
        /// </summary>
        public bool IsTransitivePredecessorOfWithinScope(Instruction other)
        {
            if (other == null)
            {
                return false;
            }
            Instruction pred = other;
            while (pred != null)
            {
                if (ReferenceEquals(pred, this))
                {
                    return true;
                }
                if (pred.PreviousInstruction != null)
                {
                    pred = pred.PreviousInstruction;
                }
                else
                {
                    pred = pred.PreviousWire == null || pred.PreviousWire.IsInnerWire ? null : pred.PreviousWire.Origin;
                }
            }
            return false;
        }
        /// <summary>
        /// Walks back from the scope's main-street end through predecessors until it leaves the
        /// scope. The cost is linear in the main street's length on every read.
        /// </summary>
        public bool IsOnMainStreet
        {
            get
            {
                if (ContainingScope == null)
                {
                    return false;
                }
                for (Instruction candidate = ContainingScope.MainStreetEnd;
                    (candidate != null) && ReferenceEquals(candidate.ContainingScope, ContainingScope);
                    candidate = candidate.PredecessorOfAnyKind())
                {
                    if (ReferenceEquals(this, candidate))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool IsMainStreetEnd
        {
            get
            {
                if (ContainingScope == null)
                {
                    return false;
                }
                return ReferenceEquals(ContainingScope.MainStreetEnd, this);
            }
        }
        /// <summary>
        /// Walks up through owners and counts the instruction itself as a match.
        /// </summary>
        public bool IsDescendantOf(Instruction other)
        {
            if (other == null)
            {
                return false;
            }
            for (Instruction anc = this; anc != null; anc = anc.ContainingScope != null ? anc.ContainingScope.OwningInstruction : null)
            {
                if (ReferenceEquals(anc, other))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when other precedes, in any way, this instruction or any of its ancestors.
        /// </summary>
        public bool IsTransitiveDescendantOf(Instruction other)
        {
            if (other == null)
            {
                return false;
            }
            for (Instruction anc = this; anc != null; anc = anc.ContainingScope != null ? anc.ContainingScope.OwningInstruction : null)
            {
                if (other.IsTransitivePredecessorOf(anc))
                {
                    return true;
                }
            }
            return false;
        }

        public Instruction RightMostInstruction
        {
            get
            {
                return FindRightMostInstruction(this);
            }
        }

        /// <summary>
        /// The empty-bodied loop stops at the strip's tail, where outgoing wires are attached.
        /// </summary>
        private static Instruction FindRightMostInstruction(Instruction ins)
        {
            for (; ins.NextInstruction != null; ins = ins.NextInstruction) ;
            return ins;
        }

        public bool IsFirstInnerOfScope
        {
            get
            {
                return ContainingScope != null && ReferenceEquals(ContainingScope.FirstInnerInstruction, this);
            }
        }
        /// <summary>
        /// Positional means a previous link or the parent of a first inner; unlike
        /// PredecessorOfAnyKind, wires are not included.
        /// </summary>
        public bool HasPositionalPredecessor
        {
            get
            {
                return !(PositionalPredecessor() == null);
            }
        }
        public Instruction PositionalPredecessor()
        {
            if (PreviousInstruction != null)
            {
                return PreviousInstruction;
            }
            else if (IsFirstInnerOfScope)
            {
                return ContainingScope.OwningInstruction;
            }
            return null;
        }
        public bool HasPredecessorOfAnyKind()
        {
            return !(PredecessorOfAnyKind() == null);
        }
        public Instruction PredecessorOfAnyKind()
        {
            if (PreviousInstruction != null)
            {
                return PreviousInstruction;
            }
            else if (IsFirstInnerOfScope)
            {
                return ContainingScope.OwningInstruction;
            }
            else if (PreviousWire != null)
            {
                return PreviousWire.Origin;
            }
            return null;
        }
        /// <summary>
        /// Overridden to true by ScopeOwningInstruction subclasses; CanBeWired relies on that
        /// before casting.
        /// </summary>
        public virtual bool IsScopeOwning
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Cached reachability; only SetIsReachable and Initialize write it.
        /// </summary>
        private bool isReachable;

        private bool updatesAreSuspended;    //do not call OnPost... events when set
        private bool accommodatesAreSuspended;

        private IBlockMode activeMode;

        /// <summary>
        /// Strip links; the splice and disconnect methods always update both ends so previous.next
        /// == this holds.
        /// </summary>
        private Instruction previousInstruction;
        private Instruction nextInstruction;
        /// <summary>
        /// Null when there are no outgoing wires; allocated on first add and dropped again when
        /// emptied.
        /// </summary>
        private List<Wire> nextWires;
    }
}
