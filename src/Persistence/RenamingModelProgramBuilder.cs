/*
 * Builds the same model as UnityModelProgramBuilder but swaps every sequence, comment and step ID
 * for a fresh GUID string. Each mapping is remembered, so IDs that repeat map to the same new ID
 * across all three kinds.
 */
using System;
using System.Collections.Generic;
using EV3Programs.Representation;

namespace Persistence
{
    /// <summary>
    /// A <see cref="UnityModelProgramBuilder"/> that gives sequences, comments and steps new unique IDs.
    /// The same original ID is always replaced by the same new ID.
    /// </summary>
    public class RenamingModelProgramBuilder : UnityModelProgramBuilder
    {
        /// <summary>
        /// Maps original IDs to new ones for the whole life of this builder, shared by sequences,
        /// comments and steps.
        /// </summary>
        private readonly Dictionary<string, string> idMap = new Dictionary<string, string>();

        public RenamingModelProgramBuilder() { }

        public override NonNull<Sequence> AddSequence(Scope scope, int x0, int y0, string id, Sequence predecessor)
        {
            return base.AddSequence(scope, x0, y0, MapID(id), predecessor);
        }

        public override void AddComment(Scope scope, int x0, int y0, int w, int h, CommentColor color, string comment, string id)
        {
            base.AddComment(scope, x0, y0, w, h, color, comment, MapID(id));
        }

        public override void AddStepToSequence(Sequence seq, Step step, string step_id)
        {
            base.AddStepToSequence(seq, step, MapID(step_id));
        }

        private string MapID(string orgID)
        {
            // A null ID stays null; for sequences the base builder then generates its own GUID.
            if (orgID == null)
                return null;

            string newID;
            if (!idMap.TryGetValue(orgID, out newID))
            {
                newID = Guid.NewGuid().ToString();
                idMap.Add(orgID, newID);
            }
            return newID;
        }
    }
}
