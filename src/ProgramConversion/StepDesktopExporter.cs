using System.IO;
using BlockDefs;

namespace ProgramConversion
{

/// <summary>
/// Maps steps to the tablet's element names, all in the VirtualInstrument namespace. Desktop
/// targets name .vix files where the tablet names .gvi files.
/// </summary>
internal class StepDesktopExporter : StepTabletExporter
{
	public StepDesktopExporter(TerminalDesktopExporter terminalExporter)
		: base(terminalExporter, new NamespacesDesktop())
	{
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
		return gviName == "X3CustomDfirSimple_2A058539-ED76-4476-93FE-CCE8AA559C5A_StartBlock.vix";
	}

	protected override bool IsTimeCompare(string gviName)
	{
		return gviName == "TimeCompare.vix";
	}

	/// <summary>
	/// The mode's GVI name with the .vix extension: "MotorUnlimited.gvi" becomes
	/// "MotorUnlimited.vix".
	/// </summary>
	protected override string TargetValueForMode(IBlockModeDefinition modeDef)
	{
		return Path.ChangeExtension(modeDef.GVIName(), ".vix");
	}
}

}
