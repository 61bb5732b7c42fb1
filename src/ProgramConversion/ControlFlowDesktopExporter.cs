namespace ProgramConversion
{
/// <summary>
/// Desktop variant of the control-flow exporter: loops and switches are laid out as on the tablet,
/// and every element they write, selectors and sequence nodes included, goes in the
/// VirtualInstrument namespace.
/// </summary>
class ControlFlowDesktopExporter : ControlFlowTabletExporter
{
	public ControlFlowDesktopExporter(TerminalDesktopExporter terminalExporter, StepDesktopExporter stepExporter)
		: base(terminalExporter, stepExporter, new NamespacesDesktop())
	{
	}
}

}
