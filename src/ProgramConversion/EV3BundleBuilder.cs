using System.Collections.Generic;
using System.Text;
using System.Xml;
using EV3Programs.Unparser;
using EV3Programs.Representation;
using Persistence;

namespace ProgramConversion
{
/// <summary>
/// Builds the desktop project bundle in memory: the program as "&lt;programName&gt;.ev3p", the
/// sounds (.rsf) and images (.rgf) it uses, Project.lvprojx, ___ProjectTitle, Activity.x3a and
/// ActivityAssets.laz. OnBegin must be called before any Set or Add method, and OnEnd closes the
/// writer and returns the bytes.
/// </summary>
public class EV3BundleBuilder : BundleBuilder<byte[]>
{
	private readonly string programName;
	protected readonly ResourceReader resourceReader;

	private ZipWriter zipWriter;

	public EV3BundleBuilder(string programName, ResourceReader resourceReader)
	{
		this.programName = programName;
		this.resourceReader = resourceReader;
	}

	public void OnBegin()
	{
		zipWriter = new ZipWriter();
	}

	/// <summary>
	/// The project template holds a StoragePath="_" placeholder, which becomes the program's entry
	/// name; the other project files are written as their templates hold them.
	/// </summary>
	public byte[] OnEnd()
	{
		string projectStr = Exporter.DesktopProjectTemplate(resourceReader);
		projectStr = projectStr.Replace("StoragePath=\"_\"", "StoragePath=\"" + ProgramFileName() + "\"");
		zipWriter.AddFile("Project.lvprojx", Encoding.UTF8.GetBytes(projectStr));
		zipWriter.AddFile("___ProjectTitle", Encoding.UTF8.GetBytes(Exporter.DesktopProjectTitle(resourceReader)));
		zipWriter.AddFile("Activity.x3a", Encoding.UTF8.GetBytes(Exporter.DesktopActivityX3a(resourceReader)));
		zipWriter.AddFile("ActivityAssets.laz", Exporter.DesktopActivityAssets());
		return zipWriter.Close();
	}

	/// <summary>
	/// Writes the program and every sound and image it uses, under the names the export's renaming
	/// handler gave them.
	/// </summary>
	public void SetProgram(ProgramSource programSource)
	{
		RenamingResourceHandler rrh;
		XmlDocument doc = Exporter.ExportDesktopProgram(programSource, resourceReader, out rrh);
		zipWriter.AddFile(ProgramFileName(), Encoding.UTF8.GetBytes(ExporterUtil.DocToString(doc)));
		foreach (KeyValuePair<string, byte[]> sound in rrh.ResourceDataDic)
			zipWriter.AddFile(sound.Key + ".rsf", sound.Value);
		foreach (KeyValuePair<string, byte[]> image in rrh.StockImages)
			zipWriter.AddFile(image.Key + ".rgf", image.Value);
	}

	/// <summary>
	/// The desktop project has no view state file.
	/// </summary>
	public void SetViewState(float x, float y, float scale)
	{
	}

	/// <summary>
	/// SetProgram has already written every sound the program uses, under the renaming handler's
	/// names.
	/// </summary>
	public void AddSound(string name, byte[] data)
	{
	}

	/// <summary>
	/// Likewise for images.
	/// </summary>
	public void AddImage(string name, byte[] data)
	{
	}

	private string ProgramFileName()
	{
		return programName + ".ev3p";
	}
}

}
