using EV3Programs.Representation;

namespace ProgramConversion {
    /// <summary>
    /// Represents a threadsafe collector for cases of a branch,
    /// along with a static layout for the cases.
    /// </summary>
    public interface EV3PMultiwayBranch {

        /// <summary>
        /// Cases are added one at a time; CloseBranch then gives the default and selected case
        /// indices for the completed set.
        /// </summary>
        void AddCase(BranchCase<EV3PConnectedScope> caseToAdd);

        /// <summary>
        /// Indicates that this multi-way branch is complete.
        /// </summary>
        /// <param name="default_case"></param>
        /// <param name="selected_case"></param>
        void CloseBranch(int default_case, int selected_case);
    }

}
