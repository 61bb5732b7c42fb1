/*
 * Warnings the compiler can report, each optionally tied to a step ID. The base class holds a
 * readonly StepID. Each subclass adds one readonly integer and implements WithStepID by building a
 * new warning. This lets a warning be re-tagged with another step without changing the original.
 */
namespace EV3Programs.Common
{
    public abstract class CompilerWarning
    {
        /// <summary>
        /// StepID should be set to null if the warning is not related to any particular step.
        /// </summary>
        public readonly string StepID;

        /// <summary>
        /// Returns a new warning with the same details and the given step ID, and leaves this
        /// instance unchanged.
        /// </summary>
        public abstract CompilerWarning WithStepID(string stepID);

        public CompilerWarning(string stepID)
        {
            StepID = stepID;
        }
    }

    /// <summary>
    /// Carries the case value that occurs more than once in a switch.
    /// </summary>
    public class DuplicateSwitchValueWarning : CompilerWarning
    {
        public readonly int CaseValue;

        public DuplicateSwitchValueWarning(string stepID, int caseValue) : base(stepID)
        {
            CaseValue = caseValue;
        }

        public override CompilerWarning WithStepID(string stepID)
        {
            return new DuplicateSwitchValueWarning(stepID, CaseValue);
        }

        public override string ToString()
        {
            return "DuplicateSwitchValueWarning(step=" + StepID + ", value=" + CaseValue + ")";
        }
    }

    /// <summary>
    /// Carries the number of a switch tab that can never be selected.
    /// </summary>
    public class UnreachableSwitchTabWarning : CompilerWarning
    {
        public readonly int TabNr;

        public UnreachableSwitchTabWarning(string stepID, int tabNr) : base(stepID)
        {
            TabNr = tabNr;
        }

        public override CompilerWarning WithStepID(string stepID)
        {
            return new UnreachableSwitchTabWarning(stepID, TabNr);
        }

        /// <summary>
        /// A null StepID prints as nothing after "step=", because string concatenation treats null
        /// as empty.
        /// </summary>
        public override string ToString()
        {
            return "UnreachableSwitchTabWarning(step=" + StepID + ", tabnr=" + TabNr + ")";
        }
    }
}
