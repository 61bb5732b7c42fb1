/*
 * Writes terminal elements for exported blocks: configurable terminals in the block namespace and
 * sequence terminals in the terminal namespace. Subclasses choose namespaces through the
 * constructor and can turn on configurable-terminal bounds.
 */
using System;
using System.Xml;

namespace ProgramConversion
{

public abstract class TerminalExporter
{
	protected readonly Namespaces NS;

	public TerminalExporter(Namespaces namespaces)
	{
		this.NS = namespaces;
	}

	public void CreateX3InputTerminal(XmlElement parentNode, string name, string datatype, string value, string hotspot=null, string bounds=null)
	{
		CreateX3Terminal(parentNode, "Input", name, datatype, value, hotspot, bounds);
	}

	public void CreateX3OutputTerminal(XmlElement parentNode, string name, string datatype, string hotspot=null)
	{
		CreateX3Terminal(parentNode, "Output", name, datatype, null, hotspot);
	}

	public void CreateX3InterruptTerminal(XmlElement parentNode)
	{
		// The interrupt terminal is an Int32 input with no configured value.
		CreateX3InputTerminal(parentNode, "InterruptsToListenFor_16B03592_CD76_4D58_8DC3_E3C3091E327A", "Int32", null);
	}

	/// <summary>
	/// Whether configurable terminals carry the bounds their callers give.
	/// </summary>
	protected virtual bool WritesTerminalBounds { get { return false; } }

	public virtual void CreateX3Terminal(XmlElement parentNode, string direction, string name, string datatype, string value, string hotspot=null, string bounds=null)
	{
		XmlElement tNode = ExporterUtil.AddChild(parentNode, "ConfigurableTerminal", NS.BlockNamespace);
		// A null value leaves ConfiguredValue off rather than writing it empty.
		if (value != null)
			tNode.SetAttribute("ConfiguredValue", value);
		tNode.SetAttribute("DataType",  datatype);
		tNode.SetAttribute("Direction", direction);
		// A missing hotspot defaults to "0 0". Bounds are written only where the format keeps
		// them.
		tNode.SetAttribute("Hotspot",   hotspot == null ? "0 0" : hotspot);
		tNode.SetAttribute("Id",        name);
		// With the default false, bounds given by callers are dropped.
		if (bounds != null && WritesTerminalBounds)
			tNode.SetAttribute("Bounds", bounds);
		tNode.SetAttribute("Usage",     "Optional");
	}

	public virtual void CreateSequenceInTerminal(XmlElement parentNode, string hotspot, string id = "SequenceIn", int xOffset = 0)
	{
		// Sequence terminals share one datatype and differ only in direction and id.
		CreatePFTerminal(parentNode, "Input", id, "@1649831762_0", hotspot);
	}

	public virtual void CreateSequenceOutTerminal(XmlElement parentNode, string hotspot, string id = "SequenceOut", int xOffset = 0)
	{
		CreatePFTerminal(parentNode, "Output", id, "@1649831762_0", hotspot);
	}

	public virtual void CreatePFTerminal(XmlElement parentNode, string direction, string name, string datatype, string hotspot, string bounds=null)
	{
		XmlElement tNode = ExporterUtil.AddChild(parentNode, "Terminal", NS.TerminalNamespace);
		tNode.SetAttribute("DataType",  datatype);
		tNode.SetAttribute("Direction", direction);
		tNode.SetAttribute("Hotspot",   hotspot);
		tNode.SetAttribute("Id",        name);
		// PF terminals write bounds whenever they are given, unlike configurable terminals.
		if (bounds != null)
			tNode.SetAttribute("Bounds", bounds);
		tNode.SetAttribute("Usage",     "Optional");
	}
}

}
