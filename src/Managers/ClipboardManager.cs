/*
 * Copies the selected blocks and comments on the programming canvas into an in-memory clipboard as
 * serialized program JSON, then pastes them back as new instructions. Copying keeps BlockView
 * instructions and CommentView comments from the selection and serializes them together. Pasting
 * parses the JSON with fresh IDs and places each sequence relative to the target transform. It
 * then reconnects wires, selects the new blocks, moves them into the target scope and loads the
 * comments. Finally it records one diff action and checks the resulting nesting depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Views;
using Model;
using Persistence;
using Modi;
using Undo;
using LEGO.WelraLor.Logger;
using Comment = Model.Comment;
using Scope = Persistence.Scope;

namespace Managers
{
    public class ClipboardManager : Manager
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Empty is the default member, so a ClipboardDef that was never filled reads as empty.
        /// </summary>
        public enum ClipboardContentType
        {
            Empty,
            ProgramJSON
        }

        public struct ClipboardDef
        {
            public string Content;
            public ClipboardContentType Type;
            // used for plural char in info string
            public bool multiple;
        }

        /// <summary>
        /// Overwritten member by member on each successful copy and never cleared by Paste, so the
        /// same contents can be pasted repeatedly.
        /// </summary>
        public ClipboardDef Clipboard;

        public override void Initialize()
        {
        }

        /// <summary>
        /// Replaces the clipboard only when the selection holds at least one block or comment;
        /// other view kinds are ignored, and an empty result keeps the previous contents.
        /// </summary>
        public void AddInstructionsFromSelection()
        {
            List<Instruction> instructionList = new List<Instruction>();
            List<Comment> commentList = new List<Comment>();

            foreach (CanvasView view in AppManager.Instance.SelectionManager.Selection)
            { 
                if (view is BlockView)
                {
                    BlockView blockView = view as BlockView;
                    instructionList.Add(blockView.Instruction);
                }
                else if (view is CommentView)
                {
                    commentList.Add((view as CommentView).Comment);
                }
            }

            if (instructionList.Count > 0 || commentList.Count > 0)
            {
                Clipboard.Content = new ProgramBuilderProgramSerializer().SerializeProgramPart(instructionList, commentList);
                Clipboard.Type = ClipboardContentType.ProgramJSON;
                // Example: two blocks and no comments give true; a single comment gives false.
                Clipboard.multiple = (instructionList.Count + commentList.Count) > 1;
                // Argument {1} is the comment count and {0} the instruction count, so the text
                // reads in that order.
                logger.Info(string.Format("Copied {1} Comment(s) and {0} Instruction(s).", instructionList.Count, commentList.Count));
            }
        }

        /// <summary>
        /// Returns without effect outside programming-canvas mode or when the clipboard holds no
        /// program JSON. A null intoScope is passed on as a null scope to MoveSelectionToScope and
        /// LoadComments.
        /// </summary>
        public void Paste(Transform location, ScopeView intoScope = null)
        {
            ProgrammingCanvasModus modus;
            if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out modus))
                return;

            if (Clipboard.Type == ClipboardContentType.ProgramJSON)
            {
                // reason for this is the uniqueness of the slot IDs, we want to start counting fresh
                Scope rootScope = PersistenceUtil.ParseAndRename(Clipboard.Content);
                // Offset that pins the copied group to location. It comes from the sequence with
                // the smallest xpos shifted by (+50, -150), or from the first comment when there
                // are no sequences. Example: a leftmost sequence at (40, y) gives the corner (90,
                // y-150), so that sequence lands at location + (-50, +150).
                Vector3 topLeftSequenceCorner = Vector3.zero;
                if(rootScope.sequences.Count > 0)
                {
                    topLeftSequenceCorner = new Vector3(rootScope.sequences[0].xpos + 50, rootScope.sequences[0].ypos - 150, 0);

                    for (int i = 1; i < rootScope.sequences.Count; i++)
                    {
                        var tempSeq = rootScope.sequences[i];
                        // Only x picks the corner, and on ties the earlier sequence wins; y is
                        // taken from that same sequence, not from the smallest ypos.
                        if (tempSeq.xpos + 50 < topLeftSequenceCorner.x)
                        {
                            topLeftSequenceCorner.x = tempSeq.xpos + 50;
                            topLeftSequenceCorner.y = tempSeq.ypos - 150;
                        }
                    }
                }
                else if(rootScope.comments.Count > 0)
                {
                    topLeftSequenceCorner = new Vector3(rootScope.comments[0].x, rootScope.comments[0].y);
                }
                else
                {
                    logger.Warn("Nothing to be pasted");
                }

                // Only a paste of exactly one sequence snaps afterwards; with no sequences, first
                // stays null and the snap is skipped.
                var singleSequenceCopy = rootScope.sequences.Count == 1;
                
                // load instructions and collect in list
                List<Instruction> rootList = new List<Instruction>();
                Instruction first = null;
                foreach(var persistentSeq in rootScope.sequences)
                {
                    var relativePosition = new Vector3(persistentSeq.xpos, persistentSeq.ypos, 0);
                    first = LoaderUtil.LoadSequence(persistentSeq, location.position + relativePosition - topLeftSequenceCorner);
                    // Follows the NextInstruction chain so every block of the sequence is
                    // collected for selection, not only its head.
                    for (Instruction it = first; it != null; it = it.NextInstruction)
                        rootList.Add(it);
                    if (first != null)
                        first.UpdateIsReachable();
                }

                // connect wires
                foreach (Sequence persistentSeq in rootScope.sequences)
                {
                    // Done in a second pass, after every sequence has been loaded; sequences
                    // without a recorded predecessor get no wire.
                    if (persistentSeq.predecessor != null)
                        LoaderUtil.ConnectWire(persistentSeq, null);
                }

                // The selection is replaced with only the pasted blocks, so MoveSelectionToScope
                // moves exactly those.
                AppManager.Instance.SelectionManager.RemoveAll();
                foreach (var i in rootList)
                    AppManager.Instance.SelectionManager.AddItem(i.View);
                AppManager.Instance.SelectionManager.MoveSelectionToScope(intoScope == null ? null : intoScope.Scope);

                if (singleSequenceCopy)
                {
                    first.View.Snap.SnapFromClick();
                }

                // load comments with the additional information about detached comments
                if (intoScope != null)
                {
                    LoaderUtil.LoadComments(rootScope, intoScope.Scope, location.transform.position - topLeftSequenceCorner);
                    // Update placement of jump targets.
                    intoScope.Scope.OwningInstruction.StretchableView.AccommodateInstructionList(rootList, false);
                }
                else
                    LoaderUtil.LoadComments(rootScope, null, location.transform.position - topLeftSequenceCorner);

                // Recorded once, after blocks, wires and comments are all in place, so this one
                // diff covers the whole paste.
                ActionManager.Instance.RecordAction(ProgramDiffAction.Get());

                // A paste that nests blocks too deep is undone and reported.
                if (AppManager.Instance.InstructionManager.GetDeepestNestingLevel() >= 8)
                {
                    modus.EditModus.ReplaceTopModus(new UndoRedoModus(true));
                    ActionManager.Instance.ClearRedoStack();
                    AppManager.Instance.GUIManager.DialogController.DisplayNestingLevelErrorDialog(canvasError: true);
                }
            }
        }
        
        IEnumerator onPlaceingFirstInstruction(BlockView block)
        {
            yield return 0;
            if (block.isFirstBlockInProgram)
                block.PostFirstPlacement();
        }

        /// <summary>
        /// True when the type is Empty or the content is the empty string.
        /// </summary>
        public bool IsEmpty()
        {
            return Clipboard.Content == string.Empty || Clipboard.Type == ClipboardContentType.Empty;
        }
    }
}
