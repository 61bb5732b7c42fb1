/*
 * Draws and drives the hardware page's eight port plugs, with letter ports A–D treated as outputs
 * and numbered ports 1–4 as inputs. Initialize wraps each plug GameObject in a HardwarePagePlug
 * bound to the brick's Port object; each plug's child "Config" gets a HardwarePagePort whose
 * buttons open a list popup for manual device and mode setup, routed to DetailsAndDevicesPoller.
 * Entering hardware page mode redraws the plugs, starts a coroutine that redraws them every 0.2 s
 * and sizes the reset buttons; leaving stops the coroutine and closes any open popup. The popup
 * state (container, configList) lives on the outer object and is shared by all ports, so one popup
 * is open at a time. Initialize must run before the mode is entered, because UpdatePlugGraphics
 * skips plugs that are still null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Model;
using BlockDefs;
using System.Reflection;
using LEGO.WelraLor.Logger;
using Views;
using Bluetooth;
using Bluetooth.EV3;
using Bluetooth.Android;
using UnityEngine.UI;
using DeviceTypes;
using Managers;
using Port = Bluetooth.EV3.Port;

public class HWP_PlugGfxUpdater : HardwarePageBase {
    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Handle of the running UpdateValues loop, null while not polling; StartPolling and
    /// StopPolling test it so at most one loop runs.
    /// </summary>
    private Coroutine coroutine;

    /// <summary>
    /// Built by Initialize and null until then, which is why UpdatePlugGraphics checks each one
    /// before use.
    /// </summary>
    private HardwarePagePlug HardwarePlugA, HardwarePlugB, HardwarePlugC, HardwarePlugD;
    private HardwarePagePlug HardwarePlug1, HardwarePlug2, HardwarePlug3, HardwarePlug4;

    /// <summary>
    /// Public but hidden in the inspector, so they are assigned elsewhere before Initialize; each
    /// needs an Image on its root plus child images named "ConnectorTextImage" and "WireImage".
    /// </summary>
    [HideInInspector]
    public GameObject PlugA, PlugB, PlugC, PlugD;
    [HideInInspector]
    public GameObject Plug1, Plug2, Plug3, Plug4;

    /// <summary>
    /// Listeners are attached in Start; each button is shown only while a motor, or a gyro in angle
    /// mode, is connected.
    /// </summary>
    [HideInInspector]
    public Button ResetMotors, ResetGyros;

    #region holder
    /// <summary>
    /// Pairs a plug's three images with one brick port and picks their sprites from whether that
    /// port reports a device.
    /// </summary>
    public class HardwarePagePlug {

        public Image Plug, PortConnector, Wire;
        public Port Port;
        HardwarePagePort HWPPagePort;

        public HardwarePagePlug(Image plug, Image portConnector, Image wire, Port port, HWP_PlugGfxUpdater parent) {
            Plug = plug;
            PortConnector = portConnector;
            Wire = wire;
            Port = port;

            // Component.name is the GameObject's name, so this matches every component on the
            // active child named "Config"; without that child HWPPagePort stays null, which
            // UpdateSprites then dereferences.
            var components = plug.gameObject.GetComponentsInChildren<Component>();
            foreach (var component in components)
                if (component.name.Equals("Config"))
                    HWPPagePort = new HardwarePagePort(component.gameObject, port, parent);
        }

        /// <summary>
        /// The suffixes are chosen from port state; for example, a device on port B yields
        /// "HWPage_PlugTop_On", "HWPage_B_Connected" and "HWPage_BWire_On".
        /// </summary>
        public void UpdateSprites() {
            string modelStatusSuffix = string.Empty;

            string statusSuffix = null;
            string wireSuffix = null;

            // Only Port.DeviceType changes the outcome: with a device the plug and wire use the
            // "_On" sprites, without one the plain plug and "Wire_Disconnected", whatever the
            // brick state.
            if (AppManager.Instance.BluetoothManager.Brick.PBrick == null && Port.DeviceType == null) {
                //Disconnected
                modelStatusSuffix = string.Empty;
                statusSuffix = "_Connected";
                wireSuffix = "Wire_Disconnected";
            } else if (AppManager.Instance.BluetoothManager.Brick.PBrick == null && Port.DeviceType != null) {
                //Disconnected
                modelStatusSuffix = "_On";
                statusSuffix = "_Connected";
                wireSuffix = "Wire_On";
            } else if (Port.DeviceType == null) {
                //NoSensor is connected
                modelStatusSuffix = string.Empty;
                statusSuffix = "_Connected";
                wireSuffix = "Wire_Disconnected";
            } else {
                //Device is connected
                modelStatusSuffix = "_On";
                statusSuffix = "_Connected";
                wireSuffix = "Wire_On";
            }


            // Letter ports draw the top plug art, numbered ports the bottom one.
            string spriteNamePart = isPlugTop ? "HWPage_PlugTop" : "HWPage_PlugBottom";
            Plug.sprite = AppManager.Instance.SpriteManager.Load(spriteNamePart + modelStatusSuffix);
            PortConnector.sprite = AppManager.Instance.SpriteManager.Load(GetHWPageSpriteNamePrefix() + statusSuffix);
            Wire.sprite = AppManager.Instance.SpriteManager.Load(GetHWPageSpriteNamePrefix() + wireSuffix);

            // Refreshes the port's configuration button on the same tick.
            HWPPagePort.UpdateSprites();
        }

        /// <summary>
        /// Exact, case-sensitive match on the four letter names; any other name counts as a bottom
        /// (input) plug.
        /// </summary>
        bool isPlugTop {
            get {
                return Port.Name.Equals("A") || Port.Name.Equals("B") || Port.Name.Equals("C") || Port.Name.Equals("D");
            }
        }

        /// <summary>
        /// Dropping the last character of "HWPage_A" leaves "HWPage_", so port 3 gives "HWPage_3".
        /// </summary>
        string GetHWPageSpriteNamePrefix() {
            //Get the substring from sprite name
            return "HWPage_A".Substring(0, "HWPage_A".Length - 1) + Port.Name;
        }

        /// <summary>
        /// Holds the two mutually exclusive port buttons: NotConfiguredButton when no device is
        /// known, ConfiguredButton showing type image, mode image and value otherwise.
        /// </summary>
        public class HardwarePagePort {
            private Button notConfiguredBtn, configuredBtn;

            private TMPro.TextMeshProUGUI sensorValue;
            private Image deviceTypeImage, deviceModeImage;

            private Port port;

            /// <summary>
            /// Full type lists per direction, built on the first click and then reused for the life
            /// of this object.
            /// </summary>
            private List<AdornerListOption> InputOptions, OutputOptions;

            public HardwarePagePort(GameObject go, Port port, HWP_PlugGfxUpdater parent) {
                // Includes inactive buttons, since one of the pair is normally hidden.
                var components = go.GetComponentsInChildren<Button>(true);

                this.port = port;

                foreach (var component in components)
                    if (component.name.Equals("NotConfiguredButton")) {
                        notConfiguredBtn = component;
                        // Both buttons share the same handler; it later branches on the button's
                        // name to pick which list to show.
                        notConfiguredBtn.onClick.AddListener(InvokeManualConfiguration(parent, port, component));
                    } else if (component.name.Equals("ConfiguredButton")) {
                        configuredBtn = component;
                        // Type image, mode image and value text are searched beneath the
                        // configured button, inactive ones included.
                        var components2 = configuredBtn.gameObject.GetComponentsInChildren<Component>(true);
                        foreach (var component2 in components2) {
                            if (component2.name.Equals("TypeImage"))
                                deviceTypeImage = component2.GetComponent<Image>();
                            if (component2.name.Equals("ModeImage"))
                                deviceModeImage = component2.GetComponent<Image>();
                            if (component2.name.Equals("Text"))
                                sensorValue = component2.GetComponent<TMPro.TextMeshProUGUI>();
                        }
                        configuredBtn.onClick.AddListener(InvokeManualConfiguration(parent, port, component));
                    }

                // All five parts must be found; otherwise this throws, and the exception passes
                // out of the HardwarePagePlug constructor and Initialize.
                if (notConfiguredBtn == null || configuredBtn == null || sensorValue == null || deviceTypeImage == null || deviceModeImage == null)
                    throw new Exception("Fields are not properly initialized");
            }

            public Port Port {
                get { return port; }
            }

            /// <summary>
            /// Builds one entry per hardware type of the requested direction, each with its modes
            /// as drill-down, and appends a "NoSensor" entry that clears the port via
            /// ManualConfigurePort(Port, null, null).
            /// </summary>
            List<AdornerListOption> GenerateManualConfigurationListOptions(Direction direction) {
                List<AdornerListOption> options = new List<AdornerListOption>();

                ILocalizationHelper locHelper = BuildConfigurationManager.Instance.LocalizationHelper;

                foreach (var hardware in BlockDefs.BlockDefs.hardwareTypes) {
                    // && binds tighter than ||, so OUTPUT keeps output types and INPUT keeps the
                    // rest.
                    if (Direction.OUTPUT.Equals(direction) && hardware.IsOutput() || Direction.INPUT.Equals(direction) && !hardware.IsOutput()) {
                        int deviceTypeID = hardware.EV3AutoID();
                        // Convert.ToByte throws OverflowException for an ID outside 0–255.
                        IDeviceType deviceType = DeviceTypeModes.Instance.GetDeviceType(Convert.ToByte(deviceTypeID));

                        AdornerListOption listOption = new AdornerListOption(hardware.DisplayName(locHelper), deviceTypeID, deviceType.TypeImageNameForSuffix("_Category"), AdornerType.List, false, false, string.Empty);
                        // Passing true makes choosing a mode here set the device type as well.
                        listOption.DrillDownOptions.AddRange(GetModeOptionsForDevice(locHelper, deviceType, true));

                        options.Add(listOption);
                    }
                }

                // For an input port this yields
                // "PolyGroup_HWPageManualInput_Mode_NoSensor_Diagram".
                var polySpriteName = string.Concat(isPlugTop ? "PolyGroup_HWPageManualOutput_Mode_NoSensor" : "PolyGroup_HWPageManualInput_Mode_NoSensor")
                    + "_Diagram";

                var blockType = isPlugTop ? "HWPageManualOutput" : "HWPageManualInput";
                string polyName = "NoSensor";

                AdornerListOption option = new AdornerListOption(
                    locHelper.BlockModeDisplayName(blockType, polyName),
                    () => {
                        // The poller is looked up at click time; if none exists in the scene the
                        // choice has no effect.
                        DetailsAndDevicesPoller poller = GameObject.FindObjectOfType<DetailsAndDevicesPoller>();
                        if (poller != null) {
                            poller.ManualConfigurePort(Port, null, null);
                        }
                    }, polySpriteName, AdornerType.Unknown, false, false, string.Empty);

                options.Add(option);

                return options;
            }

            /// <summary>
            /// One entry per key of deviceType.ModeSprites; setDeviceTypeAndMode decides whether a
            /// choice sets type and mode or only changes the mode.
            /// </summary>
            List<AdornerListOption> GetModeOptionsForDevice(ILocalizationHelper localizationHelper, IDeviceType deviceType, bool setDeviceTypeAndMode) {
                List<AdornerListOption> options = new List<AdornerListOption>();

                foreach (var modeDef in deviceType.ModeSprites) {
                    // Declared inside the loop, so each callback captures its own mode ID.
                    byte deviceModeID = modeDef.Key;
                    string polyName = deviceType.ModeName(deviceModeID);

                    AdornerListOption option = new AdornerListOption(
                        localizationHelper.BlockModeDisplayName(deviceType.TypeName, polyName),
                        () => {
                            DetailsAndDevicesPoller poller = GameObject.FindObjectOfType<DetailsAndDevicesPoller>();
                            if (poller != null) {
                                if (setDeviceTypeAndMode) {
                                    poller.ManualConfigurePort(Port, deviceType.TypeID, deviceModeID);
                                } else {
                                    poller.ManualConfigurePortMode(Port, deviceModeID);
                                }
                            }
                        }, DeviceTypeUIHelper.GetModeImageNameForSuffix(deviceType, deviceModeID, "_Hardware", "_Diagram"), AdornerType.Unknown, false, false, string.Empty);

                    options.Add(option);
                }

                return options;
            }

            /// <summary>
            /// Click handler factory: a click while any port's popup is open only closes that
            /// popup, and the next click opens a new one.
            /// </summary>
            UnityEngine.Events.UnityAction InvokeManualConfiguration(HWP_PlugGfxUpdater parent, Port port, Button btn) {
                return () => {
                    ILocalizationHelper locHelper = BuildConfigurationManager.Instance.LocalizationHelper;

                    if (parent.configList != null && parent.container != null) {
                        parent.container.DestroySelf(true);
                        parent.container = null;
                        parent.configList = null;
                        return;
                    }

                    List<AdornerListOption> list;
                    // Letter ports offer output devices, numbered ports input devices.
                    Direction direction = isPlugTop ? Direction.OUTPUT : Direction.INPUT;
                    if (isPlugTop) {
                        if (OutputOptions == null)
                            OutputOptions = GenerateManualConfigurationListOptions(direction);

                        // On a connected brick with an auto-detected device, the configured button
                        // lists only that device's modes, rebuilt on each click; otherwise the
                        // cached full type list is shown.
                        if (btn.name.Equals("ConfiguredButton") && AppManager.Instance.BluetoothManager.Brick.PBrick != null && !port.IsDeviceManuallyAdded) {
                            list = GetModeOptionsForDevice(locHelper, port.DeviceType, false);
                        } else {
                            list = OutputOptions;
                        }
                    } else {
                        if (InputOptions == null)
                            InputOptions = GenerateManualConfigurationListOptions(direction);

                        if (btn.name.Equals("ConfiguredButton") && AppManager.Instance.BluetoothManager.Brick.PBrick != null && !port.IsDeviceManuallyAdded) {
                            list = GetModeOptionsForDevice(locHelper, port.DeviceType, false);
                        } else {
                            list = InputOptions;
                        }
                    }

                    RectTransform transform = btn.transform as RectTransform;

                    // Top plugs open their popup upward, bottom plugs downward.
                    AdornerTypeDefinition configListAdornerDef = new AdornerTypeDefinition(AdornerType.List, null,
                        isPlugTop ? AdornerSpawnDirection.UpWorld : AdornerSpawnDirection.DownWorld,
                        BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.HardwarePopupTitle"),
                        float.MinValue, float.MaxValue, true, false, false, false,
                        list);

                    // Set before CreateAdorner, which fills parent.container through its out
                    // parameter; the two fields are cleared together.
                    parent.configList = new ManualConfigurationMenuList();

                    AppManager.Instance.AdornerViewFactory.CreateAdorner(transform,
                        parent.configList, configListAdornerDef, out parent.container, AdornerContainerView.AdjustPosition.ProgrammingCanvas);

                    // The popup gets no help button, and a tap outside it closes it.
                    GameObject.Destroy(parent.container.HelpButton.gameObject);
                    parent.container.DestroyOnBackgroundClick();
                };
            }

            /// <summary>
            /// Shows one of the two buttons depending on whether the port has a device, then
            /// refreshes the configured button's art and value.
            /// </summary>
            public void UpdateSprites() {
                if (Port.DeviceType == null) {
                    configuredBtn.gameObject.SetActive(false);
                    notConfiguredBtn.gameObject.SetActive(true);
                } else {
                    notConfiguredBtn.gameObject.SetActive(false);
                    configuredBtn.gameObject.SetActive(true);

                    string btnModeSuffix;

                    // "_Manual" applies without a brick or for a hand-added device; otherwise, for
                    // example, a detected sensor on port 2 gives
                    // "PortSelectorBackground_Configured_Sensor".
                    if (AppManager.Instance.BluetoothManager.Brick.PBrick == null || port.IsDeviceManuallyAdded) {
                        var brickCmdTypeSuffix = "_Manual";
                        btnModeSuffix = brickCmdTypeSuffix;
                    } else {
                        var sensorOrActionSuffix = isPlugTop ? "_Action" : "_Sensor";
                        btnModeSuffix = sensorOrActionSuffix;
                    }


                    var configuredBtnSprite = "PortSelectorBackground_Configured" + btnModeSuffix;
                    configuredBtn.GetComponent<Image>().sprite = AppManager.Instance.SpriteManager.Load(configuredBtnSprite);

                    // A missing or NaN value shows "0"; other values use float.ToString with the
                    // current culture.
                    sensorValue.text = Port.Value.HasValue && !float.IsNaN(Port.Value.Value) ? Port.Value.Value.ToString() : "0";

                    //Type image
                    deviceTypeImage.sprite = DeviceTypeUIHelper.GetTypeImage(Port.DeviceType);

                    //Mode image
                    if (Port.ModeID != null) {
                        // With no mode ID known, the mode image is cleared.
                        deviceModeImage.sprite = DeviceTypeUIHelper.GetModeImageDiagramSuffix(Port.DeviceType, Port.ModeID.Value);
                    } else {
                        deviceModeImage.sprite = null;
                    }
                }
            }

            /// <summary>
            /// Same port rule as the outer plug's isPlugTop.
            /// </summary>
            bool isPlugTop {
                get {
                    return Port.Name.Equals("A") || Port.Name.Equals("B") || Port.Name.Equals("C") || Port.Name.Equals("D");
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// The reset buttons send direct commands to the brick; the reply handlers only log success or
    /// failure, and the transmit serial number is not used.
    /// </summary>
    private void Start() {
        ResetMotors.onClick.AddListener(() => {
            int tx_serno;

            DirectCommands.ClearCount(out tx_serno, new MessageReplyHandler((replySeqNr, payload) => {
                logger.Debug("OK - Cleared count for motors");
            }, (replySeqNr, payload) => {
                logger.Debug("FAILED - Cleared count for motors");
            }));
        });

        ResetGyros.onClick.AddListener(() => {
            int tx_serno;

            DirectCommands.ClearGyros(out tx_serno, new MessageReplyHandler((replySeqNr, payload) => {
                logger.Debug("OK - Cleared count for gyros");
            }, (replySeqNr, payload) => {
                logger.Debug("FAILED - Cleared count for gyros");
            }));
        });
    }

    #region Hardware Page
    /// <summary>
    /// Binds each plug GameObject to its brick port and subscribes Localize to locale changes;
    /// labels are not localized here, only when the locale changes.
    /// </summary>
    public void Initialize() {
        HardwarePlugA = GetPlug(PlugA, AppManager.Instance.BluetoothManager.Brick.PortA);
        HardwarePlugB = GetPlug(PlugB, AppManager.Instance.BluetoothManager.Brick.PortB);
        HardwarePlugC = GetPlug(PlugC, AppManager.Instance.BluetoothManager.Brick.PortC);
        HardwarePlugD = GetPlug(PlugD, AppManager.Instance.BluetoothManager.Brick.PortD);

        HardwarePlug1 = GetPlug(Plug1, AppManager.Instance.BluetoothManager.Brick.Port1);
        HardwarePlug2 = GetPlug(Plug2, AppManager.Instance.BluetoothManager.Brick.Port2);
        HardwarePlug3 = GetPlug(Plug3, AppManager.Instance.BluetoothManager.Brick.Port3);
        HardwarePlug4 = GetPlug(Plug4, AppManager.Instance.BluetoothManager.Brick.Port4);

        BuildConfigurationManager.Instance.OnLocaleChanged += Localize;
    }

    void Localize(ILocalizationHelper loc) {
        // The first text component under each button, inactive ones included, receives the label.
        ResetMotors.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)[0].text = loc.LocalizedString("TabletStrings.HardwarePageResetMotorsLabel");
        ResetGyros.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)[0].text = loc.LocalizedString("TabletStrings.HardwarePageResetGyrosLabel");
    }

    /// <summary>
    /// Width is max(125, text width + 20): a 140-wide label gives 160, a 90-wide label gives 125.
    /// </summary>
    void UpdateResetButton(Button btn, bool hasConnection) {
        btn.gameObject.SetActive(hasConnection);

        var tmp = btn.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)[0];
        var values = tmp.GetSizeForString(tmp.text);
        (btn.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Max(125, values.x + 20));
    }

    /// <summary>
    /// Redraws once right away so the page is current before the first coroutine tick.
    /// </summary>
    protected override void HardwarePageModusEnter() {
        UpdatePlugGraphics();

        StartPolling();

        UpdateResetButton(ResetMotors, EV3Wrapper.Instance.HasMotorConnected);
        UpdateResetButton(ResetGyros, EV3Wrapper.Instance.HasGyroConnectedInAngleMode);
    }

    /// <summary>
    /// Also closes any open popup and clears the shared fields, so the next button click opens a
    /// fresh one.
    /// </summary>
    protected override void HardwarePageModusLeave() {
        StopPolling();

        if (container != null) {
            container.DestroySelf(true);
            container = null;
            configList = null;
        }
    }

    /// <summary>
    /// Called only while hardware page mode is active, because the base class subscribes on entry
    /// and unsubscribes on leave.
    /// </summary>
    protected override void PBrickConnected(object sender, Messaging.NotificationCenter.PBrickConnectedEventArgs e) {
        UpdateResetButton(ResetMotors, EV3Wrapper.Instance.HasMotorConnected);
        UpdateResetButton(ResetGyros, EV3Wrapper.Instance.HasGyroConnectedInAngleMode);
    }

    /// <summary>
    /// Without a brick, neither reset button is offered.
    /// </summary>
    protected override void PBrickDisconnected(object sender, Messaging.NotificationCenter.PBrickEventArgs e) {
        UpdateResetButton(ResetMotors, false);
        UpdateResetButton(ResetGyros, false);
    }

    #endregion

    #region GFX updater

    /// <summary>
    /// Shared open-popup state for all ports, set together when a popup opens and cleared together
    /// when it closes.
    /// </summary>
    AdornerContainerView container;
    IAdornable configList;

    /// <summary>
    /// This function stops the polling of values, so no resources are wasted trying to update unviewed objects.
    /// </summary>
    void StopPolling() {
        // Safe to call when not polling; the final redraw still runs.
        if (coroutine != null) {
            StopCoroutine(coroutine);
            coroutine = null;
            logger.Info("Stopped coroutine for updating Hardware Page Sensors and Actions");
        }

        UpdatePlugGraphics();
    }

    /// <summary>
    /// This function start start the polling of values.
    /// </summary>
    void StartPolling() {
        if (coroutine == null) {
            // 0.2 s between ticks gives about five redraws per second while the page is shown.
            coroutine = StartCoroutine(UpdateValues(0.2f));
            logger.Info("Started coroutine for updating Hardware Page Sensors and Actions");
        }

        UpdatePlugGraphics();
    }

    /// <summary>
    /// Searches only active images, the root included; if a name occurs more than once the last
    /// match wins.
    /// </summary>
    HardwarePagePlug GetPlug(GameObject plug, Port hwPort) {
        Image plugPart = plug.GetComponent<Image>();
        Image portConnector = null;
        Image wire = null;

        var components = plug.GetComponentsInChildren<Image>();
        foreach (var component in components) {
            if ("ConnectorTextImage".Equals(component.name)) {
                portConnector = component;
            }

            if ("WireImage".Equals(component.name)) {
                wire = component;
            }
        }

        return new HardwarePagePlug(plugPart, portConnector, wire, hwPort, this);
    }

    /// <summary>
    /// Update the GUI elements that contains values from sensors and motors.
    /// If the time parameter is greater than 0, the values are updated repeatedly at that interval, else they are updated only once.
    /// </summary>
    /// <param name="updateIntervalSeconds">Time in seconds.</param>
    IEnumerator UpdateValues(float updateIntervalSeconds) {
        // A positive interval repeats forever until stopped; zero or less runs a single redraw and
        // ends.
        while (true) {
            UpdatePlugGraphics();

            if (updateIntervalSeconds > 0f) {
                yield return new WaitForSeconds(updateIntervalSeconds);
            } else {
                yield break;
            }
        }
    }

    /// <summary>
    /// Redraws every built plug and also resizes both reset buttons, so this runs on every polling
    /// tick.
    /// </summary>
    public void UpdatePlugGraphics() {
        if (HardwarePlug1 != null) HardwarePlug1.UpdateSprites();
        if (HardwarePlug2 != null) HardwarePlug2.UpdateSprites();
        if (HardwarePlug3 != null) HardwarePlug3.UpdateSprites();
        if (HardwarePlug4 != null) HardwarePlug4.UpdateSprites();
        if (HardwarePlugA != null) HardwarePlugA.UpdateSprites();
        if (HardwarePlugB != null) HardwarePlugB.UpdateSprites();
        if (HardwarePlugC != null) HardwarePlugC.UpdateSprites();
        if (HardwarePlugD != null) HardwarePlugD.UpdateSprites();

        UpdateResetButton(ResetMotors, EV3Wrapper.Instance.HasMotorConnected);
        UpdateResetButton(ResetGyros, EV3Wrapper.Instance.HasGyroConnectedInAngleMode);
    }
    #endregion
}
