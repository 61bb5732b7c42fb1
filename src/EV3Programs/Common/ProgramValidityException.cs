using System;

namespace EV3Programs.Common
{
    /// <summary>
    /// Generic compiler exception.
    /// </summary>
    public abstract class CompilerException : System.Exception
    {
        /// <summary>
        /// Abstract, so a thrower must pick one of the two subclasses; catching CompilerException
        /// gets both program errors and internal errors.
        /// </summary>
        public CompilerException(string msg) : base(msg) {}
        public CompilerException(string msg, Exception cause) : base(msg, cause) {}
    }

    /// <summary>
    /// Exception type to indicate errors in the input program.
    /// </summary>
    public class ProgramValidityException : CompilerException
    {
        public ProgramValidityException(string msg) : base(msg) {}
    }

    /// <summary>
    /// Exception type for internal compiler errors.
    /// </summary>
    public class InternalCompilerException : CompilerException
    {
        public InternalCompilerException(string msg) : base(msg) {}
    }
}
