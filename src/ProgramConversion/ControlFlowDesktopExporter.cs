using System.Xml;
using Persistence;
using EV3Programs.Representation;

namespace ProgramConversion
{
/// <summary>
/// Desktop variant of the control-flow exporter: if/then switches and multiway switches are built
/// with the desktop branch classes, loops with the loop step the tablet uses, and every element they
/// write, selectors and sequence nodes included, goes in the VirtualInstrument namespace.
/// </summary>
class ControlFlowDesktopExporter : ControlFlowExporter
{
	public ControlFlowDesktopExporter(TerminalDesktopExporter terminalExporter, StepDesktopExporter stepExporter)
		: base(terminalExporter, stepExporter, new NamespacesDesktop())
	{
	}

	public override ExporterInternalStep ExportLoop(
		Condition until_cond,
		StretchableDimensions dims,
		EV3PConnectedScope bodyScope)
	{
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
		return new EV3PIfThenBranchStepDesktop(cond, thenScope, elseScope, extra_cases, selected_case, dims, terminalExporter, stepExporter, this);
	}

	public override ExporterInternalStep ExportMultiwaySwitch(DiscreteMeasurementSource src,
		out EV3PMultiwayBranch branch, StretchableDimensions dims)
	{
		var step = new EV3PMultiwayBranchStepDesktop(src, dims, terminalExporter, stepExporter, this);
		branch = step;
		return step;
	}

	internal class EV3PIfThenBranchStepDesktop : EV3PIfThenBranchStep
	{
		public EV3PIfThenBranchStepDesktop(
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
			// Layout is shared with the multiway step, so both desktop branch classes delegate to
			// the owning exporter.
			return ((ControlFlowDesktopExporter) controlFlowExporter).BuildBranchStep(
				this, program, wiringScope, x0, y_seq, out width, out inConn, out outConn, xOffset);
		}

		protected override string BuildCaseTab(EV3PConnectedScope scope, string pattern, XmlElement parent, Connector _selectorConn,
			IWiringScope wiringScope, float x_offset, float y_offset, float width, float height)
		{
			return ((ControlFlowDesktopExporter) controlFlowExporter).BuildCaseTab(
				scope, pattern, parent, _selectorConn, wiringScope, x_offset, y_offset, width, height);
		}
	}

	internal class EV3PMultiwayBranchStepDesktop : EV3PMultiwayBranchStep
	{
		public EV3PMultiwayBranchStepDesktop(DiscreteMeasurementSource selector,
			StretchableDimensions dims,
			TerminalExporter terminalExporter, StepExporter stepExporter,
			ControlFlowExporter controlFlowExporter)
			: base(selector, dims, terminalExporter, stepExporter, controlFlowExporter)
		{
		}

		public override XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq,
			out float width, out Connector inConn, out Connector outConn, int xOffset = 23)
		{
			return ((ControlFlowDesktopExporter) controlFlowExporter).BuildBranchStep(
				this, program, wiringScope, x0, y_seq, out width, out inConn, out outConn, xOffset);
		}

		protected override string BuildCaseTab(EV3PConnectedScope scope, string pattern, XmlElement parent, Connector _selectorConn,
			IWiringScope wiringScope, float x_offset, float y_offset, float width, float height)
		{
			return ((ControlFlowDesktopExporter) controlFlowExporter).BuildCaseTab(
				scope, pattern, parent, _selectorConn, wiringScope, x_offset, y_offset, width, height);
		}
	}

	/// <summary>
	/// Emits a case structure paired with a method call that carries the mode and parameters, laid
	/// out as on the tablet. The paired call's parameter terminals are moved right by xOffset.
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
		XmlElement s_node = program.CreateElement("ConfigurableCaseStructure", NS.D_VIRT_NS);
		string structureID = program.AssignID(s_node);
		XmlElement pcmc_node = program.CreateElement("PairedConfigurableMethodCall", NS.D_VIRT_NS);
		string pcmcID = program.AssignID(pcmc_node);

		string dt = commBranchStep.SelectorDatatype();
		if (dt != null) {
			s_node.SetAttribute("DataType", dt);
		}

		// The tab band on top of the cases; x_offsets widens the paired call block.
		height = height_subtractant + CommonBranchStep.TAB_HEIGHT;
		float x_offsets = 50;

		float pcmc_cfg_y0 = structure_y0 + 0.5f*ExporterUtil.NI_NORMAL_BLOCK_HEIGHT + 53.5f;
		float pcmc_cfg_h = 23;
		Step st = commBranchStep.StepForModeAndParameters();
		float calcBlockWidth;
		stepExporter.ExportStepModeAndParameters(st, pcmc_node, out calcBlockWidth, xOffset);
		// calcBlockWidth is only known after ExportStepModeAndParameters has run. The structure
		// ends at width.
		float pcmc_w = width - calcBlockWidth + pcmc_cfg_h;
		float structureTop = stepY - CommonBranchStep.TAB_HEIGHT;
		wiringScope.AddBlock(ExporterUtil.SetBoundsRaw(s_node, x0 + calcBlockWidth - pcmc_cfg_h, structureTop, pcmc_w, height, pcmc_cfg_y0 - structureTop));

		wiringScope.AddBlock(ExporterUtil.SetBoundsRaw(pcmc_node, x0, y_seq - ExporterUtil.NI_NORMAL_BLOCK_HEIGHT,
			calcBlockWidth + x_offsets, ExporterUtil.NI_NORMAL_BLOCK_HEIGHT, 91));

		string testExpressionTerm, unusedTerm;
		CreateConditionTerminals(pcmc_node, st, out testExpressionTerm, out unusedTerm);

		SubConnector selectorConn = CreateSelector(s_node, structureID, program, height - CommonBranchStep.SELECTOR_DISTANCE_FROM_BOTTOM);
		// The test-expression output feeds the selector directly through a wire that is not drawn.
		Wire wire = Connector.CreateWire(new SimpleConnector(pcmcID, testExpressionTerm), selectorConn, program).MakeInvisible();
		wire.WireDirectly();

		// The structure and the call point at each other's IDs.
		s_node.SetAttribute("PairedConfigurableMethodCall", pcmcID);
		pcmc_node.SetAttribute("PairedStructure", structureID);

		Connector outConnector = CreateOutputConnector(program, s_node, structureID, pcmc_cfg_y0, pcmc_w);

		inConn = new SimpleConnector(pcmcID, "SequenceIn");
		outConn = outConnector;

		float scope_x0 = 25;
		float scope_y0 = structure_y0 + ExporterUtil.NI_NORMAL_BLOCK_HEIGHT + 44.5f;

		commBranchStep.BuildCaseTabs(s_node, selectorConn, wiringScope, scope_x0, scope_y0, width, height);
		s_node.SetAttribute("UserSelectorBounds", "0 0 0 0");
		return new XmlElement[] { s_node, pcmc_node, wire.WireElement };
	}

	/// <summary>
	/// The selector docks at the bottom of the structure, ypos from its top; x, width and height
	/// are fixed at 5, 15 and 13. Its Terminals attribute collects the selector wire and the case
	/// IDs.
	/// </summary>
	private SubConnector CreateSelector(XmlElement parent, string parentID, EV3PProgram program, float ypos)
	{
		XmlElement el = ExporterUtil.AddChild(parent, "CaseStructure.Selector", NS.D_VIRT_NS);
		string elID = program.AssignID(el);

		el.SetAttribute("Bounds", "5 " + f2s(ypos) + " 15 13");
		el.SetAttribute("Docking", "Bottom");

		return new SubConnector(parentID, elID, el, null);
	}

	/// <summary>
	/// Input sequence border: 6x17, docked on the left edge at y0.
	/// </summary>
	public override Connector CreateInputConnector(EV3PProgram program, XmlElement parentNode, string parentID, float y0)
	{
		XmlElement sbuNode = ExporterUtil.AddChild(parentNode, "SequenceBorderNode", NS.D_VIRT_NS);
		string scopeID = program.AssignID(sbuNode);
		sbuNode.SetAttribute("Direction", "Input");
		sbuNode.SetAttribute("Docking", "Left");
		sbuNode.SetAttribute("Bounds", "0 " + f2s(y0) + " 6 17");
		return new SubConnector(parentID, scopeID, sbuNode);
	}

	/// <summary>
	/// Output sequence border: 6x17, docked on the right edge so that it ends at w.
	/// </summary>
	public override Connector CreateOutputConnector(EV3PProgram program, XmlElement parentNode, string parentID, float y0, float w)
	{
		XmlElement soutNode = ExporterUtil.AddChild(parentNode, "SequenceBorderNode", NS.D_VIRT_NS);
		string soutID = program.AssignID(soutNode);
		soutNode.SetAttribute("Direction", "Output");
		soutNode.SetAttribute("Docking", "Right");
		soutNode.SetAttribute("Bounds", f2s(w-6) + " " + f2s(y0) + " 6 17");
		return new SubConnector(parentID, soutID, soutNode);
	}

	/// <summary>
	/// Sequence entry node of a case, at x 13, 6 wide and 17 high, as on the tablet.
	/// </summary>
	protected override Connector CreateScopeEntryConnector(EV3PProgram program, XmlElement parentNode, float h, out WiringBlockInfo blockInfo)
	{
		XmlElement el = ExporterUtil.AddChild(parentNode, "SequenceNode", NS.D_VIRT_NS);
		string elID = program.AssignID(el);

		terminalExporter.CreateSequenceOutTerminal(el, "6 8.5", "Output", 0);

		blockInfo = ExporterUtil.SetBoundsRaw(el, 13f, h, 6f, 17f, 8.5f);

		return new SimpleConnector(elID, "Output");
	}

	/// <summary>
	/// Sequence exit node of a case, at w - 18.
	/// </summary>
	protected override Connector CreateScopeExitConnector(EV3PProgram program, XmlElement parentNode, float w, float h, out WiringBlockInfo blockInfo)
	{
		XmlElement el = ExporterUtil.AddChild(parentNode, "SequenceNode", NS.D_VIRT_NS);
		string elID = program.AssignID(el);

		terminalExporter.CreateSequenceInTerminal(el, "0 8.5", "Input", 0);

		blockInfo = ExporterUtil.SetBoundsRaw(el, w - 18f, h, 6f, 17f, 8.5f);

		return new SimpleConnector(elID, "Input");
	}

	private string BuildCaseTab(EV3PConnectedScope scope, string pattern, XmlElement parent, Connector selectorConn, IWiringScope wiringScope, float x_offset, float y_offset, float width, float height)
	{
		EV3PProgram program = scope.Scope.Program;
		XmlElement caseNode = ExporterUtil.AddChild(parent, "ConfigurableCaseStructure.Case", NS.D_VIRT_NS);
		string caseID = program.AssignID(caseNode);

		// Each case is 161 units narrower than the structure and starts at x 34, leaving room for
		// the structure's frame.
		float totalW = width - 161;
		caseNode.SetAttribute("Pattern", pattern);
		caseNode.SetAttribute("Bounds", f2s(x_offset - 21) + " " +
			f2s(34) + " " +
			f2s(totalW) + " " +
			f2s(height-8));

		// The selector terminal records the case ID as a reverse pointer; no wire element is
		// created.
		Connector.ConnectToElement(selectorConn, caseID);

		float scope_y0 = y_offset - 94;
		WiringBlockInfo sbuInfo, soutInfo;
		Connector inConnector = CreateScopeEntryConnector(program, caseNode, scope_y0, out sbuInfo);

		Connector outCxn = CreateScopeExitConnector(program, caseNode, totalW, scope_y0, out soutInfo);

		scope.Build(caseNode, x_offset - 6, y_offset - 38.5f, inConnector, sbuInfo, outCxn, soutInfo);
		return caseID;
	}
}

}
