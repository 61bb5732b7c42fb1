/*
 * Terminal exporter that uses the tablet namespace set and keeps the default of writing no
 * configurable-terminal bounds.
 */
namespace ProgramConversion
{
class TerminalTabletExporter : TerminalExporter
{
	public TerminalTabletExporter()
		: base(new NamespacesTablet())
	{
	}
}

}
