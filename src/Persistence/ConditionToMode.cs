using System.Collections.Generic;
using BlockDefs;
using Model;

namespace Persistence
{
    /// <summary>
    /// Maps a condition to the block mode that represents it, keyed by the kind of measurement
    /// source.
    /// </summary>
    public class ConditionToMode : ConditionVisitor<IBlockModeDefinition> {
        internal readonly Dictionary<IAnalogMeasurementSource, IBlockModeDefinition> absoluteModes;
        internal readonly Dictionary<IAnalogMeasurementSource, IBlockModeDefinition> relativeModes;
        internal readonly Dictionary<IDiscreteMeasurementSource, IBlockModeDefinition> discreteMembershipModes;
        internal readonly Dictionary<IDiscreteMeasurementSource, IBlockModeDefinition> discreteChangeModes;
        internal readonly Dictionary<IDiscreteMeasurementSource, IBlockModeDefinition> selectorModes;
        internal IBlockModeDefinition neverMode;
        internal IBlockModeDefinition countMode;
        internal IBlockModeDefinition timeRelativeMode;

        /// <summary>
        /// All the lookup tables are built once, from the block definition's modes. Lookups that
        /// come later throw KeyNotFoundException when a source type was never registered here.
        /// </summary>
        public ConditionToMode(IBlockDefinition blockDef)
        {
            absoluteModes = new Dictionary<IAnalogMeasurementSource, IBlockModeDefinition>();
            relativeModes = new Dictionary<IAnalogMeasurementSource, IBlockModeDefinition>();
            discreteMembershipModes = new Dictionary<IDiscreteMeasurementSource, IBlockModeDefinition>();
            discreteChangeModes = new Dictionary<IDiscreteMeasurementSource, IBlockModeDefinition>();
            selectorModes = new Dictionary<IDiscreteMeasurementSource, IBlockModeDefinition>();

            // The visitor fills the mode fields and dictionaries above for each type of condition. Later,
            // a caller uses Compare, Change etc. to look up the mode for a given condition.
            var visitor = new BuildingVisitor(this);

            Menu<IBlockModeDefinition, IBlockModeSubMenu> blockModes = blockDef.BlockModes();
            // process different types of ways to start sensors/blocks
            foreach (IBlockModeDefinition mode in blockModes)
            {
                var conditionBlockModeDefinition = mode as ConditionBlockModeDefinition;
                if (conditionBlockModeDefinition != null)
                {
                    // Visiting is performed only if a mode is Condition Mode, for example. "If blocked by an obstacle, then..."
                    conditionBlockModeDefinition.Condition().VisitWith(visitor, conditionBlockModeDefinition);
                }
                else {
                    // Modes that are neither condition nor selector modes are skipped.
                    var selctorDef = mode as SelectorBlockModeDefinition;
                    if (selctorDef != null)
                    {
                        IDiscreteMeasurementSource selectorSource = selctorDef.SelectorSource();
                        // Dictionary.Add throws if two selector modes share one source, so each
                        // source type may back only one selector mode.
                        selectorModes.Add(selectorSource, selctorDef);
                    }
                }
            }
        }


        /// <summary>
        /// Never, Count and TimeRelative return null when the block has no such mode.
        /// </summary>
        public override IBlockModeDefinition Never(NeverCondition cond) {
            return neverMode;
        }

        public override IBlockModeDefinition Count(CountCondition cond) {
            return countMode;
        }

        public override IBlockModeDefinition TimeRelative(TimeRelativeCondition cond) {
            return timeRelativeMode;
        }

        public override IBlockModeDefinition Compare(CompareCondition cond) {
            // The lookup is keyed by the source's type, not the source itself, so every comparison
            // on the same sensor type resolves to the same mode.
            return absoluteModes[cond.source.type];
        }

        public override IBlockModeDefinition DiscreteMembership(DiscreteMembershipCondition cond) {
            return discreteMembershipModes[cond.source.type];
        }

        public override IBlockModeDefinition Change(ChangeCondition cond) {
            return relativeModes[cond.source.type];
        }

        public override IBlockModeDefinition DiscreteChange(DiscreteChangeCondition cond) {
            return discreteChangeModes[cond.source.type];
        }


        /// <summary>
        /// Gets Mode Definition for a selector.
        /// </summary>
        /// <param name="selector"> a selector.</param>
        /// <returns> Mode definition for the selector.</returns>
        public IBlockModeDefinition SelectorMode(DiscreteMeasurementSource selector)
        {
            return selectorModes[selector.type];
        }

    }


    // This visitor is invoked for each condition mode and records the mode in the ConditionToMode
    // being built.
    //
    // It is designed to collect information while visiting because the visiting methods return no value.
    class BuildingVisitor : IConditionVisitor<IBlockModeDefinition> {
        /// <summary>
        /// The condition's VisitWith passes the mode definition into each visit, which lets the
        /// visitor register it under the right table.
        /// </summary>
        private ConditionToMode toBuild;

        /// <param name="toBuild">The ConditionToMode to be filled out.</param>
        public BuildingVisitor(ConditionToMode toBuild) {
            this.toBuild = toBuild;
        }

        public void Visit_TimeRelativeCondition(IBlockModeDefinition mode) {
            // If several modes carry the same kind of condition, the last one visited wins for
            // these single-slot fields.
            toBuild.timeRelativeMode = mode;
        }

        public void Visit_Never(IBlockModeDefinition mode) {
            toBuild.neverMode = mode;
        }

        public void Visit_Count(IBlockModeDefinition mode) {
            toBuild.countMode = mode;
        }

        public void Visit_AbsoluteCondition(IBlockModeDefinition mode, IAnalogMeasurementSource src) {
            // This throws if two modes register the same source, which rules out duplicate analog
            // compare modes per source.
            toBuild.absoluteModes.Add(src, mode);
        }

        public void Visit_RelativeCondition(IBlockModeDefinition mode, IAnalogMeasurementSource src) {
            toBuild.relativeModes.Add(src, mode);
        }

        public void Visit_DiscreteMembershipCondition(IBlockModeDefinition mode, IDiscreteMeasurementSource src) {
            toBuild.discreteMembershipModes.Add(src, mode);
        }

        public void Visit_DiscreteChangeCondition(IBlockModeDefinition mode, IDiscreteMeasurementSource src) {
            toBuild.discreteChangeModes.Add(src, mode);
        }
    }
}
