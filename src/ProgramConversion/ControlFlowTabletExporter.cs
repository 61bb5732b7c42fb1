/*
 * Lays out control flow for the tablet format. Loops are handed to EV3PLoopStepTablet. If/then and
 * multiway switches become nested step classes whose Build and BuildCaseTab forward to this
 * exporter. BuildBranchStep pairs a case structure with a method call that holds the mode and
 * parameters, and cross-links them by ID. It also joins them with a hidden direct wire from the
 * call's test-expression terminal to the selector. Sequence flow enters through the call's
 * SequenceIn and leaves through a SequenceBorderNode on the structure's right edge.
 */
using UnityEngine;
using System.Xml;
using Persistence;
using EV3Programs.Representation;

namespace ProgramConversion
{
class ControlFlowTabletExporter : ControlFlowExporter
{
	public ControlFlowTabletExporter(TerminalTabletExporter terminalExporter, StepTabletExporter stepExporter)
		: this(terminalExporter, stepExporter, new NamespacesTablet())
	{
	}

	/// <summary>
	/// The desktop exporter lays out the same elements in its own namespace set.
	/// </summary>
	protected ControlFlowTabletExporter(TerminalExporter terminalExporter, StepExporter stepExporter, Namespaces NS)
		: base(terminalExporter, stepExporter, NS)
	{
	}

	public override ExporterInternalStep ExportLoop(
		Condition until_cond,
		StretchableDimensions dims,
		EV3PConnectedScope bodyScope)
	{
		// Passing NS keeps a subclass's namespace set for the loop's nodes, and passing this makes
		// the loop's connectors come from CreateInputConnector and CreateOutputConnector below.
		return new EV3PLoopStepTablet(until_cond, dims, bodyScope, terminalExporter, stepExporter, this, NS);
	}

	public override ExporterInternalStep ExportIfThenSwitch(
		Condition cond,
		EV3PConnectedScope thenScope,
		EV3PConnectedScope elseScope,
		BranchCase<EV3PConnectedScope>[] extra_cases,
		int selected_case,
		StretchableDimensions dims)
	{
		return new EV3PIfThenBranchStepTablet(cond, thenScope, elseScope, extra_cases, selected_case, dims, terminalExporter, stepExporter, this);
	}

	/// <summary>
	/// The cast in both overrides needs controlFlowExporter to be a ControlFlowTabletExporter or
	/// subclass; this exporter passes itself, and any other exporter would make the cast null.
	/// </summary>
	internal class EV3PIfThenBranchStepTablet : EV3PIfThenBranchStep
	{
		public EV3PIfThenBranchStepTablet(
				Condition cond,
				EV3PConnectedScope thenScope,
				EV3PConnectedScope elseScope,
				BranchCase<EV3PConnectedScope>[] extra_cases,
				int selected_case,
				StretchableDimensions dims,
				TerminalExporter terminalExporter,
				StepExporter stepExporter,
				ControlFlowExporter controlFlowExporter)
			: base(cond, thenScope, elseScope, extra_cases, selected_case, dims, terminalExporter, stepExporter, controlFlowExporter)
		{
		}

		public override XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq,
			out float width, out Connector inConn, out Connector outConn, int xOffset = 23)
		{
			return (controlFlowExporter as ControlFlowTabletExporter).BuildBranchStep(
				this, program, wiringScope, x0, y_seq, out width, out inConn, out outConn, xOffset);
		}

		protected override string BuildCaseTab(EV3PConnectedScope scope, string pattern, XmlElement parent, Connector _selectorConn,
			IWiringScope wiringScope, float x_offset, float y_offset, float width, float height)
		{
			return (controlFlowExporter as ControlFlowTabletExporter).BuildCaseTab(
				scope, pattern, parent, _selectorConn, wiringScope, x_offset, y_offset, width, height);
		}
	}

	internal class EV3PMultiwayBranchStepTablet : EV3PMultiwayBranchStep
	{
		public EV3PMultiwayBranchStepTablet(DiscreteMeasurementSource selector,
			StretchableDimensions dims,
			TerminalExporter terminalExporter, StepExporter stepExporter,
			ControlFlowExporter controlFlowExporter)
			: base(selector, dims, terminalExporter, stepExporter, controlFlowExporter)
		{
		}

		public override XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq,
			out float width, out Connector inConn, out Connector outConn, int xOffset = 23)
		{
			return (controlFlowExporter as ControlFlowTabletExporter).BuildBranchStep(
				this, program, wiringScope, x0, y_seq, out width, out inConn, out outConn, xOffset);
		}
		protected override string BuildCaseTab(EV3PConnectedScope scope, string pattern, XmlElement parent, Connector _selectorConn,
			IWiringScope wiringScope, float x_offset, float y_offset, float width, float height)
		{
			return (controlFlowExporter as ControlFlowTabletExporter).BuildCaseTab(
				scope, pattern, parent, _selectorConn, wiringScope, x_offset, y_offset, width, height);
		}
	}

	/// <summary>
	/// Emits a case structure paired with a method call that carries the mode and parameters. The
	/// paired call's parameter terminals are moved right by xOffset.
	/// Returns the structure, the call and the hidden selector wire, in that order.
	/// </summary>
	public XmlElement[] BuildBranchStep(ControlFlowExporter.CommonBranchStep commBranchStep,
		EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq, out float width,
		out Connector inConn, out Connector outConn, int xOffset)
	{
		float height_subtractant, stepY, height;
		ExporterUtil.CalculateStretchableBounds(commBranchStep.dims, y_seq, out width, out stepY, out height_subtractant);
		float case_y0 = y_seq - stepY;

		// Initial position of the switching structure.
		float structure_y0 = case_y0 - 148;
		XmlElement s_node = program.CreateElement("ConfigurableCaseStructure", NS.BlockNamespace);
		string structureID = program.AssignID(s_node);
		XmlElement pcmc_node = program.CreateElement("PairedConfigurableMethodCall", NS.BlockNamespace);
		string pcmcID = program.AssignID(pcmc_node);

		// A null selector datatype leaves the DataType attribute off.
		string dt = commBranchStep.SelectorDatatype();
		if (dt != null) {
			s_node.SetAttribute("DataType", dt);
		}

		// Adds 30 to the stretch height for the tab band above the cases; x_offsets widens the
		// paired call block.
		height = height_subtractant + 30;
		float x_offsets = 50;

		// Config row top: half a normal block height plus 53.5 below structure_y0.
		float pcmc_cfg_y0 = structure_y0 + 0.5f*ExporterUtil.NI_NORMAL_BLOCK_HEIGHT + 53.5f;
		float pcmc_cfg_h = 23;
		Step st = commBranchStep.StepForModeAndParameters();
		float calcBlockWidth;
		stepExporter.ExportStepModeAndParameters(st, pcmc_node, out calcBlockWidth, xOffset);
		// The structure starts where the call block ends, pulled back by the 23-unit config height
		// so the two blocks overlap, and ends at width. calcBlockWidth is only known after
		// ExportStepModeAndParameters has run, so that call must come first.
		float pcmc_w = width - calcBlockWidth + pcmc_cfg_h;
		// Example: width 300 and calcBlockWidth 120 give pcmc_w 203 and an x of x0 + 97; the last
		// argument is the config row's offset from the structure's top at stepY - 30.
		wiringScope.AddBlock(ExporterUtil.SetBoundsRaw(s_node, x0 + calcBlockWidth - pcmc_cfg_h, stepY - 30, pcmc_w, height, pcmc_cfg_y0 - (stepY - 30)));

		// The call block sits at x0 with normal height, bottom at y_seq, and is 50 wider than its
		// computed width.
		wiringScope.AddBlock(ExporterUtil.SetBoundsRaw(pcmc_node, x0, y_seq - ExporterUtil.NI_NORMAL_BLOCK_HEIGHT,
			calcBlockWidth + x_offsets, ExporterUtil.NI_NORMAL_BLOCK_HEIGHT, 91));

		string testExpressionTerm, unusedTerm;
		// Only the test-expression terminal name is used, as the source end of the selector wire.
		CreateConditionTerminals(pcmc_node, st, out testExpressionTerm, out unusedTerm);

		SubConnector selectorConn = commBranchStep.CreateSelector(s_node, structureID, program, height - 9);
		// A fresh SimpleConnector means the wire cache never gives this wire back, so each branch
		// step gets its own hidden selector wire.
		Wire wire = Connector.CreateWire(new SimpleConnector(pcmcID, testExpressionTerm), selectorConn, program).MakeInvisible();
		wire.WireDirectly();

		s_node.SetAttribute("PairedConfigurableMethodCall", pcmcID);
		pcmc_node.SetAttribute("PairedStructure", structureID);

		// The exit node is docked at the structure's right edge, on the config row.
		Connector outConnector = CreateOutputConnector(program, s_node, structureID, pcmc_cfg_y0, pcmc_w);

		inConn = new SimpleConnector(pcmcID, "SequenceIn");
		outConn = outConnector;

		float scope_x0 = 25;
		float scope_y0 = structure_y0 + ExporterUtil.NI_NORMAL_BLOCK_HEIGHT + 44.5f;

		// Tabs are built after the selector exists because each tab appends its case ID to
		// selectorConn.
		commBranchStep.BuildCaseTabs(s_node, selectorConn, wiringScope, scope_x0, scope_y0, width, height);
		s_node.SetAttribute("UserSelectorBounds", "0 0 0 0");
		return new XmlElement[] { s_node, pcmc_node, wire.WireElement };
	}

	public override Connector CreateInputConnector(EV3PProgram program, XmlElement parentNode, string parentID, float y0)
	{
		// The node is 6 by 17, docked left at y0; its returned SubConnector writes reverse
		// pointers into this node's Terminals attribute.
		XmlElement sbuNode = ExporterUtil.AddChild(parentNode, "SequenceBorderNode", NS.BlockNamespace);
		string scopeID = program.AssignID(sbuNode);
		sbuNode.SetAttribute("Direction", "Input");
		sbuNode.SetAttribute("Docking", "Left");
		sbuNode.SetAttribute("Bounds", "0 " + f2s(y0) + " 6 17");
		return new SubConnector(parentID, scopeID, sbuNode);
	}

	public override Connector CreateOutputConnector(EV3PProgram program, XmlElement parentNode, string parentID, float y0, float w)
	{
		XmlElement soutNode = ExporterUtil.AddChild(parentNode, "SequenceBorderNode", NS.BlockNamespace);
		string soutID = program.AssignID(soutNode);
		soutNode.SetAttribute("Direction", "Output");
		soutNode.SetAttribute("Docking", "Right");
		// Right docking puts the node at w - 6, so w 203 gives x 197.
		soutNode.SetAttribute("Bounds", f2s(w-6) + " " + f2s(y0) + " 6 17");
		return new SubConnector(parentID, soutID, soutNode);
	}

	private string BuildCaseTab(EV3PConnectedScope scope, string pattern, XmlElement parent, Connector selectorConn, IWiringScope wiringScope, float x_offset, float y_offset, float width, float height)
	{
		EV3PProgram program = scope.Scope.Program;
		XmlElement caseNode = ExporterUtil.AddChild(parent, "ConfigurableCaseStructure.Case", NS.BlockNamespace);
		string caseID = program.AssignID(caseNode);

		// Example: width 300 gives a case width of 139; the case sits at x_offset - 21, y 34, with
		// height - 8.
		float totalW = width - 161;
		caseNode.SetAttribute("Pattern", pattern);
		caseNode.SetAttribute("Bounds", f2s(x_offset - 21) + " " + 
			f2s(34) + " " +
			f2s(totalW) + " " +
			f2s(height-8));

		Connector.ConnectToElement(selectorConn, caseID);

		float scope_y0 = y_offset - 94;
		WiringBlockInfo sbuInfo, soutInfo;
		Connector inConnector = CreateScopeEntryConnector(program, caseNode, scope_y0, out sbuInfo);

		Connector outCxn = CreateScopeExitConnector(program, caseNode, totalW, scope_y0, out soutInfo);

		// The body is placed 6 left of x_offset and 38.5 above y_offset, between the entry and
		// exit connectors made just above.
		scope.Build(caseNode, x_offset - 6, y_offset - 38.5f, inConnector, sbuInfo, outCxn, soutInfo);
		return caseID;
	}


	public override ExporterInternalStep ExportMultiwaySwitch(DiscreteMeasurementSource src,
		out EV3PMultiwayBranch branch, StretchableDimensions dims)
	{
		// The same object is both returned and handed out as branch, so cases the caller adds go
		// into the step that gets built.
		var step = new EV3PMultiwayBranchStepTablet(src, dims, terminalExporter, stepExporter, this);
		branch = step;
		return step;
	}
}

}
