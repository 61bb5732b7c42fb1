using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Bluetooth;
using Bluetooth.Android;
using BlockDefs;
using LEGO.WelraLor.Logger;
using Managers;
using Messaging;
using Model;
using Modi;
using TMPro;
using UI;
using Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Views;

/// <summary>
/// Controls the UI Page that shows information about the active EV3 Brick.
/// </summary>
public class HardwarePageView : MonoBehaviour {
    #region Fields

    private static readonly ILog logger =
        LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private static IEV3CommServer ev3CommServer = null;

    private bool initialized = false;

    //the reference to the text mesh pro object
    public TextMeshProUGUI HardwareProgramName;
    public Button BackToCanvas;
    public Button UndoBtn;
    public Button RedoBtn;

    // the reference to the custom component that updates the graphic values
    public HWP_GFXUpdater gfxUpdater;

    public HWP_PlugGfxUpdater plugGfxUpdater;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// The Brick Information Panel.
    /// </summary>
    public BrickInformationView BrickInfoPanel;

    public TextMeshProUGUI NameValue;

    public TextMeshProUGUI FirmwareValue;
    public TextMeshProUGUI FreeSpaceValue;
    public TextMeshProUGUI UsedSpaceValue;
    public Image EV3;
    public Image BatteryLevel;
    public Image MemoryUsageBar;
    public Button DisconnectButton;
    public Button AvailableBricksButton;
    public GameObject TextDisplayPanel;
    public GameObject DisabledPanel;

    private string availableBricksTxt;

    /// <summary>
    /// Sprite array which holds all sprites for the battery level.
    /// </summary>
    private Sprite[] batteryLevels = new Sprite[5];

    private string memoryUnitMBTxt, memoryUnitBTxt, freeSpaceText, usedSpaceText;
    private bool hwPageViewEnabled;
    private Coroutine availableBricksCoroutine;
    private Coroutine updateValuesCoroutine;

    public bool IsShowing {
        get { return hwPageViewEnabled; }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Loads localized strings for UI elements in this view.
    /// </summary>
    /// <param name="loc">The localization helper.</param>
    private void Localize(ILocalizationHelper loc) {
        availableBricksTxt = loc.LocalizedString(BrickInformationView.AvailableBricksKey);
        memoryUnitMBTxt = loc.LocalizedString("DeviceManager.MegaByteAbbreviation");
        memoryUnitBTxt = loc.LocalizedString("DeviceManager.ByteAbbreviation");
        usedSpaceText = loc.LocalizedString("TabletStrings.HardwarePageBrickUsedSpaceLabel");
        freeSpaceText = loc.LocalizedString("TabletStrings.HardwarePageBrickFreeSpaceLabel");
    }

    /// <summary>
    /// Awake hides the page before Initialize has run, so the world canvas never shows a
    /// half-set-up page; once initialized, a re-awake leaves the current visibility alone.
    /// </summary>
    private void Awake() {
        if (!initialized)
            ToggleHWPage(false);
    }

    /// <summary>
    /// Only acts after Initialize, because ev3CommServer is static and stays null until then; with
    /// no brick the fields are blanked, otherwise polling starts.
    /// </summary>
    void OnEnable() {
        if (initialized) {
            if (ev3CommServer.PBrick == null)
                ResetValues();
            else {
                // An empty name becomes a single space rather than an empty string, the same rule
                // used in ResetValues and UpdateFromBrickInformation.
                NameValue.text = ev3CommServer.PBrick.Name.Length <= 0 ? " " : ev3CommServer.PBrick.Name;
                StartUpdatingValues();
                StartUpdatingAvailableBricks();
            }
        }
    }

    /// <summary>
    /// Runs one immediate refresh so values appear at once, then starts the two-second poll only if
    /// it is not already running, so repeated connects never stack pollers.
    /// </summary>
    void StartUpdatingValues() {
        UpdateValuesImmediately();
        if (updateValuesCoroutine == null)
            updateValuesCoroutine = StartCoroutine(UpdateValues(2));
    }

    void StopUpdatingValues() {
        if (updateValuesCoroutine != null) {
            StopCoroutine(updateValuesCoroutine);
            updateValuesCoroutine = null;
        }
    }

    /// <summary>
    /// The null check keeps at most one one-second poller alive; Stop clears the handle so a later
    /// Start can create a new one.
    /// </summary>
    void StartUpdatingAvailableBricks() {
        if (availableBricksCoroutine == null)
            availableBricksCoroutine = StartCoroutine(UpdateAvailableBricks(1f));
    }

    void StopUpdatingAvailableBricks() {
        if (availableBricksCoroutine != null) {
            StopCoroutine(availableBricksCoroutine);
            availableBricksCoroutine = null;
        }
    }

    void Update()
    {
        if (!initialized)
            return;

        bool connected = ev3CommServer.PBrick != null;

        // SetActive is only called when the state actually differs, which avoids toggling the
        // panel every frame.
        if (DisabledPanel.activeSelf == connected)
            DisabledPanel.SetActive(!connected);

        ProgrammingCanvasModus pcm;
        // Escape closes the page only while the canvas is in hardware page mode and nothing sits
        // on top of it: no name editor, adorner, dialog or overlay. Otherwise the key belongs to
        // that element.
        if (Input.GetKeyDown(KeyCode.Escape) && AppManager.UIMainModus.IsInProgrammingCanvasMode(out pcm) &&
            pcm.EditModus.Modus is HardwarePageModus && !BrickInfoPanel.brickNameEditor.isActive &&
            AppManager.Instance.GUIManager.ActiveAdorner.Length == 0 &&
            AppManager.Instance.GUIManager.ActiveDialogs.Length == 0 &&
            !AppManager.Instance.GUIManager.OverlayCanvas.activeSelf) {
            closeHardwareView();
        }
    }

    /// <summary>
    /// Deactivating kills the object's coroutines, so both poll handles are cleared here and
    /// OnEnable can start them again.
    /// </summary>
    void OnDisable() {
        StopUpdatingValues();
        StopUpdatingAvailableBricks();
    }

    void OnDestroy() {
        StopUpdatingValues();
        StopUpdatingAvailableBricks();
    }

    void OnPause() {
        StopUpdatingValues();
        StopUpdatingAvailableBricks();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initialize listeners and brick information display if it is not actually initialized.
    /// </summary>
    public void Initialize() {
        // The guard makes Initialize idempotent, so listeners are never subscribed twice.
        if (initialized)
            return;

        ev3CommServer = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer;

        // set the bricks battery sprites
        batteryLevels[0] = AppManager.Instance.SpriteManager.Load("HWPage_Battery_Empty");
        // Index equals the number of bars; UpdateBatteryLevel relies on exactly five entries, 0 to
        // 4.
        batteryLevels[1] = AppManager.Instance.SpriteManager.Load("HWPage_Battery_1Bar");
        batteryLevels[2] = AppManager.Instance.SpriteManager.Load("HWPage_Battery_2Bars");
        batteryLevels[3] = AppManager.Instance.SpriteManager.Load("HWPage_Battery_3Bars");
        batteryLevels[4] = AppManager.Instance.SpriteManager.Load("HWPage_Battery_Full");

        NameValue.color = Consts.BlueTextColor;

        // add a Listener to the disconnect button
        if (DisconnectButton != null)
            DisconnectButton.onClick.AddListener(Disconnect);

        // The connect handler is an anonymous lambda and is never unsubscribed. It only refreshes
        // while the page object is active; OnEnable covers the inactive case.
        NotificationCenter.Instance.PBrickConnected += (sender, e) => {
                if (gameObject.activeSelf) {
                    NameValue.text = e.PBrick.Name.Length <= 0 ? " " : e.PBrick.Name;
                    StartUpdatingValues();
                    StartUpdatingAvailableBricks();
                }
        };

        NotificationCenter.Instance.PBrickDisconnected += PBrickDisconnected;

        BuildConfigurationManager.Instance.OnLocaleChanged += Localize;

        gfxUpdater.Initialize();
        plugGfxUpdater.Initialize();

        // Set last, so OnEnable and Update ignore the page until every reference above is
        // assigned.
        this.initialized = true;
    }

    /// <summary>
    /// Toggles the ev3 hardware page in the world canvas to be shown.
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable page, otherwise disable it.</param>
    public void ToggleHWPage(bool enable) {
        // enabling/disabling graphics
        gfxUpdater.enabled = enable;
        plugGfxUpdater.enabled = enable;

        TextDisplayPanel.SetActive(enable);

        canvasGroup.interactable = enable;
        canvasGroup.blocksRaycasts = enable;

        // Runs whether enabling or disabling, so the graphics start from reset values each time
        // the page toggles.
        gfxUpdater.ResetValues();
        plugGfxUpdater.UpdatePlugGraphics();

        // need to hide the whole canvas this way since the VOX may not be enabled
        string layer = enable ? "UI" : "Hidden";
        // The whole hierarchy is moved to the "Hidden" layer rather than deactivated, so the
        // object keeps running while it is invisible.
        BasicUtil.SetLayerRecursively(transform, LayerMask.NameToLayer(layer));

        // IsShowing reports this flag, not gameObject.activeSelf.
        hwPageViewEnabled = enable;

        // if we are showing and we are initialized, start updating
        if (enable && initialized)
            StartUpdatingAvailableBricks();
        else
            StopUpdatingAvailableBricks();
    }

    /// <summary>
    /// Closes the hardware view.
    /// </summary>
    public void closeHardwareView() {
        AppManager.Instance.GUIManager.HideHardwarePage();
    }

    #endregion Public Methods

    #region Private Methods 

    /// <summary>
    /// Disconnect the EV3 Brick.
    /// </summary>
    private void Disconnect() {
        AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.DisconnectEV3();
    }

    /// <summary>
    /// Handles the event that the brick had been disconnected. The parameter <paramref name="e"/> decides if we should reset the values.
    /// </summary>
    /// <param name="sender">The parameter is not used.</param>
    /// <param name="e">Tells whether we have disconnected the active brick instead of switching to another one.</param>
    private void PBrickDisconnected(object sender, NotificationCenter.PBrickEventArgs e) {
        PBrick brick = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.PBrick;
        // Values are cleared only when no brick remains or the active brick itself went away; when
        // switching to another brick they stay until the next poll. The brick count is refreshed
        // in every case.
        if (brick == null || e.IsActiveBrickDisconnect) {
            StopUpdatingValues();
            ResetValues();
        }
        UpdateAvailableBricksImmediately();
    }

    /// <summary>
    /// Resets the values to the default when no brick is connected.
    /// </summary>
    private void ResetValues() {
        NameValue.text = " ";
        UpdateBatteryLevel(0);
        FirmwareValue.text = " ";
        MemoryUsageBar.fillAmount = 0;
        // The zero figures use the byte unit, while live values use megabytes with a label.
        FreeSpaceValue.text = 0 + " " + memoryUnitBTxt;
        UsedSpaceValue.text = 0 + " " + memoryUnitBTxt;

        UpdateAvailableBricksImmediately();
    }

    /// <summary>
    /// Runs the default update values coroutine instance immediately to update brick information.
    /// </summary>
    private void UpdateValuesImmediately() {
        // A negative wait makes the coroutine run one pass and end, so this never becomes a second
        // poller.
        StartCoroutine(UpdateValues(-1));
    }

    /// <summary>
    /// Runs the default available bricks coroutine instance immediately to update available bricks.
    /// </summary>
    private void UpdateAvailableBricksImmediately()
    {
        StartCoroutine(UpdateAvailableBricks(-1f));
    }

    /// <summary>
    /// Coroutine that requests the brick information and updates the UI elements showing it.
    /// </summary>
    /// <param name="waitSecs">the time between updates in seconds, zero and negative duration will only update once</param>
    private IEnumerator UpdateValues(float waitSecs) {
        // One pass per loop; if waitSecs is 0 or below, it exits after the first pass.
        for (;;) {
            if (ev3CommServer.PBrick != null) {
                // On Android the reply arrives asynchronously through BrickInformationHandler. On
                // other platforms random values are shown instead, such as battery 0–99, firmware
                // like "V5.37T" and a total of 6000.
                if (PlatformHelper.isAndroidPlatform()) {
                    try
                    {
                        // Android: need to send a real command over bluetooth
                        int seqNr;
                        DirectCommands.BrickInformation(
                            out seqNr,
                            new SuccessOnlyReplyHandler((replySeqNr, payload) =>
                            {
                                BrickInformationHandler(replySeqNr, payload);
                            })
                        );
                    }
                    catch (Exception e)
                    {
                        // A failed send is logged and the loop keeps polling; it does not stop the
                        // coroutine.
                        logger.Error("BrickInformationCommand failed", e);
                    }
                }
                else
                {
                    BrickInformation bi = new BrickInformation { BrickName = ev3CommServer.PBrick.Name,
                        BatteryLevel = new System.Random().Next(0, 100),
                        FirmwareVersion = "V" + new System.Random().Next(2, 9)
                        + "." + new System.Random().Next(0, 9) + new System.Random().Next(1, 9) + "T",
                        MemoryTotal = 6000,
                        MemoryFree = new System.Random().Next(1000, 5000)};
                    UpdateFromBrickInformation(bi);
                }
            }
            if (waitSecs > 0)
                yield return new WaitForSeconds(waitSecs);
            else
                yield break;
        }
    }

    /// <summary>
    /// Decodes the reply of the brick information command and updates the UI with it.
    /// </summary>
    /// <param name="seqNr">The sequence number of the reply.</param>
    /// <param name="generalPayload">The payload of the reply.</param>
    private void BrickInformationHandler(int seqNr, byte[] generalPayload) {
        // ASCII decoding keeps one character per byte, so the command's byte addresses can be used
        // directly as string indices.
        string payloadText = Encoding.ASCII.GetString(generalPayload);

        int brickNameAddress = DirectCommands.BrickInformationCmd.brickName.address.GetAddress();
        // Each string field ends at its first NUL, so the fields that follow it are cut off.
        string brickName = payloadText.Substring(brickNameAddress).Split('\0')[0];

        int fwVersionAddress = DirectCommands.BrickInformationCmd.fwVersion.address.GetAddress();
        string firmwareVersion = payloadText.Substring(fwVersionAddress).Split('\0')[0];

        int batteryLevel = DirectCommands.BrickInformationCmd.lbat.DecodeFrom(generalPayload);
        int memoryTotal = DirectCommands.BrickInformationCmd.memoryTotal.DecodeFrom(generalPayload);
        int memoryFree = DirectCommands.BrickInformationCmd.memoryFree.DecodeFrom(generalPayload);

        BrickInformation bi = new BrickInformation { BrickName = brickName,
            FirmwareVersion = firmwareVersion,
            MemoryTotal = memoryTotal,
            MemoryFree = memoryFree,
            BatteryLevel = batteryLevel};
        UpdateFromBrickInformation(bi);
    }

    /// <summary>
    /// Updates the UI elements from the given <see cref="BrickInformation"/>.
    /// </summary>
    /// <param name="brickInformation">The <see cref="BrickInformation"/> that should be shown.</param>
    private void UpdateFromBrickInformation(BrickInformation brickInformation) {
        if (brickInformation != null) {
            NameValue.text = brickInformation.BrickName.Length <= 0 ? " " : brickInformation.BrickName;
            UpdateBatteryLevel(brickInformation.BatteryLevel);
            FirmwareValue.text = brickInformation.FirmwareVersion.Length <= 0 ? " " : brickInformation.FirmwareVersion;
            UpdateMemoryUsage(brickInformation.MemoryTotal, brickInformation.MemoryFree);
        }
    }

    /// <summary>
    /// Updated the memory usage UI elements by given KB total memory and KB free memory.
    /// </summary>
    private void UpdateMemoryUsage(int totalKB, int freeKB) {
        try {
            // Inputs are in KB. Example: total 6000, free 2000 gives used 4000, a ratio of about
            // 0.667, free ceil(1.95)=2 MB and used ceil(3.9)=4 MB.
            int usedKB = totalKB - freeKB;
            // When totalKB is 0, float division gives NaN or infinity rather than throwing, so the
            // catch does not cover that case.
            float usedRatio = (float)usedKB / totalKB;

            //update bar
            MemoryUsageBar.fillAmount = usedRatio;

            double freeMB = Math.Ceiling(freeKB / 1024f);
            double usedMB = Math.Ceiling(usedKB / 1024f);

            // update text values
            FreeSpaceValue.text = freeSpaceText + " " + freeMB + " " + memoryUnitMBTxt;
            UsedSpaceValue.text = usedSpaceText + " " + usedMB + " " + memoryUnitMBTxt;
        }
        catch (Exception e) {
            logger.Warn("Failed updating Memory Usage", e);
        }
    }

    /// <summary>
    /// Updates the battery level UI element by given int value.
    /// </summary>
    /// <param name="batteryLevel">Battery level.</param>
    private void UpdateBatteryLevel(int batteryLevel) {
        // Negative levels are mirrored to positive ones before they are bucketed.
        if (batteryLevel < 0)
            batteryLevel = -1 * batteryLevel;

        // Capping at 99 keeps the index at 4 or below. Example: 100 becomes 99, and 99/20 = 4, the
        // full sprite; 19 gives 0, the empty sprite. The variable name says 10, but the cap is 99.
        int batteryLevelMax10 = Math.Min(batteryLevel, 99);
        BatteryLevel.sprite = batteryLevels[batteryLevelMax10 / 20];
    }

    /// <summary>
    /// Start coroutine that updates the UI element that shows available bricks.
    /// </summary>
    /// <param name="waitSecs">the time between updates in seconds, zero and negative duration will only update once</param>
    private IEnumerator UpdateAvailableBricks(float waitSecs = 2f) {
        logger.Debug("UpdateAvailableBricks with "+waitSecs+" seconds between updates");
        for (;;) {
            // update available bricks UI element
            if (AvailableBricksButton.IsActive()) {
                LinkedList<PBrick> connectedBricks = AppManager.Instance.BluetoothManager.ConnectedEV3s;

                TextMeshProUGUI textComponent = AvailableBricksButton
                    .GetComponentInChildren<TextMeshProUGUI>();
                // The count comes from the connected list in BluetoothManager, for example "label
                // (3)".
                textComponent.text = availableBricksTxt + " (" + connectedBricks.Count + ")";

                if (connectedBricks.Count == 0) {
                    AvailableBricksButton.image.sprite =
                        AppManager.Instance.SpriteManager.Load("HWPage_AvailableBricksButtonBackground_NoBricks");
                    textComponent.color = Consts.WhiteColor;
                }
                else {
                    AvailableBricksButton.image.sprite =
                        AppManager.Instance.SpriteManager.Load("HWPage_AvailableBricksButtonBackground");
                    textComponent.color = Consts.GrayTextColor;
                }
            }

            // The first update happens before any wait, so a call with -1 refreshes exactly once.
            if (waitSecs <= 0)
                yield break;
            else
                yield return new WaitForSeconds(waitSecs);
        }
    }

    #endregion Private Methods
}
