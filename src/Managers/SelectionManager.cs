using System;
using System.Collections.Generic;
using Views;
using UnityEngine;
using System.Linq;
using Model;
using System.Reflection;
using LEGO.WelraLor.Logger;

namespace Managers
{
    /**
	 * Keeps track of CanvasViews that are selected for peforming actions over all selected views.
	 * The selected views needs to be in the same canvas.
	 */
    public class SelectionManager : Manager
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        // All selected Items 
        public List<CanvasView> Selection { get; private set; }

        // Wires between selected Items 
        public List<Wire> Wires { get; private set; }

        // Number of items selected
        public int Count
        {
            get { return Selection.Count; }
        }


        // first selected item
        public CanvasView first
        {
            get { return Selection.Count <= 0 ? null : Selection[0]; }
        }

        // Get whether the selection has any items.
        public bool isEmpty
        {
            get { return Count == 0; }
        }


        public override void Initialize()
        {
            Selection = new List<CanvasView>();
            Wires = new List<Wire>();
        }

        public bool CanAddItem(CanvasView item)
        {
            // Every selected item must share the first item's containing scope; an empty selection
            // accepts anything.
            if (Selection.Count > 0 && Selection[0].GetContainingScope() != item.GetContainingScope())
            {
                return false;
            }
            return true;
        }

        /**
         * Adds specified item to the selection list.
         */
        public void AddItem(CanvasView item)
        {
			// AddItem does not call CanAddItem, so callers must check scope themselves.
			if (!Selection.Contains(item)) 
			{
				Selection.Add(item);
				if (item is BlockView) 
				{
				    logger.Info("Selected item #" + (item as BlockView).ShortID);
					AddWiresForItem(item as BlockView);
				} 
                else 
				{
					logger.Info("Selected Comment");
				}
                UpdateHighlight();
            }
        }

        /**
        * Adds specified item to the selection list after unselect all other selected items.
        */
        public void AddAsSingleItem(CanvasView item)
        {
            RemoveAll();
            AddItem(item);
        }

        private void AddWiresForItem(BlockView item)
        {
            Instruction i = item.Instruction;

            // Preceding wire.
            if (i.PreviousWire != null && HasItem(i.PreviousWire.Origin.View))
            {
                Wires.Add(i.PreviousWire);
            }

            // Following wires.
            foreach(Wire w in i.NextWires)
            {
                if (HasItem(w.Target.View))
                {
                    Wires.Add(w);
                }
            }
        }

        /**
         * Tries removing an item from the selection list.
         * Returns true if the item was found in the selection list and was removed.
         */
        public bool TryRemoveItem(CanvasView item)
        {
            if(HasItem(item))
            {
                // trigger CanvasView unselect here to allow derivatives to customize it.
                item.SetHighlight(false);

                // Wires must be removed while the item is still in Selection, because
                // RemoveWiresFromItem returns early for unselected items.
                RemoveWiresFromItem(item as BlockView);
                Selection.Remove(item);

                return true;
            }

            return false;
        }

        private void RemoveWiresFromItem(BlockView item)
        {
            if(item == null || !HasItem(item))
            {
                return;
            }

            Instruction i = item.Instruction;

            // Preceding wire.
            if (i.PreviousWire != null)
            {
                Wires.Remove(i.PreviousWire);
            }
            
            // Following wires.
            foreach(Wire w in i.NextWires)
            {
                Wires.Remove(w);
            }
        }

        /**
         * Deselect all items.
         */
        public void RemoveAll()
        {
            // trigger CanvasView unselect here to allow derivatives to customize it.
            Selection.ForEach(obj => obj.SetHighlight(false));

            Selection.Clear();
            Wires.Clear();
        }

        /**
        * Gives focus to the views in Selection.
        */
        public void UpdateHighlight()
        {
            // Destroyed views compare equal to null in Unity, so they are pruned before
            // highlighting.
            Selection.RemoveAll(obj => obj == null);
            foreach (CanvasView obj in Selection)
            {
                obj.SetHighlight(true);
            }
        }

        /**
         * Toggle selection state of item.
         * If the item is selected, it's unselected.
         * If the item is not selected, it's selected.
         */
        public void ToggleItem(CanvasView item)
        {
            if (!TryRemoveItem(item))
            {
                AddItem(item);
            }
        }

        // Check if the selection contains item.
        // Returns true of the item is in the selection.
        public bool HasItem(CanvasView item)
		{
			return Selection.Contains(item);
		}

        // Gets left most selected view but only if all views between origin and target are selected.
        public BlockView LeftMostSelectedViewInStrip(BlockView origin)
		{
            Instruction iter = origin.Instruction;

            // Walks left only through contiguous selected blocks, stopping at the first unselected
            // predecessor.
            while(iter.PreviousInstruction != null && HasItem(iter.PreviousInstruction.View))
            {
                iter = iter.PreviousInstruction;
            }

            return iter.View;
		}

        // Gets right most selected view but only if all views between origin and target are selected.
        public BlockView RightMostSelectedViewInStrip(BlockView origin)
        {
            Instruction iter = origin.Instruction;

            while (iter.NextInstruction != null && HasItem(iter.NextInstruction.View))
            {
                iter = iter.NextInstruction;
            }

            return iter.View;
        }

        // Get the top strip that contains src view.
        public BlockView LeftMostSelectedViewInTree(BlockView origin)
        {
            BlockView level = origin;

            // Climbs from strip to strip through any kind of predecessor, including a scope owner,
            // while the predecessor is selected.
            while(level.Instruction.HasPredecessorOfAnyKind() && HasItem(level.Instruction.PredecessorOfAnyKind().View))
            {
                level = this.LeftMostSelectedViewInStrip(level.Instruction.PredecessorOfAnyKind().View);
            }

            return level;
        }

        public void MoveSelectionToScope(Scope scope)
        {
            // Comments are moved first. A null scope detaches them to the top level.
            foreach(CanvasView view in Selection)
            {
                if(view is CommentView)
                {
                    var c = view as CommentView;
                    if (scope != null)
                    {
                        c.Comment.SetToLooseInnerOf(scope);
                    }
                    else
                    {
                        c.Comment.DisconnectFromContainingScope();
                    }
                }
            }

            foreach(var tree in GetSelectionTrees())
            {
                // DEVNOTE: This check handles the specific scenario when content is dragged
                //  back in the palette. In that case, we still want the wire deleted.
                if(scope != tree.Root.ContainingScope)
                {
                    // DEVNOTE: currently setting the previous wire to null means that the
                    // wire will get cleaned up. Later on, we might need to keep track of it.
                    if(tree.Root.PreviousWire != null)
                    {
                        tree.Root.RemovePrevWire();
                    }

                    // Attach the tree
                    tree.MoveToScope(scope);
                }

                tree.Root.View.OnPostReachabilityChanged(tree.Root.IsReachable);
            }
        }

        public IEnumerable<InstructionTreeSelection> GetSelectionTrees()
        {
            // Trees are deduplicated by their left-most root, so each tree is yielded once even
            // when many of its blocks are selected. The result is lazy, so Selection must not
            // change while it is being enumerated.
            List<BlockView> solved = new List<BlockView>();
            foreach(CanvasView view in Selection)
            {
                if(view is CommentView)
                {
                    continue;
                }

                var leftMost = LeftMostSelectedViewInTree(view as BlockView);
                if (solved.Contains(leftMost))
                {
                    continue;
                }

                solved.Add(leftMost);

                yield return GetSelectionTreeForBlockView(leftMost);
            }
        }

        // Creates an InstructionTreeSelection of all the elements of the selection that
        // are in the tree defined by view.
        // If view is not in the selection returns null.
        public InstructionTreeSelection GetSelectionTreeForBlockView(BlockView view)
        {
            if(!Selection.Contains(view))
            {
                return null;
            }

            BlockView leftMostInTree = LeftMostSelectedViewInTree(view);

            InstructionTreeSelection ret = new InstructionTreeSelection(leftMostInTree.Instruction);
            foreach(var obj in Selection)
            {
                BlockView target = obj as BlockView;
                // A block joins this tree only if walking left from it leads to the same root;
                // blocks cut off by an unselected gap form separate trees.
                if(target != null
                && target != leftMostInTree
                && LeftMostSelectedViewInTree(target) == leftMostInTree)
                {
                    ret.TryAdd(target.Instruction);
                }
            }

            ret.FinishInit();

            return ret;
        }
    }
}
