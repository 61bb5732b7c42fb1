namespace EV3Programs.Compiler.BCTranslation
{
	/// <summary>
	/// A ProgramTraceInfoBuilder is responsible for creating the ProgramTraceInfo object from a collection
	/// of tracker traces.  The intent is to keep specific uses of the information from influencing the
	/// information provided by the tracker
	/// </summary>
	public interface ProgramTraceInfoBuilder
	{
		/// <summary>
		/// Builds the trace information.
		/// </summary>
		/// <returns>The ProgramTraceInfo</returns>
		ProgramTraceInfo BuildTraceInfo ();
	}
}
