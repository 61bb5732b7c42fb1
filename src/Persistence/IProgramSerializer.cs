using Model;
using System.Collections.Generic;

namespace Persistence
{
	/// <summary>
	/// Both enumerations go into one returned string.
	/// </summary>
	public interface IProgramSerializer
	{
        /// <summary>
        /// Converts both the instructions and comments.
        /// </summary>
        string SerializeProgram(IEnumerable<Instruction> sequences, IEnumerable<Model.Comment> comments);
	}
}
