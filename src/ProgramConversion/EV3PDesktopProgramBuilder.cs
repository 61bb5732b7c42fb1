/*
 * Builds a desktop-format program XML document by acting as the builder for a program
 * representation. OnBegin must run first: it loads the desktop template and creates the program
 * and root scope that every later scope refers to. The Add... calls then fill scopes and
 * sequences, and OnEnd builds the root scope into the template's block diagram and returns the
 * document. Regular steps are converted by the step exporter, while loops and switches go to the
 * control-flow exporter, and both share one terminal exporter. Sound and image steps also register
 * their bytes with the renaming resource handler, which callers can read after export.
 */
using UnityEngine;
using System.Xml;
using Managers;
using EV3Programs.Common;
using EV3Programs.Representation;
using EV3Rep = EV3Programs.Representation;
using Persistence;
using Utils;


namespace ProgramConversion {
	internal class EV3PDesktopProgramBuilder : AbstractEV3PProgramBuilder {
		/// <summary>
		/// Delegate that returns a template's text for a path under the templates folder; paths
		/// here are built as the folder name, a slash and the file name.
		/// </summary>
		private readonly ResourceReader templateResourceReader;
		
		// Exporters
		private readonly TerminalDesktopExporter terminalExporter;
		private readonly ControlFlowDesktopExporter controlFlowExporter;
		private readonly StepDesktopExporter stepExporter;
		
		private EV3PProgram program;
		private EV3PScope rootScope;

		/// <summary>
		/// Public so the desktop export entry point can hand it back to its caller; it receives the
		/// sound and image data that the exported steps refer to.
		/// </summary>
		public readonly RenamingResourceHandler renamingResourceHandler;

		public EV3PDesktopProgramBuilder(ResourceReader templateResourceReader) {
			this.templateResourceReader = templateResourceReader;
			
			// Init Exporters
			this.terminalExporter = new TerminalDesktopExporter();
			// The step and control-flow exporters get the same terminal exporter instance, so
			// every terminal of the program is created through one object.
			this.stepExporter = new StepDesktopExporter(this.terminalExporter);
			this.controlFlowExporter = new ControlFlowDesktopExporter(this.terminalExporter, this.stepExporter);
			this.renamingResourceHandler = new RenamingResourceHandler(checkStock:false);
		}
		
		public override void OnBegin() {
			// Replaces any earlier program and root scope, so scopes created before a second
			// OnBegin still point at the old document.
			this.program = new EV3PDesktopProgram(this.LoadXmlTemplate("Desktop.ev3p.in"));
			this.rootScope = new EV3PScope(this.program);
		}

		private XmlDocument LoadXmlTemplate(string fileName) {
			string xmlString = this.templateResourceReader(Exporter.XMLTEMPLATES + "/" + fileName);
			
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(xmlString);
		
			return xmlDoc;
		}

		public override XmlDocument OnEnd() {
			// Offsets of 0 place the root content at the diagram origin, and a null action means
			// nothing extra runs between building the inhabitants and routing the wires.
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
		
		public override NonNull<EV3PSequence> AddSequence(EV3PScope scope, int x0, int y0, string id, EV3PSequence predecessor) {
			float x, y;
			// Converts editor coordinates to document space: x is halved and y is halved with its
			// sign flipped, e.g. (100, 40) becomes (50, -20).
			ExporterUtil.ConvertCoordinates(x0, y0, out x, out y);

			var seq = new EV3PSequence(predecessor, x, y);
			scope.AddSequence(seq);
			
			return new NonNull<EV3PSequence>(seq);
		}

		public override void AddComment(EV3PScope scope, int jx0, int jy0, int jw, int jh, CommentColor color, string comment, string id) {
			float x0,y0,w,h;
			ExporterUtil.ConvertBounds(jx0, jy0, jw, jh, out x0, out y0, out w, out h);
			
			// The color's numeric value indexes COMMENT_COLOR_NAMES, so it must be 0, 1 or 2, in
			// the same order as that array.
			scope.Add(new EV3PComment(x0, y0, w, h, ExporterUtil.COMMENT_COLOR_NAMES[(int) color], comment));
		}

		public override void AddStepToSequence(EV3PSequence seq, Step step, string step_id) {
			ExporterInternalStep internal_step;
			// Steps already built by an exporter, such as loops and switches, are added as they
			// are; any other step is first converted by the step exporter.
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

		public override Step AddMultiWayBranchStep(DiscreteMeasurementSource src, out EV3PMultiwayBranch branch, StretchableDimensions dims) {
			return this.controlFlowExporter.ExportMultiwaySwitch(src, out branch, dims);
		}
		
		public override void AddMultiWayCase(EV3PMultiwayBranch branch, BranchCase<EV3PConnectedScope> caseToAdd) {
			branch.AddCase(caseToAdd);
		}
		
		public override void CloseMultiWayBranch(EV3PMultiwayBranch branch, int default_case, int selected_case) {
			branch.CloseBranch(default_case, selected_case);
		}
		
		public override Step AddPlaySoundFileStep (string fileName, SoundType soundType, float volume, SoundPlayMode playMode) {
			byte[] data;
			// Custom sounds carry their own sample data, which MediaUtil.AddRSFHeader processes by
			// ref and may replace. Other sounds are read from the application's resource manager
			// by file name.
			if(soundType is CustomSound) {
				data =(soundType as CustomSound).SoundData;
				MediaUtil.AddRSFHeader(ref data);
			} else {
				data = AppManager.Instance.EV3ResourcesManager.ResourceBytes(fileName, AssetType.Sound);
			}
			
			
			// The handler picks the file name the step will reference from the original name and
			// the data. The step is then built as a stock sound under that name, so the base
			// builder never sees the custom sound's data.
			string newFileName = renamingResourceHandler.DetermineSoundFileName(fileName, data);
			return base.AddPlaySoundFileStep (newFileName, new StockSound(), volume, playMode);
		}
		
		public override Step AddDrawImageStep (string fileName, float x, float y, bool clear, bool reverse) {
			// Image data is always read from the resource manager and registered with the handler,
			// but unlike sounds the step keeps its original file name.
			byte[] data = AppManager.Instance.EV3ResourcesManager.ResourceBytes(fileName, AssetType.Image);
			this.renamingResourceHandler.AddImage(fileName, data);
			
			return base.AddDrawImageStep (fileName, x, y, clear, reverse);
		}
	}
}
