/*
 * Log appender that sends messages at or above LevelFilter to TPA.Log as one tab-separated line of
 * upper-case level, source and text. Braces are doubled first, and a FormatException from that
 * call is reported through Debug.LogWarning instead.
 */
using System;
using LEGO.WelraLor.Logger;
using UnityEngine;

public class TPALogAppender : ILogAppender
{
    public LogLevel LevelFilter { get; set; }

    public void Print(ILogMessage message)
    {
        if (message.Level < LevelFilter)
        {
            return;
        }

        var msg = MessageTextSafeForTPA(message.Level.ToString().ToUpper() + "\t" + message.SourceDescription + "\t" + message.Text);

        try
        {
            TPAUnitySDK.TPA.Log(msg);
        }
        catch (FormatException e)
        {
            Debug.LogWarning(string.Format("Format exception for message {0}: {1}", msg, e));
        }
    }

    private static string MessageTextSafeForTPA(string msg)
    {
        msg = msg.Replace("{", "{{");
        msg = msg.Replace("}", "}}");
        return msg;
    }
}
