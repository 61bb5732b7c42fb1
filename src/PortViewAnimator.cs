/*
 * Plays a transition between the port view panel and the full hardware page by snapshotting both
 * and cross-fading them on blendSprite. Each capture moves a canvas onto the "RenderTexture"
 * layer, renders it with the main camera into one shared screen-sized RenderTexture, returns it to
 * "UI", and copies a screen rectangle into a snapshot texture. StartAnimation captures both views
 * and loads them into the sprite's material. RunAnimation then animates _Blend and the sprite's
 * size, and StopAnimation switches the edit mode. The textures are created lazily, reused, and
 * freed by CleanupTextures.
 */
using System.Collections;
using Managers;
using Modi;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class PortViewAnimator : MonoBehaviour
{
    /// <summary>
    /// Scales the render texture size, its antiAliasing and the copy rectangles; at 1 nothing is
    /// scaled, and Unity accepts only 1, 2, 4 or 8 for antiAliasing.
    /// </summary>
    private const int superSamplingFactor = 1;
    /// <summary>
    /// Seconds from the start of StartAnimation, captures included, before blendSprite is shown.
    /// </summary>
    private const float waitBeforeAnimating = 0.1f;


    public Canvas animationCanvas;

    private Camera renderTextureCam;


    public Image blendSprite;
    private RectTransform blendSpriteRectTransform;

    public float animTimeInSecs = 0.25f;

    //canvases
    private Canvas portViewCanvas;
    private RectTransform portViewRectTransform;
    private Rect portViewRect;
    private Transform hwPageRoot;

    //ui
    private RenderTexture renderTexture;
    public Texture2D portViewSnapShot;
    public Texture2D hwPageSnapShot;
    private Material spriteMaterial;

    public AnimationCurve animationCurve;

    private float portViewWidthPct;
    private float portViewWidth;
    private float portViewHeightPct;
    private float portViewHeight;

    void Awake()
    {
        renderTextureCam = Camera.main;
    }

    void Start()
    {
        var guiManager = AppManager.Instance.GUIManager;

        this.portViewCanvas = guiManager.PortViewCanvas.GetComponent<Canvas>();
        // The port view panel is the canvas's first child; its rect is cached once here and used
        // for every later transition.
        this.portViewRectTransform = portViewCanvas.transform.GetChild(0) as RectTransform;
        this.portViewRect = portViewRectTransform.rect;
        this.hwPageRoot = guiManager.HardwarePageCanvas.transform;
    }

    void OnDisable()
    {
        // Disabling the component while in programming canvas mode switches the edit mode to
        // HardwarePageModus and hides blendSprite.
        StopAnimation(false);
    }

    void OnDestroy()
    {
        CleanupTextures();
    }

    public void CleanupTextures()
    {
        Destroy(renderTexture);
        Destroy(portViewSnapShot);
        Destroy(hwPageSnapShot);
    }

    public void AnimateTransition(bool invert)
    {
        StartCoroutine(StartAnimation(invert));
    }

    IEnumerator StartAnimation(bool invert)
    {
        // DoRender narrows the camera's mask to the capture layer, so the original mask is
        // restored after both captures.
        int oldCullingMask = renderTextureCam.cullingMask;

        float startTime = Time.time;

        blendSprite.enabled = false;

        GenerateRenderTextures();

        // Converts the panel's share of its canvas into screen pixels: a 400-wide panel on a
        // 1600-wide canvas at scale 1 on a 2048-pixel screen gives 0.25 * 2048 - 1 = 511.
        portViewWidthPct = portViewRect.width / (portViewCanvas.transform as RectTransform).rect.width;
        portViewWidth = Screen.width * portViewWidthPct * portViewRectTransform.localScale.x - 1;
        portViewHeightPct = portViewRect.height / (portViewCanvas.transform as RectTransform).rect.height;

        portViewHeight = Screen.height * portViewHeightPct * portViewRectTransform.localScale.y;

        if (invert)
        {
            //render the PortView
            BasicUtil.SetLayerRecursively(portViewCanvas.transform, LayerMask.NameToLayer("RenderTexture"));
            // The render and the pixel read happen at the end of the frame, after the layer
            // change.
            yield return new WaitForEndOfFrame();
            DoRender(renderTexture, portViewCanvas.transform);
            // The panel region sits at the right edge of the screen at y 0 and measures
            // portViewWidth by portViewHeight.
            var lassoRect = new Rect(Screen.width - portViewWidth, 0, portViewWidth, portViewHeight);
            CopyToTexture(lassoRect, ref portViewSnapShot);

            // draw the hardware page for blending
            RenderHardWarePage();
        }
        else
        {
            // draw the hardware page
            AppManager.Instance.GUIManager.HardwarePageView.ToggleHWPage(true);
            BasicUtil.SetLayerRecursively(hwPageRoot, LayerMask.NameToLayer("RenderTexture"));
            yield return new WaitForEndOfFrame();
            DoRender(renderTexture, hwPageRoot);
            var lassoRect = new Rect(0, 0, Screen.width, Screen.height);
            CopyToTexture(lassoRect, ref hwPageSnapShot);

            // draw the port view for blending
            RenderPortView();
            // The hardware page was shown only for its capture and is hidden again once both
            // snapshots exist.
            AppManager.Instance.GUIManager.HardwarePageView.ToggleHWPage(false);
        }

        renderTextureCam.cullingMask = oldCullingMask;

        blendSprite.transform.SetParent(animationCanvas.transform);
        blendSprite.transform.localScale = Vector3.one;

        blendSpriteRectTransform = blendSprite.transform as RectTransform;

        // The sprite starts full-canvas when inverted and at the panel's scaled size otherwise.
        if (invert)
        {
            var animCanvasRectTransform = animationCanvas.transform as RectTransform;
            blendSpriteRectTransform.sizeDelta = new Vector2(animCanvasRectTransform.rect.width,animCanvasRectTransform.rect.height);
        }
        else
        {
            blendSpriteRectTransform.sizeDelta = Vector2.Scale(portViewRectTransform.sizeDelta, portViewRectTransform.localScale);
        }
        blendSpriteRectTransform.anchoredPosition = Vector2.zero;
        blendSpriteRectTransform.anchoredPosition3D = new Vector3(blendSpriteRectTransform.anchoredPosition3D.x,blendSpriteRectTransform.anchoredPosition3D.y,0);

        spriteMaterial = blendSprite.material;
        spriteMaterial.SetTexture("_Texture1", portViewSnapShot);
        spriteMaterial.SetTexture("_Texture2", hwPageSnapShot);
        // _Blend starts at 0 for inverted transitions and at 1 otherwise.
        spriteMaterial.SetFloat("_Blend", invert ? 0: 1);

        while (Time.time - startTime < waitBeforeAnimating)
        {
            yield return null;
        }

        blendSprite.enabled = true;

        yield return StartCoroutine(RunAnimation(invert));

        StopAnimation(invert);
    }

    private IEnumerator RunAnimation(bool invert)
    {
        float lerpValue = 0;

        var actualLerp = lerpValue;

        var firstRun = true;

        var animCanvasRectTransform = animationCanvas.transform as RectTransform;

        // The panel's size in animation canvas units, which is the sprite's size when the curved
        // value is 0.
        var startSize = new Vector2(animCanvasRectTransform.sizeDelta.x * portViewWidthPct * portViewRectTransform.localScale.x,
            animCanvasRectTransform.sizeDelta.y * portViewHeightPct * portViewRectTransform.localScale.y);

        if (invert)
        {
            // The hardware page is hidden before the animation starts; its image is already held
            // in hwPageSnapShot.
            AppManager.Instance.GUIManager.ShowHideHardwarePage(false);
        }

        // Each frame the curved value sets both _Blend and a size lerped from startSize to the
        // full animation canvas. The loop ends once GuiUtil.GetLerpValue leaves lerpValue at
        // exactly 1.
        while (lerpValue != 1)
        {
            actualLerp = GuiUtil.GetLerpValue(ref lerpValue, ref firstRun, animTimeInSecs, invert);
            var curvedLerp = animationCurve.Evaluate(actualLerp);

            spriteMaterial.SetFloat("_Blend", curvedLerp);

            var sizeX = Mathf.Lerp(startSize.x,
                animCanvasRectTransform.rect.width, curvedLerp);

            var sizeY = Mathf.Lerp(startSize.y,
                animCanvasRectTransform.rect.height, curvedLerp);


            blendSpriteRectTransform.sizeDelta = new Vector2(sizeX,sizeY);
            yield return null;
        }
    }

    void StopAnimation(bool invert)
    {
        // Only continue of were on the HW programming Page view
        if (!(AppManager.UIMainModus.Modus is ProgrammingCanvasModus))
        {
            return;
        }

        var progModus = AppManager.UIMainModus.Modus as ProgrammingCanvasModus;
        // Inverted transitions end in IdleEditModus and the others in HardwarePageModus, replacing
        // the top edit mode.
        if (invert)
        {
            progModus.EditModus.ReplaceTopModus(new IdleEditModus());
        }
        else
        {
            progModus.EditModus.ReplaceTopModus(new HardwarePageModus());
        }

        blendSprite.enabled = false;
    }

    void GenerateRenderTextures()
    {
        // Created once and reused; its size is taken from the screen at first use.
        if (renderTexture != null)
            return;

        //generate the texture
        renderTexture = new RenderTexture((Screen.width * superSamplingFactor), (Screen.height * superSamplingFactor), 24, RenderTextureFormat.ARGB32);
        renderTexture.generateMips = false;
        renderTexture.antiAliasing = superSamplingFactor;
        renderTexture.depth = 0;
    }

        void RenderHardWarePage()
        {
            var lassoRect = new Rect(0, 0, Screen.width, Screen.height);
            // Renders in the same frame without waiting, unlike the first capture in
            // StartAnimation.
            RenderByCam(renderTexture, hwPageRoot);
            CopyToTexture(lassoRect, ref hwPageSnapShot);
        }

        void RenderPortView()
        {
            var lassoRect = new Rect(Screen.width - portViewWidth, 0, portViewWidth,
                portViewHeight);
            RenderByCam(renderTexture, portViewCanvas.transform);
            CopyToTexture(lassoRect, ref portViewSnapShot);
        }

        void RenderByCam(RenderTexture rt, Transform canvasTransform)
        {

            BasicUtil.SetLayerRecursively(canvasTransform, LayerMask.NameToLayer("RenderTexture"));
            DoRender(rt, canvasTransform);
        }

        void DoRender(RenderTexture rt, Transform canvasTransform)
        {
            //assuming all the canvas that needs to be rendered are on layer renderTextureLayer
            renderTextureCam.cullingMask = 0;
            // Masking with 31 keeps the shift within an int; if the layer is missing, NameToLayer
            // returns -1 and layer 31 is used.
            renderTextureCam.cullingMask |= 1 << (LayerMask.NameToLayer("RenderTexture") & 31);

            //set the temp render texture to Camera
            RenderTexture.active = rt;
            // The camera keeps rendering into rt until CopyToTexture clears targetTexture, so each
            // DoRender must be followed by a copy.
            renderTextureCam.targetTexture = rt;
            renderTextureCam.Render();

            // Puts the canvas back on the "UI" layer after the capture.
            BasicUtil.SetLayerRecursively(canvasTransform, LayerMask.NameToLayer("UI"));
        }

        /// <summary>
        /// copy contents of last render to texture
        /// </summary>
        /// <param name="lassoRect"></param>
        /// <param name="snapShot"></param>
        private void CopyToTexture(Rect lassoRect, ref Texture2D snapShot)
        {
            // The snapshot is sized by the first rectangle it is used with and is reused
            // afterwards.
            if (snapShot == null)
                snapShot = new Texture2D((int)lassoRect.width * superSamplingFactor, (int)lassoRect.height * superSamplingFactor, TextureFormat.ARGB32, false);

            var lassoPos = new Rect(lassoRect.xMin * superSamplingFactor, lassoRect.yMin * superSamplingFactor, lassoRect.width * superSamplingFactor, lassoRect.height * superSamplingFactor);

            //copy the render texture onto the snapshot
            snapShot.ReadPixels(lassoPos, 0, 0);
            snapShot.Apply();

            RenderTexture.active = null; //can help avoid errors
            renderTextureCam.targetTexture = null;
        }

        void SetCanvasCamera(Canvas[] canvases,Camera cam)
        {
            foreach (var canvas in canvases)
            {
                canvas.worldCamera = cam;
            }
        }
}
