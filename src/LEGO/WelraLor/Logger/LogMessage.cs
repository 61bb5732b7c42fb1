using System;

namespace LEGO.WelraLor.Logger
{
	/// <summary>
	/// A message as the appenders get it: level, text, exception, the class that logged it,
	/// where in that class it was logged and when.
	/// </summary>
	public class LogMessage : ILogMessage
	{
		public ILog Logger { get; private set; }
		public string Text { get; private set; }
		public LogLevel Level { get; private set; }
		public Exception Exception { get; private set; }
		public DateTime TimeStamp { get; private set; }
		public int LineNumber { get; private set; }
		public string ClassName { get; private set; }
		public string SourceDescription { get; private set; }

		public LogMessage(ILog logger, LogLevel level, string text, Exception exception,
			string className, string sourceDescription, int lineNumber)
		{
			Logger = logger;
			Level = level;
			Text = text;
			Exception = exception;
			ClassName = className;
			SourceDescription = sourceDescription;
			LineNumber = lineNumber;
			TimeStamp = DateTime.Now;
		}
	}
}
