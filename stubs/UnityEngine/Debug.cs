// Stand-in for UnityEngine.Debug (Unity engine): writes to the console and raises
// Application.logMessageReceived / logMessageReceivedThreaded. Safe to call from any thread.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_ConsoleLock = new object();

        /// <summary>
        /// Always true in this stub; in Unity it is true only in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, null, exception); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the console message to that
        /// object in the Editor.
        /// </summary>
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, null, exception); }

        private static void Write(LogType type, object message, Exception exception)
        {
            string text;
            string stackTrace;
            if (exception != null)
            {
                text = exception.GetType().Name + ": " + exception.Message;
                stackTrace = exception.StackTrace ?? string.Empty;
            }
            else
            {
                text = message != null ? message.ToString() : "Null";
                stackTrace = Environment.StackTrace;
            }

            lock (s_ConsoleLock)
            {
                if (type == LogType.Log)
                {
                    Console.Out.WriteLine(text);
                }
                else
                {
                    string prefix = type == LogType.Warning ? "Warning: " : (type == LogType.Exception ? "Exception: " : "Error: ");
                    Console.Error.WriteLine(prefix + (exception != null ? exception.ToString() : text));
                }
            }

            Application.RaiseLogMessage(text, stackTrace, type);
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
