using System.Collections.Generic;
using UnityEngine;
using Model;
using Managers;
using Utils;

namespace Views
{
	public abstract partial class StretchableInstructionBlockView
	{
		/// <summary>
		/// Finds out whether growing an edge runs into views outside this block. The views that may
		/// be pushed are gathered once per pushing pass into TempPushCandidateCache (DoBlockPushing
		/// clears it) and then tested against the band the edge sweeps over.
		/// </summary>
		/// <returns><c>true</c> if at least one outer view lies in <paramref name="overlap"/>.</returns>
		/// <param name="overlap">The band swept by the growing edge.</param>
		/// <param name="overlapWithArrow">The union of the committed bounds of every view hit, so its
		/// near edge is where the first of them is met; <paramref name="overlap"/> if none is hit.</param>
		/// <param name="dir">The growing edge.</param>
		/// <param name="handleSequenceViaOffset">When set, the views that follow this block by an
		/// offset anyway (its wired successors and its predecessors) are not counted.</param>
		private bool DoesResizeOverlapOuterBlocks(Rect overlap, out Rect overlapWithArrow, PushDir dir, bool handleSequenceViaOffset)
		{
			overlapWithArrow = overlap;

			if (TempPushCandidateCache.Count == 0)
			{
				List<BlockView> blockViews = AppManager.Instance.InstructionManager.GetBlockViewsInScene();
				for (int i = 0; i < blockViews.Count; i++)
				{
					if (IsOuterViewForPushing(blockViews[i], handleSequenceViaOffset))
					{
						TempPushCandidateCache.Add(blockViews[i]);
					}
				}

				List<CommentView> commentViews = AppManager.Instance.InstructionManager.GetCommentViewsInScene();
				for (int i = 0; i < commentViews.Count; i++)
				{
					if (IsOuterViewForPushing(commentViews[i], handleSequenceViaOffset))
					{
						TempPushCandidateCache.Add(commentViews[i]);
					}
				}
			}

			bool hit = false;
			for (int i = 0; i < TempPushCandidateCache.Count; i++)
			{
				Rect otherBounds = TempPushCandidateCache[i].Bounds;
				if (!otherBounds.Overlaps(overlap))
				{
					continue;
				}

				if (hit)
				{
					PositionHelper.ExpandRectToAccommodateRect(ref overlapWithArrow, otherBounds);
				}
				else
				{
					overlapWithArrow = otherBounds;
					hit = true;
				}
			}

			return hit;
		}

		/// <summary>
		/// The direction-free part of MatchesPushCriteria: views outside this block that share or
		/// enclose its scope. Missing views (inner blocks of a collapsed scope), suspended blocks,
		/// this block, its descendants and its ancestors are left out.
		/// </summary>
		private bool IsOuterViewForPushing(CanvasView other, bool handleSequenceViaOffset)
		{
			if (other == null)
			{
				return false;
			}

			BlockView asBlockView = other as BlockView;
			if (asBlockView != null)
			{
				Instruction otherIns = asBlockView.Instruction;
				if (otherIns.IsSuspended)
				{
					return false;
				}

				// IsDescendantOf counts the instruction itself, so this also leaves out this block
				// and the blocks that enclose it.
				if (otherIns.IsDescendantOf(Instruction) || Instruction.IsDescendantOf(otherIns))
				{
					return false;
				}

				if (otherIns.ParentInstruction != null && !Instruction.IsDescendantOf(otherIns.ParentInstruction))
				{
					return false;
				}

				if (handleSequenceViaOffset &&
				    (Instruction.IsConnectedMagicallyForPushingViaWire(otherIns) || otherIns.IsTransitivePredecessorOf(Instruction)))
				{
					return false;
				}

				return true;
			}

			CommentView asCommentView = other as CommentView;
			if (asCommentView != null)
			{
				return asCommentView.Comment.ParentInstruction == null || Instruction.IsDescendantOf(asCommentView.Comment.ParentInstruction);
			}

			return false;
		}
	}
}
