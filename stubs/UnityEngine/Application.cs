// Stand-in for UnityEngine.Application (Unity engine): a Linux "editor" host; paths on the local
// disk; level loading goes to loaders the host program registers in Application.levelLoaders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public static class Application
    {
        private static string s_PersistentDataPath;
        /// <summary>The thread that runs frames (set by EngineLoop.RunFrame); until then the first user's.</summary>
        internal static int s_MainThreadId = Thread.CurrentThread.ManagedThreadId;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for each Debug message logged on the main thread.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>Raised for each Debug message, from whatever thread logged it.</summary>
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>
        /// Not a Unity member: what LoadLevelAdditiveAsync(index) runs, keyed by level index. There are no
        /// scenes here, so the host program registers a loader that builds that level's objects.
        /// </summary>
        public static readonly Dictionary<int, Action<int>> levelLoaders = new Dictionary<int, Action<int>>();

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxEditor; }
        }

        public static bool isEditor
        {
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>$APP_PERSISTENT_DATA_PATH if set, else ~/.local/share/App; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("APP_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "App");
                    }
                    Directory.CreateDirectory(path);
                    s_PersistentDataPath = path;
                }
                return s_PersistentDataPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }

        [Obsolete("Use SceneManager.LoadSceneAsync")]
        public static AsyncOperation LoadLevelAdditiveAsync(int index)
        {
            Action<int> loader;
            if (levelLoaders.TryGetValue(index, out loader))
            {
                loader(index);
            }
            else
            {
                Debug.LogError("Application.LoadLevelAdditiveAsync: no loader registered for level " + index);
            }
            return new AsyncOperation(true);
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback threaded = logMessageReceivedThreaded;
            if (threaded != null)
            {
                threaded(condition, stackTrace, type);
            }
            if (Thread.CurrentThread.ManagedThreadId == s_MainThreadId)
            {
                LogCallback main = logMessageReceived;
                if (main != null)
                {
                    main(condition, stackTrace, type);
                }
            }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        Android = 11,
        LinuxEditor = 16
    }
}
