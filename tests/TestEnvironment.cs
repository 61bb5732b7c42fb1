using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Modi;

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

        /// <summary>
        /// Sets a property or field that the scene or the engine would set, static when target is a type.
        /// </summary>
        internal static void Set(object target, string member, object value)
        {
            Type type = target as Type ?? target.GetType();
            object owner = target is Type ? null : target;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            PropertyInfo property = type.GetProperty(member, flags);
            if (property != null)
            {
                property.SetValue(owner, value);
            }
            else
            {
                type.GetField(member, flags).SetValue(owner, value);
            }
        }

        /// <summary>
        /// The canvas is shown: the app's main modus is the given programming canvas modus.
        /// </summary>
        internal static void ShowCanvas(ProgrammingCanvasModus canvasModus)
        {
            var modus = (UIMainModus)RuntimeHelpers.GetUninitializedObject(typeof(UIMainModus));
            typeof(ExclusiveState<MainModus>).GetField("modusStack", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(modus, new Stack<MainModus>(new MainModus[] { canvasModus }));
            Set(typeof(Managers.AppManager), "UIMainModus", modus);
        }
    }
}
