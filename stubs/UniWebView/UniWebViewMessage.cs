// Stand-in for the UniWebView plug-in's UniWebViewMessage: a message a page sends to the app
// (path and arguments). No page sends one here.
using System.Collections.Generic;

public struct UniWebViewMessage
{
    public string path { get; private set; }

    public Dictionary<string, string> args { get; private set; }
}
