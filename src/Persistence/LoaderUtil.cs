/*
 * Rebuilds the block editor from a saved Program. The view state and root comments are applied at
 * once. Every sequence is then turned into block views through WorkState items, and
 * LoadProgramIncrementally runs one item per iteration. Each step of a sequence is its own item:
 * it creates the block at the previous block's right attach point, configures it, and pushes the
 * item for the next step, whose callback links the two instructions. Stretchable blocks push more
 * items for their inner scopes through HandleInnerSequences and LoadScope. Wires to predecessors
 * are joined, by looking instructions up by step id, once a sequence's first block exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LEGO.WelraLor.Logger;
using Model;
using UnityEngine;
using Vectrosity;
using Views;
using Comment = Model.Comment;
using Scope = Model.Scope;

namespace Persistence
{
    /// <summary>
    /// Utility that can load a saved program.
    /// </summary>
    public static partial class LoaderUtil
    {
        /// <summary>
        /// Shared with WorkState, which logs each pushed work item through it.
        /// </summary>
        internal static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Drains the incremental enumerator in one go, so every queued work item, including those
        /// for nested scopes, has run before this returns.
        /// </summary>
        public static void LoadProgram(Program program)
        {
            // Shortcut any iteration and execute full loading
            foreach (Dummy __ in LoadProgramIncrementally(program))
            {
            }
        }

        /// <summary>
        /// As an iterator, nothing happens until the first MoveNext. That call applies the view
        /// state, creates the root comments, queues the root sequences and yields before the first
        /// work step. Each later MoveNext performs exactly one step, so the caller decides how many
        /// blocks are built per frame; when no work is left, MoveNext returns false.
        /// </summary>
        public static IEnumerable<Dummy> LoadProgramIncrementally(Program program)
        {
            LoadViewState(program.viewState);
            // The root comments
            LoadComments(program.rootScope, null);
            // The content of the root scope
            WorkState work = new WorkState();
            LoadRootSequences(work, program.rootScope.sequences);
            while (work.HasWork)
            {
                yield return new Dummy();
                work.PerformWorkStep();
            }
        }

        private static void LoadViewState(ViewState viewState)
        {
            CanvasContentSizeManager sizeManager = Managers.AppManager.Instance.CanvasContentSizeManager;
            // Without a size manager the saved pan and zoom are not applied, and loading
            // continues.
            if (sizeManager != null) { sizeManager.Load(viewState); }
        }

        public static void LoadComments(Scope fromScope, Model.Scope toScope, Vector3 offset = default(Vector3))
        {
            foreach (Comment comment in fromScope.comments)
            {
                // The comment's own coordinates are shifted by offset and its depth comes only
                // from offset.z. For example, a comment at (10, 20) with offset (5, 5, 1) lands at
                // (15, 25, 1).
                Vector3 commentPos = new Vector3(comment.x + offset.x, comment.y + offset.y, offset.z);
                // Root comments pass a null toScope and keep the plain offset position. Inner
                // comments also add the world position of the scope owner's view when it has one.
                if (toScope != null && toScope.OwningInstruction.View != null)
                {
                    // Account for location of the owning scope
                    // (The offset is not sufficient for that because it is always local to the top parent scope)
                    commentPos += toScope.OwningInstruction.View.Position();
                }
                CommentView view = Managers.AppManager.Instance.ViewManager.InstantiateComment(commentPos, comment);
                view.Resize(comment.width, comment.height);
                // Registers the comment as loose content of the target scope; root comments stay
                // unattached.
                if (toScope != null) { view.Comment.SetToLooseInnerOf(toScope); }
            }
        }

        /// <summary>
        /// Queues one item per root sequence. WorkState pops the most recently added item first, so
        /// pushing in reversed list order leaves the first listed sequence at the front, and items
        /// start running from it.
        /// </summary>
        private static void LoadRootSequences(WorkState workState, IEnumerable<Sequence> sequencesToLoad)
        {
            // Iterate over the sequences in reverse order to reconstruct the correct z-value situation
            // Only the roots actually need to be iterated this way, because
            // the GameObject hierarchy will then always be in the correct order as well
            // (first child will always be deepest in the Z-order and so on)
            foreach (Sequence sequence in sequencesToLoad.Reverse())
            {
                workState.AddWorkItem((ws) =>
                {
                    // This item only queues the first step's item. The callback fires once that
                    // block is built and configured. ConnectWire looks up the predecessor's last
                    // block by id, so that block has to exist by then.
                    LoadSequence(workState, sequence, null, null, (firstIns) =>
                    {
                        // Connect the start block to the predecessor if there is any
                        if (sequence.predecessor != null) { ConnectWire(sequence, null); }

                        // Determine whether the starting block is reachable (and thus backlit),
                        // i.e. whether it has or does not even have a predecessor
                        if (firstIns != null) { firstIns.UpdateIsReachable(); }
                    }, null);
                });
            }
        }

        /// <summary>
        /// Builds one sequence synchronously with its own WorkState, finishing every queued step
        /// including nested scopes, then returns the instruction registered under the first step's
        /// id. atPos replaces the saved position, and parentPos is added to whichever position is
        /// used.
        /// </summary>
        public static Model.Instruction LoadSequence(Sequence sequence,
            Vector3? atPos,
            Vector3? parentPos = null)
        {
            WorkState workState = new WorkState();
            LoadSequence(workState, sequence, atPos, parentPos, null, null);
            workState.CompleteWork();
            Model.Instruction firstInstruction = Managers.AppManager.Instance.InstructionManager.GetInstructionForId(
                sequence.steps[0].id,
                false);
            return firstInstruction;
        }

        /// <summary>
        /// Computes the start position and queues the first step; the callbacks receive the first
        /// and last instruction once each is built. A sequence with no steps queues nothing, so
        /// neither callback runs.
        /// </summary>
        private static void LoadSequence(WorkState workState, Sequence sequence,
            Vector3? atPos, Vector3? parentPos,
            Action<Model.Instruction> firstInsAction, Action<Model.Instruction> lastInsAction)
        {
            // On empty scope, we don't have to create anything
            if (sequence.steps.Count == 0) { return; }

            // Take care of optional args
            if (!parentPos.HasValue) { parentPos = Vector3.zero; }
            // Example: a saved position of (100, 40) with parentPos (10, 5, 0) gives (110, 45, 0);
            // an explicit atPos of zero puts the block exactly at parentPos.
            Vector3 newPos = !atPos.HasValue
                ? new Vector3(sequence.xpos, sequence.ypos)
                : atPos.Value;
            newPos += parentPos.Value;

            workState.AddWorkItem(ws => LoadRestOfSequence(ws, sequence, 0, newPos, firstInsAction, lastInsAction));
        }

        /// <summary>
        /// Builds the step at seqIndex and queues the next one, so a sequence is spread over as
        /// many work items as it has steps. For index 0, blockAction is the caller's
        /// first-instruction callback; for later indices it is a closure that links the block to
        /// the previous one. lastInsAction is passed along unchanged until the final step.
        /// </summary>
        private static void LoadRestOfSequence(WorkState workState, Sequence sequence, int seqIndex, Vector3 atPos, Action<Model.Instruction> blockAction, Action<Model.Instruction> lastInsAction)
        {
            // Load the single instruction
            StepWithID stepWithID = sequence.steps[seqIndex];
            BlockDefs.IBlockDefinition definition = GetBlockDefinitionFromCompilerModel(stepWithID.step);
            logger.Debug("Loading instruction " + stepWithID + " / " + stepWithID.id + " of type " + definition);
            // The block is created under the saved step id, which the later id lookups in
            // ConnectWire and ConnectSequence depend on.
            BlockView view = Managers.AppManager.Instance.ViewManager.InstantiateBlockFromId(atPos, definition, stepWithID.id);
            Model.Instruction instruction = view.Instruction;
            ConfigureInstruction(workState, instruction, stepWithID.step);
            // Taken in world space from the right attach point, this becomes the position of the
            // next block in the chain.
            Vector3 newPos = view.RightAttachPoint.transform.position;
            if (blockAction != null) { blockAction(instruction); }

            // Load the rest of the sequence after the one just loaded
            int nextSeqIndex = seqIndex + 1;
            if (nextSeqIndex < sequence.steps.Count)
            {
                // Pushed after anything ConfigureInstruction queued. With last-in-first-out order,
                // the next step of this sequence is therefore built before any such queued work
                // for the current block.
                workState.AddWorkItem
                (
                    ws => LoadRestOfSequence(ws, sequence, nextSeqIndex, newPos,
                        (nextIns) =>
                        {
                            // instruction is the block just built, captured so the next block is
                            // attached as its successor.
                            ConnectNeighbours(instruction, nextIns);
                        },
                        lastInsAction
                    )
                );
            }
            else
            {
                // Only the final step reaches here; in a single-step sequence the same instruction
                // gets both callbacks.
                if (lastInsAction != null) { lastInsAction(instruction); }
            }
        }

        /// <summary>
        /// Restores the stored width and heights of a stretchable block, then queues loading of
        /// each inner scope according to the step kind. Loops get one body; if-switches get then
        /// and else plus extra tabs; case switches get a full tab rebuild. The cast assumes the
        /// instruction's view is a StretchableInstructionBlockView.
        /// </summary>
        public static void HandleInnerSequences(WorkState workState, StretchableStep step, Model.Instruction instruction)
        {
            StretchableInstructionBlockView view = instruction.View as StretchableInstructionBlockView;
            view.SetSizeFromDeserialization(step.dims.w, step.dims.htop, step.dims.hbot);
            {
                LoopStep loopStep;
                IfThenSwitchStep ifStep;
                CaseSwitchStep switchStep;
                if ((loopStep = step as LoopStep) != null)
                {
                    LoopInstruction loopIns = (LoopInstruction) view.Instruction;
                    LoadScope(workState, loopStep.bodyScope, loopIns.LoopScope, loopIns);
                }
                else if ((ifStep = step as IfThenSwitchStep) != null)
                {
                    // Create and load the if and else scopes
                    SwitchInstruction switchIns = (SwitchInstruction) view.Instruction;
                    // The first two existing scopes receive the then and else bodies; extra cases
                    // get new scopes and tabs.
                    LoadScope(workState, ifStep.thenScope, switchIns.Scopes.ElementAt(0), switchIns);
                    LoadScope(workState, ifStep.elseScope, switchIns.Scopes.ElementAt(1), switchIns);

                    // Create and load any extra cases
                    if (ifStep.extraCases != null)
                    {
                        for (int i = 0; i < ifStep.extraCases.Length; ++i)
                        {
                            EV3Programs.Representation.BranchCase<ConnectedScope> extraCase = ifStep.extraCases[i];
                            Model.Scope extraScope = new Model.Scope(switchIns);
                            // A missing when_value is stored as -1.
                            SwitchTab tab = new SwitchTab(extraScope, extraCase.when_value ?? -1);
                            switchIns.AddTab(tab);
                            LoadScope(workState, extraCase.body, extraScope, switchIns);
                        }
                    }

                    // Switch to the active tab
                    switchIns.DefaultTab = switchIns.Tabs[0];
                    // selectedCase is one-based: a value of 2 selects Tabs[1].
                    switchIns.ActiveTab = switchIns.Tabs[ifStep.selectedCase - 1];
                }
                else if ((switchStep = step as CaseSwitchStep) != null)
                {
                    List<MultiWayBranch> branches = switchStep.branches;

                    // Remove all extra tabs
                    SwitchInstruction switchIns = (SwitchInstruction) view.Instruction;
                    // Existing tabs are torn down and their views destroyed first; the tab list
                    // itself is cleared only after this loop finishes.
                    foreach (SwitchTab theTab in switchIns.Tabs)
                    {
                        theTab.Scope.OnPreDestroy();
                        UnityEngine.Object.Destroy(theTab.View.gameObject);
                    }
                    switchIns.ClearTabs();

                    // Create and load the cases
                    // (This will actually create a hybrid of the default tab and additional tabs in terms of IDs!)
                    foreach (MultiWayBranch branch in branches)
                    {
                        Model.Scope extraScope = new Model.Scope(switchIns);
                        SwitchTab tab = new SwitchTab(extraScope, branch.when_value ?? -1);
                        switchIns.AddTab(tab);
                        LoadScope(workState, branch.scope, extraScope, switchIns);
                    }

                    // Switch to the active tab
                    // (Active cases that are not present (!) will be ignored.)
                    if (switchIns.Tabs.Count > 0)
                    {
                        // Case numbers are one-based and applied only when in range. For example,
                        // with three tabs a SelectedCaseNr of 4 leaves the active tab unset here.
                        if (switchStep.DefaultCaseNr <= switchIns.Tabs.Count)
                        {
                            switchIns.DefaultTab = switchIns.Tabs[switchStep.DefaultCaseNr - 1];
                        }
                        if (switchStep.SelectedCaseNr <= switchIns.Tabs.Count)
                        {
                            switchIns.ActiveTab = switchIns.Tabs[switchStep.SelectedCaseNr - 1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads one inner scope into toScope. Non-entry sequences become loose content, and the
        /// entry sequence becomes the scope's first inner chain, placed at scopeOffset regardless
        /// of its saved position. Whichever sequence is fromScope.exit marks its last block as the
        /// main street end. The entry's item is pushed after the others, so last-in-first-out order
        /// pops it before theirs. Comments are created right away, before any queued sequence runs.
        /// </summary>
        private static void LoadScope(WorkState workState, ConnectedScope fromScope, Model.Scope toScope, ScopeOwningInstruction parentIns)
        {
            // If there is a view, then the scope can be offset so that the loose instructions inside do not overlap the parent: 
            Vector3 scopeOffset = parentIns.View != null
                ? parentIns.StretchableView.InnerAttachPosition()
                : Vector3.zero;

            // - Backwards to reconstruct the z-order as it was, see comment in LoadRootSequences
            foreach (Sequence sequence in ((IEnumerable<Sequence>) fromScope.sequences).Reverse())
            {
                // The entry is matched by reference and loaded separately below.
                if (sequence == fromScope.entry) { continue; }

                LoadSequence(workState, sequence, null, scopeOffset, (firstIns) =>
                {
                    firstIns.SetToLooseInnerOf(toScope);
                    if (sequence.predecessor != null)
                    {
                        // Passing parentIns lets a wire from an empty predecessor start at the
                        // owning instruction.
                        ConnectWire(sequence, parentIns);
                    }
                },
                (lastIns) =>
                {
                    if (sequence == fromScope.exit) { lastIns.SetAsMainStreetEnd(); }
                });
            }

            //Load the scope entry last to make sure the entry control instruction is the top-most instruction
            LoadSequence(workState, fromScope.entry, Vector3.zero, scopeOffset, (firstIns) =>
            {
                firstIns.SetToFirstInnerOf(toScope);
            },
            (lastIns) =>
            {
                // When entry and exit are the same sequence, its last block ends the main street.
                if (fromScope.entry == fromScope.exit)
                {
                    lastIns.SetAsMainStreetEnd();
                }
            });

            // The offset stays zero here; LoadComments adds the scope owner's view position
            // itself.
            LoadComments(fromScope, toScope);
        }

        /// <summary>
        /// Configures one instruction synchronously, running every work item queued during
        /// configuration before returning.
        /// </summary>
        public static void ConfigureInstruction(Model.Instruction instruction, Step step, bool ignoreChildren = false)
        {
            WorkState workState = new WorkState();
            ConfigureInstruction(workState, instruction, step, ignoreChildren);
            workState.CompleteWork();
        }

        /// <summary>
        /// Delegates to a BlockLoader for the instruction; any nested loading it triggers goes
        /// through the given workState.
        /// </summary>
        public static void ConfigureInstruction(WorkState workState, Model.Instruction instruction, Step step, bool ignoreChildren = false)
        {
            BlockLoader loader = new BlockLoader(instruction);
            loader.Load(workState, step, ignoreChildren);
        }

        private static void ConnectSequence(Sequence sequence)
        {
            // Links steps pairwise by id. For ids a, b, c it connects a to b and b to c; fewer
            // than two steps link nothing.
            for (int i = 1; i < sequence.steps.Count; ++i)
            {
                ConnectNeighbours(sequence.steps[i - 1], sequence.steps[i]);
            }
        }

        public static void ConnectWire(Sequence sequence, Model.Instruction parentIns)
        {
            List<StepWithID> startStepsList = sequence.predecessor.steps;
            // The wire starts at the predecessor's last step, so steps a, b give b. An empty
            // predecessor falls back to its own sequence id.
            string startId = startStepsList.Count > 0 ? startStepsList[startStepsList.Count - 1].id : sequence.predecessor.id;
            string endId = sequence.steps[0].id;

            logger.Debug("ConnectWire: start=" + startId + "  end=" + endId);

            Model.Instruction startIns = null;

            // When the predecessor is empty and there is an owning instruction, that instruction
            // itself is the wire's start.
            if (startStepsList.Count == 0 && parentIns != null)
            {
                startIns = parentIns;
            }
            else
            {
                startIns = Managers.AppManager.Instance.InstructionManager.GetInstructionForId(startId, false);
            }
                
            Model.Instruction endIns = Managers.AppManager.Instance.InstructionManager.GetInstructionForId(endId, false);
            // The wire is registered on the receiving end, which is the first block of this
            // sequence.
            endIns.AddPrevWire(startIns);
        }
        
        private static void ConnectNeighbours(StepWithID previous, StepWithID next)
        {
            GameObject prevGo = Managers.AppManager.Instance.InstructionManager.GetGameObjectForId(previous.id);
            GameObject nextGo = Managers.AppManager.Instance.InstructionManager.GetGameObjectForId(next.id);

            // If either id has no GameObject, this does nothing.
            if (prevGo == null || nextGo == null) { return; }

            Model.Instruction instruction1 = prevGo.GetComponent<BlockView>().Instruction;
            Model.Instruction instruction2 = nextGo.GetComponent<BlockView>().Instruction;
            // The container is reset to its local origin before SetToNextOf, so any offset it had
            // is dropped when the block joins the chain.
            instruction2.View.BlockViewContainer.transform.localPosition = Vector3.zero;
            instruction2.SetToNextOf(instruction1);
        }

        private static void ConnectNeighbours(Model.Instruction prevInstruction, Model.Instruction nextInstruction)
        {
            nextInstruction.View.BlockViewContainer.transform.localPosition = Vector3.zero;
            nextInstruction.SetToNextOf(prevInstruction);
        }

        private static BlockDefs.IBlockDefinition GetBlockDefinitionFromCompilerModel(Step step)
        {
            return step.GetBlockDefinition();
        }
    }
}
