using System.Xml;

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

	/// <summary>
	/// ConfiguredValue is omitted when value is null and a missing hotspot defaults to "0 0", as on
	/// the tablet. Bounds are written only when given.
	/// </summary>
	public override void CreateX3Terminal(XmlElement parentNode, string direction, string name, string datatype, string value, string hotspot=null, string bounds=null)
	{
		XmlElement tNode = ExporterUtil.AddChild(parentNode, "ConfigurableTerminal", NS.D_VIRT_NS);
		if (value != null)
			tNode.SetAttribute("ConfiguredValue", value);
		tNode.SetAttribute("DataType",  datatype);
		tNode.SetAttribute("Direction", direction);
		tNode.SetAttribute("Hotspot",   hotspot == null ? "0 0" : hotspot);
		tNode.SetAttribute("Id",        name);
		if (bounds != null)
			tNode.SetAttribute("Bounds", bounds);
		tNode.SetAttribute("Usage",     "Optional");
	}

	public override void CreatePFTerminal(XmlElement parentNode, string direction, string name, string datatype, string hotspot, string bounds=null)
	{
		XmlElement tNode = ExporterUtil.AddChild(parentNode, "Terminal", NS.D_VIRT_NS);
		tNode.SetAttribute("DataType",  datatype);
		tNode.SetAttribute("Direction", direction);
		tNode.SetAttribute("Hotspot",   hotspot);
		tNode.SetAttribute("Id",        name);
		if (bounds != null)
			tNode.SetAttribute("Bounds", bounds);
		tNode.SetAttribute("Usage",     "Optional");
	}
}

}
