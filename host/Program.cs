using System;
using System.Collections.Generic;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using Views;

namespace Host
{
    /// <summary>
    /// Does the engine's part: creates the start objects the two scenes hold, runs the frame loop and
    /// leaves the log on the console. Usage: Host [frames] (default 120).
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main scene's manager prefabs, one manager component each, in the order of AppManager's
        /// list: the managers that need no scene object come first, then GUIManager, which finds the
        /// scene's canvases, then those that need what it sets.
        /// </summary>
        private static readonly Type[] ManagerPrefabs =
        {
            typeof(FeatureManager), typeof(ConfigurationEndPointManager), typeof(SpriteManager),
            typeof(AudioManager), typeof(EV3ResourcesManager), typeof(BluetoothManager),
            typeof(PersistenceManager), typeof(UserProgramManager), typeof(InstructionManager),
            typeof(SelectionManager), typeof(ClipboardManager), typeof(BlockViewContainerFactory),
            typeof(InstructionBlockViewFactory), typeof(ParameterBlockViewFactory), typeof(BlockModeViewFactory),
            typeof(PaletteViewFactory), typeof(ViewManager), typeof(WireManager), typeof(ModiInputManager),
            typeof(GUIManager), typeof(AdornerViewFactory), typeof(LobbyManager)
        };

        private static void Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : 120;

            Application.levelLoaders[(int)BuildSceneEnum.Blockly] = level => LoadMainScene();

            // The loading scene.
            GameObject loader = new GameObject("MainSceneLoader");
            loader.SetActive(false);
            MainSceneLoader mainSceneLoader = loader.AddComponent<MainSceneLoader>();
            mainSceneLoader.configurationEndPointManager =
                new GameObject("ConfigurationEndPointManager").AddComponent<ConfigurationEndPointManager>();
            loader.SetActive(true);

            EngineLoop.RunFrames(frames);
            Console.WriteLine("Host: ran " + frames + " frames");
        }

        private static void LoadMainScene()
        {
            // Prefabs are assets, not live objects: they wait under an inactive holder.
            GameObject prefabHolder = new GameObject("Prefabs");
            prefabHolder.SetActive(false);
            List<GameObject> prefabs = new List<GameObject>();
            foreach (Type type in ManagerPrefabs)
            {
                GameObject prefab = new GameObject(type.Name);
                prefab.transform.SetParent(prefabHolder.transform);
                prefab.AddComponent(type);
                prefabs.Add(prefab);
            }

            GameObject app = new GameObject("AppManager");
            app.SetActive(false);
            AppManager appManager = app.AddComponent<AppManager>();
            appManager.Prefabs = prefabs;
            appManager.eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
            app.SetActive(true);
        }
    }
}
