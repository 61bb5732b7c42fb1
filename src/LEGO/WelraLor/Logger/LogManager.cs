using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace LEGO.WelraLor.Logger
{
	/// <summary>
	/// Hands out one logger per class and passes their messages to the appenders. A message
	/// below <see cref="RootLevel"/> is dropped; each appender filters the rest by its own
	/// LevelFilter. Loggers may be called from any thread.
	/// </summary>
	public static class LogManager
	{
		private static readonly object sync = new object();
		private static readonly Dictionary<Type, ILog> loggers = new Dictionary<Type, ILog>();
		private static readonly List<ILogAppender> appenders = new List<ILogAppender>();
		private static LogLevel rootLevel = LogLevel.Debug;

		public static LogLevel RootLevel
		{
			get { lock (sync) { return rootLevel; } }
			set { lock (sync) { rootLevel = value; } }
		}

		public static ILog GetLogger(Type type)
		{
			lock (sync)
			{
				ILog logger;
				if (!loggers.TryGetValue(type, out logger))
				{
					logger = new ClassLogger(type);
					loggers.Add(type, logger);
				}
				return logger;
			}
		}

		public static void AddAppender(ILogAppender appender)
		{
			lock (sync)
			{
				appenders.Add(appender);
			}
		}

		private static void Write(ClassLogger logger, LogLevel level, string text, Exception exception)
		{
			if (level < RootLevel)
			{
				return;
			}

			// The caller's frame: Write is called from Log, which is called from Debug, Info, Warn or Error.
			StackFrame frame = new StackFrame(3, true);
			var method = frame.GetMethod();
			int line = frame.GetFileLineNumber();
			string source = (method != null ? method.DeclaringType.Name + "." + method.Name : logger.ClassName) + ":" + line;
			var message = new LogMessage(logger, level, text, exception, logger.ClassName, source, line);

			ILogAppender[] targets;
			lock (sync)
			{
				targets = appenders.ToArray();
			}
			foreach (ILogAppender appender in targets)
			{
				lock (appender)
				{
					appender.Print(message);
				}
			}
		}

		private class ClassLogger : ILog
		{
			public readonly string ClassName;

			public ClassLogger(Type type)
			{
				ClassName = type.Name;
			}

			public bool IsDebugEnabled
			{
				get { return RootLevel <= LogLevel.Debug; }
			}

			public void Debug(string message) { Log(LogLevel.Debug, message, null); }
			public void Info(string message) { Log(LogLevel.Info, message, null); }
			public void Warn(string message) { Log(LogLevel.Warn, message, null); }
			public void Warn(string message, Exception exception) { Log(LogLevel.Warn, message, exception); }
			public void Error(string message) { Log(LogLevel.Error, message, null); }
			public void Error(string message, Exception exception) { Log(LogLevel.Error, message, exception); }

			private void Log(LogLevel level, string message, Exception exception)
			{
				Write(this, level, message, exception);
			}
		}
	}
}
