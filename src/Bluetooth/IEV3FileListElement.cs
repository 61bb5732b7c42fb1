/*
 * One entry from IEV3CommServer.ListFiles: name, folder and file flags, checksum, size.
 */
namespace Bluetooth
{
	public interface IEV3FileListElement
	{
		string Name { get; }

		bool IsFolder { get; }

		bool IsFile { get; }

		string MD5Checksum { get; }

		int Size { get; }

		string ToString();
	}
}
