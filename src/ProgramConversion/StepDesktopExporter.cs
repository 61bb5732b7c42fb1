using System.Xml;
using BlockDefs;
using Persistence;

namespace ProgramConversion
{

/// <summary>
/// Maps steps to desktop element names: StartBlock, ConfigurableWaitFor, or ConfigurableMethodCall
/// for everything else, all in the VirtualInstrument namespace. Desktop targets name .vix files
/// where the tablet names .gvi files.
/// </summary>
internal class StepDesktopExporter : StepExporter
{
	/// <summary>
	/// The tablet start block is a custom GVI; the desktop start block is a library method.
	/// </summary>
	private const string TABLET_START_BLOCK_GVI = "X3CustomDfirSimple_2A058539-ED76-4476-93FE-CCE8AA559C5A_StartBlock.gvi";
	private const string DESKTOP_START_BLOCK_TARGET = "X3.Lib:StartBlockTest";

	private const string TABLET_SUFFIX = ".gvi";
	private const string DESKTOP_SUFFIX = ".vix";

	private readonly NamespacesDesktop NS;

	public StepDesktopExporter(TerminalDesktopExporter terminalExporter)
		: base(terminalExporter)
	{
		NS = new NamespacesDesktop();
	}

	protected override XmlElement CreateStepElement(Step step, EV3PProgram program)
	{
		string elementName;
		if (step is StartStep)
			elementName = "StartBlock";
		else if (step is WaitStep)
			elementName = "ConfigurableWaitFor";
		else
			elementName = "ConfigurableMethodCall";

		XmlElement element = program.CreateElement(elementName, NS.D_VIRT_NS);
		return element;
	}

	/// <summary>
	/// Block kinds are recognised by exact, case-sensitive target name, as TargetValueForMode
	/// gives it.
	/// </summary>
	protected override bool IsStopAfterNumberIterations(string gviName)
	{
		return gviName == "StopAfterNumberIterations.vix";
	}

	protected override bool IsIRProximityCompare(string gviName)
	{
		return gviName == "IRProximityCompare.vix";
	}

	protected override bool IsStartBlock(string gviName)
	{
		return gviName == DESKTOP_START_BLOCK_TARGET;
	}

	protected override bool IsTimeCompare(string gviName)
	{
		return gviName == "TimeCompare.vix";
	}

	/// <summary>
	/// "MotorUnlimited.gvi" becomes "MotorUnlimited.vix"; the start block gets the desktop start
	/// target. A name without the .gvi suffix is kept as it is.
	/// </summary>
	protected override string TargetValueForMode(IBlockModeDefinition modeDef)
	{
		string gviName = modeDef.GVIName();
		if (gviName == TABLET_START_BLOCK_GVI)
			return DESKTOP_START_BLOCK_TARGET;
		if (gviName.EndsWith(TABLET_SUFFIX, System.StringComparison.Ordinal))
			return gviName.Substring(0, gviName.Length - TABLET_SUFFIX.Length) + DESKTOP_SUFFIX;
		return gviName;
	}
}

}
