using System;

namespace LEGO.WelraLor.Logger
{
	/// <summary>
	/// A logger for one class. Messages below the root level of the
	/// <see cref="LogManager"/> are dropped; the rest go to every appender.
	/// </summary>
	public interface ILog
	{
		bool IsDebugEnabled { get; }

		void Debug(string message);
		void Info(string message);
		void Warn(string message);
		void Warn(string message, Exception exception);
		void Error(string message);
		void Error(string message, Exception exception);
	}
}
