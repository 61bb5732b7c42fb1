using System.Collections.Generic;
using EV3Programs.Compiler;

namespace Bluetooth
{
	/**
	 * Each of these methods simply replaces a callback with a protocol to send data, so you can put those
	 * calls anywhere before the block, and construct and send the message later.
	 */
	public interface IEV3CommServer
	{
		void StartEV3Server();

		bool IsConnected { get; }

		PBrick PBrick { get; }

		void Disconnect();

		void DisconnectHard();
		
		void Disconnect(string ev3Address);

		void SendData(byte[] buffer);

		/// <summary>
		/// reply defaults to false; pass true when a response is wanted.
		/// </summary>
		void SendDirectCommand(byte[] completionCommandByteCode, int lvSize, int gvSize, bool reply = false);

		int GetSeqNr();
		
		/// <summary>
		/// Takes a sequence number, as GetSeqNr returns, to match a reply to its request;
		/// RegisterReplyListener uses the same number.
		/// </summary>
		byte[] GetResponse(int valSeqNr);

		void DownloadFile(byte[] fileData, string filePath);

		void DownloadFile(byte[] fileData, string filePath, byte[] completionCommand, int lvSize, int gvSize);

		byte[] UploadFile(string filePath);

		List<IEV3FileListElement> ListFiles(string path);

		void CreateDir(string path, MessageReplyHandler handler);

		void DeleteFile(string path, MessageReplyHandler handler);

		/// <summary>
		/// The shorter overloads leave out the handler and start info; every overload returns an
		/// int.
		/// </summary>
		int StartProgram(string path, MessageReplyHandler handler, SingleStartInfo singleStartInfo, string startBlockID);
		int StartProgram(string path, MessageReplyHandler handler);
		int StartProgram(string path);
		int StartRestProgram(MessageReplyHandler handler, SingleStartInfo singleStartInfo, string startBlockID);
		int StopProgram(MessageReplyHandler handler);

		int StopProgram();


		void RegisterReplyListener(int seqNr, MessageReplyHandler handler);

		void RemoveReplyListener(int seqNr);
	}
}
