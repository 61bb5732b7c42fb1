using System;
using System.Globalization;
using System.Xml;
using Persistence;
using EV3Programs.Representation;

using StretchableDimensions = EV3Programs.Representation.StretchableDimensions;

namespace ProgramConversion
{
/// <summary>
/// Desktop loop: the loop carries a caption band above its body and a wider left frame; its
/// built-in index and stop-condition calls sit in BuiltInMethod holders named by their call type,
/// and the iteration and condition nodes are placed from the loop's own bounds. The internal wires
/// are hidden and direct, as on the tablet.
/// </summary>
public class EV3PLoopStepDesktop : EV3PLoopStep
{
	/// <summary>
	/// Height of the caption band above the body, which shows the loop's name; the same height as a
	/// switch's case tab.
	/// </summary>
	private const int CAPTION_HEIGHT = (int)ControlFlowExporter.CommonBranchStep.TAB_HEIGHT;
	/// <summary>
	/// Extra room at the left of the body, the same 23 units that a sequence hands every block as
	/// its xOffset (see EV3PSequence.Build).
	/// </summary>
	private const int LEFT_FRAME_WIDTH = 23;
	/// <summary>
	/// Name a loop interrupt would use to address the loop. The app has no interrupt block, so
	/// every loop keeps the first name.
	/// </summary>
	private const string INTERRUPT_NAME = "01";
	/// <summary>
	/// Size of the iteration and condition nodes, and their inset from the loop's bottom corners.
	/// </summary>
	private const float NODE_SIZE = 15f;
	private const float NODE_INSET = 5f;

	public EV3PLoopStepDesktop(Condition until_cond, StretchableDimensions dims,
			EV3PConnectedScope bodyScope,
			TerminalExporter terminalExporter, StepExporter stepExporter,
			ControlFlowExporter controlFlowExporter, Namespaces NS)
		: base(until_cond, dims, bodyScope, terminalExporter, stepExporter, controlFlowExporter, NS)
	{
	}

	protected override int VerticalOffset { get { return CAPTION_HEIGHT; } }
	protected override int ExtraLoopWidth { get { return LEFT_FRAME_WIDTH; } }

	/// <summary>
	/// The iteration node sits in the bottom left corner of the loop.
	/// </summary>
	protected override string AddIterationNode(EV3PProgram program, XmlElement loopElement)
	{
		var liNode = ExporterUtil.AddChild(loopElement, "ConfigurableWhileLoopIteration", NS.D_VIRT_NS);
		var liID = program.AssignID(liNode);
		float w, h;
		LoopSize(loopElement, out w, out h);
		liNode.SetAttribute("Bounds", f2s(NODE_INSET) + " " + f2s(h - NODE_SIZE - NODE_INSET) + " " + f2s(NODE_SIZE) + " " + f2s(NODE_SIZE));
		return liID;
	}

	/// <summary>
	/// The condition node sits in the bottom right corner of the loop.
	/// </summary>
	protected override string AddConditionNode(EV3PProgram program, XmlElement loopElement)
	{
		var scNode = ExporterUtil.AddChild(loopElement, "ConfigurableWhileLoopCondition", NS.D_VIRT_NS);
		var scID = program.AssignID(scNode);
		float w, h;
		LoopSize(loopElement, out w, out h);
		scNode.SetAttribute("Bounds", f2s(w - NODE_SIZE - NODE_INSET) + " " + f2s(h - NODE_SIZE - NODE_INSET) + " " + f2s(NODE_SIZE) + " " + f2s(NODE_SIZE));
		return scID;
	}

	protected override void MakeConditionConnector(string scID, string wlcID, XmlElement loopElement, EV3PProgram program)
	{
		var scConn = new SimpleConnector(scID, "Result");
		var wlcConn = new SimpleConnector(wlcID, "Input");
		var wire = Connector.Connect(scConn, wlcConn, loopElement, program);
		wire.MakeInvisible();
		wire.WireDirectly();
	}

	protected override void MakeIterationCountConnector(string liID, string wliID, XmlElement loopElement, EV3PProgram program)
	{
		Connector wliConn = new SimpleConnector(wliID, "Output");
		Connector liConn = new SimpleConnector(liID, "LoopIterationCount");
		Wire wire = Connector.Connect(wliConn, liConn, loopElement, program);
		wire.MakeInvisible();
		wire.WireDirectly();
	}

	/// <summary>
	/// The index call is found through the CallType of its holder, so the loop element needs no
	/// ID reference to it.
	/// </summary>
	protected override void MakeIndexReference(XmlElement loopElement, string liID)
	{
	}

	/// <summary>
	/// Likewise for the stop-condition call.
	/// </summary>
	protected override void MakeStopConditionReference(XmlElement loopElement, string scID)
	{
	}

	protected override void AddExtraWhileLoopNodeAttributes(XmlElement loopElement)
	{
		loopElement.SetAttribute("InterruptName", INTERRUPT_NAME);
	}

	protected override XmlElement AddLoopIndexNode(XmlElement loopElement)
	{
		return AddBuiltInMethod(loopElement, "LoopIndex");
	}

	protected override XmlElement AddStopConditionNode(XmlElement loopElement)
	{
		return AddBuiltInMethod(loopElement, "StopCondition");
	}

	/// <summary>
	/// Sequence borders come from the control-flow exporter so loops and branches share the same
	/// geometry.
	/// </summary>
	protected override Connector ProvideInputConnector(EV3PProgram program, XmlElement loopElement,
		string loopElementID, float y0)
	{
		return controlFlowExporter.CreateInputConnector(program, loopElement, loopElementID, y0);
	}

	protected override Connector ProvideOutputConnector(EV3PProgram program, XmlElement loopElement,
		string loopElementID, float y0, float width)
	{
		return controlFlowExporter.CreateOutputConnector(program, loopElement, loopElementID, y0, width);
	}

	/// <summary>
	/// Adds a BuiltInMethod holder of the given call type and returns the method call inside it,
	/// which receives the ID, bounds, target and terminals.
	/// </summary>
	private XmlElement AddBuiltInMethod(XmlElement loopElement, string callType)
	{
		XmlElement holder = ExporterUtil.AddChild(loopElement, "ConfigurableWhileLoop.BuiltInMethod", NS.D_VIRT_NS);
		holder.SetAttribute("CallType", callType);
		return ExporterUtil.AddChild(holder, "ConfigurableMethodCall", NS.D_VIRT_NS);
	}

	/// <summary>
	/// Width and height from the loop's Bounds "x y w h", which Build sets before it adds the
	/// nodes.
	/// </summary>
	private static void LoopSize(XmlElement loopElement, out float w, out float h)
	{
		string[] bounds = loopElement.GetAttribute("Bounds").Split(' ');
		w = float.Parse(bounds[2], NumberFormatInfo.InvariantInfo);
		h = float.Parse(bounds[3], NumberFormatInfo.InvariantInfo);
	}

	private static string f2s(float v)
	{
		return Convert.ToString(v, NumberFormatInfo.InvariantInfo);
	}
}

}
