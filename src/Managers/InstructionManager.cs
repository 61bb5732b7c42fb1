using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LEGO.WelraLor.Logger;
using Model;
using UnityEngine;
using Views;

namespace Managers
{
    /**
     * A singleton object managing all useful references between Instructions and UnityObjects.
     * Instructions are stored as the model of our MVC.
     * (so we can save the instructions in a JSON file for persistence)
     * Blocks are stored as views of our MVC.
     * (so we can actually see stuff on the screen)
     **/
    public class InstructionManager : MonoBehaviour
    {
        // GUID mapping management.
        private Dictionary<string, Instruction> instructionIds;
        /// <summary>
        /// Comments live in a separate map from instructions, so an id may appear in both without
        /// colliding.
        /// </summary>
        private Dictionary<string, Model.Comment> commentIds;

        // Allow lazy initialization (useful for intergration tests where we create the InstructionManager without Unity)
        private Dictionary<string, Instruction> InstructionIds
        {
            get
            {
                // The fields stay null when the component is built outside Unity, so every access
                // goes through these getters instead of the fields.
                if (instructionIds == null) 
                {
                    instructionIds = new Dictionary<string, Instruction>();
                }
                return instructionIds;
            }
        }
        // Allow lazy initialization (useful for intergration tests where we create the InstructionManager without Unity)
        private Dictionary<string, Model.Comment> CommentIds
        {
            get
            {
                if (commentIds == null)
                {
                    commentIds = new Dictionary<string, Model.Comment>();
                }
                return commentIds;
            }
        }

        /// <summary>
        /// Resolves the logger from the declaring type, so the category stays correct if this line
        /// is moved to another class.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Provides the number of instructions currently in program
        /// </summary>
        /// <returns></returns>
        public int InstructionCount()
        {
            // InstructionIds is never null because the getter creates it, so this always returns
            // the map's count and 0 when empty.
            return InstructionIds == null ? 0 : InstructionIds.Count;
        }

        /**
         * Bind all the playback events to respective instruction event.
         **/
        void Start()
        {
            // Highlight handlers are attached only while execution runs, so per-step notifications
            // outside a run reach no block.
            Messaging.NotificationCenter.Instance.ExecutionWasStarted += (object sender, EventArgs e) =>
            {
                Messaging.NotificationCenter.Instance.DidStartExecutingInstructionNotification += HighlightInstruction;
                Messaging.NotificationCenter.Instance.DidStopExecutingInstructionNotification += UnHighlightInstruction;
            };
            // Removal must mirror the subscription above; a second start without a stop would
            // attach the handlers twice, and each step would then highlight twice.
            Messaging.NotificationCenter.Instance.ExecutionWasStopped += (object sender, EventArgs e) =>
            {
                Messaging.NotificationCenter.Instance.DidStartExecutingInstructionNotification -= HighlightInstruction;
                Messaging.NotificationCenter.Instance.DidStopExecutingInstructionNotification -= UnHighlightInstruction;
            };
        }

        //Highlight a block view corresponding to this instruction.
        void HighlightInstruction(object sender, Messaging.NotificationCenter.ExecutingInstructionNotificationEventArgs e)
        {
            Instruction i;
            // A step id with no registered instruction, or one whose view is not an
            // InstructionBlockView, falls through to the info log rather than throwing.
            if (InstructionIds.TryGetValue(e.StepID, out i))
            {
                InstructionBlockView block = i.View as InstructionBlockView;
                if (block != null)
                {
                    logger.Debug("Execution highlight for BlockView: " + block.name +
                                     " (Instruction: " + i + ") BEGIN");
                    block.InstructionDidBeginExecution(i);
                    return;
                }
            }
            logger.Info("Unable to highlight StepID: '" + e.StepID + "' - Block Not Found");
        }

        //Remove the highlight of a block view corresponding to this instruction.
        void UnHighlightInstruction(object sender, Messaging.NotificationCenter.ExecutingInstructionNotificationEventArgs e)
        {
            Instruction i;
            if (InstructionIds.TryGetValue(e.StepID, out i))
            {
                InstructionBlockView block = i.View as InstructionBlockView;
                if (block != null)
                {
                    block.InstructionDidEndExecution(i);
                    logger.Debug("Execution highlight for BlockView: " + block.name +
                                     " (Instruction: " + i + ") END");
                    return;
                }
            }
            logger.Info("Unable to unhighlight StepID: '" + e.StepID + "' - Block Not Found");
        }


        /**
		* Add a new GUID to the dictionary.
		* Does nothing if the GUID is already here.
		**/
        public void AddId(string id, Instruction instruction)
        {
            // A duplicate id is logged and ignored, so the first instruction registered under an
            // id keeps it.
            if (InstructionIds.ContainsKey(id))
            {
                logger.Error("Instruction added with Id: " + id + ", that was already present in the Dictionary.");
            }
            else
            {
                InstructionIds.Add(id, instruction);
            }
        }

        public void AddId(string id, Model.Comment comment)
        {
            if (CommentIds.ContainsKey(id))
            {
                logger.Error("Comment added with Id: " + id + ", that was already present in the Dictionary.");
            }
            else
            {
                CommentIds.Add(id, comment);
            }
        }


        /**
		*  Removes the GUID from the dictionary.
		*  Returns false if the GUID wasn't in the dictionary.
		**/
        public bool RemoveInstructionId(string id)
        {
            return InstructionIds.Remove(id);
        }

        public bool RemoveCommentId(string id)
        {
            return CommentIds.Remove(id);
        }

        /**
        * This allows to find the unity object from its GUID
        **/
        public GameObject GetGameObjectForId(string id)
        {
            Instruction i = GetInstructionForId(id);
            // Assumes every registered instruction has a view; an unknown or null id yields null.
            return i != null ? i.View.gameObject : null;
        }

        /**
         * Get the Instruction corresponding to the specified GUID in this dictionary.
         **/
        public Instruction GetInstructionForId(string id, bool optional = false)
        {
            if (id == null)
            {
                return null;
            }
            Instruction instruction;
            if (InstructionIds.TryGetValue(id, out instruction))
            {
                return instruction;
            }

            // Pass optional as true for lookups where a miss is expected, so no error is logged.
            if (!optional)
            {
                logger.Error("Tried to get Instruction for Id: " + id + " but was not found in Dictionary.");
            }
            return null;
        }

        /**
        * Get the Comment corresponding to the specified GUID in this dictionary.
        **/
        public Model.Comment GetCommentForId(string id, bool optional = false)
        {
            if (id == null)
            {
                return null;
            }
            Model.Comment comment;

            if (CommentIds.TryGetValue(id, out comment))
            {
                return comment;
            }

            if (!optional)
            {
                logger.Error("Tried to get Comment for Id: " + id + " but was not found in Dictionary.");
            }
            return null;
        }

        /**
		* Get all the GameObjects present in the current scene.
		**/
        public List<GameObject> GetGameobjectsInScene()
        {
            // Order follows dictionary enumeration, which is not a guaranteed order.
            return InstructionIds.Values.Select(instruction => instruction.View.gameObject).ToList();
        }

        /**
		* Get all the block views present in the current scene.
		**/
        public List<BlockView> GetBlockViewsInScene()
        {
            return InstructionIds.Values.Select(instruction => instruction.View).ToList();
        }

        /**
		* Get all the comment views present in the current scene.
		**/
        public List<CommentView> GetCommentViewsInScene()
        {
            return CommentIds.Values.Select(comment => comment.View).ToList();
        }

        /**
		* Destroy all the block views in the programming canvas.
		**/
        public void ClearProgrammingCanvas()
        {
            //BlockViews are contained inside BlockViewContainers, we only need to destroy the containers
            BlockViewContainer[] blockViewContainers = FindObjectsOfType<BlockViewContainer>();
            // Destroying a container also takes its block views, so the blocks themselves are not
            // searched for separately.
            foreach(BlockViewContainer blockViewContainer in blockViewContainers)
            {
                blockViewContainer.DestroySelf();
            }
            //We can destroy CommentViews as BlockViews, they are directly put on the ProgrammingCanvas
            CommentView[] commentViews = FindObjectsOfType<CommentView>();
            foreach(CommentView commentView in commentViews)
            {
                commentView.DestroySelf();
            }
        }

        public int GetDeepestNestingLevel()
        {
            int deepest = 0;
            // Only scope-owning instructions are measured. A depth counts how many containing
            // scopes enclose the instruction, for example a loop inside a loop at top level gives
            // 1.
            foreach (var item in InstructionIds)
            {
                int currentDepth = 0;
                if (item.Value is ScopeOwningInstruction)
                {
                    for (Instruction o = item.Value; o.ContainingScope != null; o = o.ContainingScope.OwningInstruction)
                    {
                        ++currentDepth;
                    }
                }

                // Using >= instead of > gives the same result, and the result is 0 when there are
                // no instructions.
                if (currentDepth >= deepest)
                {
                    deepest = currentDepth;
                }
            }
            
            return deepest;
        }
    }
}
