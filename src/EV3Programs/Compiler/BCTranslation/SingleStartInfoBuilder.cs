using System.Linq;

namespace EV3Programs.Compiler.BCTranslation
{
	/// <summary>
	/// A SingleStartInfoBuilder is responsible for creating a SingleStartInfo object from a ProgramBuilder.
	/// We need a separate class since the unusual duties of this class should be limited to this class.
	/// </summary>
	public interface SingleStartInfoBuilder
	{
		/// <summary>
		/// Builds the single start info.
		/// </summary>
		/// <returns>The SingleStartInfo</returns>
		SingleStartInfo BuildSingleStartInfo();
	}
}
