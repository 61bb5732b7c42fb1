using System;
namespace LEGO.WelraLor.Logger
{
	/// <summary>
	/// Represents an abstract log message
	/// with its text, level and logger
	/// </summary>	
	public interface ILogMessage
	{
		/// <summary>
		/// the logger that generated the message
		/// </summary>
		ILog Logger { get; }
		/// <summary>
		/// text of the message
		/// </summary>
		string Text { get; }
		/// <summary>
		/// level of the message
		/// </summary>
		LogLevel Level { get; }
		/// <summary>
		/// exception 
		/// </summary>
		Exception Exception { get; }
        /// <summary>
        /// These are read-only like the members above, so an appender's Print can read a message
        /// but not change it.
        /// </summary>
        DateTime TimeStamp { get; }
        int LineNumber { get; }
        string ClassName { get; }
        string SourceDescription { get; }
    }

}
