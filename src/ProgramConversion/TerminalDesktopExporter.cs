namespace ProgramConversion
{
/// <summary>
/// Terminal exporter bound to the desktop namespace set: terminals go in the VirtualInstrument
/// namespace, and configurable terminals also carry the bounds their callers give.
/// </summary>
class TerminalDesktopExporter : TerminalExporter
{
	public TerminalDesktopExporter()
		: base(new NamespacesDesktop())
	{
	}

	protected override bool WritesTerminalBounds { get { return true; } }
}

}
