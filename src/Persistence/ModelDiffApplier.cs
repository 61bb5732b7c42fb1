/*
 * Applies a ModelDiff to the live program model and its views, or applies its reverse after
 * running it through ModelDiffReverser. Apply works in fixed phases: it records each affected
 * scope's main street end, deletes wires, sequence links, blocks, comments and tabs, creates
 * blocks, tabs and comments, copies changed properties, rebuilds parents, sequence links, wires
 * and main streets, then sets positions and sizes, and finally refreshes reachability and wires.
 * Later phases look up by id what earlier phases created, so the order matters. Each entry is
 * keyed by a block or comment id, and whether its Old/New (or OldID/NewID) values are null decides
 * if it counts as a removal, an addition or a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EV3Programs.Representation;
using Managers;
using Model;
using UnityEngine;
using Views;

namespace Persistence
{
    public static class ModelDiffApplier
    {
        /// <summary>
        /// Logger for the declaring type, used for debug traces of each diff and for the warning
        /// about a missing wire.
        /// </summary>
        private static readonly LEGO.WelraLor.Logger.ILog logger = LEGO.WelraLor.Logger.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Undoes a diff by building the reversed diff and applying it forward through Apply. The
        /// JSON arguments of the debug calls are built before each call, whatever the log level.
        /// </summary>
        public static void ApplyReverse(ModelDiff diff)
        {
            logger.Debug("Reversing diff... " + diff);
            logger.Debug("Reversing diff: " + LitJson.JsonMapper.ToJson(diff));
            var reversedDiff = ModelDiffReverser.Reverse(diff);
            logger.Debug("Reversed diff: " + LitJson.JsonMapper.ToJson(reversedDiff));
            Apply(reversedDiff);
        }

        public static void Apply(ModelDiff diff)
        {
            logger.Debug("Applying diff... " + diff);
            logger.Debug("Applying diff: " + LitJson.JsonMapper.ToJson(diff));
            // This is recorded before any deletion, so AdjustMainStreets can compare against the
            // ends as they were before the diff and skip scopes whose end did not change.
            var originalMainStreetEnds = RememberMainStreetEnds(diff);

            ApplyDeletions(diff);

            ApplyCreations(diff);

            ApplyPropertyChanges(diff);

            ApplyGraphChanges(diff, originalMainStreetEnds);

            ApplyPlacementChanges(diff);

            ExtraActions(diff);
        }

        /// <summary>
        /// Maps each scope to the id of its main street end before the diff. A scope is included
        /// when it contains a block whose predecessor or incoming wire is being removed or
        /// replaced, that is, the entry has an OldID.
        /// </summary>
        private static Dictionary<Model.Scope, string> RememberMainStreetEnds(ModelDiff diff)
        {
            var acc = new Dictionary<Model.Scope, string>();
            foreach (var item in diff.Predecessors)
            {
                if (item.Value.OldID == null) continue;
                var curr = GetInstruction(item.Key);
                RememberMainStreetEnd(curr.ContainingScope, acc);
            }
            foreach (var item in diff.Wires)
            {
                if (item.Value.OldID == null) continue;
                var curr = GetInstruction(item.Key);
                RememberMainStreetEnd(curr.ContainingScope, acc);
            }
            return acc;
        }

        /// <summary>
        /// Skips blocks that sit in no scope. The first block seen for a scope sets its value;
        /// later blocks in the same scope leave it unchanged.
        /// </summary>
        private static void RememberMainStreetEnd(Model.Scope scope, Dictionary<Model.Scope, string> acc)
        {
            if (scope == null) return;
            if (acc.ContainsKey(scope)) return;
            acc[scope] = scope.MainStreetEnd.Id;
        }

        /// <summary>
        /// Links are removed before the blocks themselves: wires first, then sequence links, then
        /// blocks, comments and switch tabs.
        /// </summary>
        private static void ApplyDeletions(ModelDiff diff)
        {
            DeleteWires(diff.Wires);
            DisconnectBlocks(diff.Predecessors);
            DeleteBlocks(diff.Blocks);
            DeleteComments(diff.Comments);
            DeleteSwitchTabs(diff.Tabs);
        }

        /// <summary>
        /// Blocks come before tabs because CreateSwitchTabs looks up each switch by id and skips
        /// switches it cannot find. A switch created by this diff only gets its tabs because it
        /// already exists at that point.
        /// </summary>
        private static void ApplyCreations(ModelDiff diff)
        {
            CreateBlocks(diff.Blocks);
            CreateSwitchTabs(diff.Tabs);
            CreateComments(diff.Comments);
        }

        private static void ApplyPropertyChanges(ModelDiff diff)
        {
            ChangeBlockProperties(diff.Blocks);
            ChangeSwitchTabProperties(diff.Tabs);
            ChangeCommentProperties(diff.Comments);
        }

        /// <summary>
        /// Parents are set before sequence links and wires because ConnectBlocks and AddWires read
        /// each block's ContainingScope when the NewID is empty. Main streets are adjusted once the
        /// final sequences exist.
        /// </summary>
        private static void ApplyGraphChanges(ModelDiff diff, Dictionary<Model.Scope, string> originalMainStreetEnds)
        {
            ReparentBlocks(diff.Parents); 
            ConnectBlocks(diff.Predecessors); 
            AddWires(diff.Wires);
            AdjustMainStreets(diff.MainStreets, originalMainStreetEnds);
            ReparentComments(diff.CommentParents);
        }

        /// <summary>
        /// Runs after all structure is in place. Blocks created at the origin and newly created
        /// comments get their final positions here, converted from the stored relative coordinates.
        /// </summary>
        private static void ApplyPlacementChanges(ModelDiff diff)
        {
            RepositionStrips(diff.Positions);
            RepositionAndResizeComments(diff.Comments);
            ResizeStretchableBlocks(diff.Sizes);
        }

        /// <summary>
        /// Only blocks created by this diff (Old null) get their reachability recomputed. After
        /// that the wire manager refreshes all wires once.
        /// </summary>
        private static void ExtraActions(ModelDiff diff)
        {
            foreach (var item in diff.Blocks)
            {
                if (item.Value.Old != null)
                    continue;
                var instr = GetInstruction(item.Key);
                instr.UpdateIsReachable();
            }
            AppManager.Instance.WireManager.UpdateWires();
        }

        /// <summary>
        /// Each key is the id of the block the wire enters. A block has a single PreviousWire, so
        /// removal needs only the target, not the old origin. Entries without an OldID only add a
        /// wire and are left to AddWires.
        /// </summary>
        private static void DeleteWires(Dictionary<string, WireChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.OldID == null)
                    continue;
                var incomingWireTarget = GetInstruction(item.Key);
                if (incomingWireTarget.PreviousWire == null)
                {
                    // A missing wire is logged and skipped; the apply goes on.
                    logger.Warn("Trying to delete PrevWire which does not exist on block #" + incomingWireTarget.ShortId);
                }
                else
                {
                    incomingWireTarget.RemovePrevWire();
                }
            }
        }

        /// <summary>
        /// Cuts the sequence links of every listed block, whether its predecessor is removed, added
        /// or replaced. ConnectBlocks later links again each block that has a NewID. Blocks that do
        /// not exist yet are skipped.
        /// </summary>
        private static void DisconnectBlocks(Dictionary<string, PrevChange> spec)
        {
            foreach (var item in spec)
            {
                var instr = GetInstructionIfPresent(item.Key);
                if (instr == null)
                    continue;
                instr.DisconnectFromPredecessors();
            }
        }

        /// <summary>
        /// An entry with New null is a removed block. It is detached from the graph before its view
        /// is destroyed.
        /// </summary>
        private static void DeleteBlocks(Dictionary<string, BlockChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.New != null)
                    continue;
                var instr = GetInstruction(item.Key);
                instr.DisconnectFromGraph();
                instr.View.DestroySelf();
            }
        }

        /// <summary>
        /// The sort reorders the diff's own list in place, and CreateSwitchTabs sorts the same list
        /// again.
        /// </summary>
        private static void DeleteSwitchTabs(Dictionary<string, List<TabChange>> spec)
        {
            foreach (var item in spec)
            {
                var tabChanges = item.Value;
                var instr = GetInstructionIfPresent(item.Key);
                if (instr == null)
                    continue;
                var switchInstr = (SwitchInstruction)instr;
                // Descending order; remove highest index first
                tabChanges.Sort(CompareTabChangeSort);
                // Example: removing tabs Nr 2 and 4 from a four-tab switch. The descending order
                // removes index 3 first, then index 1. In ascending order, removing index 1 first
                // would shift the fourth tab to index 2, and index 3 would then be out of range.
                for (int i = 0; i < tabChanges.Count; i++)
                {
                    var tabChange = tabChanges[i];
                    if (!(tabChange is TabValueChange))
                        continue;
                    var tabValueChange = (TabValueChange)tabChange;
                    if (tabValueChange.New != null)
                        continue;
                    // Switch is Collapsed; remove tab
                    switchInstr.RemoveTab(tabValueChange.Nr - 1);
                }
            }
        }

        /// <summary>
        /// An entry with New null is a removed comment, and only its view is destroyed here.
        /// </summary>
        private static void DeleteComments(Dictionary<string, CommentChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.New != null)
                    continue;
                var comm = GetComment(item.Key);
                comm.View.DestroySelf();
            }
        }

        /// <summary>
        /// Only TabValueChange entries carry a Nr. The other changes go after them, in no set order
        /// among themselves.
        /// </summary>
        private static int CompareTabChangeSort(TabChange a, TabChange b)
        {
            var aValue = a as TabValueChange;
            var bValue = b as TabValueChange;
            // false sorts before true, so a TabValueChange comes before any other kind of change,
            // and two non-value changes compare as equal.
            if (aValue == null || bValue == null)
                return (aValue == null).CompareTo(bValue == null);

            // Comparing b to a gives descending order. For a.Nr 5 and b.Nr 2 the result is
            // 2.CompareTo(5) = -1, so Nr 5 sorts first.
            return bValue.Nr.CompareTo(aValue.Nr);
        }

        /// <summary>
        /// New blocks are instantiated at the origin under the id from the diff key, so later
        /// phases can find them by that id. Their placement comes from the Positions phase.
        /// </summary>
        private static void CreateBlocks(Dictionary<string, BlockChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.Old != null)
                    continue;
                var stepSpec = item.Value.New;
                var view = AppManager.Instance.ViewManager.InstantiateBlockFromId(default(Vector3), stepSpec.GetBlockDefinition(), item.Key);
                var instr = view.Instruction;
                // The inner scopes are loaded too: the diff carries them empty, so a created
                // stretchable block gets its size and a case switch loses its default tabs before
                // CreateSwitchTabs adds the recorded ones.
                LoaderUtil.ConfigureInstruction(instr, stepSpec, ignoreChildren: false);
            }
        }

        private static void CreateSwitchTabs(Dictionary<string, List<TabChange>> spec)
        {
            foreach (var item in spec)
            {
                var tabChanges = item.Value;
                var instr = GetInstructionIfPresent(item.Key);
                if (instr == null)
                    continue;
                var switchInstr = (SwitchInstruction)instr;
                tabChanges.Sort(CompareTabChangeSort);
                // Walking the descending list backwards first passes the non-value changes sorted
                // to its end, then visits value changes in ascending Nr. Adding Nr 2 and Nr 3
                // inserts at index 1 and then index 2, so each insertion finds all lower-numbered
                // tabs already in place.
                for (int i = tabChanges.Count - 1; i >= 0; i--) // iterate in reverse because of ordering
                {
                    var tabChange = tabChanges[i];
                    if (!(tabChange is TabValueChange))
                        continue;
                    var tabValueChange = (TabValueChange)tabChange;
                    if (tabValueChange.Old != null)
                        continue;
                    // Switch was expanded; Add tab
                    var scope = new Model.Scope(switchInstr);
                    var tabBlock = new SwitchTab(scope, (int)tabValueChange.New);
                    switchInstr.AddTab(tabBlock, tabValueChange.Nr - 1);
                }
            }
        }

        /// <summary>
        /// Created comments are placed at x and y as given and then sized.
        /// RepositionAndResizeComments later sets their position again through ToAbsolutePosition.
        /// </summary>
        private static void CreateComments(Dictionary<string, CommentChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.Old != null)
                    continue;
                var comSpec = item.Value.New;
                var pos = new Vector3((float)comSpec.x, (float)comSpec.y, 0);
                var view = AppManager.Instance.ViewManager.InstantiateComment(pos, comSpec);
                view.Resize(comSpec.width, comSpec.height);
            }
        }
        /// <summary>
        /// Reapplies the whole new step spec to each block that exists both before and after the
        /// diff.
        /// </summary>
        private static void ChangeBlockProperties(Dictionary<string, BlockChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.Old == null || item.Value.New == null)
                    continue; // Only propagate when property was neither added nor removed
                var stepSpec = item.Value.New;
                var instr = GetInstruction(item.Key);
                // Existing blocks keep their inner blocks and tabs: the diff carries the inner
                // scopes empty, and inner blocks have their own entries.
                LoaderUtil.ConfigureInstruction(instr, stepSpec, ignoreChildren: true);
            }
        }

        /// <summary>
        /// Runs after tabs were removed and added, so each Nr and each default or selected number
        /// is a 1-based index into the final tab list. A tabset change whose Default or Selected
        /// part is null, or has a null New, leaves that choice as it is.
        /// </summary>
        private static void ChangeSwitchTabProperties(Dictionary<string, List<TabChange>> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value == null)
                    continue;
                var tabChanges = item.Value;
                var instr = GetInstructionIfPresent(item.Key);
                if (instr == null)
                    continue;
                var switchInstr = (SwitchInstruction)instr;
                for (int i = 0; i < tabChanges.Count; i++)
                {
                    var tabChange = tabChanges[i];
                    {
                        var tabValueChange = tabChange as TabValueChange;
                        if (tabValueChange != null) // Tab Value changed
                        {
                            if (tabValueChange.Old == null || tabValueChange.New == null)
                                continue;
                            switchInstr.Tabs[tabValueChange.Nr - 1].CaseValue = (int)tabValueChange.New;
                            continue;
                        }
                    }
                    {
                        var tabsetChange = tabChange as TabsetChange;
                        if (tabsetChange != null)
                        {
                            if (tabsetChange.Default != null && tabsetChange.Default.New != null)
                            {
                                // Example: Default.New of 3 makes Tabs[2] the default tab.
                                switchInstr.DefaultTab = switchInstr.Tabs[(int)tabsetChange.Default.New - 1];
                            }
                            if (tabsetChange.Selected != null && tabsetChange.Selected.New != null)
                            {
                                switchInstr.ActiveTab = switchInstr.Tabs[(int)tabsetChange.Selected.New - 1];
                            }
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the new state into comments present both before and after the diff. Added and
        /// removed comments were handled by the create and delete phases.
        /// </summary>
        private static void ChangeCommentProperties(Dictionary<string, CommentChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.Old == null || item.Value.New == null)
                    continue; // Tag was added or removed	
                var comSpec = item.Value.New;
                var comment = GetComment(item.Key);
                comment.Load(comSpec);
            }
        }

        private static void ReparentBlocks(Dictionary<string, ParentChange> spec)
        {
            // Pairs of (predecessor, block) and (wire origin, block) whose link must be set again
            // after the move. A pair qualifies only when both ends move from the same old scope to
            // the same new scope.
            var previousInstrReinsertions = new List<KeyValuePair<Instruction, Instruction>>();
            var wireReinsertions = new List<KeyValuePair<Instruction, Instruction>>();
            foreach (var item in spec)
            {
                var instr = GetInstructionIfPresent(item.Key);
                if (instr == null)
                    continue;
                // Old and New parents are compared null-safely. If the predecessor is not being
                // reparented, or moves somewhere else, the pair is not queued.
                if (instr.PreviousInstruction != null && spec.ContainsKey(instr.PreviousInstruction.Id))
                {
                    var prevChange = spec[instr.PreviousInstruction.Id];
                    if ((prevChange.Old == null && item.Value.Old == null || prevChange.Old != null && prevChange.Old.Equals(item.Value.Old))
                        && (prevChange.New == null && item.Value.New == null || prevChange.New != null && prevChange.New.Equals(item.Value.New)))
                        previousInstrReinsertions.Add(new KeyValuePair<Instruction, Instruction>(instr.PreviousInstruction, instr));
                }
                if (instr.PreviousWire != null && spec.ContainsKey(instr.PreviousWire.Origin.Id))
                {
                    var wireChange = spec[instr.PreviousWire.Origin.Id];
                    if ((wireChange.Old == null && item.Value.Old == null || wireChange.Old != null && wireChange.Old.Equals(item.Value.Old))
                        && (wireChange.New == null && item.Value.New == null || wireChange.New != null && wireChange.New.Equals(item.Value.New)))
                        wireReinsertions.Add(new KeyValuePair<Instruction, Instruction>(instr.PreviousWire.Origin, instr));
                }
            }
            // These pairs are collected before any move, while PreviousInstruction and
            // PreviousWire still show the old links. Each block is then put loose into its new
            // scope, or taken out of its scope when GetScope returns null.
            foreach (var item in spec)
            {
                var instr = GetInstructionIfPresent(item.Key);
                if (instr == null)
                    continue;
                instr.StartSuspendingAccommodation();
                var newScope = GetScope(item.Value.New);
                if (newScope != null)
                {
                    instr.SetToLooseInnerOf(newScope);
                }
                else
                {
                    instr.DisconnectFromContainingScope();
                }
                instr.EndSuspendingAccommodation();
            }
            // Links are set again only after all moves, so the predecessor already sits in its new
            // scope. Example: A→B moving together into a loop both go in loose, then B is set next
            // of A.
            foreach (var item in previousInstrReinsertions)
            {
                item.Value.StartSuspendingAccommodation();
                item.Value.SetToNextOf(item.Key);
                item.Value.EndSuspendingAccommodation();
            }
            // Wires between blocks that moved together are added again after the moves, in the
            // same way as the sequence links.
            foreach (var item in wireReinsertions)
            {
                item.Value.AddPrevWire(item.Key);
            }
        }

        /// <summary>
        /// Moves comments into their new scope, or out of any scope when New is null. No links are
        /// set again here, since the comment lookup is all this step uses.
        /// </summary>
        private static void ReparentComments(Dictionary<string, ParentChange> spec)
        {
            foreach (var item in spec)
            {
                var instr = GetCommentIfPresent(item.Key);
                if (instr == null)
                    continue;
                instr.StartSuspendingAccommodation();
                var newScope = GetScope(item.Value.New);
                if (newScope != null)
                {
                    instr.SetToLooseInnerOf(newScope);
                }
                else
                {
                    instr.DisconnectFromContainingScope();
                }
                instr.EndSuspendingAccommodation();
            }
        }

        /// <summary>
        /// A null NewID means the link was only removed, which DisconnectBlocks already did. An
        /// empty NewID makes the block first in the scope it now sits in after ReparentBlocks; any
        /// other NewID makes it follow that block.
        /// </summary>
        private static void ConnectBlocks(Dictionary<string, PrevChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.NewID == null)
                    continue;
                var instr = GetInstruction(item.Key);
                instr.StartSuspendingAccommodation();
                if (item.Value.NewID == string.Empty)
                {
                    instr.SetToFirstInnerOf(instr.ContainingScope);
                }
                else
                {
                    var parent = GetInstruction(item.Value.NewID);
                    instr.SetToNextOf(parent);
                }
                instr.EndSuspendingAccommodation();
            }
        }

        /// <summary>
        /// An empty NewID means the wire starts at the instruction owning the target's scope; any
        /// other NewID names the origin block.
        /// </summary>
        private static void AddWires(Dictionary<string, WireChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.NewID == null)
                    continue; // No incoming Wire added
                var instr = GetInstruction(item.Key);
                Instruction origin;
                if (item.Value.NewID == string.Empty)
                {
                    origin = instr.ContainingScope.OwningInstruction;
                }
                else
                {
                    origin = GetInstruction(item.Value.NewID);
                }
                instr.AddPrevWire(origin);
            }
        }

        /// <summary>
        /// For each scope-owning instruction, sets or resets the main street end of the listed
        /// scopes, using the ends recorded before the diff to skip scopes that did not change.
        /// </summary>
        private static void AdjustMainStreets(Dictionary<string, List<MainStreetChange>> spec, Dictionary<Model.Scope, string> originalMainStreetEnds)
        {
            foreach (var item in spec)
            {
                var instrRaw = GetInstructionIfPresent(item.Key);
                if (instrRaw == null)
                    continue;
                ScopeOwningInstruction instr = (ScopeOwningInstruction)instrRaw;
                var scopeChanges = item.Value;
                for (int i = 0; i < scopeChanges.Count; i++)
                {
                    var scopeChange = scopeChanges[i];
                    // ScopeNr is 1-based here, so ScopeNr 1 selects the owner's first scope.
                    var scope = instr.Scopes.ElementAt(scopeChange.ScopeNr - 1);

                    if (scopeChange.NewID == string.Empty) // main street was removed
                    {
                        scope.ResetMainStreetEnd();
                    }
                    else
                    {
                        var newMainStreetEnd = GetInstruction(scopeChange.NewID);
                        // The named block is replaced by its RightMostInstruction, so the end is
                        // the rightmost block of that chain. The comparison below uses this block
                        // too.
                        newMainStreetEnd = newMainStreetEnd.RightMostInstruction;
                        if (originalMainStreetEnds.ContainsKey(scope) && originalMainStreetEnds[scope] == newMainStreetEnd.Id)
                            continue; // no change -> skip
                        // An end outside the target scope stops the whole apply with an
                        // ArgumentException. Phases already done stay applied.
                        if (newMainStreetEnd.ContainingScope != scope)
                        {
                            throw new System.ArgumentException("illegal main-street-end: " + newMainStreetEnd.ShortId + " for scope " + scope);
                        }
                        newMainStreetEnd.SetAsMainStreetEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Stored positions are relative: the view converts (X0, Y0) to an absolute position before
        /// SetPosition. When New is null the block stays where it is.
        /// </summary>
        private static void RepositionStrips(Dictionary<string, PositionChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.New == null)
                    continue; // Position removed from model; no reposition necessary
                var instr = GetInstruction(item.Key);
                instr.StartSuspendingAccommodation();
                var newPos = item.Value.New;
                var absTargetPos = instr.View.ToAbsolutePosition(new Vector2(newPos.X0, newPos.Y0));
                instr.View.SetPosition(3, absTargetPos);
                instr.EndSuspendingAccommodation();
            }
        }

        /// <summary>
        /// Applies to every comment with a New state, created or changed. Its x and y are converted
        /// to an absolute position and its size is set again.
        /// </summary>
        private static void RepositionAndResizeComments(Dictionary<string, CommentChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.New == null)
                    continue; // Comment was deleted; no reposition necessary
                var x_y = item.Value.New;
                var comment = GetComment(item.Key);
                var absTargetPos = comment.View.ToAbsolutePosition(new Vector2((float)x_y.x, (float)x_y.y));
                comment.View.SetPosition(absTargetPos);
                comment.View.Resize(x_y.width, x_y.height);
            }
        }

        /// <summary>
        /// The cast requires a StretchableInstructionBlockView, so only stretchable blocks can
        /// carry size entries. w, htop and hbot come from the nullable New value.
        /// </summary>
        private static void ResizeStretchableBlocks(Dictionary<string, SizeChange> spec)
        {
            foreach (var item in spec)
            {
                if (item.Value.New == null)
                    continue; // Size removed from model; nothing to resize
                var comment = GetInstruction(item.Key);
                var dimension = item.Value.New.Value;
                var blockView = (StretchableInstructionBlockView)comment.View;
                comment.StartSuspendingAccommodation();
                blockView.SetSizeFromDeserialization(dimension.w, dimension.htop, dimension.hbot);
                comment.EndSuspendingAccommodation();
            }
        }

        /// <summary>
        /// The lookups differ only in the flag passed to InstructionManager. The IfPresent forms
        /// pass true, and their callers treat null as a reason to skip; the plain forms pass false,
        /// and their results are used without a null check.
        /// </summary>
        private static Instruction GetInstruction(string id)
        {
            return AppManager.Instance.InstructionManager.GetInstructionForId(id, false);
        }

        private static Model.Comment GetComment(string id)
        {
            return AppManager.Instance.InstructionManager.GetCommentForId(id, false);
        }

        private static Instruction GetInstructionIfPresent(string id)
        {
            return AppManager.Instance.InstructionManager.GetInstructionForId(id, true);
        }

        private static Model.Comment GetCommentIfPresent(string id)
        {
            return AppManager.Instance.InstructionManager.GetCommentForId(id, true);
        }


        /// <summary>
        /// A null ParentScope means no parent, and the caller then detaches the element. Here
        /// ScopeNr is used as a 0-based index into the owner's Scopes.
        /// </summary>
        private static Model.Scope GetScope(ParentScope spec)
        {
            if (spec == null)
                return null;
            var scopeOwner = (ScopeOwningInstruction)GetInstruction(spec.ParentID);
            return scopeOwner.Scopes.ElementAt(spec.ScopeNr);
        }
    }
}
