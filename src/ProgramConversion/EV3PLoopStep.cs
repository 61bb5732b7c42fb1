/*
 * Builds the XML for a configurable while loop: the loop node, a loop-index node at its left edge,
 * a stop-condition node at its right edge, and the loop body laid out between them. Build computes
 * the loop's bounds from the stretchable dimensions and registers the loop as a wiring block. It
 * then calls the abstract hooks in a fixed order, so subclasses supply the format-specific nodes,
 * references and connectors. The stop-condition node takes its mode and parameters from a
 * temporary LoopStep built from the stored condition, and that mode's output parameters become
 * output terminals on the loop-index node. Finally the body scope is built with the index node as
 * its source and the stop condition as its sink.
 */
using System.Xml;
using MediaUtil = Utils.MediaUtil;
using EV3Programs.Representation;
using EV3Rep = EV3Programs.Representation;
using Persistence;

namespace ProgramConversion {
	public abstract class EV3PLoopStep : ExporterInternalStep {
	
		private readonly Condition until_cond;
		private readonly StretchableDimensions dims;
		private readonly EV3PConnectedScope bodyScope;
		
		protected readonly TerminalExporter terminalExporter;
		private readonly StepExporter stepExporter;
		protected readonly ControlFlowExporter controlFlowExporter;
		
		/// <summary>
		/// Namespace set of the target format; Build uses it for the namespace of the while-loop
		/// element.
		/// </summary>
		protected readonly Namespaces NS;
		
		
		//
		// Virtual members
		//
		
		protected abstract string AddIterationNode(EV3PProgram program, XmlElement loopElement);
		/// <summary>
		/// Like AddIterationNode, this returns the ID of the node it adds. Build later pairs that
		/// ID with the stop-condition node's ID in MakeConditionConnector.
		/// </summary>
		protected abstract string AddConditionNode(EV3PProgram program, XmlElement loopElement);

		protected abstract void MakeConditionConnector(string scID, string wlcID, XmlElement loopElement, EV3PProgram program);
		protected abstract void MakeIterationCountConnector(string liID, string wliID, XmlElement loopElement, EV3PProgram program);
		
		protected abstract void MakeIndexReference(XmlElement loopElement, string liID);
		protected abstract void MakeStopConditionReference(XmlElement loopElement, string scID);
		
		protected abstract void AddExtraWhileLoopNodeAttributes(XmlElement loopElement);

		protected abstract XmlElement AddLoopIndexNode (XmlElement loopElement);

		protected abstract XmlElement AddStopConditionNode (XmlElement loopElement);
		
		
		protected abstract Connector ProvideInputConnector(EV3PProgram program, XmlElement loopElement, string loopElementID, float y0);
		protected abstract Connector ProvideOutputConnector(EV3PProgram program, XmlElement loopElement, string loopElementID, float y0, float width);
		
		/// <summary>
		/// Added to the loop's caption height and subtracted from its top edge. With the default of
		/// 0, the top is exactly the y computed from the dimensions.
		/// </summary>
		protected virtual int VerticalOffset { get { return 0; } }
		/// <summary>
		/// Added both to the loop width and to the body's x offset, so the body shifts right by the
		/// same amount the loop grows.
		/// </summary>
		protected virtual int ExtraLoopWidth { get { return 0; } }
		
		
		//
		// Instane functions
		//
		
		protected EV3PLoopStep(Condition until_cond, StretchableDimensions dims, EV3PConnectedScope bodyScope, 
								TerminalExporter terminalExporter, StepExporter stepExporter, ControlFlowExporter controlFlowExporter, Namespaces NS) {
			this.until_cond = until_cond;
			this.dims = dims;
			this.bodyScope = bodyScope;
			
			this.terminalExporter = terminalExporter;
			this.stepExporter = stepExporter;
			this.controlFlowExporter = controlFlowExporter;
			
			this.NS = NS;
		}
		
		
		//
		// Overridden functions
		//

		public string LoopIndexLibName() {
			// The library target depends on the terminal exporter's runtime type: a desktop
			// exporter selects one extension and every other exporter selects the other. The
			// backslash escapes the dot, in the same way EscapeIdAttrValue escapes IDs.
			if (this.terminalExporter is TerminalDesktopExporter) { // Desktop mode
				return "LoopIndex\\.vix";
			} else { // Tablet mode
				return "LoopIndex\\.gvi";
			}
		}
		
		public override XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq, out float width, out Connector inConn, out Connector outConn, int xOffset = 0) {
			// Setup Bounds and Stuff
			float height_ext, height_int, y_cut_absolute;
			// Width and total height are halved, and the top y is absolute. For example, w=400,
			// htop=60, hbot=40 and y_seq=0 give width 200, height 50 and a top of 0-138-30 = -168.
			ExporterUtil.CalculateStretchableBounds(this.dims, y_seq, out width, out y_cut_absolute, out height_ext);
			height_int = height_ext + this.VerticalOffset; // This is the caption height of the while-node
			width = width + this.ExtraLoopWidth;

			// With the numbers above, y_loop is 168 and y_removeme is 20. The index,
			// stop-condition and body positions below are measured from these values.
			float y_loop = y_seq - y_cut_absolute; 
			float y_removeme = y_loop - 148.0f;
			
			// Setup Node
			XmlElement whileLoop = program.CreateElement("ConfigurableWhileLoop", this.NS.WhileLoopNamespace);
			// The element gets an Id via AssignID and a DiagramId via CreateID. Both calls advance
			// the same counter, so the two values always differ.
			string whileLoopID = program.AssignID(whileLoop);
			whileLoop.SetAttribute("DiagramId", program.CreateID());
			
			// SetBoundsRaw takes the top y directly. Its last argument is the wire height,
			// measured as the distance from the top down to whileLoopYBot.
			float whileLoopYTop = y_cut_absolute - this.VerticalOffset;
			float whileLoopYBot = y_removeme + 92.5f;
			wiringScope.AddBlock(ExporterUtil.SetBoundsRaw(whileLoop, x0, whileLoopYTop, width, height_int, whileLoopYBot - whileLoopYTop));
			
			// Extra attributes (e.g. wire hole)
			this.AddExtraWhileLoopNodeAttributes(whileLoop);
			
			// Add condition and iteration nodes
			string scID = this.AddConditionNode(program, whileLoop);
			string liID = this.AddIterationNode(program, whileLoop);
			
			// Build Iteration Counting / Loop Index Node
			XmlElement loopIndexNode = this.AddLoopIndexNode(whileLoop);
			string liDefID = program.AssignID(loopIndexNode);
			// The index node sits at x 0 inside the loop and is 40 wide and one normal block high.
			// Its wire height of 91 matches the y of its sequence terminals "0 91" and "40 91".
			WiringBlockInfo loop_index_block = ExporterUtil.SetBoundsRaw(loopIndexNode, 0, y_removeme, 40, 138, 91);
			loopIndexNode.SetAttribute("Target", this.LoopIndexLibName());
			this.terminalExporter.CreateX3InputTerminal (loopIndexNode, "LoopIterationCount", "Int32", "0");
			this.terminalExporter.CreateX3OutputTerminal (loopIndexNode, "Loop Index", "Single", null);
			this.terminalExporter.CreateSequenceInTerminal(loopIndexNode, "0 91", "SequenceIn", 0);
			this.terminalExporter.CreateSequenceOutTerminal(loopIndexNode, "40 91", "SequenceOut", 0);
			this.terminalExporter.CreateX3InterruptTerminal(loopIndexNode);
				
			// Build Stop Condition
			XmlElement stopConditionNode = this.AddStopConditionNode(whileLoop);
			string stopConditionID = program.AssignID(stopConditionNode);
			
			//  Build own holder
			Step my_icon = new LoopStep(null, this.until_cond, this.dims);
			float stepWidth;
			this.stepExporter.ExportStepModeAndParameters (my_icon, stopConditionNode, out stepWidth,xOffset);
			// Right-aligns the stop condition inside the loop, whose width already includes
			// ExtraLoopWidth; e.g. a 200-wide loop and a 110-wide step put it at x 90.
			float stopConditionX0 = width - stepWidth;

			WiringBlockInfo stop_condition_block = ExporterUtil.SetBoundsRaw(stopConditionNode, stopConditionX0, y_removeme, stepWidth, 138, 91);
			// copy the local mode definition outputs connectors of my icon to the loop Index node
			
			foreach (BlockDefs.IParameterDefinition out_p in my_icon.GetBlockModeDefinition().OutputParameters()) {
				this.terminalExporter.CreateX3OutputTerminal(loopIndexNode, out_p.XmlID(), out_p.ParameterType().VITypeName(), null);
			}
			this.terminalExporter.CreateSequenceInTerminal(stopConditionNode, "0 91", "SequenceIn", 0);
			this.terminalExporter.CreateSequenceOutTerminal(stopConditionNode, "110 91", "SequenceOut", 0);
			this.terminalExporter.CreateX3InterruptTerminal(stopConditionNode);
				
			// Interior Wires and soforth
			this.MakeIndexReference(whileLoop, liDefID);
			this.MakeStopConditionReference (whileLoop, stopConditionID);
			this.MakeConditionConnector(stopConditionID, scID, whileLoop, program);
			this.MakeIterationCountConnector(liDefID, liID, whileLoop, program);
			
			// The body goes inside the loop element, right of the index node (x 40 plus the extra
			// width) and one normal block height below y_removeme. Its first sequence is wired
			// from the index node's SequenceOut and its last into the stop condition's SequenceIn,
			// and both blocks' bounds are passed for routing.
			this.bodyScope.Build(whileLoop, 40.0f + this.ExtraLoopWidth, y_removeme + ExporterUtil.NI_NORMAL_BLOCK_HEIGHT,
										new SimpleConnector(liDefID, "SequenceOut"), loop_index_block, // source of internal body scope, my bounds
										new SimpleConnector(stopConditionID, "SequenceIn"), stop_condition_block ); // sink of internal body scope, bounds of outer node
			
			// Both outer connectors attach at the loop's wire height, and the output connector
			// also receives the loop width.
			inConn = this.ProvideInputConnector(program, whileLoop, whileLoopID, whileLoopYBot);
			outConn = this.ProvideOutputConnector(program, whileLoop, whileLoopID, whileLoopYBot, width);
				
			return new XmlElement[] { whileLoop };
		}
	}
}
