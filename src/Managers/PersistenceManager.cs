using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;
using Persistence;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Model;
using Messaging;
using Views;
using BlockDefs;
using EV3Programs.Unparser;
using Comment = Model.Comment;

namespace Managers
{
    /// <summary>
    /// Handles all save/load activities.
    /// Provides helpers to find instructions and comment components.
    /// </summary>
    public class PersistenceManager : Manager
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Snapshot of the last saved JSON, kept so the current state can be compared against it.
        /// </summary>
        public string FirstJsonSave { get; private set; }

        public override void Initialize()
        {

        }

        /// <summary>
        /// Load a ProgrammingCanvas from a JSON program.
        /// </summary>
        /// <param name="json"> JSON text of the program to be loaded.</param>
        public bool Load(string json)
        {
            // Parse the JSON into Persistence.Program format
            Program p = null;
            // Only parsing is guarded; an exception thrown by LoaderUtil.LoadProgram goes to the
            // caller.
            try {
                p = new Program(PersistenceUtil.Parse(json), ViewState.Default);
            } catch (Exception ex) {
                logger.Error(ex.GetType() + ": " + ex.Message);
                return false;
            }

            // Load the program tree
            LoaderUtil.LoadProgram(p);
            return true;
        }

        public bool Load(byte[] ev3aBytes)
        {
            return Load(new MemoryStream(ev3aBytes));
        }

        public bool Load(Stream ev3aStream)
        {
            Program p = null;

            try {
                // Parse the EV3A bundle into Persistence.Program format
                p = PersistenceUtil.ParseEV3A(ev3aStream);
            } catch (Exception ex) {
                logger.Error(ex.GetType() + ": " + ex.Message);
                return false;
            }

            // Load the program tree
            LoaderUtil.LoadProgram(p);
            return true;
        }

        /// <summary>
        /// The view state is captured so reopening restores the same scroll position and zoom.
        /// </summary>
        public byte[] SaveAsEV3A()
        {
            var viewState = AppManager.Instance.CanvasContentSizeManager.ToViewState();
            var builder = new EV3ABundleBuilder();
            builder.OnBegin();
            builder.SetProgram(new UIProgramSource(
                FindSequences(),
                FindComments(),
                null));
            builder.SetViewState(viewState.x0, viewState.y0, viewState.scale);
            return builder.OnEnd();
        }

        /// <summary>
        /// Saves the project from the ProgrammingCanvas.
        /// </summary>
        /// <param name="serializer"> Save with this serializer </param>
        /// <returns> JSON string of the program</returns>
        /// <exception cref="Exception">  Rethrows any general exceptions that are caught within this system.  Callers must handle exceptions. </exception>
        /// <exception cref="PersistenceYieldEmptyProgramException"> Exception thrown when attempting to save out an empty JSON file </exception>
        public string Save(ProgramBuilderProgramSerializer serializer = null)
        {
            if (serializer == null)
            {
                serializer = new ProgramBuilderProgramSerializer();
            }

            List<Instruction> instructionReferences = FindSequences();
            List<Comment> commentReferences = FindComments();

            try
            {
                return serializer.SerializeProgram(instructionReferences, commentReferences);
            }
            catch (Exception e)
            {
                logger.Error("Exception occurred in serializer: " + e +"\n** TRACE: "+e.StackTrace);
                throw e;
            }
        }

        public void UpdateSavedReference(string json = null)
        {
            // A null argument serializes the canvas as it is now, and a failing save leaves the
            // old snapshot in place.
            FirstJsonSave = json ?? Save();
        }

        public List<Instruction> FindSequences()
        {
            var instructionReferences = new List<Instruction>();

            //Find all BlockViewContainers in the ProgrammingCanvasContent Canvas
            foreach (Transform t in AppManager.Instance.GUIManager.ProgrammingCanvasContent.transform)
            {
                BlockViewContainer blockViewContainer = t.GetComponent<BlockViewContainer>();
                if (blockViewContainer != null)
                {
                    //Only consider the strips, as the instructions will directely link to the rest of the tree
                    var blockView = blockViewContainer.BlockView;
                    // Only blocks with no predecessor are taken, since the rest of each strip is
                    // reached through links. Nested content is excluded because only direct
                    // children of the canvas are scanned.
                    if (blockView.Instruction.PreviousInstruction == null)
                    {
                        instructionReferences.Add(blockView.Instruction);
                    }
                }
            }
            return instructionReferences;
        }

        public List<Comment> FindComments()
        {
            var commentReferences = new List<Comment>();

            //Find all CommentViews that are directly in the ProgrammingCanvasContent
            foreach (Transform t in AppManager.Instance.GUIManager.ProgrammingCanvasContent.transform)
            {
                CommentView commentView = t.GetComponent<CommentView>();
                if (commentView != null)
                {
                    commentReferences.Add(commentView.Comment);
                }
            }
            return commentReferences;

        }

        /**
         * Goes through the blockviews of the current program and looks at the parameters
         * of their active mode. For each sound recording parameter, the recorded sound's
         * filename is checked against an existing "<filename>.rsf" file in the persistence
         * directory; if it exists, the filename is added to the list.
         * The list is then used when saving/sharing program.
         **/
        public List<string> FindUsedCustomSounds()
        {
            var customSounds = new List<string>();
            foreach (Transform t in AppManager.Instance.GUIManager.ProgrammingCanvasContent.transform)
            {
                BlockViewContainer blockViewContainer = t.GetComponent<BlockViewContainer>();
                if (blockViewContainer != null)
                {
                    {
                        // Only top-level containers and their active mode are scanned, so sounds
                        // in following or nested blocks are not found here.
                        foreach (IParameter p in blockViewContainer.BlockView.Instruction.ActiveMode.Parameters)
                        {
                            if (p is SoundRecordingParameter)
                            {
                                var soundFilename = (p.RawValue as SoundRecordValue).filename;
                                var path =  BuildConfigurationManager.PersistencePath + "/" + soundFilename + ".rsf";
                                // Names are kept only if the .rsf file exists in the persistence
                                // directory, so recordings without a file are left out of the
                                // list.
                                if (File.Exists(path))
                                {
                                    customSounds.Add(soundFilename);
                                }
                            }
                            
                        }
                    }
                }
            }
            return customSounds;
        }
    }
}
