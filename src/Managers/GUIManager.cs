/*
 * Manages the scene's UI canvases and the top bar. Initialize finds each canvas by tag, caches its
 * CanvasGroup and controller components, and subscribes to locale, brick-connection and feature
 * events. After that, the public methods switch the UI between states: a modal dialog canvas, the
 * palette popover, hardware-page transitions driven through the modus state machine, help
 * overlays, and three top-bar layouts. Each top-bar layout method rescans the top-bar children and
 * installs a TopbarState that writes the title. The state is kept in topbarState and isConnected,
 * so connection events and locale changes can redraw the current layout. Initialize must run
 * before any other member, because they all dereference the fields it fills.
 */
using System.Collections.Generic;
using System.Reflection;
using BlockDefs;
using UnityEngine;
using UnityEngine.SceneManagement;
using LEGO.WelraLor.Logger;
using Messaging;
using Modi;
using Model;
using UI;
using UI.Dialogs;
using UnityEngine.Events;
using UnityEngine.UI;
using Views;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Utils;
using TMPro;

namespace Managers
{
  public class GUIManager : Manager
  {
    //Logger
    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public GameObject PaletteTopCanvas { get; private set; }

    public GameObject PaletteCanvas { get; private set; }

    public GameObject ProgrammingCanvas { get; private set; }

    public GameObject ProgrammingCanvasContent { get; private set; }

    public GameObject TemporaryWorldCanvas { get; private set; }

    public GameObject DialogCanvas { get; private set; }

    public GameObject PopupCanvas { get; private set; }

    public GameObject OverlayCanvas { get; private set; }

    public GameObject AdornerCanvas { get; private set; }

    public GameObject HardwarePageCanvas { get; private set; }

    public GameObject PortViewCanvas { get; private set; }

    public GameObject ProgrammingCanvasGhostContainer { get; private set; }

    public CanvasGroup PaletteTopCanvasGroup { get; private set; }
    public CanvasGroup PaletteCanvasGroup { get; private set; }
    public CanvasGroup ProgrammingCanvasContentGroup { get; private set; }
    public CanvasGroup DialogCanvasGroup { get; private set; }
    public CanvasGroup OverlayCanvasGroup { get; private set; }
    public CanvasGroup AdornerCanvasGroup { get; private set; }
    public CanvasGroup PortViewCanvasGroup { get; private set; }

    public TextMeshProUGUI TopBarTitle { get; private set; }

    public DialogController DialogController;
    public PanelContainer PanelContainer;
    public PalettePanel PalettePanel;
    public PaletteTabs PaletteTabs;
    public PalettePopover PalettePopover;
    public PortViewAnimator PortViewAnimator;
    public OverlayController OverlayController;
    public HardwarePageView HardwarePageView;
    public PopupController PopupController;
    public GameObject InputBLockerPrefab;
    /// <summary>
    /// Each read calls GetComponentsInChildren, which includes only active children by default and
    /// builds a new array. The same holds for ActiveDialogs and ActivePopups.
    /// </summary>
    public AdornerContainerView[] ActiveAdorner
    {
      get { return AdornerCanvas.GetComponentsInChildren<AdornerContainerView>(); }
    }

    public DialogPanel[] ActiveDialogs
    {
      get { return DialogCanvas.GetComponentsInChildren<DialogPanel>(); }
    }

    public Popup[] ActivePopups
    {
      get { return PopupCanvas.GetComponentsInChildren<Popup>(); }
    }

    /// <summary>
    /// Keyed by GameObject name. Two faders with the same name make Add in Initialize throw, and
    /// the layout methods throw KeyNotFoundException if a fixed key such as "Undo" has no matching
    /// child.
    /// </summary>
    private Dictionary<string, TopBarElementFader> topBarElements;
    /// <summary>
    /// Assigned only by InitializeTopBarElements, so it stays null until the first top-bar layout
    /// method runs. The layout methods check it for null before fading.
    /// </summary>
    private TopBarColor TopBarBackground;
    /// <summary>
    /// Null until a top-bar layout method runs. The locale handler uses it only when TopBarTitle is
    /// non-null, and every layout method assigns TopBarTitle (through InitializeTopBarElements)
    /// before it assigns this field.
    /// </summary>
    TopbarState topbarState;
    /// <summary>
    /// Set true on every connect event. It becomes false on a disconnect only when no brick remains
    /// or the disconnected brick was the active one. UpdateTopBarToHardwarePageMode reads it to
    /// pick the title and background colors.
    /// </summary>
    private bool isConnected = false;
    /// <summary>
    /// A mask with the single bit of the "InnerCanvasShape" layer. GetCanvasAtPosition uses it so
    /// the overlap query returns only inner-canvas colliders.
    /// </summary>
    private int CanvasLayerMask;

    public override void Initialize()
    {
      CanvasLayerMask = 1 << LayerMask.NameToLayer("InnerCanvasShape");
      // FindGameObjectWithTag returns only active objects, so every tagged canvas must be active
      // when Initialize runs, or the GetComponent calls below dereference null.
      ProgrammingCanvas = GameObject.FindGameObjectWithTag(TagManager.ProgrammingCanvas);
      ProgrammingCanvasContent = GameObject.FindGameObjectWithTag(TagManager.ProgrammingCanvasContent);
      TemporaryWorldCanvas = GameObject.FindGameObjectWithTag(TagManager.TemporaryWorldCanvas);
      DialogCanvas = GameObject.FindGameObjectWithTag(TagManager.DialogCanvas);
      OverlayCanvas = GameObject.FindGameObjectWithTag(TagManager.OverlayCanvas);
      PaletteTopCanvas = GameObject.FindGameObjectWithTag(TagManager.PaletteTopCanvas);
      PaletteCanvas = GameObject.FindGameObjectWithTag(TagManager.PaletteCanvas);
      ProgrammingCanvasGhostContainer = GameObject.FindGameObjectWithTag(TagManager.ProgrammingCanvasGhostContainer);
      AdornerCanvas = GameObject.FindGameObjectWithTag(TagManager.AdornerCanvas);
      HardwarePageCanvas = GameObject.FindGameObjectWithTag(TagManager.HardwarePageCanvas);
      PortViewCanvas = GameObject.FindGameObjectWithTag(TagManager.PortViewCanvas);
      PopupCanvas = GameObject.FindGameObjectWithTag(TagManager.PopupCanvas);

      // Each canvas is expected to carry a CanvasGroup. EnableDialogCanvas toggles these groups to
      // make the dialog canvas modal.
      PaletteTopCanvasGroup = PaletteTopCanvas.GetComponent<CanvasGroup>();
      PaletteCanvasGroup = PaletteCanvas.GetComponent<CanvasGroup>();
      ProgrammingCanvasContentGroup = ProgrammingCanvasContent.GetComponent<CanvasGroup>();
      DialogCanvasGroup = DialogCanvas.GetComponent<CanvasGroup>();
      OverlayCanvasGroup = OverlayCanvas.GetComponent<CanvasGroup>();
      AdornerCanvasGroup = AdornerCanvas.GetComponent<CanvasGroup>();
      PortViewCanvasGroup = PortViewCanvas.GetComponent<CanvasGroup>();

      // Must be found before EnableDialogCanvas(false), because that branch calls
      // DestroyAllDialogs on it.
      DialogController = FindObjectOfType(typeof(DialogController)) as DialogController;
      // Starts with the dialog canvas hidden and the palette, content, top-bar and adorner groups
      // accepting input.
      EnableDialogCanvas(false);

      topBarElements = new Dictionary<string, TopBarElementFader>();
      // Passing true registers inactive faders as well, so elements hidden at startup can still be
      // looked up later.
      TopBarElementFader[] topBarElementObjects = PaletteTopCanvas.GetComponentsInChildren<TopBarElementFader>(true);
      foreach (var topbarFaderElementObject in topBarElementObjects)
      {
        topBarElements.Add(topbarFaderElementObject.name, topbarFaderElementObject);
      }
      PalettePopover = FindObjectOfType<PalettePopover>();
      PanelContainer = FindObjectOfType<PanelContainer>();
      PalettePanel = FindObjectOfType<PalettePanel>();
      PaletteTabs = FindObjectOfType<PaletteTabs>();
      PortViewAnimator = FindObjectOfType<PortViewAnimator>();
      PopupController = FindObjectOfType<PopupController>();
      OverlayController = OverlayCanvas.GetComponent<OverlayController>();
      HardwarePageView = HardwarePageCanvas.GetComponent<HardwarePageView>();

      PalettePanel.UpdatePaletteViews(PalettePanel.PaletteViewState.GREEN);

      // After a locale change, rewrites the title through the current TopbarState. This is skipped
      // until a layout method has found TopBarTitle.
      BuildConfigurationManager.Instance.OnLocaleChanged += delegate(ILocalizationHelper localization)
      {
        if (TopBarTitle != null)
          topbarState.LocalizeTopbarTitle(localization, TopBarTitle, topBarElements["BackToLobby"].button);
      };
      HidePalettePopover();

      // Redraws the hardware-page top bar only while it is the active layout, so the title and
      // background switch to their connected colors.
      NotificationCenter.Instance.PBrickConnected += (object sender, NotificationCenter.PBrickConnectedEventArgs e) =>
      {
        isConnected = true;
        if (topbarState is HardwarePageTopbarState)
          UpdateTopBarToHardwarePageMode();
      };

      NotificationCenter.Instance.PBrickDisconnected += (object sender, NotificationCenter.PBrickEventArgs e) =>
      {
        // Reads the current brick so that disconnecting a non-active brick leaves isConnected true
        // while another brick is still present.
        Bluetooth.PBrick pBrick = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.PBrick;
        if (pBrick == null || e.IsActiveBrickDisconnect)
        {
          isConnected = false;
        }

        if (topbarState is HardwarePageTopbarState)
          UpdateTopBarToHardwarePageMode();
      };

      AppManager.Instance.FeatureManager.onFeatureEnabled += OnFeatureEnabled;
      // Applies the current flag once at startup, because onFeatureEnabled fires only on later
      // changes. Destroy removes this subscription.
      OnFeatureEnabled(FeatureManager.Feature.DEBUG_BLOCKS_BOUNDS, AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_BLOCKS_BOUNDS));
    }

    /// <summary>
    /// Rescans the top canvas on every layout change, including inactive children. If several texts
    /// are named "ProgramName", the last one wins. If none is found, TopBarTitle keeps its previous
    /// value. The background is taken only from a "TopPanelBackground" whose parent is
    /// "ScaleObject_TopPanel".
    /// </summary>
    private void InitializeTopBarElements()
    {
      foreach (TextMeshProUGUI textMeshProUGUI in PaletteTopCanvas.GetComponentsInChildren<TextMeshProUGUI>(true))
      {
        if ("ProgramName".Equals(textMeshProUGUI.name))
        {
          TopBarTitle = textMeshProUGUI;
        }
      }

      if (topBarElements.ContainsKey("Help"))
      {
        Button helpButton = topBarElements["Help"].button;
        // Clearing the listeners first keeps repeated layout changes from stacking duplicate help
        // handlers. RemoveAllListeners leaves listeners added in the inspector in place.
        helpButton.onClick.RemoveAllListeners();
        helpButton.onClick.AddListener(AppManager.Instance.GUIManager.ShowOverlayBasedOnModus);
      }

      foreach (TopBarColor topBarColor in PaletteTopCanvas.GetComponentsInChildren<TopBarColor>(true))
      {
        if ("TopPanelBackground".Equals(topBarColor.name) && topBarColor.transform.parent.name == "ScaleObject_TopPanel")
        {
          TopBarBackground = topBarColor;
        }
      }
    }

    /// <summary>
    /// Proceeds only when the main modus is ProgrammingCanvasModus and that modus allows a
    /// transition to HardwarePageAnimationModus. Otherwise it logs and returns. The top bar
    /// switches right away, without waiting for the animation modus to finish.
    /// </summary>
    public void ShowHardwarePage()
    {
      MainModus mainModus = AppManager.UIMainModus.Modus;
      if (!(mainModus is ProgrammingCanvasModus))
      {
        logger.Debug("ShowHardwarePage: Rejecting qua modus");
        return;
      }

      ProgrammingCanvasModus programmingCanvasModus = mainModus as ProgrammingCanvasModus;
      if (programmingCanvasModus.CanTransitionTo(typeof(HardwarePageAnimationModus)) == false)
      {
        logger.Debug("ShowHardwarePage: Rejecting qua edit modus");
        return;
      }

      programmingCanvasModus.EditModus.AddModusAuto(new HardwarePageAnimationModus(PortViewAnimator, false));
      UpdateTopBarToHardwarePageMode();
    }

    /// <summary>
    /// Unlike ShowHardwarePage, this requires the edit modus to already be HardwarePageModus. It
    /// passes true where the show path passes false, and it leaves the top bar unchanged.
    /// </summary>
    public void HideHardwarePage()
    {
      MainModus mainModus = AppManager.UIMainModus.Modus;
      if (!(mainModus is ProgrammingCanvasModus))
      {
        logger.Debug("HideHardwarePage: Rejecting qua main modus");
        return;
      }
      ProgrammingCanvasModus programmingCanvasModus = mainModus as ProgrammingCanvasModus;
      ExclusiveState<EditModus> editModusState = programmingCanvasModus.EditModus;
      if (!(editModusState.Modus is HardwarePageModus))
      {
        logger.Debug("HideHardwarePage: Rejecting qua edit modus");
        return;
      }

      editModusState.AddModusAuto(new HardwarePageAnimationModus(PortViewAnimator, true));
    }

    public void ShowPortView()
    {
      PortViewCanvas.SetActive(true);
    }

    public void HidePortView()
    {
      PortViewCanvas.SetActive(false);
    }

    /// <summary>
    /// Hides the PalettePopover.
    /// </summary>
    public void HidePalettePopover()
    {
      PalettePopover.gameObject.SetActive(false);
    }

    /// <summary>
    /// The early return checks only the programming canvas. The palette, port-view and tab canvases
    /// are assumed to match it and are left untouched in that case.
    /// </summary>
    public void ToggleProgrammingCanvasVisible(bool visible)
    {
      Canvas canvas = ProgrammingCanvas.GetComponent<Canvas>();
      if (canvas.enabled == visible) return;

      canvas.enabled = visible;
      PaletteCanvas.GetComponent<Canvas>().enabled = visible;
      PortViewCanvas.GetComponent<Canvas>().enabled = visible;
      PaletteTabs.GetComponentInParent<Canvas>().enabled = visible;
    }

    /// <summary>
    /// The popover is activated before its text and position are set. Comment views get a fixed
    /// localized tooltip; every other view shows its block definition's display name.
    /// </summary>
    public void ShowPalettePopover(PaletteView paletteView)
    {
      PalettePopover.gameObject.SetActive(true);

      if (paletteView is CommentPaletteView)
        PalettePopover.SetText(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("Toolbar.TooltipComment"));
      else
        PalettePopover.SetText(paletteView.BlockDefinition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper));

      PalettePopover.SetPosition(paletteView);
    }

    public void ShowHideHardwarePage(bool show)
    {
      HardwarePageView.ToggleHWPage(show);
    }

    /// <summary>
    /// Makes the dialog canvas modal by turning off interaction and raycasts on the palette, top
    /// bar and adorners. Only raycasts are toggled on the programming content. Disabling destroys
    /// every dialog before hiding the canvas.
    /// </summary>
    public void EnableDialogCanvas(bool enable)
    {
      if (enable) {
        DialogCanvas.gameObject.SetActive(true);
        DialogCanvasGroup.interactable = true;
        DialogCanvasGroup.blocksRaycasts = true;

        PaletteCanvasGroup.interactable = false;
        PaletteCanvasGroup.blocksRaycasts = false;
        ProgrammingCanvasContentGroup.blocksRaycasts = false;
        PaletteTopCanvasGroup.interactable = false;
        PaletteTopCanvasGroup.blocksRaycasts = false;
        AdornerCanvasGroup.interactable = false;
        AdornerCanvasGroup.blocksRaycasts = false;
      }
      else {
        DialogController.DestroyAllDialogs();
        DialogCanvas.gameObject.SetActive(false);
        DialogCanvasGroup.interactable = false;
        DialogCanvasGroup.blocksRaycasts = false;

        PaletteCanvasGroup.interactable = true;
        PaletteCanvasGroup.blocksRaycasts = true;
        ProgrammingCanvasContentGroup.blocksRaycasts = true;
        PaletteTopCanvasGroup.interactable = true;
        PaletteTopCanvasGroup.blocksRaycasts = true;
        AdornerCanvasGroup.interactable = true;
        AdornerCanvasGroup.blocksRaycasts = true;
      }
    }

    public bool IsDisplayingDialog()
    {
      // Reports the flag set by EnableDialogCanvas, not whether any DialogPanel exists. An enabled
      // but empty dialog canvas still counts as displaying a dialog.
      return DialogCanvasGroup.interactable;
    }

    public void UpdateTopBarToLobbyMode()
    {
      // Must come first: it refreshes TopBarTitle, TopBarBackground and the Help listener that the
      // following lines use.
      InitializeTopBarElements();

      topbarState = new LobbyTopbarState();
      topbarState.LocalizeTopbarTitle(BuildConfigurationManager.Instance.LocalizationHelper, TopBarTitle, topBarElements["BackToLobby"].button);
      // Undo, Redo, BackToLobby, Download, Connect, Run and Share are set straight to alpha 0.
      // Edit, Menu, Help and Share then go through FadeToAlpha, so Share's final state follows
      // that second call.
      topBarElements["Undo"].SetAlpha(0, false);
      topBarElements["Redo"].SetAlpha(0, false);
      topBarElements["BackToLobby"].SetAlpha(0, false);
      topBarElements["Download"].SetAlpha(0, false);
      topBarElements["Connect"].SetAlpha(0, false);
      topBarElements["Run"].SetAlpha(0, false);
      topBarElements["Share"].SetAlpha(0, false);
      topBarElements["Edit"].FadeToAlpha(0, 1f, true);
      topBarElements["Menu"].FadeToAlpha(0, 1f, true);
      topBarElements["Help"].FadeToAlpha(0, 1f, true);
      topBarElements["Share"].FadeToAlpha(0, 1f, true);
      if (TopBarTitle != null)
        TopBarTitle.color = Consts.WhiteColor;
      if (TopBarBackground != null)
        TopBarBackground.FadeToColor(Consts.DarkGrayColor);
    }

    public void UpdateTopBarToHardwarePageMode()
    {
      InitializeTopBarElements();

      topbarState = new HardwarePageTopbarState();
      topbarState.LocalizeTopbarTitle(BuildConfigurationManager.Instance.LocalizationHelper, TopBarTitle, topBarElements["BackToLobby"].button);
      topBarElements["Undo"].SetAlpha(0, false);
      topBarElements["Redo"].SetAlpha(0, false);

      // The same BackToLobby fader serves as the hardware page's back button. Its Home icon is
      // hidden and its text label shown; UpdateTopBarToCanvasMode reverses both.
      TopBarElementFader hwPageButtonFader = topBarElements["BackToLobby"];
      foreach (Image image  in hwPageButtonFader.imagesToFade)
      {
        if (image.name.Equals("Home"))
        {
          image.gameObject.SetActive(false);
        }
      }

      hwPageButtonFader.FadeToAlpha(0, 1f, true);

      // Assumes textsToFade has at least one entry. Only the null check on that first entry is
      // made.
      TextMeshProUGUI buttonText = hwPageButtonFader.textsToFade[0];
      if (buttonText != null)
      {
        buttonText.enabled = true;
      }
      // The button is rewired on each call, so after this layout it closes the hardware page
      // instead of returning to the lobby.
      hwPageButtonFader.button.onClick.RemoveAllListeners();
      hwPageButtonFader.button.onClick.AddListener(() =>
      {
        HideHardwarePage();
      });

      // Connected gives black text on a white background; disconnected gives white text on dark
      // gray. Connection events re-run this method to update the colors.
      if (TopBarTitle != null)
        TopBarTitle.color = isConnected ? Consts.BlackColor : Consts.WhiteColor;
      if (TopBarBackground != null)
      {
        if (isConnected)
          TopBarBackground.FadeToColor(Consts.WhiteColor);
        else
          TopBarBackground.FadeToColor(Consts.DarkGrayColor);
      }
    }

    /// <summary>
    /// The inverse of the hardware-page layout. The editing controls fade in, the lobby-only
    /// controls are set to alpha 0, and the back button shows its Home icon without text and opens
    /// the lobby.
    /// </summary>
    public void UpdateTopBarToCanvasMode()
    {
      InitializeTopBarElements();

      topbarState = new CanvasTopbarState();
      topbarState.LocalizeTopbarTitle(BuildConfigurationManager.Instance.LocalizationHelper, TopBarTitle, topBarElements["BackToLobby"].button);
      topBarElements["Undo"].FadeToAlpha(0, 1f, true);
      topBarElements["Redo"].FadeToAlpha(0, 1f, true);
      topBarElements["Help"].FadeToAlpha(0, 1f, true);
      topBarElements["Run"].FadeToAlpha(0, 1f, true);
      topBarElements["Download"].FadeToAlpha(0, 1f, true);
      topBarElements["Connect"].FadeToAlpha(0, 1f, true);
      topBarElements["Edit"].SetAlpha(0, false);
      topBarElements["Menu"].SetAlpha(0, false);
      topBarElements["Share"].SetAlpha(0, false);

      TopBarElementFader backButtonFader = topBarElements["BackToLobby"];
      foreach (Image image in backButtonFader.imagesToFade)
      {
        if (image.name.Equals("Home"))
        {
          image.gameObject.SetActive(true);
        }
      }

      backButtonFader.FadeToAlpha(0, 1f, true);

      TextMeshProUGUI buttonText = backButtonFader.textsToFade[0];
      if (buttonText != null)
      {
        buttonText.enabled = false;
      }
      backButtonFader.button.onClick.RemoveAllListeners();
      backButtonFader.button.onClick.AddListener(() =>
      {
        AppManager.Instance.LobbyManager.ShowLobby(true);
      });

      if (TopBarTitle != null)
        TopBarTitle.color = Consts.BlackColor;
      if (TopBarBackground != null)
        TopBarBackground.FadeToColor(new Color32(248, 248, 248, 255));
    }

    /// <summary>
    /// Logs the analytics event on every call, even when no overlay opens. In the lobby it replaces
    /// the top modus. On the hardware page it pushes the overlay onto the edit modus stack instead
    /// of replacing the top. On the canvas it replaces the top only if the transition is allowed.
    /// Any other main modus opens nothing.
    /// </summary>
    public void ShowOverlayBasedOnModus()
    {
      MainModus mainModus = AppManager.UIMainModus.Modus;
      AppManager.Instance.Flurry.LogEvent("Overlay Help Opened ");
      if (mainModus is LobbyModus)
      {
        LobbyModus lobbyModus = mainModus as LobbyModus;
        lobbyModus.EditModus.ReplaceTopModus(new OverlayModus());
        OverlayController.LoadLobbyOverlay();
      }
      else if (mainModus is ProgrammingCanvasModus)
      {
        ProgrammingCanvasModus programmingModus = mainModus as ProgrammingCanvasModus;
        if (programmingModus.EditModus.Modus is HardwarePageModus)
        {
          programmingModus.EditModus.PushModus(new OverlayModus());
          OverlayController.LoadHardwarePageOverlay();
        }
        else if (programmingModus.CanTransitionTo(typeof(OverlayModus)))
        {
          programmingModus.EditModus.ReplaceTopModus(new OverlayModus());
          OverlayController.LoadProgrammingOverlay();
        }
      }
    }

    public void ShowWiringOverlay()
    {
      // There is no modus check. The caller must be in ProgrammingCanvasModus, because otherwise
      // the cast yields null and the next line dereferences it.
      ProgrammingCanvasModus programmingModus = AppManager.UIMainModus.Modus as ProgrammingCanvasModus;
      programmingModus.EditModus.ReplaceTopModus(new OverlayModus());
      OverlayController.LoadWiringOverlay(); 
    }

    public void HideOverlay()
    {
      OverlayController.HideOverlay();
    }

    /// <summary>
    /// Instantiates a new blocker from the prefab on each call. The target's parent and the target
    /// itself go to Initialize, and the Action is wrapped in the blocker's own callback type. The
    /// returned instance is the caller's to keep or destroy, depending on destroyAfterCallback.
    /// </summary>
    public InputBlocker BlockInputBehindTransform(RectTransform t, System.Action blockerClickCallback, bool destroyAfterCallback = true)
    {
      GameObject inputBlockerObj = Object.Instantiate(InputBLockerPrefab);
      InputBlocker inputBlocker = inputBlockerObj.GetComponent<InputBlocker>();
      inputBlocker.Initialize(new InputBlocker.OnClickCallback(blockerClickCallback.Invoke), t.parent, t, destroyAfterCallback);

      return inputBlocker;
    }

    /// <summary>
    /// Finds the innermost scope canvas under a screen point, falling back to the programming
    /// content. The narrowest collider by bounds width wins. Example: a loop of width 10 contains
    /// one of width 4, and both are under the point, so the width-4 loop's InnerCanvas is returned.
    /// If that width-4 loop is the passed instruction itself, it is skipped and the width-10 loop's
    /// canvas is returned.
    /// </summary>
    public GameObject GetCanvasAtPosition(Vector3 touchPosition, Instruction instruction)
    {
      ScopeOwningInstruction scopeOwningInstruction = instruction as ScopeOwningInstruction;

      Vector3 worldPos = Camera.main.ScreenToWorldPoint(touchPosition);
      Collider2D[] hitColliders = Physics2D.OverlapPointAll(worldPos, CanvasLayerMask);

      GameObject hitCanvas = AppManager.Instance.GUIManager.ProgrammingCanvasContent;
      Collider2D hit = null;

      for (int i = 0; i < hitColliders.Length; i++)
      {
        // The width test runs before the block-view check. A narrower collider with no stretchable
        // block view does not set hit, so it neither wins nor hides wider matches.
        if (hit == null || hitColliders[i].bounds.size.x < hit.bounds.size.x)
        {
          GameObject go = hitColliders[i].gameObject;
          BlockViewContainer blockViewContainer = go.GetComponentInParent<BlockViewContainer>();
          StretchableInstructionBlockView blockView = (blockViewContainer == null) ? null : blockViewContainer.BlockView as StretchableInstructionBlockView;

          if (blockView != null)
          {
            if (scopeOwningInstruction == null || !ReferenceEquals(blockView.Instruction, scopeOwningInstruction))
            {
              hitCanvas = blockView.ActiveScopeView.InnerCanvas.gameObject;
              hit = hitColliders[i];
            }
          }
        }
      }
      return hitCanvas;
    }

    public void OnFeatureEnabled(FeatureManager.Feature feature, bool enabledForActiveMode)
    {
      // Only DEBUG_BLOCKS_BOUNDS is handled, as a static flag on BlockView. Every other feature is
      // ignored.
      if (feature == FeatureManager.Feature.DEBUG_BLOCKS_BOUNDS)
      {
        BlockView.DebugBlockBounds = enabledForActiveMode;
      }
    }

    public void Destroy()
    {
      // Removes only the feature subscription added in Initialize.
      AppManager.Instance.FeatureManager.onFeatureEnabled -= OnFeatureEnabled;
    }
  }

  /// <summary>
  /// Strategy for writing the top-bar title and back-button text. Each layout method creates a
  /// fresh instance, and the locale handler calls the stored one again.
  /// </summary>
  internal abstract class TopbarState
  {
    public abstract void LocalizeTopbarTitle(ILocalizationHelper localizationHelper, TextMeshProUGUI topBarTitle, Button topBarBackButton);
  }

  internal class LobbyTopbarState : TopbarState
  {
    /// <summary>
    /// Writes a fixed localized lobby title and ignores the back button.
    /// </summary>
    public override void LocalizeTopbarTitle(ILocalizationHelper localizationHelper, TextMeshProUGUI topBarTitle, Button topBarBackButton)
    {
      topBarTitle.text = localizationHelper.LocalizedString("TabletStrings.LobbyScreenTitle");
    }
  }

  internal class HardwarePageTopbarState : TopbarState
  {
    /// <summary>
    /// The title is formatted with the current program's name and is skipped when there is no
    /// current program. The back-button label comes from BuildConfigurationManager's helper, not
    /// the passed one.
    /// </summary>
    public override void LocalizeTopbarTitle(ILocalizationHelper localizationHelper, TextMeshProUGUI topBarTitle, Button topBarBackButton)
    {
      UserProgramManager userProgramManager = AppManager.Instance.UserProgramManager;
      UserProgram userProgram = userProgramManager.CurrentUserProgram;
      if (topBarTitle != null && userProgram != null) {
        topBarTitle.text = localizationHelper.LocalizedString("TabletStrings.HardwareScreenTitle", userProgram.Name);
      }
      if (topBarBackButton != null) {
        TextMeshProUGUI backButtonTxt = topBarBackButton.GetComponentInChildren<TextMeshProUGUI>();
        if (backButtonTxt != null) {
          backButtonTxt.text = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.HardwareScreenBackButtonTitle");
        }
      }
    }
  }

  internal class CanvasTopbarState : TopbarState
  {
    /// <summary>
    /// Shows the program name as is, without localization, and leaves the back button unchanged.
    /// </summary>
    public override void LocalizeTopbarTitle(ILocalizationHelper localizationHelper, TextMeshProUGUI topBarTitle, Button topBarBackButton)
    {
      UserProgramManager userProgramManager = AppManager.Instance.UserProgramManager;
      UserProgram userProgram = userProgramManager.CurrentUserProgram;
      if (topBarTitle != null && userProgram != null){
        topBarTitle.text = userProgram.Name;
      }
    }
  }
}
