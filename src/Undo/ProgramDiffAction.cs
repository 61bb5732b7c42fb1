/*
 * Records, as one undoable step, how the program in the scene differs from a saved JSON state:
 * either the JSON kept by the ProgramDiffAction on top of the action stack or the persistence
 * manager's first save. The constructor parses that JSON into a persistence scope tree and fills
 * the static lookup tables with old sequences, steps and comments and with the live instructions
 * and comments from the scene. It then walks the old tree, comparing each step with the live
 * instruction of the same id and writing removed or changed blocks and their predecessor,
 * position, wire, parent, size, tab and main-street-end changes into a ModelDiff. Items found only
 * in the scene are then recorded as created. Finally the current state is saved as JSON, so that
 * the next action diffs against it. The first ExecuteCore applies nothing; later executions apply
 * the diff forward, and UnExecuteCore applies it in reverse.
 */
using System.Collections.Generic;
using UnityEngine;
using Model;
using Views;
using System;
using Persistence;
using EV3Programs.Representation;
using EV3Programs.Parser;
using BlockDefs;
using Bluetooth;

namespace Undo {
    public class ProgramDiffAction : AbstractAction {

        /// <summary>
        /// Stays false until the first ExecuteCore, which only sets it, because the diff was taken
        /// from the scene as it already is; only later re-executions replay the diff.
        /// </summary>
        private bool runOnce = false;

        /// <summary>
        /// Keyed by block or comment id and filled only during construction; the Add calls on its
        /// dictionaries throw if one id is recorded twice in the same category.
        /// </summary>
        private readonly Persistence.ModelDiff diff;

        /// <summary>
        /// JSON saved at the end of construction; a later ProgramDiffAction uses it as its old
        /// version while this action is on top of the stack.
        /// </summary>
        private string JsonState;
        
        /// <summary>
        /// Live instructions from the scene's block views, keyed by instruction id. These tables
        /// are static, so every instance shares them; the constructor clears and refills them, and
        /// their contents are only meaningful during that constructor.
        /// </summary>
        private static Dictionary<string, Instruction> newInstructionsDB = new Dictionary<string, Instruction>(512);

        private static Dictionary<string, Model.Comment> newCommentsDB = new Dictionary<string, Model.Comment>(512);

        /// <summary>
        /// Every sequence of the old program, including those nested in loops and switches, keyed
        /// by sequence id; CheckWireChange uses it to find a predecessor sequence.
        /// </summary>
        private static Dictionary<string, Persistence.Sequence> oldSequencesDB = new Dictionary<string, Persistence.Sequence>(512);

        private static Dictionary<string, Persistence.Comment> oldCommentsDB = new Dictionary<string, Persistence.Comment>(512);

        /// <summary>
        /// Flattened old steps from all sequences, keyed by step id; a scene instruction whose id
        /// is missing here counts as newly created.
        /// </summary>
        private static Dictionary<string, Persistence.Step> oldInstructionsDB = new Dictionary<string, Persistence.Step>(512);

        /// <summary>
        /// The constructor does the whole comparison and also saves the new JSON state; a null
        /// result means nothing differed from the previous state.
        /// </summary>
        public static ProgramDiffAction Get() {
            var action = new ProgramDiffAction();
            Persistence.ModelDiff diff = action.diff;
            return diff.IsEmpty ? null : action;
        }

        private ProgramDiffAction() {

            var am = Managers.AppManager.Instance.PersistenceManager;

            var builder = new Persistence.UnityModelProgramBuilder();
            this.diff = new Persistence.ModelDiff();

            // The cast yields null when the stack is empty or its top action is of another type,
            // and the persistence manager's first save then serves as the baseline.
            var currentAction = ActionManager.Instance.TopActionInStack as ProgramDiffAction;
            string oldProg = (currentAction == null) ? am.FirstJsonSave : currentAction.JsonState;

            // Without any saved baseline there is nothing to compare against, so construction
            // fails instead of producing an empty diff.
            if (oldProg == null) {
                throw new Exception("Nothing to diff with.");
            }


            Persistence.Scope oldVer = ParserAPI.Parse(oldProg, builder);

            // The tables must be emptied first because they still hold the previous construction's
            // data; GetAllSequences uses Add, so a stale sequence id would throw.
            oldCommentsDB.Clear();
            oldSequencesDB.Clear();
            oldInstructionsDB.Clear();
            newInstructionsDB.Clear();
            newCommentsDB.Clear();

            // Order matters: GetAllSteps reads the sequences that GetAllSequences collected, and
            // every table must be complete before DoScopeDiff, which looks up live instructions by
            // id.
            GetAllSequences(oldVer);
            GetAllSteps(oldSequencesDB);
            GetAllInstructions();
            GetAllNewComments();

            // The root scope has no parent scope and no entry sequence, so the first step of a
            // top-level sequence keeps a null old predecessor, while steps in inner entry
            // sequences get an empty one.
            DoScopeDiff(oldVer, null);

            // Removed blocks were already found while walking the old tree; this pass catches the
            // reverse case, scene instructions whose ids no old step had.
            foreach (var kv in newInstructionsDB) {

                // has been created since old version
                if (!oldInstructionsDB.ContainsKey(kv.Key)) {
                    AddBlockCreated(kv.Value);
                }

            }

            foreach (var kv in newCommentsDB) {
                if (!oldCommentsDB.ContainsKey(kv.Key)) {
                    AddCommentCreated(kv.Value);
                }
            }

            // The returned JSON becomes the baseline for the next diff. It is taken even when the
            // diff is empty and Get discards this action.
            JsonState = am.Save(null);
        }

        /// <summary>
        /// Recursively collects every sequence of a scope and of its nested scopes: a loop body, an
        /// if-then switch's then, else and extra-case bodies, and each case-switch branch. Sequence
        /// ids are added with Add, so a duplicate throws; comments are set through the indexer, so
        /// a later duplicate id overwrites an earlier one.
        /// </summary>
        private void GetAllSequences(Persistence.Scope scope) {
            foreach (var seq in scope.sequences) {
                oldSequencesDB.Add(seq.id, seq);

                foreach (var step in seq.steps) {
                    Persistence.Step innerStep = step.step;
                    // Only stretchable steps own inner scopes, and each container subtype is
                    // tested separately because each stores its scopes differently.
                    if (innerStep is Persistence.StretchableStep stretchStep) {
                        // recurse into inner scopes
                        if (stretchStep is Persistence.LoopStep loopStep) {
                            GetAllSequences(loopStep.bodyScope);
                        }
                        if (stretchStep is Persistence.IfThenSwitchStep ifSwitchStep) {
                            GetAllSequences(ifSwitchStep.thenScope);
                            GetAllSequences(ifSwitchStep.elseScope);
                            foreach (var cs in ifSwitchStep.extraCases) {
                                GetAllSequences(cs.body);
                            }
                        }
                        if (stretchStep is Persistence.CaseSwitchStep caseSwitchStep) {
                            foreach (var mwb in caseSwitchStep.branches) {
                                GetAllSequences(mwb.scope);
                            }
                        }
                    }
                }
            }

            foreach (var c in scope.comments) {
                oldCommentsDB[c.id] = c;
            }
        }

        private void GetAllInstructions() {
            // If two views carry the same instruction id, the last one enumerated wins.
            foreach (var bv in Managers.AppManager.Instance.InstructionManager.GetBlockViewsInScene()) {
                newInstructionsDB[bv.Instruction.Id] = bv.Instruction;
            }
        }

        private void GetAllNewComments() {
            foreach (var cv in Managers.AppManager.Instance.InstructionManager.GetCommentViewsInScene()) {
                newCommentsDB[cv.Comment.Id] = cv.Comment;
            }
        }

        /// <summary>
        /// Flattens the steps of all collected sequences, nested ones included, because
        /// oldSequencesDB already holds every level.
        /// </summary>
        private void GetAllSteps(Dictionary<string, Persistence.Sequence> sequences) {
            foreach (var seq in sequences.Values) {
                foreach (var step in seq.steps) {
                    oldInstructionsDB[step.id] = step.step;
                }
            }
        }

        /// <summary>
        /// Compares the old and new state of the scope
        /// </summary>
        private void DoScopeDiff(Persistence.Scope scope, Persistence.ParentScope oldParentScope, Persistence.Sequence entrySequence = null) {
            // The entry sequence is matched by reference, so only that sequence's first step is
            // treated as attached to the start of the inner scope.
            foreach (var sequence in scope.sequences) {
                DoSequenceDiff(sequence, oldParentScope, sequence == entrySequence);
            }

            foreach (var comment in scope.comments) {
                DoCommentDiff(comment, oldParentScope);
            }

        }

        /// <summary>
        /// Compares the old and new state of the Sequence
        /// </summary>
        private void DoSequenceDiff(Persistence.Sequence seq, Persistence.ParentScope oldParentScope, bool isEntrySequence = false) {
            // Predecessors are encoded as strings on both sides: null means the step heads a
            // free-standing sequence, an empty string means it is first in an inner scope's entry
            // sequence, and otherwise the string is the preceding step's id. Example: old sequence
            // [A, B] where B now follows C gives prevS "A" and prevC "C", so a PrevChange("A",
            // "C") is recorded with no position or wire check.
            for (int i = 0; i < seq.steps.Count; i++) {
                var stepWithId = seq.steps[i];
                string id = stepWithId.id;

                if (newInstructionsDB.TryGetValue(id, out var newVersion)) {
                    //Instruction still exists

                    //Check wether any changes in the instruction itself occurred 
                    CheckInstructionProperties(stepWithId, newVersion);
                    // Size, tab and main-street checks run for every surviving block, whatever
                    // happened to its position.
                    CheckSizeChange(stepWithId, newVersion);
                    CheckTabChanges(stepWithId, newVersion);
                    CheckMainStreetEnds(stepWithId, newVersion);

                    //check positional/wire/parent changes 
                    string prevS = (i == 0) ? null : seq.steps[i - 1].id;

                    // The first step of an inner scope's entry sequence has no step before it but
                    // is still attached, so it is given the same empty-string marker that the live
                    // side uses for IsFirstInnerOfScope.
                    if (isEntrySequence && i == 0) {
                        prevS = String.Empty;
                    }

                    // The new side is read from the live instruction chain, while the old side
                    // came from the position inside the old sequence.
                    string prevC = newVersion.PreviousInstruction == null ? null : newVersion.PreviousInstruction.Id;

                    if (newVersion.IsFirstInnerOfScope) {
                        prevC = String.Empty;
                    }

                    // String comparison is by value, and null and the empty string count as
                    // different, so moving a block from free-standing to the start of an inner
                    // scope is recorded.
                    if (prevS != prevC) {
                        //new predecessor

                        diff.Predecessors.Add(id, new PrevChange(prevS, prevC));

                        // Now heading its own sequence: with null as the old side,
                        // CheckPositionChange always records a position, and the wire is compared
                        // against no old wire.
                        if (prevC == null) {
                            //instruction has been extracted
                            CheckPositionChange(null, newVersion);
                            CheckWireChange(null, newVersion);
                        } else if (prevS == null) {
                            //instruction has been inserted
                            CheckPositionChange(stepWithId, null, seq);
                            // Formerly heading a sequence and now attached: with null as the new
                            // side, the old free position is recorded as gone, and the wire
                            // inferred from the old sequence is compared against null.
                            CheckWireChange(stepWithId, null, seq);
                        }
                    } else {
                        //predecessor did not change 
                        if (prevC == null && prevS == null) {
                            //instruction is default at start
                            CheckPositionChange(stepWithId, newVersion, seq);
                            // Still heading a free-standing sequence, so only here do both sides
                            // have a position and a wire to compare.
                            CheckWireChange(stepWithId, newVersion, seq);
                        }
                    }

                    // Runs for every surviving block, even one whose predecessor did not change,
                    // since it may still sit in a different scope.
                    CheckParentChange(stepWithId, newVersion, oldParentScope);

                } else {
                    //instruction has been removed
                    AddBlockRemoved(seq,stepWithId, oldParentScope, isEntrySequence);
                }

                //recurse into inner Sequences
                Persistence.Step step = stepWithId.step;

                // Inner scopes are walked for removed steps as well, so their contents are
                // compared too. Scope numbers follow the tab order: a loop body is 0, then is 0,
                // else is 1, extra cases count up from 2, and case-switch branches count up from
                // 0.
                if (step is Persistence.LoopStep loopStep) {
                    DoScopeDiff(loopStep.bodyScope, new Persistence.ParentScope(id, 0), loopStep.bodyScope.entry);
                }
                if (step is Persistence.IfThenSwitchStep ifSwitchStep) {
                    DoScopeDiff(ifSwitchStep.thenScope, new Persistence.ParentScope(id, 0), ifSwitchStep.thenScope.entry);
                    DoScopeDiff(ifSwitchStep.elseScope, new Persistence.ParentScope(id, 1), ifSwitchStep.elseScope.entry);
                    int tabNr = 2;
                    foreach (var cs in ifSwitchStep.extraCases) {
                        DoScopeDiff(cs.body, new Persistence.ParentScope(id, tabNr++), cs.body.entry);
                    }
                }
                if (step is Persistence.CaseSwitchStep caseSwitchStep) {
                    int tabNr = 0;
                    foreach (var mwb in caseSwitchStep.branches) {
                        DoScopeDiff(mwb.scope, new Persistence.ParentScope(id, tabNr++), mwb.scope.entry);
                    }
                }
            }
        }

        private void DoCommentDiff(Persistence.Comment oldComment, Persistence.ParentScope oldParentScope) {
            string id = oldComment.id;
            // A comment whose id is missing from the scene has been deleted; comments that exist
            // only in the scene are handled after the tree walk.
            if (newCommentsDB.TryGetValue(id, out var newComment)) {
                CheckCommentChange(oldComment, newComment, oldParentScope);
            } else {
                AddCommentRemoved(oldComment, oldParentScope);
            }
        }



        //we want to compare parent by ID, sadly we need a filled in parent scope here for comparison
        private void CheckParentChange(Persistence.StepWithID? oldVersion, Instruction newVersion, Persistence.ParentScope oldParentScope = null) {
            // A null new parent scope means the block now sits at the top level. The scopes are
            // compared with ParentScope.Equals, and a change is recorded whenever only one side
            // has a parent or the two sides differ.
            if (!oldVersion.HasValue && newVersion == null) {
                return;
            }
            string id = newVersion==null? oldVersion.Value.id : newVersion.Id;
            // The parent is identified by its owning instruction's id plus the scope number, the
            // same pair DoSequenceDiff builds for the old side.
            Persistence.ParentScope newParentScope = (newVersion == null || newVersion.ContainingScope==null) ? null : new Persistence.ParentScope(newVersion.ParentInstruction.Id, newVersion.ContainingScope.ScopeNumber);
            if ((oldParentScope != null && !oldParentScope.Equals(newParentScope)) || (oldParentScope == null && newParentScope != null)) {
                diff.Parents.Add(id, new Persistence.ParentChange(oldParentScope, newParentScope));
            }
        }

        /// <summary>
        /// Compares the position field. 
        /// If the instruction is the entry of a sequence, its position is used.
        /// Otherly the sequence decides where the instruction has been.
        /// 
        /// The old version needs to be passed as the sequence steps are used to compare
        /// </summary>
        private void CheckPositionChange(Persistence.StepWithID? oldVersion, Instruction newVersion, Persistence.Sequence oldSequence = null) {
            // Only blocks that head a free-standing sequence carry a position of their own; for
            // those, the old position is stored on the sequence, not on the step.
            if (!oldVersion.HasValue && newVersion == null) {
                return;
            }
            string id = newVersion == null ? oldVersion.Value.id : newVersion.Id;
            // The old coordinates can only be read from the sequence, so an old step without its
            // sequence is a calling error.
            if (oldVersion.HasValue && oldSequence==null) {
                throw new ArgumentException("if oldVersion has value, oldSequence is expected to be non null");
            }

            Vector3 newPos = newVersion == null ? Vector3.zero : newVersion.View.RelativePosition;
            // New coordinates are truncated to whole units, as the saved JSON stores them, so
            // that sub-pixel drift is not recorded as a move. For example, 120.6 and 120 compare
            // as equal.
            Persistence.Position newPosP = (newVersion == null) ? null : new Persistence.Position((int)newPos.x, (int)newPos.y);
            Persistence.Position oldPosP = (oldSequence == null) ? null : new Persistence.Position(oldSequence.xpos, oldSequence.ypos);

            // When either side is null, as when a block is created, removed, attached or detached,
            // a change is always recorded, with null on the missing side.
            if (newPosP==null || oldPosP==null || !Mathf.Approximately(newPosP.X0,oldPosP.X0) || !Mathf.Approximately(newPosP.Y0, oldPosP.Y0)) {
                diff.Positions.Add(id, new Persistence.PositionChange(oldPosP, newPosP));
            }
        }

        /// <summary>
        /// Applies only when the old step is stretchable or the new instruction owns scopes; for
        /// other blocks nothing is recorded.
        /// </summary>
        private void CheckSizeChange(Persistence.StepWithID? oldVersion, Instruction newVersion) {
            if (!oldVersion.HasValue && newVersion == null) {
                return;
            }
            string id = newVersion == null ? oldVersion.Value.id : newVersion.Id;

            Persistence.Step step = oldVersion?.step;
            if (step is Persistence.StretchableStep || newVersion != null && newVersion.IsScopeOwning) {
                Persistence.StretchableStep stretchStep = step as Persistence.StretchableStep;

                StretchableDimensions? oldDims = null;
                if (stretchStep != null) {
                    oldDims = stretchStep.dims;
                }

                StretchableDimensions? newDims = null;
                if (newVersion != null) {
                    // A scope-owning instruction's view is cast directly, so a view of any other
                    // type throws InvalidCastException.
                    var sbv = (StretchableInstructionBlockView)newVersion.View;
                    newDims = new StretchableDimensions(sbv.Width, sbv.HTop, sbv.HBot);
                }

                //only add diff if size changed
                if (!oldDims.HasValue || !newDims.HasValue || oldDims.Value.w != newDims.Value.w || oldDims.Value.hbot != newDims.Value.hbot || oldDims.Value.htop != newDims.Value.htop) {
                    // A missing side on either end also counts as a size change, so created and
                    // removed containers always carry their dimensions.
                    diff.Sizes.Add(id, new SizeChange(oldDims, newDims));
                }
            }
        }

        /// <summary>
        /// Compares the wire property of the model.
        /// If the wire changes, this does not necessarily mean, that the source/destination point has changed also.
        /// We therefore only store the id of the source and compare it to the last id of the predecessor sequence 
        /// 
        /// dw: dataWire
        /// </summary>
        private void CheckWireChange(Persistence.StepWithID? oldVersion, Instruction newVersion, Persistence.Sequence oldSequence = null) {
            // The wire value is the origin block's id; an empty string stands for a wire from the
            // scope start or from an empty predecessor sequence, and null means no incoming wire.
            if (!oldVersion.HasValue && newVersion == null) {
                return;
            }
            string id = newVersion == null ? oldVersion.Value.id : newVersion.Id;

            if (oldVersion.HasValue && oldSequence == null) {
                throw new ArgumentException("if oldVersion has value, oldSequence is expected to be non null");
            }


            string dwOldVersion = null;
            // An old wire exists only when the step opened a sequence that continues another one.
            // Its origin is then the last step of that predecessor sequence. Example: sequence S2
            // follows S1 = [A, B] and its first step is C, so C's old wire origin is "B".
            if (oldSequence != null && oldSequence.predecessor != null && oldSequence.steps.Count > 0) {
                //instruction is first in its own lineage, because it has no predecessor
                //but has an old version this means, that the sequence splits

                Persistence.StepWithID firstStep = oldSequence.steps[0];

                if (firstStep.id == oldVersion.Value.id) {
                    //the current sequence splitted the old version

                    string prevSeqId = oldSequence.predecessor.id;
                    // The indexer throws KeyNotFoundException if the predecessor sequence was not
                    // collected by GetAllSequences.
                    Persistence.Sequence lastSeq = oldSequencesDB[prevSeqId];

                    if (lastSeq.steps.Count == 0) {
                        dwOldVersion = String.Empty;
                    } else {
                        Persistence.StepWithID lastStep = lastSeq.steps[lastSeq.steps.Count - 1];
                        dwOldVersion = lastStep.id;
                    }
                }
            }

            string dwNewVersion = (newVersion == null || newVersion.PreviousWire == null) ? null : newVersion.PreviousWire.Origin.Id;
            if (newVersion != null) {
                // An inner wire starts at the owning scope instead of a block, so it is encoded as
                // empty, matching the old side's marker.
                if (newVersion.PreviousWire != null && newVersion.PreviousWire.IsInnerWire) {
                    dwNewVersion = String.Empty;
                }
            }

            if (dwOldVersion != dwNewVersion) {
                diff.Wires.Add(id, new Persistence.WireChange(dwOldVersion, dwNewVersion));
            }


        }

        /// <summary>
        /// Compares the properties of old and new instruction.
        /// If the port or any other parameter changes, a BlockCreated Diff is returned and no other added to the returned dict.
        /// 
        /// </summary>
        private void CheckInstructionProperties(Persistence.StepWithID oldVersion, Instruction newVersion) {
            // The first difference found, in mode definition, port selection or any parameter
            // value, records one whole-block change and returns, so at most one BlockChange is
            // added per block here.
            if (newVersion == null) {
                throw new ArgumentException("newVersion cannot be null");
            }

            Persistence.Step step = oldVersion.step;
            IBlockModeDefinition mode = step.GetBlockModeDefinition();

            IBlockMode newMode = newVersion.ActiveMode;
            // A block with no active mode has nothing to compare.
            if (newMode == null) {
                return;
            }

            // Interfaces cannot overload operators, so this is a reference comparison between the
            // definition objects.
            if (newMode.Definition != mode) {
                AddBlockChanged(oldVersion, newVersion);
                return;
            }

            // PrepareParameters decodes the old step into one value per mode parameter, plus the
            // two raw port strings that are turned into a PortSelection below.
            object[] values = new object[mode.Parameters().Length];
            string[] rawPortSelection = new string[2];
            Persistence.BlockModeDeserializer.PrepareParameters(step, mode, rawPortSelection, values);

            PortSelection oldSelection = new PortSelection(mode.PortParameter(), null);
            Persistence.BlockLoader.SetPortSelectionValues(mode.PortParameter(), oldSelection, rawPortSelection);

            PortSelection newSelection = newMode.Port.RawValue as PortSelection;

            //change pipette or port selection
            if (oldSelection.InputPort != newSelection.InputPort || oldSelection.OutputPort1 != newSelection.OutputPort1 || oldSelection.OutputPort2 != newSelection.OutputPort2) {
                AddBlockChanged(oldVersion, newVersion);
                return;
            }

            // Since the mode definition matched, the new parameter list is indexed with the same
            // positions as the old values array.
            object[] parameters = Persistence.AllParameters.ParameterValues(newMode.Parameters);

            for (int i = 0; i < parameters.Length; i++) {

                //is bit:
                if (values[i] is uint) {
                    // A uint in the old values is replaced by the index that ContainsExactlyOneBit
                    // reports, so that it can be compared with the new parameter value.
                    Persistence.BlockLoader.ContainsExactlyOneBit((uint)values[i], out int index);
                    values[i] = index;
                }

                // Equals on boxed values also compares types, so an int and a float with the same
                // number still count as changed.
                if (!parameters[i].Equals(values[i])) {
                    AddBlockChanged(oldVersion, newVersion);
                    return;
                }

            }

        }

        /// <summary>
        /// Gives the id of the first step of a scope's exit sequence, or an empty string when that
        /// sequence is empty.
        /// </summary>
        private string GetMainStreetID(Persistence.Sequence s) {
            if (s.steps.Count == 0) {
                return String.Empty;
            } else {
                return s.steps[0].id;
            }
            
        }

        /// <summary>
        /// Compares the mainstreetEnds of a block
        /// </summary>
        private void CheckMainStreetEnds(Persistence.StepWithID? oldVersion, Instruction newVersion) {
            // Compares, scope by scope, which block ends each inner scope's main line. Old ends
            // come from the exit sequences and new ends from Scope.MainStreetEnd; on the new side
            // an empty string means the end is the owning instruction itself. Changes are numbered
            // from 1 in scope order, and a missing side is null.
            if (!oldVersion.HasValue && newVersion == null) {
                return;
            }
            string id = newVersion == null ? oldVersion.Value.id : newVersion.Id;

            List<string> oldMaSt = null;

            if (oldVersion.HasValue && oldVersion.Value.step is Persistence.LoopStep loopStep) {
                oldMaSt = new List<string>(1);
                oldMaSt.Add(GetMainStreetID(loopStep.bodyScope.exit));
            }

            if (oldVersion.HasValue && oldVersion.Value.step is Persistence.IfThenSwitchStep ifSwitchStep) {
                // The order then, else, extra cases matches the scope order used elsewhere, so
                // that index i lines up with the new scopes.
                oldMaSt = new List<string>(ifSwitchStep.extraCases.Length + 2);
                oldMaSt.Add(GetMainStreetID(ifSwitchStep.thenScope.exit));
                oldMaSt.Add(GetMainStreetID(ifSwitchStep.elseScope.exit));
                foreach (var cs in ifSwitchStep.extraCases) {
                    oldMaSt.Add(GetMainStreetID(cs.body.exit));
                }
            }

            if (oldVersion.HasValue && oldVersion.Value.step is Persistence.CaseSwitchStep caseSwitchStep) {
                oldMaSt = new List<string>(caseSwitchStep.branches.Count);
                foreach (var mwb in caseSwitchStep.branches) {
                    oldMaSt.Add(GetMainStreetID(mwb.scope.exit));
                }
            }



            ScopeOwningInstruction newInst = newVersion as ScopeOwningInstruction;
            if (oldMaSt == null && newInst == null) {
                //neither has a main street end
                return;
            }

            // A loop has one scope and a switch has one per tab; any other scope-owning
            // instruction counts as having none.
            int nrOldScopes = (oldMaSt == null) ? 0 : oldMaSt.Count;

            int nrNewScopes = 0;
            if (newInst is LoopInstruction loop) {
                nrNewScopes = 1;
            }
            if (newInst is SwitchInstruction switchInst) {
                nrNewScopes = switchInst.Tabs.Count;
            }

            if (newInst != null) {
                var scopeEnumerator = newInst.Scopes.GetEnumerator();
                // The enumerator is advanced by hand, so Scopes must yield at least nrNewScopes
                // entries in the same order as the old list.
                for (int i = 0; i < nrNewScopes; i++) {
                    scopeEnumerator.MoveNext();
                    var scope = scopeEnumerator.Current;

                    string newMaSt = String.Empty;
                    string oldMaSt2 = (i < nrOldScopes) ? oldMaSt[i] : null;

                    if (scope.MainStreetEnd != scope.OwningInstruction) {
                        newMaSt = scope.MainStreetEnd.LeftMostInstruction.Id;
                    }

                    if (oldMaSt2 != newMaSt) {
                        AddMainStreetEndChange(id, new MainStreetChange(i + 1, oldMaSt2, newMaSt));
                    }
                }
            }

            // Old scopes beyond the new count are recorded as removed. Example: 3 old and 2 new
            // scopes give one change, MainStreetChange(3, oldMaSt[2], null).
            for (int i = nrNewScopes; i < Mathf.Max(nrOldScopes,nrNewScopes); i++) {
                AddMainStreetEndChange(id,new MainStreetChange(i + 1, oldMaSt[i], null));
            }
        }

        /// <summary>
        /// Compares the Tabs of a block.
        /// </summary>
        private void CheckTabChanges(Persistence.StepWithID? oldVersion, Instruction newVersion) {
            // Compares a switch's default and selected tab numbers and each tab's case value. An
            // old if-then switch is turned into a branch list with then as value 1, else as value
            // 0, and then its extra cases, so it can be compared like a case switch.
            if (!oldVersion.HasValue && newVersion == null) {
                return;
            }
            string id = newVersion == null ? oldVersion.Value.id : newVersion.Id;

            //we build an artificial list of MultiWayBranch to simplify the comparison of different versions of instructions...
            List<Persistence.MultiWayBranch> oldBranches = null;
            int caseTabInit = 0;

            if (oldVersion.HasValue && oldVersion.Value.step is Persistence.IfThenSwitchStep ifSwitchStep) {
                oldBranches = new List<Persistence.MultiWayBranch>(ifSwitchStep.extraCases.Length + 2);
                oldBranches.Add(new Persistence.MultiWayBranch(1, ifSwitchStep.thenScope));
                oldBranches.Add(new Persistence.MultiWayBranch(0, ifSwitchStep.elseScope));
                foreach (var cs in ifSwitchStep.extraCases) {
                    oldBranches.Add(new Persistence.MultiWayBranch(cs.when_value, cs.body));
                }
                // The first two tabs of an if-then switch are fixed, so the added and removed
                // loops below start after them.
                caseTabInit = 2;
            }

            if (oldVersion.HasValue && oldVersion.Value.step is Persistence.CaseSwitchStep caseSwitchStep) {
                oldBranches = caseSwitchStep.branches;
            }

            // Comparing a Nullable with null tests HasValue. Only a case-switch step stores
            // default and selected numbers, so for other old steps those stay null.
            Persistence.CaseSwitchStep oldBlock = (oldVersion == null) ? null : oldVersion.Value.step as Persistence.CaseSwitchStep;
            SwitchInstruction newVer = newVersion as SwitchInstruction;

            //only added if at least one of them is non-null. If none of them is present, nothing can change
            if (oldBranches == null && newVer == null) {
                return;
            }


            //only case switch block can have Tabchanges, because they show as real tabs in the ui
            SwitchInstructionBlockView v = (newVer == null) ? null : newVer.View as SwitchInstructionBlockView;
            // A new switch in bool mode likewise keeps its first two tabs out of the added and
            // removed reports.
            if (v!=null && v.IsInModeBool()) {
                caseTabInit = 2;
            }

            int? defNrOld = (oldBlock == null) ? (int?) null : oldBlock.DefaultCaseNr;
            // -1 remains when no tab of the new switch matches the default or active tab.
            int? defNrNew = (newVer == null) ? (int?)null : -1;
            int? actNrOld = (oldBlock == null) ? (int?)null : oldBlock.SelectedCaseNr;
            int? actNrNew = (newVer == null) ? (int?)null : -1;//if tabs disappear there will be no active tab

            if (newVer != null) {
                //Look for default tab and selected tab
                for (int i = 0; i < newVer.Tabs.Count; i++) {
                    SwitchTab tab = newVer.Tabs[i];
                    if (tab == newVer.DefaultTab) {
                        defNrNew = i+1;
                    }
                    if (tab == newVer.ActiveTab) {
                        actNrNew = i + 1;
                    }
                }
            }

            if (defNrOld != defNrNew || actNrOld != actNrNew) {
                AddTabChange(id, new TabsetChange(defNrOld, defNrNew, actNrOld, actNrNew));
            }

            int oldNrScopes = (oldBranches == null) ? 0 : oldBranches.Count;
            int newNrScopes = (newVer == null) ? 0 : newVer.Tabs.Count;

            for (int i = 0; i < Mathf.Min(oldNrScopes, newNrScopes); i++) {
                // An old branch with no case value, such as else, is compared as -1.
                int? oldVersionTab = oldBranches[i].when_value ?? -1;//else is -1
                int? newVersionTab = newVer.Tabs[i].CaseValue;

                if (oldVersionTab != newVersionTab || !oldVersionTab.HasValue) {
                    AddTabChange(id, new TabValueChange(i + 1, oldVersionTab, newVersionTab));
                }

            }

            // Runs only when the new switch has more tabs. Example: 2 old and 4 new tabs record
            // tabs 3 and 4 as added, each with its new case value.
            for (int i = Mathf.Max(caseTabInit, oldNrScopes); i < Mathf.Max(oldNrScopes, newNrScopes); i++) {
                //these tabs have been added
                AddTabChange(id, new TabValueChange(i + 1, null, newVer.Tabs[i].CaseValue));
            }

            // Mirrors the loop above for fewer tabs. Example: 4 old and 2 new tabs record tabs 3
            // and 4 as removed, with their old case values.
            for (int i = Mathf.Max(caseTabInit, newNrScopes); i < Mathf.Max(oldNrScopes, newNrScopes); i++) {
                //these tabs have been removed
                AddTabChange(id, new TabValueChange(i + 1, oldBranches[i].when_value, null));
            }
        }

        /// <summary>
        /// Gathers all main-street changes of one block into a single list under its id, creating
        /// the list on first use.
        /// </summary>
        private void AddMainStreetEndChange(string id, MainStreetChange change) {
            if (!diff.MainStreets.ContainsKey(id)) {
                diff.MainStreets.Add(id, new List<MainStreetChange>());
            }
            diff.MainStreets[id].Add(change);
        }

        private void AddTabChange(string id, TabChange change) {
            if (!diff.Tabs.ContainsKey(id)) {
                diff.Tabs.Add(id, new List<TabChange>());
            }
            diff.Tabs[id].Add(change);
        }

        /// <summary>
        /// The live instruction is serialized alone into an empty root and parsed back to get a
        /// Persistence.Step comparable with the old one. Both sides are then stripped of inner
        /// blocks, so the change covers only the block's own settings.
        /// </summary>
        private void AddBlockChanged(Persistence.StepWithID oldVersion, Instruction newVersion) {

            //create a parseable version of the new instruction offline

            string s = PersistenceUtil.PutInstructionIntoEmptyRoot(newVersion);
            Persistence.Step newStep = PersistenceUtil.Parse(s).sequences[0].steps[0].step;

            diff.Blocks.Add(oldVersion.id, new Persistence.BlockChange(ClearChildrenFromStep(oldVersion.step), ClearChildrenFromStep(newStep)));
        }

        /// <summary>
        /// Records a block that exists only in the scene: each aspect check receives a null old
        /// side, so it records the block's full new state.
        /// </summary>
        private void AddBlockCreated(Instruction newVersion) {

            string id = newVersion.Id;

            //create a parseable version of the new instruction offline

            string n = PersistenceUtil.PutInstructionIntoEmptyRoot(newVersion);

            Persistence.Step newStep = PersistenceUtil.Parse(n).sequences[0].steps[0].step;

            // This local shadows the field, which is why the field is reached through this.diff
            // below.
            Persistence.BlockChange diff = new Persistence.BlockChange(null, ClearChildrenFromStep(newStep));

            this.diff.Blocks.Add(id, diff);
            CheckParentChange(null, newVersion);
            CheckWireChange(null, newVersion);
            CheckSizeChange(null, newVersion);
            CheckTabChanges(null, newVersion);
            CheckMainStreetEnds(null, newVersion);

            // How the block is placed decides what is recorded: a block following another gets
            // that block as its predecessor, one first in an inner scope gets the empty marker,
            // and only a free-standing head gets a position.
            if (newVersion.PreviousInstruction != null) {
                this.diff.Predecessors.Add(id, new Persistence.PrevChange(null, newVersion.PreviousInstruction.Id));
            } else if (newVersion.IsFirstInnerOfScope) {
                this.diff.Predecessors.Add(id, new Persistence.PrevChange(null, String.Empty));
            } else {
                CheckPositionChange(null, newVersion);
            }

        }

        /// <summary>
        /// Records a block present only in the old program, passing null as the new side to each
        /// check so its full old state is kept for undo.
        /// </summary>
        private void AddBlockRemoved(Persistence.Sequence oldSequence, Persistence.StepWithID oldVersion, Persistence.ParentScope oldParentScope, bool isEntrySequence) {

            string id = oldVersion.id;

            diff.Blocks.Add(id, new Persistence.BlockChange(ClearChildrenFromStep(oldVersion.step), null));


            CheckParentChange(oldVersion, null, oldParentScope);
            CheckWireChange(oldVersion, null, oldSequence);
            CheckSizeChange(oldVersion, null);
            CheckTabChanges(oldVersion, null);
            CheckMainStreetEnds(oldVersion, null);

            bool hadPrev = false;
            //block was first in sequence
            var first = oldSequence.steps[0];

            // The step's index is searched for so that its preceding step can be recorded as the
            // old predecessor.
            if (first.id != oldVersion.id) {
                //block was not first but second, third, etc.
                for (int i = 1; i < oldSequence.steps.Count; i++) {
                    var step = oldSequence.steps[i];
                    if (step.id == oldVersion.id) {
                        diff.Predecessors.Add(id, new Persistence.PrevChange(oldSequence.steps[i - 1].id, null));
                        hadPrev = true;
                        break;
                    }
                }
            }

            // The first step of an inner scope's entry sequence was attached to the scope start,
            // which the empty marker records.
            if (isEntrySequence) {
                if (oldSequence.steps[0].id == oldVersion.id) {
                    diff.Predecessors.Add(id, new Persistence.PrevChange(String.Empty, null));
                    hadPrev = true;
                }
            }


            // Only a step that headed a free-standing sequence had a position of its own to
            // restore.
            if (!hadPrev) {
                CheckPositionChange(oldVersion, null, oldSequence);
            }


        }


        /// <summary>
        /// Snapshots the live comment, with its position and size truncated to whole units, and
        /// records it against the old comment.
        /// </summary>
        private void AddCommentChange(Persistence.Comment oldComment, Model.Comment newComment) {
            Vector3 pos = newComment.View.RelativePosition;
            Rect b = newComment.View.Bounds;
            string id = newComment.Id;

            var newCommentC = new Persistence.Comment((int)pos.x, (int)pos.y, (int)b.width, (int)b.height, newComment.Color, newComment.Text, id);

            diff.Comments.Add(id, new Persistence.CommentChange(oldComment, newCommentC));

        }

        /// <summary>
        /// Stores the full old comment and its parent scope, with null as the new side, so undo can
        /// restore both.
        /// </summary>
        private void AddCommentRemoved(Persistence.Comment oldComment, Persistence.ParentScope oldParentScope) {
            string id = oldComment.id;
            diff.Comments.Add(id, new Persistence.CommentChange(oldComment, null));

            diff.CommentParents.Add(id, new Persistence.ParentChange(oldParentScope, null));

        }

        private void AddCommentCreated(Model.Comment newComment) {
            Vector3 pos = newComment.View.RelativePosition;
            Rect b = newComment.View.Bounds;
            string id = newComment.Id;

            Persistence.Comment newCommentc = new Persistence.Comment((int)pos.x, (int)pos.y, (int)b.width, (int)b.height, newComment.Color, newComment.Text, id);
            // A comment outside any scope gets a null parent scope, meaning it sits at the top
            // level.
            Persistence.ParentScope newPS = (newComment.ContainingScope==null)? null : new Persistence.ParentScope(newComment.ParentInstruction.Id, newComment.ContainingScope.ScopeNumber);


            diff.Comments.Add(id, new Persistence.CommentChange(null, newCommentc));

            diff.CommentParents.Add(id, new Persistence.ParentChange(null, newPS));

        }

        /// <summary>
        /// Position and size are truncated to whole units before comparing, as in the saved JSON.
        /// Color is copied into the snapshot but is not part of the comparison.
        /// </summary>
        private void CheckCommentChange(Persistence.Comment oldComment, Model.Comment newComment, Persistence.ParentScope oldParentScope) {
            Vector3 pos = newComment.View.RelativePosition;
            Rect b = newComment.View.Bounds;
            string id = newComment.Id;


            if (((int)pos.x) != oldComment.x || ((int)pos.y) != oldComment.y || ((int)b.width) != oldComment.width || ((int)b.height) != oldComment.height || !newComment.Text.Equals(oldComment.text)) {
                Persistence.Comment newCommentC = new Persistence.Comment((int)pos.x, (int)pos.y, (int)b.width, (int)b.height, newComment.Color, newComment.Text, id);
                diff.Comments.Add(id, new Persistence.CommentChange(oldComment, newCommentC));
            }

            Persistence.ParentScope newPS = (newComment == null||newComment.ContainingScope == null) ? null : new Persistence.ParentScope(newComment.ParentInstruction.Id, newComment.ContainingScope.ScopeNumber);

            // Same rule as CheckParentChange: a change is recorded when only one side has a parent
            // or the two differ.
            if ((oldParentScope != null && !oldParentScope.Equals(newPS)) || (oldParentScope == null && newPS != null)) {
                diff.CommentParents.Add(id, new Persistence.ParentChange(oldParentScope, newPS));
            }
        }

        /// <summary>
        /// Container steps are rebuilt with emptied scopes, so a BlockChange holds only the block's
        /// own settings and not the blocks inside it, which are diffed on their own. A loop keeps
        /// its condition and dimensions, an if-then switch its condition and dimensions, and a case
        /// switch its selector and dimensions. Any other step is returned as the same object.
        /// </summary>
        private Persistence.Step ClearChildrenFromStep(Persistence.Step step) {
            Persistence.Step newStep = step;
            if (step is Persistence.LoopStep loopStep) {
                newStep = new Persistence.LoopStep(ClearScope(loopStep.bodyScope), loopStep.untilCond, loopStep.dims);
            }

            if (step is Persistence.IfThenSwitchStep ifSwitchBlock) {
                newStep = new Persistence.IfThenSwitchStep(ifSwitchBlock.cond, ClearScope(ifSwitchBlock.thenScope), ClearScope(ifSwitchBlock.elseScope), null, 1, ifSwitchBlock.dims);
            }

            if (step is Persistence.CaseSwitchStep caseSwitchBlock) {
                newStep = new Persistence.CaseSwitchStep(caseSwitchBlock.selector, caseSwitchBlock.dims);
            }

            return newStep;
        }

        /// <summary>
        /// The replacement scope holds one empty sequence that reuses the old entry id and serves
        /// as both entry and exit, with no comments.
        /// </summary>
        private Persistence.ConnectedScope ClearScope(Persistence.ConnectedScope oldScope) {
            Persistence.Sequence newEntryExit = new Persistence.Sequence(oldScope.entry.id, 0, 0, null);
            List<Persistence.Sequence> sequences = new List<Persistence.Sequence>();
            sequences.Add(newEntryExit);

            return new Persistence.ConnectedScope(new Persistence.Scope(sequences, new List<Persistence.Comment>()), newEntryExit, newEntryExit);
        }


        protected override void ExecuteCore() {
            // The first call only arms the flag, since the scene already shows the new state;
            // later calls, such as a redo, apply the diff forward.
            if (runOnce) {
                Persistence.ModelDiffApplier.Apply(this.diff);
            }
            runOnce = true;
        }

        protected override void UnExecuteCore() {
            // Applies the recorded changes from new back to old.
            Persistence.ModelDiffApplier.ApplyReverse(this.diff);
        }
    }
}
