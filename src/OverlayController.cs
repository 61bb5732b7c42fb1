/*
 * Creates one overlay at a time from a prefab under this object, hands it the live UI rects it has
 * to line up with, and runs its Initialize a frame later from LateUpdate. Showing destroys any
 * previous overlay and fades the canvas group to alpha 1 over 0.2 s. Hiding fades to 0, then
 * destroys the overlay, pops the edit modus of a lobby or programming-canvas main modus and
 * deactivates this object. Escape closes the overlay, and the lobby variant first waits for the
 * program animation to finish.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using UI;
using UnityEngine;
using Modi;

public class OverlayController : MonoBehaviour
{
    GameObject currentOverlay;

    // Overlays
    public GameObject LobbyOverlayPrefab;
    public GameObject ProgrammingOverlayPrefab;
    public GameObject HardwarePageOverlayPrefab;
    public GameObject WiringOverlayPrefab;

    public RectTransform LobbyEditButton;
    public RectTransform LobbyShowMoreButton;
    public RectTransform LobbyReptarButton;

    public RectTransform HWPNameValue;
    public RectTransform HWPLeftMotor;
    public RectTransform HWPRightMotor;
    public RectTransform HWPLeftSensor;
    public RectTransform HWPRightSensor;

    public RectTransform DownloadButton;
    public RectTransform RunButton;


    LobbyProgramContainer LobbyProgramContainer;

    CanvasGroup CanvasGroup;
    UIScaler scaler;

    BaseOverlay toInit;
    bool isHiding;
    /// <summary>
    /// This is the LateUpdate countdown: set to 1, it reaches 0 on the first LateUpdate, and
    /// Initialize runs on the second. After that it drops to −1 and stays unused until the next
    /// load.
    /// </summary>
    int framesToInit = 1;

    private void Awake()
    {
        scaler = gameObject.GetComponent<UIScaler>();
        CanvasGroup = GetComponent<CanvasGroup>();
        LobbyProgramContainer = FindObjectOfType<LobbyProgramContainer>();
    }

    private void Start()
    {
        // The object is hidden from the start; Start runs only once, so this call does not undo
        // later reactivations by the load methods.
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }

    private void LateUpdate()
    {
        if (toInit != null)
        {
            if (framesToInit == 0)
            {
                toInit.Initialize();
                Transform t = toInit.transform;
                t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, 0);
                toInit = null;
            }
            framesToInit--;
        }
    }

    void InitializeOverlay(BaseOverlay overlay)
    {
        // Rescale runs now, a frame before the overlay measures anything.
        scaler.Rescale();
        toInit = overlay;
        framesToInit = 1;

    }

    public void Close()
    {
        HideOverlay();
    }

    public void Cleanup()
    {
        if (currentOverlay != null)
        {
            Destroy(currentOverlay);
        }
    }

    // Overlay Loading

    public void LoadLobbyOverlay()
    {
        gameObject.SetActive(true);

        // The coroutine needs an active object, and alpha 0 keeps the controller invisible while
        // it waits.
        CanvasGroup.alpha = 0;
        
        StartCoroutine(WaitLobbyAnimationAndLoadOverlay());
    }

    public IEnumerator WaitLobbyAnimationAndLoadOverlay()
    {
        while (LobbyProgramContainer.IsAnimatingPrograms)
        {
            yield return new WaitForEndOfFrame();
        }

        // This is reached only once the programs stop animating, so the overlay reads settled
        // button positions.
        ShowOverlay(LobbyOverlayPrefab);

        LobbyOverlay lo = currentOverlay.GetComponent<LobbyOverlay>();

        lo.OriginalEditButton = LobbyEditButton;
        lo.OriginalReptarButton = LobbyReptarButton;
        lo.OriginalExpandCollapseButton = LobbyShowMoreButton;

        InitializeOverlay(lo);
    }

    public void LoadProgrammingOverlay()
    {
        ShowOverlay(ProgrammingOverlayPrefab);
        ProgrammingOverlay po = currentOverlay.GetComponent<ProgrammingOverlay>();
        po.OriginalDownlaodButton = DownloadButton;
        po.OriginalRunButton = RunButton;
        InitializeOverlay(po);
    }

    public void LoadHardwarePageOverlay()
    {
        ShowOverlay(HardwarePageOverlayPrefab);
        HardwarePageOverlay hd = currentOverlay.GetComponent<HardwarePageOverlay>();
        hd.NameValue = HWPNameValue;
        hd.LeftMotor = HWPLeftMotor;
        hd.RightMotor = HWPRightMotor;
        hd.LeftSensor = HWPLeftSensor;
        hd.RightSensor = HWPRightSensor;

        InitializeOverlay(hd);
    }

    public void LoadWiringOverlay()
    {
        ShowOverlay(WiringOverlayPrefab);
        WiringOverlay w = currentOverlay.GetComponent<WiringOverlay>();
        InitializeOverlay(w);
    }
    
    //OVERLAY ANIMATIONS ===============================
    private void ShowOverlay(GameObject overlayPrefab)
    {
        FadeInOverlay();
        GameObject newOverlay = Instantiate(overlayPrefab);
        RectTransform overlayRect = newOverlay.transform as RectTransform;

        // After parenting, scale, position and sizeDelta are reset; a sizeDelta of zero matches
        // the parent exactly when the prefab's anchors stretch.
        overlayRect.SetParent(transform);
        overlayRect.localScale = Vector3.one;
        overlayRect.anchoredPosition = Vector2.zero;
        overlayRect.sizeDelta = Vector2.zero;

        // As the first sibling, the overlay draws behind the controller's other children.
        overlayRect.SetAsFirstSibling();
        currentOverlay = newOverlay;
    }

    private void FadeInOverlay()
    {
        gameObject.SetActive(true);

        CanvasGroup.alpha = 0;
        Cleanup();
        Go.to(CanvasGroup, .2f, new GoTweenConfig().floatProp("alpha", 1, false));
    }

    public void HideOverlay()
    {
        if (currentOverlay == null || isHiding)
        {
            return;
        }
        isHiding = true;

        // The controller is deactivated only after the fade-out ends. Until then it stays active,
        // so Escape can still call this while the fade is running; such calls are ignored.
        Go.to(CanvasGroup, .2f, new GoTweenConfig().floatProp("alpha", 0, false).onComplete( (tween) =>
        {
            isHiding = false;
            Cleanup();
            // Only lobby and programming-canvas main modi get their edit modus popped; any other
            // modus is left as it is.
            MainModus m = AppManager.UIMainModus.Modus;

            //POP OUR OF DESIRED MODE ID UPON CLOSING
            if (m is LobbyModus)
            {
                LobbyModus l = m as LobbyModus;
                l.EditModus.PopModus();    
            }
            else if (m is ProgrammingCanvasModus)
            {
                ProgrammingCanvasModus p = m as ProgrammingCanvasModus;
                p.EditModus.PopModus();
            }
            gameObject.SetActive(false);
        }));

    }
}
