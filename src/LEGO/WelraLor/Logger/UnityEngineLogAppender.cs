/*
 * Forwards log messages to the Unity console. Messages below LevelFilter are dropped, and the
 * constructor sets the filter to Debug. Each remaining message becomes one tab-separated line of
 * class name, timestamp and text. Its level picks Debug.Log for Debug or Info, LogWarning for
 * Warn, and LogError for Error and above.
 */
using UnityEngine;

namespace LEGO.WelraLor.Logger
{
    /// <summary>
    /// Log appender to be used when writing log to the Unity Console.
    /// </summary>
    public class UnityEngineLogAppender : ILogAppender
    {
        public LogLevel LevelFilter { get; set; }

        public UnityEngineLogAppender()
        {
            LevelFilter = LogLevel.Debug;
        }

        public void Print(ILogMessage message)
        {
            if (message.Level < this.LevelFilter)
            {
                return;
            }

            string output = string.Format("[{0}]\t{1:d/M/yy HH:mm:ss.fff}\t{2}", message.ClassName, System.DateTime.Now, message.Text);
            if (message.Level == LogLevel.Debug || message.Level == LogLevel.Info)
            {
                Debug.Log(output);
            }
            else if (message.Level == LogLevel.Warn)
            {
                Debug.LogWarning(output);
            }
            else if (message.Level >= LogLevel.Error)
            {
                Debug.LogError(output);
            }

            // Any attached exception is logged as a separate console entry after the text line,
            // whatever the message level.
            if (message.Exception != null)
            {
                Debug.LogException(message.Exception);
            }
        }
    }
}
