using System;
using System.IO;

namespace LEGO.WelraLor.Logger
{
	/// <summary>
	/// Log appender to be used when writing log to a file.
	/// </summary>
	public class FileLogAppender : ILogAppender
	{
		public LogLevel LevelFilter { get; set; }

		public string FilePath { get; private set; }

		private StreamWriter logFile;

		public FileLogAppender()
		{
            FilePath = UnityEngine.Application.persistentDataPath + "/EV3Log.txt";
			// Append mode keeps earlier sessions' entries. The stream stays open for the
			// appender's lifetime and is closed by the finalizer.
			logFile = new StreamWriter(File.Open(FilePath, FileMode.Append));
		}

		~FileLogAppender()
		{
			logFile.Flush();
			logFile.Close();
		}

		public void Print(ILogMessage message)
		{
			// LevelFilter is never set here, so it starts at the enum's default value.
			if (message.Level < this.LevelFilter)
			{
				return;
			}

			// The text already ends in \n and WriteLine adds a line terminator, so entries end up
			// separated by an empty line. The date is day-first.
			string output =  string.Format ("[{0}]\t{1:d/M/yy HH:mm:ss.fff}\t{2}\n", message.ClassName, DateTime.Now, message.Text);
			logFile.WriteLine (output);
			logFile.Flush ();
		}
	}
}
