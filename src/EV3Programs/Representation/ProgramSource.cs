namespace EV3Programs.Representation {
    /// <summary>
    /// Represents a thing that can build sequences.
    /// </summary>
    public interface ProgramSource {
        /// <summary>
        /// Run through the given build.
        /// </summary>
        /// <typeparam name="TScope">the type representing scopes</typeparam>
        /// <typeparam name="TSeq">the type representing sequences</typeparam>
        /// <typeparam name="TStep">the type representing steps</typeparam>
        /// <typeparam name="TMotorDur">A type representing motor commands' durations</typeparam>
        /// <typeparam name="TCond">the type representing conditions</typeparam>
        /// <typeparam name="TMultiWayBranch">the type representing multi-way branches</typeparam>
        /// <param name="builder">the program builder that accepts the program's pieces</param>
        /// <returns>the fully built TProgram</returns>
        TProgram RunThroughBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>(ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder)
            where TSeq : class
            where TMotorDur : struct;
    }
}
