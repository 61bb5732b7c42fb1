using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using UI.Android;
using UnityEngine;
using UnityEngine.EventSystems;
using LEGO.WelraLor.Logger;
using Modi;
using Views;

namespace Managers
{
    public class AppManager : MonoBehaviour
    {
        public List<GameObject> Prefabs;
        public EventSystem eventSystem;

        private readonly List<MonoBehaviour> monoBehaviours = new List<MonoBehaviour>();

        public static AppManager Instance { get; private set; }

        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static Transform ProgrammingBlockCanvas
        {
            get
            {
                return AppManager.Instance.GUIManager.ProgrammingCanvasContent.transform;
            }
        }

        public static Transform ProgrammingCanvasGhostContainer
        {
            get
            {
                return AppManager.Instance.GUIManager.ProgrammingCanvasGhostContainer.transform;
            }
        }

        public static UIMainModus UIMainModus { get; private set; }

        // All our manager classes
        public GUIManager GUIManager { get; private set; }
        public BluetoothManager BluetoothManager { get; private set; }
        public ViewManager ViewManager { get; private set; }
        public BlockViewContainerFactory BlockViewContainerFactory { get; private set; }
        public InstructionBlockViewFactory InstructionBlockViewFactory { get; private set; }
        public ParameterBlockViewFactory ParameterBlockViewFactory { get; private set; }
        public PaletteViewFactory PaletteViewFactory { get; private set; }
        public SpriteManager SpriteManager { get; private set; }
        public EV3ResourcesManager EV3ResourcesManager { get; private set; }
        public AudioManager AudioManager { get; private set; }
        public WireManager WireManager { get; private set; }
        public PersistenceManager PersistenceManager { get; private set; }
        public BlockModeViewFactory BlockModeViewFactory { get; private set; }
        public InstructionManager InstructionManager { get; private set; }
        public AdornerViewFactory AdornerViewFactory { get; private set; }
        public UserProgramManager UserProgramManager { get; private set; }
        public LobbyManager LobbyManager { get; private set; }
        public FeatureManager FeatureManager { get; private set; }
        public CanvasContentSizeManager CanvasContentSizeManager { get; private set; }
        public ModiInputManager ModiInputManager { get; private set; }
        public ConfigurationEndPointManager ConfigurationEndPointManager { get; private set; }
        public ClipboardManager ClipboardManager { get; private set; }
        public FlurryClient Flurry { get; private set; }
        public SelectionManager SelectionManager { get; private set; }

        // UnityMessage for components on the gameObject
        void Awake()
        {
            if (AppManager.Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            DeviceModel = PlatformHelper.ActiveDeviceModel();
            DeviceFamily = PlatformHelper.ActiveDeviceFamily();

            AppManager.Instance = this;

            // Must be invariant self and children
            DontDestroyOnLoad(this);

            Initialize();

            this.eventSystem.enabled = true;
        }

        private void Initialize()
        {
            LogManager.RootLevel = Debug.isDebugBuild ? LogLevel.Debug : LogLevel.Warn;
            LogManager.AddAppender(new LEGO.WelraLor.Logger.UnityEngineLogAppender());  // Enable normal UnityEngineLog
            if (!FeatureManager.Mode.PRODUCTION.Equals(FeatureManager.ActiveMode()))
            {
                TPALogAppender tpaAppender = new TPALogAppender();  // TPA log need its own special bluetooth unity plugin, it's not true in a normal build
                tpaAppender.LevelFilter = LogManager.RootLevel;
                LogManager.AddAppender(tpaAppender);
            }
            
            if (PlatformHelper.isAndroidPlatform())
                logger.Debug("Tablet screen info: " + AndroidNativeUtil.ScreenDimensions());
            InitializeFlurry();
            Flurry.LogEvent("Application Finished Launching");
            SpawnPrefabs();
            DownloadAndRunManager.Initialize();
            
            if (this.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.LOGTOFILE))
            {
                var fileAppender = new FileLogAppender();
                fileAppender.LevelFilter = LogManager.RootLevel;
                logger.Info("Logging to file " + fileAppender.FilePath);
                LogManager.AddAppender(fileAppender);
            }
        }

        private void SpawnPrefabs()
        {
            foreach (var prefab in this.Prefabs)
            {
                var go = ConfigureManagerGameObject(Instantiate(prefab));

                var manager = go.GetComponent<MonoBehaviour>();
                if (manager != null)
                {
                    this.monoBehaviours.Add(manager);
                }
            }

            // Set all our properties. The names of the properties matches the container game object they are initialized in
            var properties = (this.GetType().GetProperties());

            foreach (var property in properties)
            {
                Func<MonoBehaviour, bool> compare = manager => manager.GetType() == property.PropertyType;
                var foundManager = monoBehaviours.FirstOrDefault(compare);
                if (foundManager == null)
                {
                    continue;
                }

                property.SetValue(this, foundManager, null);
            }
        }
        
        private void InitializeFlurry()
        {
            Flurry = new FlurryClientAndroid();
            #if UNITY_IPHONE
                Flurry = new FlurryClientIOS();
            #endif
        }

        private GameObject ConfigureManagerGameObject(GameObject go)
        {
            go.transform.SetParent(this.transform);
            return go;
        }

        private void Start()
        {
            // Since renderers in Unity does no support vertical sync, we need this instead to force the game to run with the same FPS as the refresh rate
            // http://answers.unity3d.com/questions/590150/how-to-force-60-fps-and-vertical-snap-on-iphone.html
            // This doesn't happen to work on the tablet. The app still maxes out at 30 fps and there is no setting to change this
            // There is a buildsetting called androidForceUnity2x that was added to allow 60 FPS but it might be crappy quality?
            // Without this setting the app runs at 30 FPS but looks the same. The app is mostly static, so a slower fps is fine
            Application.targetFrameRate = 60;

            this.CanvasContentSizeManager = FindObjectOfType<CanvasContentSizeManager>();

            foreach (var manager in monoBehaviours)
            {
                var m = manager as Managers.Manager;
                if (m != null)
                {
                    m.Initialize();
                }
            }

            UIMainModus = new UIMainModus(this.LobbyManager.CreateLobbyModus(false));

            if (!BuildConfigurationManager.Instance.HasUserSelectedLanguage)
            {
                this.GUIManager.DialogController.DisplayLanguageDialog();
            }
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                ProgrammingCanvasModus programmingCanvasMode;
                if ((UIMainModus != null) && UIMainModus.IsInProgrammingCanvasMode(out programmingCanvasMode))
                {
                    if (!programmingCanvasMode.IsIdle && !(programmingCanvasMode.EditModus.Modus is HardwarePageModus))
                    {
                        programmingCanvasMode.EditModus.ReplaceTopModus(new IdleEditModus());
                    }
                }
            }
            else
            {
                Flurry.LogEvent("Application Entered Foreground");
            }
            
        }

        public void DoNextFrame(Action action)
        {
            StartCoroutine(this.NextFrameCoroutine(action));
        }

        private IEnumerator NextFrameCoroutine(Action action)
        {
            yield return null;
            action();
        }
        
        public static PlatformHelper.DeviceModel DeviceModel;
        public static PlatformHelper.DeviceFamily DeviceFamily;
    }
}
