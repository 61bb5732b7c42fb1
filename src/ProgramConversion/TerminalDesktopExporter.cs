using System;
using System.Globalization;
using System.Xml;

namespace ProgramConversion
{
/// <summary>
/// Terminal exporter bound to the desktop namespace set. Every terminal is a Terminal element in
/// the VirtualInstrument namespace that carries its Bounds; a configurable terminal wraps it in a
/// ConfigurableMethodTerminal, which holds the configured value.
/// </summary>
class TerminalDesktopExporter : TerminalExporter
{
	/// <summary>
	/// Sequence terminals share this datatype token with the tablet format.
	/// </summary>
	private const string SEQUENCE_DATATYPE = "@1649831762_0";
	/// <summary>
	/// Sequence terminals are square boxes of this size, centred on the height of their hotspot.
	/// Parameter terminals start right of the sequence-in box (StepExporter places them from 18).
	/// </summary>
	private const float SEQUENCE_TERMINAL_SIZE = 18f;
	private const string EMPTY_BOUNDS = "0 0 0 0";

	public TerminalDesktopExporter()
		: base(new NamespacesDesktop())
	{
	}

	/// <summary>
	/// ConfiguredValue is omitted when value is null, as on the tablet. A missing hotspot defaults
	/// to "0 0" and missing bounds to "0 0 0 0".
	/// </summary>
	public override void CreateX3Terminal(XmlElement parentNode, string direction, string name, string datatype, string value, string hotspot=null, string bounds=null)
	{
		XmlElement cNode = ExporterUtil.AddChild(parentNode, "ConfigurableMethodTerminal", NS.D_VIRT_NS);
		if (value != null)
			cNode.SetAttribute("ConfiguredValue", value);
		CreatePFTerminal(cNode, direction, name, datatype, hotspot == null ? "0 0" : hotspot, bounds);
	}

	/// <summary>
	/// The in box starts at the hotspot, moved right by xOffset.
	/// </summary>
	public override void CreateSequenceInTerminal(XmlElement parentNode, string hotspot, string id = "SequenceIn", int xOffset = 0)
	{
		CreatePFTerminal(parentNode, "Input", id, SEQUENCE_DATATYPE, hotspot, SequenceTerminalBounds(hotspot, 0f, xOffset));
	}

	/// <summary>
	/// The out box ends at the hotspot, moved right by xOffset: hotspot "110 91" gives
	/// "92 82 18 18".
	/// </summary>
	public override void CreateSequenceOutTerminal(XmlElement parentNode, string hotspot, string id = "SequenceOut", int xOffset = 0)
	{
		CreatePFTerminal(parentNode, "Output", id, SEQUENCE_DATATYPE, hotspot, SequenceTerminalBounds(hotspot, -SEQUENCE_TERMINAL_SIZE, xOffset));
	}

	public override void CreatePFTerminal(XmlElement parentNode, string direction, string name, string datatype, string hotspot, string bounds=null)
	{
		XmlElement tNode = ExporterUtil.AddChild(parentNode, "Terminal", NS.D_VIRT_NS);
		tNode.SetAttribute("DataType",  datatype);
		tNode.SetAttribute("Direction", direction);
		tNode.SetAttribute("Hotspot",   hotspot);
		tNode.SetAttribute("Id",        name);
		tNode.SetAttribute("Bounds",    bounds == null ? EMPTY_BOUNDS : bounds);
		tNode.SetAttribute("Usage",     "Optional");
	}

	/// <summary>
	/// Hotspots are "x y" in invariant culture, as the exporters write them.
	/// </summary>
	private static string SequenceTerminalBounds(string hotspot, float dx, int xOffset)
	{
		string[] xy = hotspot.Split(' ');
		float x = float.Parse(xy[0], NumberFormatInfo.InvariantInfo) + dx + xOffset;
		float y = float.Parse(xy[1], NumberFormatInfo.InvariantInfo) - 0.5f * SEQUENCE_TERMINAL_SIZE;
		return f2s(x) + " " + f2s(y) + " " + f2s(SEQUENCE_TERMINAL_SIZE) + " " + f2s(SEQUENCE_TERMINAL_SIZE);
	}

	private static string f2s(float v)
	{
		return Convert.ToString(v, NumberFormatInfo.InvariantInfo);
	}
}

}
