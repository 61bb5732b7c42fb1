/*
 * Previews where a dragged snap group will land by placing ghost blocks beside the candidate
 * block, shifting nearby block views aside and redrawing wires to end at the ghosts.
 * ShowGhostForTarget chooses a handler by snap side. Each handler places one ghost as
 * referenceGhost with a GhostSide, offsets the affected views by SnapGroup.SnapVisualOffset, and
 * sets VisualOrigin or VisualTarget on wires. UpdateOtherGhosts then places the group's remaining
 * ghosts relative to referenceGhost. The handlers here change only the visual wire ends.
 */
using Model;
using Views;
using Views.Ghosts;
using SnapTarget = UI.Snap.SnapTarget;
using UnityEngine;

namespace UI
{
    public class GhostHandler : MonoBehaviour {

	    /// <summary>
	    /// Set by each handler and read by UpdateOtherGhosts; when Side matches no case, the value
	    /// from the previous call is used.
	    /// </summary>
	    private GhostView referenceGhost;

	    /// <summary>
	    /// Displays the correct ghost for the current snap target
	    /// </summary>
	    /// <param name="snapTarget"></param>
	    public void ShowGhostForTarget(SnapTarget snapTarget)
	    {
	        switch (snapTarget.Side)
	        {
	                case SnapArea.InsideLeft:
	                    HandleInsideLeft(snapTarget);
	                    break;
				    case SnapArea.InsideRight:
	                    HandleInsideRight(snapTarget);
	                    break;
				    case SnapArea.Left:
                    case SnapArea.Left2:
	                case SnapArea.OuterLeft:
                    case SnapArea.Middle:
                        HandleLeftOrMiddle(snapTarget);
	                    break;
	                case SnapArea.Right:
                        HandleRight(snapTarget);
	                    break;
            }

		    UpdateOtherGhosts(snapTarget);
	    }

	    private void HandleInsideLeft(SnapTarget snapTarget)
	    {
            // InsideLeft expects the candidate to be a stretchable block; the left ghost becomes
            // the first block of its visible scope.
            StretchableInstructionBlockView targetStretchableView = snapTarget.Candidate as StretchableInstructionBlockView;
            ScopeOwningInstruction targetScopeOwningInstruction = targetStretchableView.ScopeOwningInstruction;
            Scope targetScope = targetScopeOwningInstruction.VisibleScope;
            Instruction targetFirstInnerInstruction = targetScope.FirstInnerInstruction;

            referenceGhost = snapTarget.LeftGhost;
            referenceGhost.PlaceGhost(targetStretchableView, GhostSide.FirstInner);


			Vector3 offset = snapTarget.SnapGroup.SnapVisualOffset;

	        if (targetFirstInnerInstruction != null)
	        {
                // Shifts the existing first inner block aside by the snap offset.
                targetFirstInnerInstruction.View.SetLocalOffset(7, offset);
	        }
	        else // If it doesnt have a first inner instruction, just move inner wires because they wont be covered by any block
	        {
	            targetStretchableView.SetLocalOffsetsAcrossInnerWires(offset);
	        }

            // Fix wires that could be over the ghosts if we place instructions have them
	        if (targetScope.InnerWiresCount > 0)
	        {
	            foreach (var inInstruction in targetScope.InnerSequences)
	            {
	                if (inInstruction.PreviousWire != null && inInstruction.PreviousWire.IsInnerWire)
	                {
	                    // Inner wires are drawn from the right ghost's block, so they run from the
	                    // ghost instead of crossing it.
	                    inInstruction.PreviousWire.VisualOrigin = snapTarget.RightGhost.OwnerBlockView.Instruction;
                    }
	            }
	        }

	        if (targetScope.MainStreetEnd == targetScope.OwningInstruction) //if there is no any instruction inside the stretchable block
	        {
                // In an empty scope the exit wire is drawn from the right ghost instead of the
                // owning block.
                targetScope.SetExitWireVisualOrigin(snapTarget.RightGhost.OwnerBlockView.Instruction);
	        }

	    }

        private void HandleInsideRight(SnapTarget snapTarget)
	    {
            StretchableInstructionBlockView targetStretchableView = snapTarget.Candidate as StretchableInstructionBlockView;

	        ScopeOwningInstruction targetScopeOwningInstruction = targetStretchableView.ScopeOwningInstruction;
            Instruction mainStreetEndInstruction = targetScopeOwningInstruction.VisibleScope.MainStreetEnd;
            // Null when the snap group has no right end.
            var snapPivotInstruction = snapTarget.SnapGroup.HasRightEnd ? snapTarget.SnapGroup.RightPivot.BlockView.Instruction : null;
            // If the scope already ends at the group's right pivot, or its last block has outgoing
            // wires, the right ghost goes at the scope exit. An empty scope is handled like
            // InsideLeft. Otherwise the ghost goes to the right of the last block.
            if (mainStreetEndInstruction == snapPivotInstruction)
	        {
                referenceGhost = snapTarget.RightGhost;
                referenceGhost.PlaceGhost(targetStretchableView, GhostSide.ScopeExit);
	            return;
	        }

	        if (mainStreetEndInstruction == targetScopeOwningInstruction)
	        {
	            HandleInsideLeft(snapTarget); // This case behaves the same as left middle, because the left edge is the same
	            return;
	        }

	        if (mainStreetEndInstruction.NextWires.Count > 0)
	        {
                referenceGhost = snapTarget.RightGhost;
                referenceGhost.PlaceGhost(targetStretchableView, GhostSide.ScopeExit);
            }
	        else
	        {
                HandleRightPlacement(snapTarget, mainStreetEndInstruction.View);
            }
	    }

	    private void HandleLeftOrMiddle(SnapTarget snapTarget)
	    {
            // True for a left-type side on a block with no previous instruction whose incoming
            // wire is absent or comes from the group's right pivot. Then the right ghost sits left
            // of the candidate and the candidate stays put; otherwise the left ghost replaces it.
            // Middle always replaces.
            bool leftGhostToRight = (snapTarget.Side == SnapArea.Left || snapTarget.Side == SnapArea.OuterLeft || snapTarget.Side == SnapArea.Left2) 
                                    && snapTarget.Candidate.Instruction.PreviousInstruction == null
                                    && (snapTarget.Candidate.Instruction.PreviousWire == null || snapTarget.Candidate.Instruction.PreviousWire.Origin == snapTarget.SnapGroup.RightPivot.BlockView.Instruction);

            referenceGhost = leftGhostToRight ? snapTarget.RightGhost : snapTarget.LeftGhost;
            referenceGhost.PlaceGhost(snapTarget.Candidate, leftGhostToRight ? GhostSide.Left : GhostSide.Replace);

            // When left is ghost is at right, candidate doesnt need to move
            if (!leftGhostToRight)
	        {
	            Vector3 offset = snapTarget.SnapGroup.SnapVisualOffset;
	            snapTarget.Candidate.SetLocalOffset(7, offset);
	        }

	        Instruction targetInstruction = snapTarget.Candidate.Instruction;
	        // The incoming wire is redrawn to end at the left ghost, or, when it comes from the
	        // pivot ghost's block, to start at the right ghost.
	        if (targetInstruction.PreviousWire != null)
	        {
	            if (targetInstruction.PreviousWire.Origin != snapTarget.PivotGhost.OwnerBlockView.Instruction) // if we are moving to the left
	            {
	                targetInstruction.PreviousWire.VisualTarget = snapTarget.LeftGhost.OwnerBlockView.Instruction;
	            }
	            else
	            {
	                targetInstruction.PreviousWire.VisualOrigin = snapTarget.RightGhost.OwnerBlockView.Instruction;
	            }
	        }
	    }

	    private void HandleRight(SnapTarget snapTarget)
	    {
	        HandleRightPlacement(snapTarget, snapTarget.Candidate);
	    }

	    private void HandleRightPlacement(SnapTarget snapTarget, BlockView candidateTarget)
	    {
	        referenceGhost = snapTarget.LeftGhost;
	        // The left ghost is placed to the right of the target block, which is then shifted by
	        // the snap offset.
	        referenceGhost.PlaceGhost(candidateTarget, GhostSide.Right);

	        Vector3 offset = snapTarget.SnapGroup.SnapVisualOffset;
	        candidateTarget.Instruction.View.SetLocalOffset(6, offset);

	        Instruction instruction = candidateTarget.Instruction;
	        if (instruction.NextWires.Count > 0)
	        {
	            // Only the first outgoing wire is tested. Unless it already ends at the left
	            // ghost's block, all outgoing wires are drawn from the right ghost; otherwise all
	            // of them end at the left ghost.
	            if (instruction.NextWires[0].Target != snapTarget.LeftGhost.OwnerBlockView.Instruction)
	            {
	                foreach (var wire in instruction.NextWires)
	                {
	                    wire.VisualOrigin = snapTarget.RightGhost.OwnerBlockView.Instruction;
	                }
	            }
	            else
	            {
	                foreach (var wire in instruction.NextWires)
	                {
	                    wire.VisualTarget = snapTarget.LeftGhost.OwnerBlockView.Instruction;
	                }
	            }
	        }

	        // When the target closes its scope's main street, the scope's exit wire is drawn from
	        // the right ghost.
	        if (instruction.IsMainStreetEnd)
	        {
	            instruction.ContainingScope.SetExitWireVisualOrigin(snapTarget.RightGhost.OwnerBlockView.Instruction);
	        }
	    }

	    private void UpdateOtherGhosts(SnapTarget snapTarget)
	    {
	        // Each other ghost keeps its offset from the reference ghost: an owner 50 units right
	        // of the reference owner is placed 50 units right of it.
	        Vector3 referenceGhostPos = referenceGhost.OwnerBlockView.Position();
	        foreach (var ghostView in snapTarget.Ghosts)
	        {
	            if (ghostView == referenceGhost)
	            {
	                continue;
	            }
	            var relativePos =  ghostView.OwnerBlockView.Position() - referenceGhostPos;
                ghostView.PlaceRelativeTo(referenceGhost, relativePos);
	        }
	    }
    }
}
