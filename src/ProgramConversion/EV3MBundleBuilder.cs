/*
 * Packs an exported program into a zip bundle in memory. OnBegin creates the writer and must come
 * before SetProgram, SetViewState, AddSound or AddImage. OnEnd adds the project file, lets
 * subclasses add resources, then closes the zip and returns its bytes.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Text;
using UnityEngine;
using TPAUnitySDK;
using EV3Programs.Unparser;
using EV3Programs.Representation;

namespace ProgramConversion
{
public class EV3MBundleBuilder : BundleBuilder<byte[]>
{
	private ZipWriter zipWriter;
	protected readonly ResourceReader resourceReader;

	public EV3MBundleBuilder(ResourceReader resourceReader)
	{
		this.resourceReader = resourceReader;
	}

	public void OnBegin()
	{
		zipWriter = new ZipWriter();
	}

	public byte[] OnEnd()
	{
		string projectStr = Exporter.ProjectTemplate(resourceReader);
		zipWriter.AddFile("Project.lvproject", Encoding.UTF8.GetBytes(projectStr));
		AddResources();
		// AddResources runs before Close, so subclass entries land in the returned archive.
		return zipWriter.Close();
	}

	public void SetProgram(ProgramSource programSource)
	{
		XmlDocument doc = Exporter.ExportProgram(programSource, resourceReader);
		zipWriter.AddFile("Program.ev3p", Encoding.UTF8.GetBytes(ExporterUtil.DocToString(doc)));
	}

	public void SetViewState(float x, float y, float scale)
	{
		// Converts the view position back through the import scale and camera offset.
		float camX = x/ImportUtil.X_SCALE - Import.ImportCameraOffsetX;
		float camY = y/ImportUtil.Y_SCALE - Import.ImportCameraOffsetY;
		string viewStateStr = Exporter.ViewStateTemplate(resourceReader);
		// The template holds "_" placeholders. Numbers are written in the invariant culture, which
		// the importer reads them with.
		viewStateStr = viewStateStr.Replace("ScrollHorizontalOffset=\"_\"", "ScrollHorizontalOffset=\"" + camX.ToString(CultureInfo.InvariantCulture) + "\"");
		viewStateStr = viewStateStr.Replace("ScrollVerticalOffset=\"_\"", "ScrollVerticalOffset=\"" + camY.ToString(CultureInfo.InvariantCulture) + "\"");
		viewStateStr = viewStateStr.Replace("Zoom=\"_\"", "Zoom=\"" + scale.ToString(CultureInfo.InvariantCulture) + "\"");
		zipWriter.AddFile("Project.lvsuo", Encoding.UTF8.GetBytes(viewStateStr));
	}

	public void AddSound(string name, byte[] data)
	{
		// The name comes without its suffix, which the entry needs for the importer to find it.
		zipWriter.AddFile(name + ".rsf", data);
	}

	public void AddImage(string name, byte[] data)
	{
		// Images get the .rgf suffix, as sounds get .rsf.
		zipWriter.AddFile(name + ".rgf", data);
	}

	protected virtual void AddResources()
	{
	}
}

}
