namespace LEGO.WelraLor.Logger
{
	/// <summary>
	/// Defines the interface of an abstract Log appender, which
	/// can append output to some output writer on given method calls.
	/// </summary>
	public interface ILogAppender
	{
		/// <summary>
		/// Getter of the current log level filter of this appender,
		/// which indicates which log messages to be ignore and which
		/// to present.
		/// </summary>
		LogLevel LevelFilter { get; set; }

		/// <summary>
		/// Print the log message specified or ignore it,
		/// depending on its level of the logger that
		/// generates it.
		/// </summary>
		void Print(ILogMessage message);
	}
}
