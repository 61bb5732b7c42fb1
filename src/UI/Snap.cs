using System.Collections.Generic;
using Model;
using Managers;
using UnityEngine;
using Views;
using Views.Ghosts;
using Utils;

// ReSharper disable CompareOfFloatsByEqualityOperator

namespace UI
{
    public class Snap : MonoBehaviour
    {
        private static LEGO.WelraLor.Logger.ILog logger = LEGO.WelraLor.Logger.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        protected ViewManager viewManager;
        protected SelectionManager selectManager;

        #region Public vars
        [System.NonSerialized]
        public List<SideCollision> snapCandidates = new List<SideCollision>();
        [System.NonSerialized]
        public bool AcceptsRightSnaps = true;
        [System.NonSerialized]
        public bool AcceptsLeftSnaps = true;
        #endregion

        #region Properties
        public BlockView BlockView { get; private set; }
        public SnapGroup Group { get; private set; }
        public bool HasTarget { get { return Group != null && Group.HasTarget; } }
        #endregion
        #region Unity methods
        private void Awake()
        {
            BlockView = GetComponent<BlockView>();
            viewManager = AppManager.Instance.ViewManager;
            selectManager = AppManager.Instance.SelectionManager;
        }

        private void OnDestroy()
        {
            ResetAllCandidatesVisuals();
        }
        #endregion

        #region Meta methods

        /**
         * A selection will be made in the selection manager, with
         * the model instructions. Then a SnapGroup will be made
         * what is translated into visual terms
         */
        public void PrepareSnapGroup()
        {
            var selection = selectManager.GetSelectionTreeForBlockView(BlockView);

            Group = new SnapGroup(selection);
        }

        

        public void ResetAllCandidatesVisuals()
        {
            if (Group != null)
                Group.ResetAllCandidatesVisuals();
        }
        #endregion

        List<SideCollision> CalculateValidSnapCandidates()
        {
            var result = new List<SideCollision>();

            foreach (SideCollision c in snapCandidates)
            {
                Instruction leftPivotIns = Group.HasLeftEnd ? Group.LeftPivot.BlockView.Instruction : null;
                Instruction rightPivotIns = Group.HasRightEnd ? Group.RightPivot.BlockView.Instruction : null;

                /**
                 * Now let's figure out everything there is to know about the snap candidate
                 */
                var candidateView = c.CandidateView;
                var candidateInstruction = candidateView.Instruction;
                ScopeOwningInstruction candidateScopeOwningInstruction = null;
                if (candidateView is StretchableInstructionBlockView)
                {
                    candidateScopeOwningInstruction = (candidateView as StretchableInstructionBlockView).ScopeOwningInstruction;
                }

                var snapArea = c.SnapArea;

                // Left2 is checked as a plain Left snap for validity, but the candidate keeps its
                // own Left2 area, which FindBestSnapCandidate reads when ranking.
                if (snapArea == SnapArea.Left2)
                    snapArea = SnapArea.Left;

                bool isLeftSnap = snapArea == SnapArea.Left || snapArea == SnapArea.Middle || snapArea == SnapArea.OuterLeft;
                bool isRightSnap =  snapArea == SnapArea.Right || snapArea == SnapArea.InsideLeft;
                bool isSnapInside = false;
                bool isRightSnapInsideReplacan = false;

                if (candidateView is StretchableInstructionBlockView)
                {
                    if (snapArea == SnapArea.InsideLeft)
                    {
                        isSnapInside = true;

                    }
                    else if (snapArea == SnapArea.InsideRight)
                    {
                        Instruction candidateScopeEnd = candidateScopeOwningInstruction.VisibleScope.MainStreetEnd;

                        if (rightPivotIns == candidateScopeEnd)
                        {
                            // Our right pivot is already the main street end of the candidate's
                            // scope, so this InsideRight snap replaces the end instead of
                            // appending after it.
                            isRightSnapInsideReplacan = true;
                            isLeftSnap = true;
                        }

                        // A scope whose main street end is its owner has no inner blocks yet, so
                        // InsideRight behaves like inserting as the first inner block.
                        if (candidateScopeEnd == candidateScopeOwningInstruction)
                        {
                            isSnapInside = true;
                        }

                        // An InsideRight snap counts as a right snap only when it was not turned
                        // into a left snap because our right pivot is already the scope's end.
                        isRightSnap = !isLeftSnap;
                    }
                }

                int candidatePrevWiresCount = candidateInstruction.PreviousWire == null ? 0 : 1;
                int candidateNextWiresCount = candidateInstruction.NextWires.Count;
                int leftPivotPrevWiresCount = leftPivotIns == null || leftPivotIns.PreviousWire == null ? 0 : 1;
                int rightPivotNextWiresCount = rightPivotIns == null ? 0 : rightPivotIns.NextWires.Count;

                // A main street end counts as having one more outgoing wire so it is never treated
                // as free on its right side.
                if (candidateInstruction.IsMainStreetEnd)
                    candidateNextWiresCount++;

                /**
                 * For stretchable candidates, count the inner wires of the visible scope
                 */
                int candidateInternalWiresCount = 0;

                if (candidateScopeOwningInstruction != null)
                {
                    candidateInternalWiresCount = candidateScopeOwningInstruction.VisibleScope.InnerWiresCount;

                    // An empty visible scope (end is the owner itself) counts one extra inner
                    // wire, mirroring the main street end rule above.
                    if (candidateScopeOwningInstruction.VisibleScope.MainStreetEnd == candidateScopeOwningInstruction)
                        candidateInternalWiresCount++;
                }
                

                if (!AcceptsLeftSnaps && isLeftSnap)
                    continue;

                if (!AcceptsRightSnaps && isRightSnap)
                    continue;

                /**
                 * If we are not allowed to split our strip, only free positions
                 * are valid candidates
                 */
                if (!Group.CanSplitStrip)
                {
                    if (snapArea == SnapArea.Middle)
                        continue;

                    if (isLeftSnap && candidateInstruction.PreviousInstruction != null)
                        continue;

                    if (isLeftSnap && candidateInstruction.IsFirstInnerOfScope)
                        continue;

                    if (isSnapInside && (candidateScopeOwningInstruction.VisibleScope.FirstInnerInstruction != null))
                        continue;

                    if (isRightSnap && candidateInstruction.NextInstruction != null)
                        continue;
                }

                /**
                 * There is complications if our block is right up against the Start block
                 */
                if (Group.ContainsStart)
                {
                    // Right and middle snaps are not legit
                    if (snapArea == SnapArea.Right) continue;
                    if (snapArea == SnapArea.Middle) continue;
                    // With the Start block in the group, an OuterLeft hit is handled as an
                    // ordinary Left snap; without Start, OuterLeft is never valid.
                    if (snapArea == SnapArea.OuterLeft) snapArea = SnapArea.Left;

                    // Similarly, if the left block has an incoming wire from us, we don't want to allow this either
                    if (candidatePrevWiresCount > 0 && candidateInstruction.PreviousWire.Origin != rightPivotIns) continue;
                }
                else if(snapArea == SnapArea.OuterLeft)
                {
                    continue;
                }

                /**
                 * A stretchable candidate only accepts side snaps from blocks beside it
                 * and inside snaps from blocks in its inner canvas
                 */
                if (candidateView is StretchableInstructionBlockView)
                {
                    StretchableInstructionBlockView stretchable = candidateView as StretchableInstructionBlockView;

                    // Blocks inside the stretchable's inner canvas may only snap to its inside
                    // areas, and blocks beside it only to its outer sides; any other parent is
                    // rejected.
                    if (BlockView.ParentTransform() == stretchable.ActiveScopeView.InnerCanvas && (snapArea == SnapArea.Left || snapArea == SnapArea.Right))
                    {
                        continue;       
                    }

                    if (BlockView.ParentTransform() == stretchable.ParentTransform() && (snapArea == SnapArea.InsideLeft || snapArea == SnapArea.InsideRight))
                    {
                        continue;
                    }
                    
                    if(BlockView.ParentTransform() != stretchable.ActiveScopeView.InnerCanvas 
                        && BlockView.ParentTransform() != stretchable.ParentTransform())
                    {
                        continue;
                    }
                }
                else if(c.CandidateView.ParentTransform() != BlockView.ParentTransform())
                {
                    continue;
                }

                // Has to be side-by-side, so we can't place ourselves ***UNDER*** the first inner instruction
                if (candidateInstruction.IsFirstInnerOfScope && snapArea == SnapArea.Left)
                    continue;

                // A Left snap on a block that already has an incoming wire from elsewhere means
                // inserting between two blocks, so it is treated as a Middle snap.
                if(snapArea == SnapArea.Left && candidateInstruction.PreviousWire != null && candidateInstruction.PreviousWire.Origin != rightPivotIns)
                    snapArea = SnapArea.Middle;

                if (snapArea == SnapArea.InsideLeft || snapArea == SnapArea.InsideRight)
                {
                    Scope candidateSourceVisibleScope = candidateScopeOwningInstruction.VisibleScope;
                    Instruction candidateScopeMainstreetEnd = candidateSourceVisibleScope.MainStreetEnd;

                    // No need to check everything being zero if this is not true
                    if (leftPivotIns != null && candidateSourceVisibleScope != leftPivotIns.ContainingScope)
                    {
                        // Wires into or out of a scope other than the candidate's do not occupy
                        // the inside position, so their counts are cleared.
                        rightPivotNextWiresCount = 0;
                        leftPivotPrevWiresCount = 0;
                    }

                    if (isSnapInside)
                    {
                        if (leftPivotIns == null || rightPivotIns == null)
                            continue;

                        // If both groups are an end of a scope, we need to
                        // factor that into the count
                        if (leftPivotIns.PreviousWire != null &&
                            leftPivotIns.PreviousWire.IsInnerWire &&
                            leftPivotIns.PreviousWire.Origin == candidateInstruction)
                        {
                            // If there is more than one internal wire right now (this one and another),
                            // the only position is to the left, so skip this snap
                            if (candidateInternalWiresCount > 1)
                                continue;

                            // If there is one inner wire right now, it is to ourselves,
                            // and we offset the count of outgoing wires to make the check succeed
                            leftPivotPrevWiresCount--;
                        }

                        // Just check that nothing else is occupying the position
                        if (rightPivotNextWiresCount > 0)
                            continue;

                        if (leftPivotPrevWiresCount > 0) // Means its' an end piece for a Inside
                            continue;
                    }
                    else if (isRightSnapInsideReplacan)
                    {
                        if (!AcceptsRightSnaps)
                            continue;

                        // If there are blocks to the right, we do not allow the SnapArea
                        if (rightPivotIns.NextWires.Count > 0)
                            continue;
                    }
                    else if (!CanSimpleBlocksCanBeSnapped(leftPivotIns, rightPivotIns, candidateScopeMainstreetEnd, SnapArea.Right))
                    {
                        continue;
                    }
                }
                else if (!CanSimpleBlocksCanBeSnapped(leftPivotIns, rightPivotIns, candidateInstruction, snapArea))
                {
                    continue;
                }

                // Otherwise, it is valid
                result.Add(c);
            }

            return result;
        }

        /**
         * There is no valid snapping if both are null. There is no candidate yet if
         * one is null unless there is also incoming or vice versa/reversed
         * 
         * There are candidate in the following situations
         * 
         * - SnapArea is Left or Middle and rightPivot.NextWires.Count == 1 
         *      -> rightPivot's only next candidate is the one we're allowed to attach to
         * - snapArea is Right and incoming.NextWires.Count == 1
         *      -> incoming's only next candidate is the one we're allowed to attach to
         * - snapArea is Left or Middle and there is no incoming wire
         *      -> we'll be the receiver of one incoming
         * - rightPivot.NextWires.Count == 0 (only applicable when SnapArea is Left or Middle)
         *      -> rightPivot does not have anywhere to plug itself in
         * - outgoing.NextWires.Count == 0
         *      -> outgoing instruction does not have anywhere to plug itself in
         * 
         * If any of the above tests are not true, you cannot snap here
         * 
         * EXAMPLE: A --------> B
         *          C --------> D
         *          -> C can only attach to D when A-B is not removed
         */
        bool CanSimpleBlocksCanBeSnapped(Instruction leftPivotIns, Instruction rightPivotIns, Instruction snapCandidateIns, SnapArea snapArea)
        {
            // Cannot be inserted if both are null
            if (leftPivotIns == null && rightPivotIns == null)
                return false;

            if (snapArea == SnapArea.Left || snapArea == SnapArea.Middle)
            {
                if (rightPivotIns == null || !rightPivotIns.View.Snap.AcceptsLeftSnaps)
                    return false;
            }

            if (snapArea == SnapArea.Right)
            {
                if (leftPivotIns == null || !leftPivotIns.View.Snap.AcceptsRightSnaps)
                    return false;
            }

            // There is a candidate for SnapAreas.Right (we can attach to the snapCandidateIns) if leftPivot is arriving only from our candidate AND
            // if candidate only goes (also) to us
            // In other words; snap right is ok if candidate has one output and it is to leftPivot and leftPivot 
            // has one input and that is from the candidate
            if ((snapArea == SnapArea.Right && leftPivotIns.PreviousWire != null && leftPivotIns.PreviousWire.Origin == snapCandidateIns &&
                 snapCandidateIns.NextWires.Count == 1 && !snapCandidateIns.IsMainStreetEnd) ||
                ((snapArea == SnapArea.Left || snapArea == SnapArea.Middle) && snapCandidateIns.PreviousWire != null && snapCandidateIns.PreviousWire.Origin == rightPivotIns && rightPivotIns.NextWires.Count == 1 && !rightPivotIns.IsMainStreetEnd))
            {
                return true;
            }

            int snapCandidateInstructionPrevWireCount = snapCandidateIns.PreviousWire == null ? 0 : 1;
            int snapCandidateInstructionNextWireCount = snapCandidateIns.NextWires.Count;

            if (snapCandidateIns.IsMainStreetEnd)
                snapCandidateInstructionNextWireCount++;


            // We've already determined how many wires go in and out of the candidate.
            // If there are no previous or next wires to leftPivotIns and rightPivotIns, we can attach ourselves to 
            // either, respectively
            //
            // We pretend there are a very high amount of wires out of an instruction if there is nothing
            int leftPivotPrevWiresCount = leftPivotIns != null ? (leftPivotIns.PreviousWire == null ? 0 : 1) : 9999;
            int rightPivotNextWiresCount = rightPivotIns == null ? 9999 : rightPivotIns.NextWires.Count;

            if (rightPivotIns != null && rightPivotIns.IsMainStreetEnd)
                rightPivotNextWiresCount++;

            // The wire count of the left and right candidates can be treated as 1 lower
            // because they removed at snap
            if (snapArea == SnapArea.Right && leftPivotIns.PreviousWire != null && leftPivotIns.PreviousWire.Origin == snapCandidateIns)
            {
                leftPivotPrevWiresCount--;
                snapCandidateInstructionNextWireCount--;
            }

            if (snapArea == SnapArea.Left || snapArea == SnapArea.Middle)
                if (snapCandidateIns.PreviousWire != null && snapCandidateIns.PreviousWire.Origin == rightPivotIns)
                {
                    snapCandidateInstructionPrevWireCount--;
                    rightPivotNextWiresCount--;
                }
                    

            if (leftPivotIns != null)
            {
                // Pivot and candidate in different scopes do not compete for the same wires, so
                // both pivot counts are cleared.
                if (leftPivotIns.ContainingScope != snapCandidateIns.ContainingScope)
                {
                    leftPivotPrevWiresCount = rightPivotNextWiresCount = 0;
                }
            }


            if (leftPivotPrevWiresCount > 0 && snapCandidateInstructionPrevWireCount > 0)
                return false;

            if (rightPivotNextWiresCount > 0 && snapCandidateInstructionNextWireCount > 0)
                return false;

            // but just left has previous based on wires (a wire into it exits, so it is not possible to slip an instruction under it
            if (snapArea == SnapArea.Right && leftPivotPrevWiresCount > 0)
                return false;

            if (snapArea == SnapArea.Left || snapArea == SnapArea.Middle) {
                if (rightPivotNextWiresCount > 0)
                    return false;
            }

            //	Don't do anything if the candidate is moving before/after itself
            Instruction someInstruction = leftPivotIns ?? rightPivotIns;
            // Blocks already on the same strip would only move before or after themselves, which
            // is refused.
            if (snapCandidateIns.LeftMostInstructionAcrossWires == someInstruction.LeftMostInstructionAcrossWires)
                return false;

            return true;
        }
        #region Snapping and Candidates
        public void AddSnapCandidateView(ColliderInfo colliderInfo, SnapArea snapArea)
        {
            Instruction candidateInstruction = colliderInfo.BlockView.Instruction,
                        pivotInstruction = this.BlockView.Instruction;

            /**
             * Don't bother checking this candidate if it is right of this view.
             * These candidates are not wanted and we should not have to do calculations
             * for them as a candidate to snap at
             */
            if (pivotInstruction.IsSomewhereToTheRightOf(candidateInstruction))
                return;

            // Is not already in the snap candidate list
            for (int i = 0; i < snapCandidates.Count; i++)
            {
                // A view and snap area pair is stored at most once even when several colliders
                // report it.
                if (snapCandidates[i].CandidateView == colliderInfo.BlockView &&
                    snapCandidates[i].SnapArea == colliderInfo.SnapArea)
                    return;
            }

            snapCandidates.Add(new SideCollision(this, colliderInfo));
        }

        public void RemoveSnapCandidateView(ColliderInfo colliderInfo)
        {
            //	Remove the candidates from the internal list
            for (int i = snapCandidates.Count - 1; i >= 0; i--)
            {
                if (snapCandidates[i].ColliderInfo != null &&
                    snapCandidates[i].ColliderTransform ==
                    colliderInfo.Collider2D.transform)
                {
                    snapCandidates.TryRemove(snapCandidates[i]);
                }
            }

            /**
             * There should still not be any nulls in the List, but if a collider
             * is destroyed before it reaches Exit, then the reference will still
             * stored as null, so let's remove any nulls afterwards
             */
            snapCandidates.TryRemove(null);
        }

        public void SnapToCurrentSnapTarget()
        {
            if (Group != null)
                Group.SnapToCurrentSnapTarget();
        }

        public void ClearSnapCandidateList()
        {
            if (Group != null)
                Group.ClearSnapCandidateList();
        }


        /**
         * Finds the block views that is in the bounds of us
         * and uses those to figure out where we should place ourselves
         */
        public void SnapFromClick()
        {
            // The group must exist before candidates are collected, since validation reads its
            // pivots.
            PrepareSnapGroup();

            Vector2 boundsMin = Vector2.zero,
                    boundsMax = Vector2.zero;

            BlockView.GetCornersForSnap(out boundsMin, out boundsMax);

            /**
             * All that are within bounds, regardless of anything
             */
            Collider2D[] colliders = Physics2D.OverlapAreaAll(boundsMin, boundsMax);

            // Skip disabled colliders and our own snap colliders
            foreach (Collider2D c in colliders)
            {
                // Our own snap colliders always overlap our bounds and would make the block snap
                // to itself.
                if (!c.enabled || BlockView.BlockViewContainer.HasSnapCollider(c))
                    continue;
                
                ColliderInfo ci = c.GetComponent<ColliderInfo>();

                if (ci)
                {
                    if (ci.BlockView)
                    {
                        AddSnapCandidateView(ci, ci.SnapArea);
                    }
                    else
                    {
                        Debug.LogWarning("Collider (" + ci.name + ") does not have BlockView");
                    }
                }
            }

            // Without a ghost the target is picked and snapped immediately; with no target the
            // strip is detached.
            PromoteBestCandidateToSnapTarget(false);
            SnapToCurrentSnapTarget();
        }
        
        /*
         * 	Grabs the best candidate software and sets it as the current target. If no target
         * 	is found, the ghost will not be shown and SnapToCurrentTarget() will detach the
         * 	instruction strip and leave it without any connections
         */
        public void PromoteBestCandidateToSnapTarget(bool showGhost = true)
        {
            if (Group != null)
                Group.PromoteBestCandidateToSnapTarget(showGhost);
        }

        
        private void DiscardSnapTarget()
        {
            if (Group != null)
                Group.DiscardSnapTarget();
        }
        #endregion

        /**
         * Used when inserting into a scope
         */
        public void SetCurrentSnapTarget(BlockView blockView, SnapArea snapArea)
        {
            if (blockView != null)
            {
                PrepareSnapGroup();

                // The target is set directly, bypassing candidate ranking, so inserting into a
                // scope does not depend on overlap.
                Group.CurrentSnapTarget = new SnapTarget(blockView, snapArea, Group, BlockView, true);
                // Anything other than InsideLeft uses the candidate's right collider.
                var designation = BlockViewContainer.ColliderDesignation.Right;
                if (snapArea == SnapArea.InsideLeft)
                {
                    designation = BlockViewContainer.ColliderDesignation.InsideLeft;
                }
                snapCandidates.Add
                (
                    new SideCollision
                    (
                        Group.LeftPivot,
                        blockView.BlockViewContainer.GetSnapCollider(designation).GetComponent<ColliderInfo>()
                    )
                );
            }
        }

        public class SnapTarget
        {
            public BlockView Candidate { get; private set; }
            public SnapArea Side { get; private set; }
            public SnapGroup SnapGroup { get; private set; }
            public BlockView Pivot { get; private set; }
            public List<GhostView> Ghosts { get; private set; }
            public GhostView PivotGhost { get; private set; }
            public GhostView LeftGhost { get; private set; }
            public GhostView RightGhost { get; private set; }

            public bool HasGhost { get { return PivotGhost != null; } }

            public SnapTarget(BlockView candidate, SnapArea side, SnapGroup snapGroup, BlockView pivot, bool showGhost)
            {
                Candidate = candidate;
                Side = side;
                SnapGroup = snapGroup;
                Pivot = pivot;

                // Ghosts must exist before the handler shows them, since it reads PivotGhost and
                // the side ghosts.
                CreateOrReuseGhost(showGhost);

                Candidate.GhostHandler.ShowGhostForTarget(this);

                // Stretchables grow only for a visible preview; Reset restores the remembered
                // size.
                if(showGhost)
                        ExpandSizeOfEnclosingStretchable();
            }

            public void Reset()
            {
                Candidate.ResetLocalOffset((int) BlockView.DoTweenKeys.Snap);
                Candidate.SetLocalOffsetsAcrossInnerWires(Vector3.zero);
                AppManager.Instance.WireManager.ResetWireTerminalsForInstruction(Candidate.Instruction);

                foreach (var wire in SnapGroup.InternalWires)
                {
                    wire.ResetVisualLinkPoints();
                }

                foreach (var wire in SnapGroup.ExitWires)
                {
                    wire.ResetVisualLinkPoints();
                }

                if (SnapGroup.HasLeftEnd && SnapGroup.LeftPivot.BlockView.Instruction.PreviousWire != null)
                {
                    SnapGroup.LeftPivot.BlockView.Instruction.PreviousWire.ResetVisualLinkPoints();
                }
                
                                // Reset the first inner (for those who have one)
                if (Candidate.Instruction is ScopeOwningInstruction)
                {
                    var candidate = Candidate.Instruction as ScopeOwningInstruction;

                    Instruction firstInner = candidate.VisibleScope.FirstInnerInstruction;

                    if(firstInner != null)
                        firstInner.View.ResetLocalOffset((int) BlockView.DoTweenKeys.Snap);
                }

                RemoveGhost();
                RestoreRememberedSizeOfStretchable();
            }

            public void Snap()
            {
                // Used for inserting a strip into the existing structure

                ScopeOwningInstruction candidateScopeOwningInstruction = Candidate.Instruction as ScopeOwningInstruction;
                SelectionManager selectionManager = AppManager.Instance.SelectionManager;

                // Ghost positions are accepted before rewiring, so the blocks land where the
                // preview showed them.
                AcceptGhostPositions();

                Candidate.AcceptVisualPosition((int) BlockView.DoTweenKeys.All);

                // Actual point where the blocks are snapped into place
                if (SnapAreaExtension.IsLeftOrMiddle(Side))
                {
                    SetActiveBlocksAsPreviousOf(Candidate.Instruction);
                }
                else if (Side == SnapArea.Right)
                {
                    SetActiveBlocksAsNextOf(Candidate.Instruction);
                }
                else if (Side == SnapArea.InsideLeft)
                {
                    SetActiveBlocksAsInnerOf((ScopeOwningInstruction)Candidate.Instruction);
                }
                else if (Side == SnapArea.InsideRight)
                {
                    Instruction candidateScopeEnd = candidateScopeOwningInstruction.VisibleScope.MainStreetEnd;

                    if (candidateScopeEnd == candidateScopeOwningInstruction)
                    {
                        SetActiveBlocksAsInnerOf(candidateScopeOwningInstruction);
                    }
                    else if (candidateScopeEnd == PivotGhost.OwnerBlockView.Instruction)
                    {
                        // Already at the end of the scope, nothing to attach
                    }
                    else
                    {
                        if (candidateScopeEnd.NextWires.Count > 0)
                        {
                            // Only a single selected block is moved after the scope end when it
                            // already has outgoing wires; otherwise this branch does nothing.
                            if(selectionManager.Count == 1)
                            {
                                var bv = selectionManager.first as BlockView;

                                bv.Instruction.SetToLooseInnerOf(candidateScopeOwningInstruction.VisibleScope);

                                bv.Instruction.AddPrevWire(candidateScopeEnd);

                                // The moved block becomes the new main street end of the visible
                                // scope.
                                candidateScopeOwningInstruction.VisibleScope.InternalSetMainStreetEnd(bv.Instruction);
                            }
                        }
                        else
                        {
                            SetActiveBlocksAsNextOf(candidateScopeEnd);
                        }
                    }
                }
              

                AppManager.Instance.WireManager.ResetWireTerminalsForInstruction(Candidate.Instruction);


                foreach (var bv in SnapGroup.Blocks)
                {
                    // Clearing each block's group ends the drag; HasTarget then reports false for
                    // all of them.
                    bv.Snap.Group = null;
                }
            }


            private void AcceptGhostPositions()
            {
                // The main reason for not just getting all the ghosts by the Candidates.Instruction.View.Ghost is that it can exists FirstInner and MainStreetEnd at the same time!
                foreach (GhostView g in Ghosts)
                {
                    g.OwnerBlockView.SetPosition(g.transform.position);
                    g.OwnerBlockView.SetLocalOffset((int)BlockView.DoTweenKeys.Ghost, Vector3.zero);
                }
            }

            /**
             * Sets the selected stuff as next of the instruction (also an InstructionBlocks) given in the parameter
             */
            private void SetActiveBlocksAsNextOf(Instruction instructionToBeNextOf)
            {
                instructionToBeNextOf.SnapInstructionTreeAfterThis(SnapGroup.InstructionTree);

            }

            /**
             * Sets the selected stuff as the one(s) just before the given instruction
             */
            private void SetActiveBlocksAsPreviousOf(Instruction bePreviousOf)
            {
                bePreviousOf.SnapInstructionTreeBeforeThis(SnapGroup.InstructionTree);
            }

            private void SetActiveBlocksAsInnerOf(ScopeOwningInstruction beInnerOf)
            {
                SnapGroup.InstructionTree.SnapAsFirstInnerOf(beInnerOf.VisibleScope);
            }

            /** 
             * 	Shows a visual ghost for every block we are holding and remembers
             * 	the ghosts of the pivot and the left and right ends
             */
            private void CreateOrReuseGhost(bool showGhost)
            {

                Ghosts = new List<GhostView>();

                foreach (var block in SnapGroup.Blocks)
                {
                    GhostView ghost = block.Ghost;

                    ghost.SetVisible(true);

                    Ghosts.Add(ghost);

                    if (block == Pivot)
                        PivotGhost = ghost;
                    if (SnapGroup.LeftPivot != null && block == SnapGroup.LeftPivot.BlockView)
                        LeftGhost = ghost;
                    if (SnapGroup.RightPivot != null && block == SnapGroup.RightPivot.BlockView)
                        RightGhost = ghost;
                }
            }

            public void RemoveGhost()
            {
                foreach (GhostView g in Ghosts)
                {
                    g.SetVisible(false);
                    // Clearing PivotGhost makes HasGhost false once ghosts are hidden.
                    PivotGhost = null;
                }

                Ghosts.Clear();
            }

            StretchableInstructionBlockView FindStretchableToExpand()
            {
                var candidateAsStretchable = Candidate as StretchableInstructionBlockView;

                // Inside snaps grow the candidate itself; other snaps grow the stretchable that
                // contains the candidate, if any.
                if (candidateAsStretchable != null && Side.IsInside())
                {
                    return candidateAsStretchable;
                }

                if (Candidate.Instruction.ParentInstruction != null)
                {
                    return Candidate.Instruction.ParentInstruction.View as StretchableInstructionBlockView;
                }

                return null;
            }

            private void ExpandSizeOfEnclosingStretchable()
            {
                var instructionToUseForForExpansionCheck = (Instruction) null;
                var stretchable = FindStretchableToExpand();

                if (stretchable != null)
                {
                    // For a FirstInner ghost, the check uses the scope's first inner block instead
                    // of the target.
                    if (PivotGhost.Side == GhostSide.FirstInner)
                        instructionToUseForForExpansionCheck = (PivotGhost.Target.Instruction as ScopeOwningInstruction).VisibleScope.FirstInnerInstruction;
                    else
                    {
                        instructionToUseForForExpansionCheck = PivotGhost.Target.Instruction;
                    }
                    
                    // We ignore treeheights as we are going to accommodate it outselves
                    stretchable.AccommodateForNow(PivotGhost.OwnerBlockView.Instruction, instructionToUseForForExpansionCheck);
                }
            }

            private void RestoreRememberedSizeOfStretchable()
            {
                var stretchable = FindStretchableToExpand();

                if (stretchable != null)
                {
                    stretchable.RestoreRememberedSize();
                }
            }
        }

/**
 * Represents a single candidate in a SideCollision list
 */
        [System.Serializable]
        public class SideCollision
        {
            public ColliderInfo ColliderInfo = null;							// Reference to the ColliderInfo
            public SnapArea SnapArea = SnapArea.Middle;							// The snap area this Collision is about
            public SideCollision(Snap pivot, ColliderInfo ci)
            {
                ColliderInfo = ci;
                SnapArea = ci.SnapArea;
                Pivot = pivot;
            }
            public Snap Pivot { get; private set; }               // The snap that the left side of is currently snapping to
            public BlockView CandidateView { get { return ColliderInfo.BlockView; } }	// Shortcut to ColliderInfo.BlockView
            public Transform ColliderTransform { get { return ColliderInfo.transform; } }
        }

        public class SnapGroup
        {
            public Snap LeftPivot = null;
            public Snap RightPivot = null;
            public readonly List<BlockView> Blocks = new List<BlockView>();
            public List<Snap> AllPivots = new List<Snap>();
            public List<Wire> InternalWires = new List<Wire>();
            public List<Wire> ExitWires = new List<Wire>();
            Rect visualBounds;
            public SnapGroup(InstructionTreeSelection insTree)
            {
                InstructionTree = insTree;

                var instructions = insTree.Instructions;

                Blocks.Capacity = instructions.Count;
                // Splitting starts allowed and is turned off when Start is included, when blocks
                // sit side by side on no common line, or when there is more than one leaf.
                CanSplitStrip = true;
                ContainsStart = false;

                // All blocks are added before wires are sorted, so Contains sees the whole
                // selection.
                foreach (var instruction in instructions)
                    Add(instruction.View.Snap);

                foreach (var instruction in instructions)
                {
                    // Wires between two selected blocks are internal; wires leaving the selection
                    // are exit wires, redrawn during preview.
                    if (instruction.PreviousWire != null && InstructionTree.Contains(instruction.PreviousWire.Origin))
                        InternalWires.Add(instruction.PreviousWire);

                    foreach (var nextWire in instruction.NextWires)
                    {
                        if(!InstructionTree.Contains(nextWire.Target))
                            ExitWires.Add(nextWire);
                    }
                }

                if (ContainsStart)
                {
                    CanSplitStrip = false;
                    LeftPivot = null;
                }
                else
                {
                    AllPivots.Add(LeftPivot);
                    // The left pivot only connects to something on its left, reached through its
                    // right snap check in CanSimpleBlocksCanBeSnapped.
                    LeftPivot.AcceptsLeftSnaps = false;
                    LeftPivot.AcceptsRightSnaps = true;
                }

                // Only a single leaf gives a right end; with several branches, there is no right
                // pivot and splitting is disallowed.
                if (InstructionTree.LeafCount == 1)
                {
                    RightPivot = InstructionTree.Leaves[0].View.Snap;
                    RightPivot.AcceptsLeftSnaps = true;
                    // For a single block both pivots are the same snap and it keeps accepting
                    // right snaps.
                    if(RightPivot != LeftPivot)
                    {
                        RightPivot.AcceptsRightSnaps = false;
                        AllPivots.Add(RightPivot);
                    }
                }
                else
                {
                    CanSplitStrip = false;
                }
            }

            public InstructionTreeSelection InstructionTree { get; private set; }

            public SnapTarget CurrentSnapTarget { get; set; }

            public bool HasTarget { get { return CurrentSnapTarget != null; } }

            public bool CanSplitStrip { get; private set; }

            public bool HasRightEnd { get { return RightPivot != null; } }

            public bool HasLeftEnd { get { return LeftPivot != null; } }

            public bool ContainsStart { get; private set; }

            public Rect VisualBounds { get { return visualBounds; } }

            public Vector3 SnapVisualOffset
            {
                get
                {
                    if(RightPivot != null && LeftPivot != null)
                    {
                        // With both ends known, the offset spans from the left pivot's position to
                        // the right pivot's right attach point; otherwise the group's width is
                        // used.
                        return RightPivot.BlockView.RightAttachPoint.position - LeftPivot.BlockView.Position();
                    }
                    else
                    {
                        return new Vector3(VisualBounds.width, 0f, 0f);
                    }
                }
            }

            void Add(Snap snap)
            {
                var block = snap.BlockView;

                if (Blocks.Contains(block))
                    return;

                Blocks.Add(block);

                snap.Group = this;

                if (block.Instruction.IsStart)
                    ContainsStart = true;



                // The first block added starts as left pivot and seeds the visual bounds.
                if (Blocks.Count == 1)
                {
                    LeftPivot = snap;

                    visualBounds = block.VisualBounds;
                }
                else
                {
                    Instruction ins = block.Instruction,
                        pivotIns = LeftPivot.BlockView.Instruction;

                    // Two blocks neither of which lies to the right of the other are on separate
                    // lines, so the strip cannot be split.
                    if (CanSplitStrip && !ins.IsSomewhereToTheRightOf(pivotIns) && !pivotIns.IsSomewhereToTheRightOf(ins))
                        CanSplitStrip = false;


                    // A block that leads into the current left pivot becomes the new left pivot,
                    // so it ends up as the leftmost of the chain.
                    if (ins.IsTransitivePredecessorOf(pivotIns))
                    {
                        LeftPivot = snap;
                    }

                    // Expand our visual bounds
                    PositionHelper.ExpandRectToAccommodateRect(ref visualBounds, block.VisualBounds);
                }
            }

            // Visual Effects
            public void ResetAllCandidatesVisuals()
            {
                foreach (var snap in AllPivots)
                {
                    foreach (var snapCandidate in snap.snapCandidates)
                    {
                        snapCandidate.CandidateView.ResetLocalOffset((int)BlockView.DoTweenKeys.Snap);
                        snapCandidate.CandidateView.SetLocalOffsetsAcrossInnerWires(Vector3.zero);
                    }
                }
            }


            public void ClearSnapCandidateList()
            {
                ResetAllCandidatesVisuals();

                foreach (var snap in AllPivots)
                {
                    snap.snapCandidates.Clear();
                }
            }

            /*
            * Finds the candidate that is the closest of the ones that Snap use to
            * store, and returns it (null if none found)
            */
            SideCollision FindBestSnapCandidate()
            {
                SideCollision bestSoFar = null;
                float closest = float.MaxValue;

                foreach (Snap snap in AllPivots)
                {
                    if (snap.snapCandidates.Count == 0)
                        continue;

                    var validCandidates = snap.CalculateValidSnapCandidates();

                    if (validCandidates.Count == 0)
                        continue;

                    Vector3 point = snap.BlockView.GetCenterWorldPosition();

                    bool hasA = false;
                    foreach (var candidate in validCandidates)
                    {
                        if (candidate.SnapArea == SnapArea.Left2)
                        {
                            hasA = true;
                            break;
                        }
                    }

                    foreach (var candidate in validCandidates)
                    {
                        // When any valid candidate for this pivot is a Left2 area, Right
                        // candidates of that pivot are dropped so the Left2 position is preferred
                        // over snapping to the right.
                        if (hasA && candidate.SnapArea == SnapArea.Right)
                            continue;

                        var c2d = candidate.ColliderTransform.GetComponent<Collider2D>();

                        float dist = c2d.bounds.SqrDistance(point);

                        // Middle wins over a Left2 best regardless of distance, so a Middle snap
                        // at the same spot outranks the Left2 area. Reading bestSoFar here
                        // requires an earlier candidate to have been taken.
                        if (dist < closest || (candidate.SnapArea == SnapArea.Middle && bestSoFar.SnapArea == SnapArea.Left2))
                        {
                            closest = dist;
                            
                            bestSoFar = candidate;
                        }
                    }
                }

                return bestSoFar;
            }

            public void PromoteBestCandidateToSnapTarget(bool showGhost)
            {
                SideCollision bestSoFar = FindBestSnapCandidate();

                if (bestSoFar != null)
                {
                    // A best candidate with no snap area (None) keeps the current target instead of
                    // discarding it.
                    if (bestSoFar.SnapArea != SnapArea.None)
                    {
                        PromoteCandidateToSnapTarget(showGhost, bestSoFar);
                    }
                }
                else
                {
                    DiscardSnapTarget();
                }
            }

            void PromoteCandidateToSnapTarget(bool showGhost, SideCollision snapCandidate)
            {
                BlockView candidateView = snapCandidate.CandidateView;

                // A new target is built only when candidate, side or pivot changed, so ghosts are
                // not rebuilt every frame.
                if (CurrentSnapTarget == null ||
                    candidateView != CurrentSnapTarget.Candidate ||
                    snapCandidate.SnapArea != CurrentSnapTarget.Side ||
                    snapCandidate.Pivot.BlockView != CurrentSnapTarget.Pivot
                    )
                {
                    logger.Debug("Promoting candidate " + candidateView + " side " + snapCandidate.SnapArea + " to new snap target, replacing current target " + CurrentSnapTarget);

                    // Remove the old target
                    DiscardSnapTarget();

                    //  Set the new target
                    CurrentSnapTarget = new SnapTarget(candidateView, snapCandidate.SnapArea, this, snapCandidate.Pivot.BlockView, showGhost);
                }


            }

            public void SnapToCurrentSnapTarget()
            {
                if (CurrentSnapTarget != null)
                {
                    CurrentSnapTarget.Snap();
                }

                // Candidates are cleared and the target reset after snapping, even with no target.
                ClearSnapCandidateList();
                DiscardSnapTarget();
            }

            public void DiscardSnapTarget()
            {
                if (CurrentSnapTarget != null)
                {
                    CurrentSnapTarget.Reset();
                    CurrentSnapTarget = null;
                }
            }
        }
    }
}
