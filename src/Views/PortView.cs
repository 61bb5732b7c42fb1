/*
 * Shows the live state of the EV3 brick's eight ports (1 to 4 and A to D) under a title naming the
 * connected brick. Start pairs each port GameObject with the matching brick port inside a UIBrick,
 * subscribes to brick notifications, sets started and runs Enabled. Later OnEnable calls run
 * Enabled directly. Enabled loads the localized no-brick title, refreshes once and starts a
 * coroutine that refreshes every 0.2 seconds while the programming canvas is showing without the
 * hardware page. OnDisable stops that coroutine. The started flag keeps any refresh from touching
 * UIBrick or the title before Start has built them.
 */
using WelraLor = LEGO.WelraLor;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Bluetooth;
using EV3UI;
using Modi;
using Messaging;
using Utils;

namespace Views {
  public class PortView : MonoBehaviour {

    /// <summary>
    /// Logger named after this class, found through reflection on the declaring type.
    /// </summary>
    private static LEGO.WelraLor.Logger.ILog logger = 
      LEGO.WelraLor.Logger.LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);

    /// <summary>
    /// Handle of the running polling coroutine; null means no polling, and StartPolling checks it
    /// so a second loop is never started.
    /// </summary>
    private Coroutine coroutine;

    public TextMeshProUGUI portViewTitle;

    public GameObject Port1;
    public GameObject Port2;
    public GameObject Port3;
    public GameObject Port4;
    public GameObject PortA;
    public GameObject PortB;
    public GameObject PortC;
    public GameObject PortD;

    public UIBrick UIBrick;

    /// <summary>
    /// Unity can call OnEnable before Start, so OnEnable, OnDisable and UpdateDeviceTypeAndValues
    /// check this flag before touching UIBrick.
    /// </summary>
    private bool started = false;

    /// <summary>
    /// Fallback title, replaced with the localized string each time Enabled runs.
    /// </summary>
    private string noBrickLocalizedText = "No EV3 Brick";
    void Start() {
      Managers.BluetoothManager bluetoothManager = Managers.AppManager.Instance.BluetoothManager;
      UIBrick = new UIBrick(
		      new UIPort(Port1, bluetoothManager.Brick.Port1),
		      new UIPort(Port2, bluetoothManager.Brick.Port2),
		      new UIPort(Port3, bluetoothManager.Brick.Port3),
		      new UIPort(Port4, bluetoothManager.Brick.Port4),
		      new UIPort(PortA, bluetoothManager.Brick.PortA),
		      new UIPort(PortB, bluetoothManager.Brick.PortB),
		      new UIPort(PortC, bluetoothManager.Brick.PortC),
		      new UIPort(PortD, bluetoothManager.Brick.PortD)
		      );

      NotificationCenter.Instance.PBrickConnected += PBrickConnected;
      NotificationCenter.Instance.PBrickDisconnected += PBrickDisconnected;

      started = true;
      Enabled();
    }

    void OnEnable() {
      // Ignore the first OnEnable event sent before Start has run
      if (started) Enabled();
    }

    /// <summary>
    /// Called when the BrickPortView becomes visible
    /// </summary>
    void Enabled() {
      // Set the Title with No Brick
      string NoBrickPortViewerTitleKey = "TabletStrings.NoBrickPortViewerTitle";
      noBrickLocalizedText = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString( NoBrickPortViewerTitleKey );
      // Each Enabled call adds another handler here. On a locale change it reloads the text and
      // writes it to the title only while no brick is present, so a shown brick name is kept.
      BuildConfigurationManager.Instance.OnLocaleChanged += delegate (BlockDefs.ILocalizationHelper localization) {
	noBrickLocalizedText = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString( NoBrickPortViewerTitleKey );
	if (Managers.AppManager.Instance.BluetoothManager.Brick.PBrick == null) {
	  portViewTitle.text = noBrickLocalizedText;
	}
      };

      UpdateDeviceTypeAndValues();
      if(started == true) StartPolling();
    }

    void OnDisable() {
      // Before Start there is no coroutine and no UIBrick, so nothing needs stopping.
      if(started == true) StopPolling();
    }

    void StopPolling() {
      if (coroutine != null) {
	StopCoroutine(coroutine);
	coroutine = null;
	logger.Info ("Stopped coroutine for updating PortView Sensors and Actions");
      }
      // One last refresh so the ports show their current state after polling ends.
      UpdateDeviceTypeAndValues();
    }

    void StartPolling() {
      if (coroutine == null) {
	// An interval of 0.2 seconds gives about five refreshes per second.
	coroutine = StartCoroutine(UpdateValues(.2f));
	logger.Info ("Started coroutine for updating PortView Sensors and Actions");
      }
      UpdateDeviceTypeAndValues();
    }

    void PBrickConnected(object sender, NotificationCenter.PBrickConnectedEventArgs e) {
    }

    void PBrickDisconnected(object sender, NotificationCenter.PBrickEventArgs e) {
    }

    /// <summary>
    /// Loops until stopped, refreshing only while the view is visible. An interval of zero or less
    /// runs a single pass and then exits instead of spinning.
    /// </summary>
    IEnumerator UpdateValues(float updateIntervalSeconds) {
      while (true) {
        if (isPortViewVisible()) {
          UpdateDeviceTypeAndValues();
        }

        if (updateIntervalSeconds > 0)
          yield return new WaitForSeconds(updateIntervalSeconds);
        else
          break;
      }
    }

    /// <summary>
    /// True only when the main modus exists, is a ProgrammingCanvasModus, and its edit modus is not
    /// the hardware page. A null main modus gives false.
    /// </summary>
    bool isPortViewVisible() {
      UIMainModus mainModus = Managers.AppManager.UIMainModus;
      if (mainModus != null) {
	MainModus modus = mainModus.Modus;
        if (modus is ProgrammingCanvasModus) {
          ProgrammingCanvasModus programmingCanvasModus = modus as ProgrammingCanvasModus;
          if (!(programmingCanvasModus.EditModus.Modus is HardwarePageModus)) {
            return true;
          }
        }
      }
      return false;
    }

    void UpdateDeviceTypeAndValues() {
      if ( !started ) return;

      IEV3CommServer ev3CommServer =
        Managers.AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer;
      // The brick name is shown only while the comm server reports a connection; otherwise the
      // no-brick text is shown.
      portViewTitle.text = ev3CommServer.IsConnected ? 
	  Managers.AppManager.Instance.BluetoothManager.Brick.BrickInformation.BrickName : 
	  noBrickLocalizedText;
      UIBrick.Port1.UpdateState();
      UIBrick.Port2.UpdateState();
      UIBrick.Port3.UpdateState();
      UIBrick.Port4.UpdateState();
      UIBrick.PortA.UpdateState();
      UIBrick.PortB.UpdateState();
      UIBrick.PortC.UpdateState();
      UIBrick.PortD.UpdateState();
    }

    public void ShowHardwarePage () {
      // This entrypoint is ONLY for the Hardware image on the PortView
      Managers.AppManager.Instance.GUIManager.ShowHardwarePage ();
    }
  }
}
