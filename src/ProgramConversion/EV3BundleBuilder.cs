using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using EV3Programs.Unparser;
using EV3Programs.Representation;
using LEGO.WelraLor.Logger;
using Persistence;

namespace ProgramConversion
{
/// <summary>
/// Builds the desktop project bundle in memory: the program as "&lt;programName&gt;.ev3p", its
/// sounds (.rsf) and images (.rgf), and the project files Project.lvprojx, ___ProjectTitle,
/// Activity.x3a and ActivityAssets.laz. OnBegin must be called before any Set or Add method, and
/// OnEnd closes the writer and returns the bytes.
/// </summary>
public class EV3BundleBuilder : BundleBuilder<byte[]>
{
	private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	/// <summary>
	/// Value of the template attributes that the builder fills in.
	/// </summary>
	public const string ATTRIBUTE_PLACEHOLDER = "_";
	/// <summary>
	/// Text in the title template that is replaced by the program name.
	/// </summary>
	public const string PROJECT_TITLE_PLACEHOLDER = "_PROJECT_TITLE_";

	private const string PROGRAM_SUFFIX = ".ev3p";
	private const string SOUND_SUFFIX = ".rsf";
	private const string IMAGE_SUFFIX = ".rgf";

	private readonly string programName;
	protected readonly ResourceReader resourceReader;
	private readonly NamespacesDesktop NS = new NamespacesDesktop();

	private ZipWriter zipWriter;
	private string programFileName;
	/// <summary>
	/// Zip entries of the sounds and images, in the order they were written.
	/// </summary>
	private List<string> mediaFileNames;

	public EV3BundleBuilder(string programName, ResourceReader resourceReader)
	{
		this.programName = programName;
		this.resourceReader = resourceReader;
	}

	public void OnBegin()
	{
		zipWriter = new ZipWriter();
		programFileName = null;
		mediaFileNames = new List<string>();
	}

	/// <summary>
	/// Writes the project, whose references name the program and every media file, then the title
	/// and the activity files, and closes the zip.
	/// </summary>
	public byte[] OnEnd()
	{
		string projectStr = BuildProject(Exporter.DesktopProjectTemplate(resourceReader));
		zipWriter.AddFile("Project.lvprojx", Encoding.UTF8.GetBytes(projectStr));

		string titleStr = Exporter.DesktopProjectTitle(resourceReader).Replace(PROJECT_TITLE_PLACEHOLDER, programName);
		zipWriter.AddFile("___ProjectTitle", Encoding.UTF8.GetBytes(titleStr));

		zipWriter.AddFile("Activity.x3a", Encoding.UTF8.GetBytes(Exporter.DesktopActivityX3a(resourceReader)));
		zipWriter.AddFile("ActivityAssets.laz", Exporter.DesktopActivityAssets());
		return zipWriter.Close();
	}

	/// <summary>
	/// Exports the program and writes the sounds and images it uses under the names the renaming
	/// handler gave them: recorded sounds with their RSF header, stock sounds and images as the
	/// app's resources hold them.
	/// </summary>
	public void SetProgram(ProgramSource programSource)
	{
		RenamingResourceHandler rrh;
		XmlDocument doc = Exporter.ExportDesktopProgram(programSource, resourceReader, out rrh);
		programFileName = programName + PROGRAM_SUFFIX;
		zipWriter.AddFile(programFileName, Encoding.UTF8.GetBytes(ExporterUtil.DocToString(doc)));

		foreach (KeyValuePair<string, byte[]> sound in rrh.ResourceDataDic)
			AddMediaFile(sound.Key + SOUND_SUFFIX, sound.Value);
		foreach (KeyValuePair<string, byte[]> image in rrh.StockImages)
			AddMediaFile(image.Key + IMAGE_SUFFIX, image.Value);
	}

	/// <summary>
	/// The desktop project keeps no view state, so the scroll position and zoom are not written.
	/// </summary>
	public void SetViewState(float x, float y, float scale)
	{
	}

	/// <summary>
	/// The name comes without its suffix. A sound that the program export already wrote under the
	/// same name is not written again.
	/// </summary>
	public void AddSound(string name, byte[] data)
	{
		AddMediaFile(name + SOUND_SUFFIX, data);
	}

	public void AddImage(string name, byte[] data)
	{
		AddMediaFile(name + IMAGE_SUFFIX, data);
	}

	private void AddMediaFile(string fileName, byte[] data)
	{
		if (mediaFileNames.Contains(fileName)) {
			logger.Debug("Media file '" + fileName + "' is already in the bundle");
			return;
		}
		zipWriter.AddFile(fileName, data);
		mediaFileNames.Add(fileName);
	}

	/// <summary>
	/// The template holds one SourceFileReference and one ExternalFileReference in the Project
	/// namespace, whose attributes StoragePath, RelativeStoragePath and Name are "_". The first
	/// names the program; the second is the pattern copied once for every media file and is then
	/// removed. Name values get dots, spaces and commas escaped, like IDs.
	/// </summary>
	private string BuildProject(string template)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(template);

		XmlElement programRef = FindSingle(doc, "SourceFileReference");
		FillReference(programRef, programFileName);

		XmlElement mediaRefPattern = FindSingle(doc, "ExternalFileReference");
		XmlNode mediaParent = mediaRefPattern.ParentNode;
		foreach (string fileName in mediaFileNames) {
			XmlElement mediaRef = (XmlElement)mediaRefPattern.CloneNode(true);
			FillReference(mediaRef, fileName);
			mediaParent.InsertBefore(mediaRef, mediaRefPattern);
		}
		mediaParent.RemoveChild(mediaRefPattern);

		return ExporterUtil.DocToString(doc);
	}

	private XmlElement FindSingle(XmlDocument doc, string localName)
	{
		XmlNodeList nodes = doc.GetElementsByTagName(localName, NS.D_PROJ_NS);
		if (nodes.Count != 1)
			throw new IOException("Project template needs exactly one " + localName + ", has " + nodes.Count);
		return (XmlElement)nodes[0];
	}

	private static void FillReference(XmlElement reference, string fileName)
	{
		FillAttribute(reference, "StoragePath", fileName);
		FillAttribute(reference, "RelativeStoragePath", fileName);
		FillAttribute(reference, "Name", ExporterUtil.EscapeIdAttrValue(fileName));
	}

	private static void FillAttribute(XmlElement element, string attributeName, string value)
	{
		if (element.GetAttribute(attributeName) == ATTRIBUTE_PLACEHOLDER)
			element.SetAttribute(attributeName, value);
	}
}

}
