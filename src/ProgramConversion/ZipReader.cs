/*
 * Reads entries out of a zip stream with SharpZipLib. ReadFile finds an entry by exact,
 * case-sensitive name and throws IOException if it is missing. FilenamesEndingWith lists matching
 * names lazily.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace ProgramConversion
{

public class ZipReader : IDisposable
{
	private readonly ZipFile zipFile;

	public ZipReader(Stream inputStream)
	{
		zipFile = new ZipFile(inputStream);
	}

	/// <summary>
	/// Explicit implementation: callers reach Close only through IDisposable, for example with a
	/// using statement.
	/// </summary>
	void IDisposable.Dispose()
	{
		zipFile.Close();
	}

	public byte[] ReadFile(string filename)
	{
		int zipEntryIndex = zipFile.FindEntry(filename, false);
		if(zipEntryIndex < 0)
			throw new IOException("zip entry not found: '" + filename + "'");
		var zipEntry = zipFile[zipEntryIndex];
		// The buffer is sized from the entry's recorded Size, and ReadFully fills it.
		byte[] fileData = new byte[zipEntry.Size];
		using(Stream ins = zipFile.GetInputStream(zipEntry))
			StreamUtils.ReadFully(ins, fileData);
		return fileData;
	}

	public IEnumerable<string> FilenamesEndingWith(string suffix)
	{
		foreach(ZipEntry entry in zipFile) {
			string fileName = entry.Name;
			if(fileName.EndsWith(suffix))
				yield return fileName;
		}
	}
}

}
