/*
 * Builds a tablet-format program XML document, using the tablet template, program class and
 * exporters. OnBegin must run before any other call, because it creates the program that new
 * scopes refer to. OnEnd builds the root scope into the template's block diagram and returns the
 * document. Loops and switches come ready-built from the control-flow exporter, other steps pass
 * through the step exporter, and custom sounds keep their own data.
 */
using System.Xml;
using EV3Programs.Representation;
using EV3Rep = EV3Programs.Representation;
using Persistence;

namespace ProgramConversion {
	/// <summary>
	/// Fixes the generic builder's type arguments to this exporter's scope, sequence, branch and
	/// result types, and serves as the base of both builders.
	/// </summary>
	internal abstract class AbstractEV3PProgramBuilder : LowlevelUnityModelProgramBuilder<EV3PConnectedScope, EV3PScope, EV3PSequence, EV3PMultiwayBranch, XmlDocument> {
		protected AbstractEV3PProgramBuilder() {}
	}

	internal class EV3PProgramBuilder : AbstractEV3PProgramBuilder {
		private readonly TerminalTabletExporter terminalExporter;
		private readonly StepTabletExporter stepExporter;
		/// <summary>
		/// Declared with the base type but set to a tablet control-flow exporter that shares the
		/// terminal and step exporters above.
		/// </summary>
		private readonly ControlFlowExporter controlFlowExporter;
		private readonly ResourceReader templateResourceReader;

		private EV3PProgram program;
		private EV3PScope rootScope;

		public EV3PProgramBuilder(ResourceReader templateResourceReader) {
			this.templateResourceReader = templateResourceReader;
			
			this.terminalExporter = new TerminalTabletExporter();
			this.stepExporter = new StepTabletExporter(this.terminalExporter);
			this.controlFlowExporter = new ControlFlowTabletExporter(this.terminalExporter, this.stepExporter);
		}
		
		public override void OnBegin() {
			// Loads a fresh template on each call, replacing any earlier program and root scope.
			this.program = new EV3PTabletProgram(this.LoadXmlTemplate("Program.ev3p.in"));
			this.rootScope = new EV3PScope(this.program);
		}
		
		private XmlDocument LoadXmlTemplate(string fileName) {
			string xmlString = this.templateResourceReader(Exporter.XMLTEMPLATES + "/" + fileName);
			
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(xmlString);
			
			return xmlDoc;

		}
		
		public override XmlDocument OnEnd() {
			this.rootScope.Build(this.program.BlockDiagramNode(), 0f, 0f, null);
			return this.program.GetXML();
		}
		
		public override EV3PScope GetRootScope() {
			return this.rootScope;
		}

		public override EV3PScope CreateScope() {
			return new EV3PScope(this.program);
		}
		
		public override EV3PConnectedScope CreateConnectedScope(EV3PScope scope, EV3PSequence entry, EV3PSequence exit) {
			return new EV3PConnectedScope(scope, entry, exit);
		}
		
		public override EV3Programs.Representation.NonNull<EV3PSequence> AddSequence(EV3PScope scope, int x0, int y0, string id, EV3PSequence predecessor) {
		
			float x, y;
			// Halves x, and halves y while flipping its sign, e.g. (100, 40) becomes (50, -20).
			ExporterUtil.ConvertCoordinates(x0, y0, out x, out y);
		
			var seq = new EV3PSequence(predecessor, x, y);
			scope.AddSequence(seq);
			
			return new EV3Programs.Representation.NonNull<EV3PSequence>(seq);
		}
		
		public override void AddComment(EV3PScope scope, int jx0, int jy0, int jw, int jh, CommentColor color, string comment, string id) {
			float x0,y0,w,h;
			ExporterUtil.ConvertBounds(jx0, jy0, jw, jh, out x0, out y0, out w, out h);
			
			// The color's numeric value indexes COMMENT_COLOR_NAMES, so it must lie in 0..2.
			scope.Add(new EV3PComment(x0, y0, w, h, ExporterUtil.COMMENT_COLOR_NAMES[(int) color], comment));
		}

		public override void AddStepToSequence(EV3PSequence seq, Step step, string step_id) {
			ExporterInternalStep internal_step;
			// Ready-built steps such as loops and switches are added as they are; all others are
			// converted first.
			if(step is ExporterInternalStep)
				internal_step = (ExporterInternalStep) step;
			else
				internal_step = this.stepExporter.ExportRegularStep(step);
			
			seq.AddStep(internal_step);
		}
		
		public override Step AddLoopStep(Condition until_cond, EV3PConnectedScope bodyScope, StretchableDimensions dims) {
			return this.controlFlowExporter.ExportLoop(until_cond, dims, bodyScope);
		}

		public override Step AddIfThenBranchStep(Condition cond, EV3PConnectedScope thenScope, EV3PConnectedScope elseScope, BranchCase<EV3PConnectedScope>[] extra_cases, int selected_case, StretchableDimensions dims) {
			return this.controlFlowExporter.ExportIfThenSwitch(cond, thenScope, elseScope, extra_cases, selected_case, dims);
		}
		
		public override Step AddMultiWayBranchStep(DiscreteMeasurementSource src, out EV3PMultiwayBranch branch, EV3Programs.Representation.StretchableDimensions dims) {
			return this.controlFlowExporter.ExportMultiwaySwitch(src, out branch, dims);
		}
		
		public override void AddMultiWayCase(EV3PMultiwayBranch branch, BranchCase<EV3PConnectedScope> caseToAdd) {
			branch.AddCase(caseToAdd);
		}
		
		public override void CloseMultiWayBranch(EV3PMultiwayBranch branch, int default_case, int selected_case) {
			branch.CloseBranch(default_case, selected_case);
		}
		
		public override Step AddPlaySoundFileStep (string fileName, EV3Programs.Representation.SoundType soundType, float volume, EV3Programs.Representation.SoundPlayMode playMode) {
			// Only custom sounds are handled here: the base step is created and then passed with
			// the sound's data to the step exporter. Stock sounds return the base step as is.
			if(soundType is EV3Programs.Representation.CustomSound) { 
				var step = base.AddPlaySoundFileStep(fileName, soundType, volume, playMode);
				return this.stepExporter.ExportPlaySoundFileStep(step, fileName, (soundType as EV3Programs.Representation.CustomSound).SoundData);
			}
			return base.AddPlaySoundFileStep(fileName, soundType, volume, playMode);
		}
	}
}
