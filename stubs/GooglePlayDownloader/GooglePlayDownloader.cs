// Stand-in for the Google Play expansion-file (OBB) plug-in's GooglePlayDownloader: this host is not
// Android, so there is no expansion file to find or fetch.
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return false;
    }

    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    /// <summary>Nothing to download here.</summary>
    public static void FetchOBB()
    {
    }

    public static void LogDebug(string message)
    {
        Debug.Log(message);
    }
}
