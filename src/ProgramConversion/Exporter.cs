/*
 * Entry points for exporting a program representation to XML and for reading project templates.
 * The two export methods create the tablet or desktop builder and run the program source through
 * it. The desktop variant also returns that builder's renaming resource handler, so the caller
 * gets the sound and image data the exported steps referred to. The template methods read fixed
 * file names under XMLTEMPLATES through the given reader.
 */
using System.Xml;

using Persistence;
using MediaUtil = Utils.MediaUtil;

namespace ProgramConversion {
	public static class Exporter {
		/// <summary>
		/// Folder for all templates; each path is built as this name, a slash and the file name.
		/// </summary>
		public static readonly string XMLTEMPLATES = "XML-templates";
		
		public static XmlDocument ExportProgram(EV3Programs.Representation.ProgramSource programSource, ResourceReader templateResourceReader) {
			EV3PProgramBuilder builder = new EV3PProgramBuilder(templateResourceReader);
			return programSource.RunThroughBuilder<EV3PConnectedScope, EV3PScope, EV3PSequence, 
				Step, MotorDur, Condition, EV3PMultiwayBranch, AnalogMeasurementSource, DiscreteMeasurementSource, XmlDocument>(builder);
		}
		
		public static XmlDocument ExportDesktopProgram(EV3Programs.Representation.ProgramSource programSource, ResourceReader templateResourceReader, out RenamingResourceHandler rrh) {
			EV3PDesktopProgramBuilder builder = new EV3PDesktopProgramBuilder(templateResourceReader);
			rrh = builder.renamingResourceHandler;
			return programSource.RunThroughBuilder<EV3PConnectedScope, EV3PScope, EV3PSequence, 
				Step, MotorDur, Condition, EV3PMultiwayBranch, AnalogMeasurementSource, DiscreteMeasurementSource, XmlDocument>(builder);
		}
		
		#region Tablet Projects
		public static string ProjectTemplate(ResourceReader templateResourceReader) {
			return templateResourceReader(XMLTEMPLATES + "/Project.lvproject.in");
		}

		public static string ViewStateTemplate(ResourceReader templateResourceReader) {
			return templateResourceReader(XMLTEMPLATES + "/Project.lvsuo.in");
		}
		#endregion
		
		#region Desktop Projects
		public static string DesktopProjectTemplate(ResourceReader templateResourceReader) {
			return templateResourceReader(XMLTEMPLATES + "/Project.lvprojx.in");
		}
		
		public static string DesktopProjectTitle(ResourceReader templateResourceReader) {
			return templateResourceReader(XMLTEMPLATES + "/___ProjectTitle.in");
		}
		
		public static string DesktopActivityX3a(ResourceReader templateResourceReader) {
			return templateResourceReader(XMLTEMPLATES + "/Activity.x3a.in");
		}

		/// <summary>
		/// Takes no reader, unlike the other template methods, and loads its file through the build
		/// configuration manager instead.
		/// </summary>
		public static byte[] DesktopActivityAssets() {
			// This resource is binary, so it is loaded as raw bytes.
			return BuildConfigurationManager.LoadRawBytesFromStreamingAssets(XMLTEMPLATES + "/ActivityAssets.laz.in");
		}
		#endregion
	}
}
