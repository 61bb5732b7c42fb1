using System;
using System.IO;
using System.Runtime.CompilerServices;

// The app keeps global state (the engine's objects, PlayerPrefs, singletons): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class TestEnvironment
    {
        /// <summary>
        /// The app's persistent data (programs, PlayerPrefs, logs) goes to a fresh folder for each run.
        /// </summary>
        [ModuleInitializer]
        internal static void UseFreshDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("APP_PERSISTENT_DATA_PATH", folder);
        }
    }
}
