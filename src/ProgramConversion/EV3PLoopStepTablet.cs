/*
 * Fills the base loop step's hooks for the tablet layout. It adds the iteration and stop-condition
 * nodes, links them to the built-in call nodes with hidden direct wires, and stores their IDs on
 * the loop element. Sequence entry and exit come from the control flow exporter.
 */
using UnityEngine;
using System.Xml;
using Persistence;
using EV3Programs.Representation;

using StretchableDimensions = EV3Programs.Representation.StretchableDimensions;

namespace ProgramConversion
{
/// <summary>
/// Tablet loop: iteration and stop-condition nodes use fixed bounds, and the internal wires are
/// hidden and direct. Its nodes go in the while loop's namespace, so the desktop export lays out
/// its loops with this class too.
/// </summary>
public class EV3PLoopStepTablet : EV3PLoopStep
{
	public EV3PLoopStepTablet(Condition until_cond, StretchableDimensions dims,
			EV3PConnectedScope bodyScope,
			TerminalExporter terminalExporter, StepExporter stepExporter,
			ControlFlowExporter controlFlowExporter, Namespaces NS)
		: base(until_cond, dims, bodyScope, terminalExporter, stepExporter, controlFlowExporter, NS)
	{
	}

	protected override string AddIterationNode(EV3PProgram program, XmlElement loopElement)
	{
		var liNode = ExporterUtil.AddChild(loopElement, "ConfigurableWhileLoopIteration", NS.WhileLoopNamespace);
		var liID = program.AssignID(liNode);
		// Fixed bounds; they do not depend on the loop's stretched size.
		liNode.SetAttribute("Bounds", "5 180 15 15");
		return liID;
	}

	protected override string AddConditionNode(EV3PProgram program, XmlElement loopElement)
	{
		var scNode = ExporterUtil.AddChild(loopElement, "ConfigurableWhileLoopCondition", NS.WhileLoopNamespace);
		var scID = program.AssignID(scNode);
		scNode.SetAttribute("Bounds", "80 189 15 15");
		return scID;
	}

	protected override void MakeConditionConnector(string scID, string wlcID, XmlElement loopElement, EV3PProgram program)
	{
		// The wire runs from the condition node's Result to the built-in call's Input; fresh
		// connectors make each call create a new wire element.
		var scConn = new SimpleConnector(scID, "Result");
		var wlcConn = new SimpleConnector(wlcID, "Input");
		var wire = Connector.Connect(scConn, wlcConn, loopElement, program);
		wire.MakeInvisible();
		wire.WireDirectly();
	}

	protected override void MakeIterationCountConnector(string liID, string wliID, XmlElement loopElement, EV3PProgram program)
	{
		// The direction here is reversed: the built-in call's Output feeds the iteration node's
		// LoopIterationCount terminal.
		Connector wliConn = new SimpleConnector(wliID, "Output");
		Connector liConn = new SimpleConnector(liID, "LoopIterationCount");
		Wire wire = Connector.Connect(wliConn, liConn, loopElement, program);
		wire.MakeInvisible();
		wire.WireDirectly();
	}

	protected override void MakeIndexReference(XmlElement loopElement, string liID)
	{
		// The loop element points at the iteration node by ID, and the stop condition is linked
		// the same way below.
		loopElement.SetAttribute("BuiltInMethodLoopIndex", liID);
	}

	protected override void MakeStopConditionReference(XmlElement loopElement, string scID)
	{
		loopElement.SetAttribute("BuiltInMethodStopCondition", scID);
	}

	/// <summary>
	/// The tablet layout adds no extra attributes.
	/// </summary>
	protected override void AddExtraWhileLoopNodeAttributes(
		XmlElement loopElement)
	{
	}

	protected override XmlElement AddLoopIndexNode(XmlElement loopElement)
	{
		return ExporterUtil.AddChild(loopElement, "BuiltInConfigurableMethodCallLoopIndex", NS.WhileLoopNamespace);
	}

	protected override XmlElement AddStopConditionNode(XmlElement loopElement)
	{
		return ExporterUtil.AddChild(loopElement, "BuiltInConfigurableMethodCallStopCondition", NS.WhileLoopNamespace);
	}

	protected override Connector ProvideInputConnector(EV3PProgram program, XmlElement loopElement,
		string loopElementID, float y0)
	{
		// Delegating lets a tablet exporter supply SequenceBorderNode connectors and lets a
		// subclass supply its own.
		return controlFlowExporter.CreateInputConnector(program, loopElement, loopElementID, y0);
	}

	protected override Connector ProvideOutputConnector(EV3PProgram program, XmlElement loopElement,
		string loopElementID, float y0, float width)
	{
		return controlFlowExporter.CreateOutputConnector(program, loopElement, loopElementID, y0, width);
	}
}

}
