/*
 * Picks the element name for each step and answers, by exact file name comparison, which GVI names
 * mean certain special blocks. The namespace set given at construction decides where the elements
 * go.
 */
using System.Xml;
using BlockDefs;
using Persistence;

namespace ProgramConversion
{

internal class StepTabletExporter : StepExporter
{
	private readonly Namespaces NS;

	public StepTabletExporter(TerminalTabletExporter terminalExporter)
		: this(terminalExporter, new NamespacesTablet())
	{
	}

	/// <summary>
	/// The desktop exporter writes the same elements in its own namespace set.
	/// </summary>
	protected StepTabletExporter(TerminalExporter terminalExporter, Namespaces NS)
		: base(terminalExporter)
	{
		this.NS = NS;
	}

	protected override XmlElement CreateStepElement(Step step, EV3PProgram program)
	{
		string elementName;
		// Checked in order; any step that is neither a StartStep nor a WaitStep becomes a
		// ConfigurableMethodCall.
		if (step is StartStep)
			elementName = "StartBlock";
		else if (step is WaitStep)
			elementName = "ConfigurableWaitFor";
		else
			elementName = "ConfigurableMethodCall";

		return program.CreateElement(elementName, NS.BlockNamespace);
	}

	protected override bool IsStopAfterNumberIterations(string gviName)
	{
		// Exact, case-sensitive match; a path prefix or a different case does not match.
		return gviName == "StopAfterNumberIterations.gvi";
	}

	protected override bool IsIRProximityCompare(string gviName)
	{
		return gviName == "IRProximityCompare.gvi";
	}

	protected override bool IsStartBlock(string gviName)
	{
		return gviName == "X3CustomDfirSimple_2A058539-ED76-4476-93FE-CCE8AA559C5A_StartBlock.gvi";
	}

	protected override bool IsTimeCompare(string gviName)
	{
		return gviName == "TimeCompare.gvi";
	}

	protected override string TargetValueForMode(IBlockModeDefinition modeDef)
	{
		// The mode's GVI name is written as the target.
		return modeDef.GVIName();
	}
}

}
