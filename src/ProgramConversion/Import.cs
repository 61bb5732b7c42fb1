using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EV3Programs.Representation;

namespace ProgramConversion {
	// An importer from EV3P (.ev3 archive containing a project file, view settings and media files) into a representation program
	public class Import {
		/// <summary>
		/// These offsets are added to the saved scroll offsets before scaling, so the stored view
		/// maps to the camera position.
		/// </summary>
		public static float ImportCameraOffsetX = 512f;
		public static float ImportCameraOffsetY = 384f;

		// Imports the data files
		public static Bundle ImportDoc<Bundle>(Stream ev3mFile, BundleBuilder<Bundle> bundleBuilder) {
			bundleBuilder.OnBegin();

			// Read the project files from the archive
			ZipReader zipReader;
			ProjectInfo projectInfo;
			XElement programElement;
			ProgramViewState viewState;
			Bundle result;
			// Any failure is logged to the error stream and then rethrown. The caller still sees
			// the exception.
			try {
				zipReader = new ZipReader(ev3mFile);
				projectInfo = ReadProjectInfo(zipReader);
				programElement = ReadXmlFile(zipReader, projectInfo.programFileName);
				viewState = projectInfo.viewState;

				// Transfer the data into the bundle builder
				bundleBuilder.SetViewState(viewState.x, viewState.y, viewState.zoom);
				// This cast gives null unless the builder's bundle type is byte[]. The parser then
				// receives a null bundle builder.
				bundleBuilder.SetProgram(new EV3PProgramSource(programElement, bundleBuilder as BundleBuilder<byte[]>));
				TransferMediaFiles(zipReader, bundleBuilder);

				// Wrap up the builder and get the resulting program
				result = bundleBuilder.OnEnd();
			} catch (Exception e) {
				Console.Error.WriteLine("** Importer exception: " + e);
				Console.Error.WriteLine("** Trace: " + e.StackTrace);
				throw e;
			}

			return result;
		}

		private static void TransferMediaFiles<Bndl>(ZipReader zipReader, BundleBuilder<Bndl> builder) {
			// Each .rsf entry becomes a sound and each .rgf entry an image, named by its archive
			// path without the extension.
			foreach (string f in zipReader.FilenamesEndingWith(".rsf")) {
				string name = f.Substring(0, f.Length - ".rsf".Length);
				builder.AddSound(name, zipReader.ReadFile(f));
			}
			foreach (string f in zipReader.FilenamesEndingWith(".rgf")) {
				string name = f.Substring(0, f.Length - ".rgf".Length);
				builder.AddImage(name, zipReader.ReadFile(f));
			}
		}

		// Gets the .vi.xml file's name and the initial views state from the zip file
		private static ProjectInfo ReadProjectInfo(ZipReader zipReader) {
			XElement projectElt = ReadXmlFile(zipReader, "Project.lvproject");

			// Find the project's source file reference
			XElement sourceFileRef = projectElt.Descendants("{http://www.ni.com/PlatformFramework}SourceFileReference").Single();
			string programName = (string) sourceFileRef.Attribute("Name");
			string programFileName = (string) sourceFileRef.Attribute("StoragePath");

			// Find the project Target and Program Instance corresponding to the
			// .vi.xml program reference
			if (programFileName == null) {
				throw new IOException("Could not find program file name");
			}
			XElement target = sourceFileRef.Ancestors("{http://www.ni.com/PlatformFramework}Target").Single();
			string targetName = (string) target.Attribute("Name");

			// The view settings are matched by an ID of the form ":Project:<target>:<program>".
			ProgramViewState viewState = ReadProgramViewState(zipReader, ":Project:" + targetName + ":" + programName);

			return new ProjectInfo() {
				programFileName = programFileName,
				viewState = viewState
			};
		}

		// Gets the initial view state from the view state file corresponding to
		// the program from the zip file; see if it exists, else default
		private static ProgramViewState ReadProgramViewState(ZipReader zipReader, string programID) {
			// A missing view file, a missing entry, more than one entry, or a bad number all fall
			// back to the origin at zoom 1. The import does not fail.
			try {
				XElement viewState = ReadXmlFile(zipReader, "Project.lvsuo");
				XElement programView =
					viewState.Descendants("{http://www.ni.com/PlatformFramework}UserSettingsDefinition")
					.Where(e => (string) e.Attribute("Name") == programID)
					.Single();
				XElement scrollAndZoom =
					programView.Descendants("{http://www.ni.com/PlatformFramework}ScrollAndZoomEditor")
					.Single();

				float scrollX = (float) scrollAndZoom.Attribute("ScrollHorizontalOffset");
				float scrollY = (float) scrollAndZoom.Attribute("ScrollVerticalOffset");
				float zoom = (float) scrollAndZoom.Attribute("Zoom");

				// For example, with scroll offsets (100, 50) the stored view is x = (100+512)*2 =
				// 1224 and y = (50+384)*-2 = -868.
				return new ProgramViewState() {
					x = (scrollX + ImportCameraOffsetX) * ImportUtil.X_SCALE,
					y = (scrollY + ImportCameraOffsetY) * ImportUtil.Y_SCALE,
					zoom = zoom
				};

			} catch (Exception) {
				// If there is any error in reading, then ignore it and default
				return new ProgramViewState() {
					x = 0, y = 0, zoom = 1
				};
			}
		}

		// Reads an XML file from the zip archive
		private static XElement ReadXmlFile(ZipReader zipReader, string fileName) {
			return BytesToXml(zipReader.ReadFile(fileName));
		}

		private static XElement BytesToXml(byte[] data) {
			Stream stream = new MemoryStream(data);
			return XElement.Load(new StreamReader(stream));
		}

		private class EV3PProgramSource : ProgramSource {
			private readonly BundleBuilder<byte[]> bundleBuilder;
			private readonly XElement ev3pDoc;
			public EV3PProgramSource(XElement ev3pDoc, BundleBuilder<byte[]> bundleBuilder) {
				this.ev3pDoc = ev3pDoc;
				this.bundleBuilder = bundleBuilder;
			}

			public TProgram RunThroughBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>(ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder) where TSeq : class where TMotorDur : struct {
				EV3P_Parser<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> parser = new EV3P_Parser<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>(builder, bundleBuilder);
				return parser.Go(ev3pDoc);
			}
		}


		// The parser itself, which builds a representation program from the ev3p file using the supplied builder
		private class EV3P_Parser<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg>
			where Seq : class // need this for ?. syntax :(
			where Dur : struct { // the Nullable syntax is so much better considering the rest of the language
			private readonly ProgramBuilder<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg> builder;
			private readonly ScopeImporter<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg> scopeImporter;

			public EV3P_Parser(ProgramBuilder<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg> builder, BundleBuilder<byte[]> bundleBuilder) {
				this.builder = builder;
				this.scopeImporter = new ScopeImporter<CSc, Sc, Seq, Step, Dur, Cond, Branch, ASrc, DSrc, Prg>(builder, bundleBuilder);
			}

			// Parses the supplied LabView document in .ev3p format and builds a program
			// representation of it using the builder
			public Prg Go(XElement root) {
				// The root is checked before the builder starts, so a wrong file type never calls
				// OnBegin.
				VerifyRootName(root);

				builder.OnBegin();
				Sc rootScope = builder.GetRootScope();

				// all other elements are VIs whose block diagrams we compile into flattened sequences in the scope
				IEnumerable<XElement> vis = root.Elements("{http://www.ni.com/LabVIEW.VI}VirtualInstrument");
				foreach (XElement vi in vis) {
					DoVI(vi, rootScope);
				}

				return builder.OnEnd();
			}

			private void VerifyRootName(XElement root) {
				XName rootName = root.Name;
				if (rootName != (XName) "{http://www.ni.com/PlatformFramework}SourceFile")
					throw new IOException("Not an EV3P file (root element is '" + rootName + "')");
			}

			private void DoVI(XElement vi, Sc scope) {
				Console.WriteLine("VI #" + ((int?) vi.Attribute("Id")));

				var blockDiagrams = vi.Elements("{http://www.ni.com/LabVIEW.VI}BlockDiagram").Select(e => e);
				foreach (XElement bd in blockDiagrams) {
					DoBlockDiagram(bd, scope);
				}
			}

			private void DoBlockDiagram(XElement bd, Sc scope) {
				string id = (string) bd.Attribute("Id");
				Console.WriteLine("BD #" + id);

				// Each block diagram is imported into the same root scope. Several VIs therefore
				// add their contents side by side.
				scopeImporter.DoScopeContents(bd, scope, null, null);
			}
		}

		private struct ProjectInfo {
			public string programFileName;
			public ProgramViewState viewState;
		}

		private struct ProgramViewState {
			public float x, y;
			public float zoom;
		}
	}
}
