/*
 * Shows a paged tips overlay. Initialize lays the pages side by side in a horizontal ScrollRect,
 * creates one page dot per page and runs AdjustContent to fit the localized text and images to the
 * canvas size. While the user scrolls, OnScrollValueChanged keeps the lit dot on the nearest page.
 * Update records the page at press time and, on release, OnClick picks a target page from the
 * fling velocity and starts AnimatePageFlip to ease the scroll position onto it. canvasRT must be
 * set in Initialize before AdjustContent reads it.
 */
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class ProgrammingOverlay : BaseOverlay
{
    public RectTransform OriginalDownlaodButton;
    public RectTransform OriginalRunButton;
    public UI.PageDot pageDotPrefab;
    public RectTransform DownloadButton;
    public RectTransform RunButton;
    public RectTransform[] Pages;
    public RectTransform PageDotRoot;
    public ScrollRect ScrollRect;

    /// <summary>
    /// Four fixed slots filled one per page in Initialize, so numPages must not exceed four.
    /// </summary>
    private UI.PageDot[] pageDots = new UI.PageDot[4];
    private int targetPage = 0;
    /// <summary>
    /// ScrollRect horizontal velocity above which a release counts as a fling to the neighbouring
    /// page.
    /// </summary>
    private const float velocityThreshold = 150;
    private int activePage = 0;
    /// <summary>
    /// Page that was active when the pointer went down; OnClick keeps the snap target within one
    /// page of it.
    /// </summary>
    private int startPage = 0;
    private int numPages = 4;
    public float animSecondsPerPage = 0.20f;
    public AnimationCurve pageAnimationCurve;

    public TMPro.TextMeshProUGUI PortViewerTap;
    public TMPro.TextMeshProUGUI DownloadProgram;
    public TMPro.TextMeshProUGUI DownloadAndRunProgram;
    public TMPro.TextMeshProUGUI Page1_Title;
    public TMPro.TextMeshProUGUI MoveBlock;
    public TMPro.TextMeshProUGUI ChangeMode;
    public TMPro.TextMeshProUGUI ConfigurePort;
    public TMPro.TextMeshProUGUI WireToAnotherBlock;
    public TMPro.TextMeshProUGUI ConfigureParameters;
    public TMPro.TextMeshProUGUI SwipeForMoreTips;
    public TMPro.TextMeshProUGUI Page2_Title;
    public TMPro.TextMeshProUGUI Page2_Text1;
    public TMPro.TextMeshProUGUI Page2_Text2;
    public TMPro.TextMeshProUGUI Page3_Title;
    public TMPro.TextMeshProUGUI Page3_Text1;
    public TMPro.TextMeshProUGUI Page3_Text2;
    public TMPro.TextMeshProUGUI Page4_Title;
    public TMPro.TextMeshProUGUI Page4_Text1;
    public TMPro.TextMeshProUGUI Page4_Text2;
    public TMPro.TextMeshProUGUI Page4_Text3;

    private RectTransform canvasRT;

    public override void Initialize()
    {
        base.Initialize();

        // Buttons take the world positions of the originals, then have their local z zeroed so
        // they lie flat in this overlay.
        DownloadButton.position = OriginalDownlaodButton.position;
        Utils.PositionHelper.AdjustLocalPositionZ(DownloadButton, 0);
        RunButton.position = OriginalRunButton.position;
        Utils.PositionHelper.AdjustLocalPositionZ(RunButton, 0);
        
        bool displayAdvancedTips = true;
        // With displayAdvancedTips fixed to true, every entry of Pages is used; the false branch
        // would keep two pages, Pages[0] and Pages[3], through i * 3.
        numPages = displayAdvancedTips ? Pages.Length : 2;

        for (int i = 0; i < numPages; i++)
        {
            pageDots[i] = Instantiate(pageDotPrefab);
            pageDots[i].Deactivate();
            pageDots[i].transform.SetParent(PageDotRoot);
            pageDots[i].transform.localScale = new Vector3(1, 1, 1);
        }
        // The first dot starts lit, matching activePage = 0.
        pageDots[0].Activate();

        Canvas c = AppManager.Instance.GUIManager.OverlayCanvas.GetComponent<Canvas>();
        canvasRT = c.transform as RectTransform;

        for (int i = 0; i < numPages; i++)
        {
            int index = displayAdvancedTips ? i : i * 3;
            RectTransform page = Pages[index];
            // Each page is one canvas wide and placed side by side. With an 800-wide canvas and 4
            // pages they sit at x 0, 800, 1600 and 2400, and the content below becomes 3200 wide.
            page.anchoredPosition = new Vector2(i * canvasRT.sizeDelta.x, 0);
            page.sizeDelta = canvasRT.sizeDelta;
        }

        Pages[1].gameObject.SetActive(displayAdvancedTips);
        Pages[2].gameObject.SetActive(displayAdvancedTips);

        ScrollRect.content.sizeDelta = new Vector2(numPages * canvasRT.sizeDelta.x, canvasRT.sizeDelta.y);
        // Both buttons are measured from the right edge of the first page, 39 and 11 units in from
        // it.
        DownloadButton.anchoredPosition = new Vector2(canvasRT.sizeDelta.x - 39, -4);
        RunButton.anchoredPosition = new Vector2(canvasRT.sizeDelta.x - 11, -4);

        TMPro.TextMeshProUGUI[] labels = new TMPro.TextMeshProUGUI[] { PortViewerTap, Page1_Title, MoveBlock, ChangeMode, ConfigurePort, WireToAnotherBlock, ConfigureParameters, DownloadProgram, DownloadAndRunProgram, Page2_Title, Page2_Text1, Page2_Text2, Page3_Title, Page4_Title, LearnMore, Close };
        foreach (TMPro.TextMeshProUGUI label in labels)
        {
            // Each label is sized to its current text before AdjustContent measures the layout.
            label.rectTransform.sizeDelta = label.GetSizeForString(label.text);
        }

        AdjustContent();
    }

    protected override void LocalizeText()
    {
        base.LocalizeText();

        PortViewerTap.text = locHelper.OverlayStringDescription("Diagram_PortViewerTap");
        Page1_Title.text = locHelper.OverlayStringDescription("Diagram_TappableBlockRegions");
        MoveBlock.text = locHelper.OverlayStringDescription("Diagram_MoveBlock");
        ChangeMode.text = locHelper.OverlayStringDescription("Diagram_ChangeMode");
        ConfigurePort.text = locHelper.OverlayStringDescription("Diagram_ConfigurePort");
        WireToAnotherBlock.text = locHelper.OverlayStringDescription("Diagram_WireToAnotherBlock");
        ConfigureParameters.text = locHelper.OverlayStringDescription("Diagram_ConfigureParameters");
        // Newlines in several strings are replaced by spaces, so the boxes sized in AdjustContent
        // wrap the text by width instead.
        SwipeForMoreTips.text = locHelper.OverlayStringDescription("Diagram_SwipeForMoreTips").Replace('\n', ' ');
        DownloadProgram.text = locHelper.OverlayStringDescription("Diagram_DownloadProgram");
        DownloadAndRunProgram.text = locHelper.OverlayStringDescription("Diagram_DownloadAndRunProgram");
        Page2_Title.text = locHelper.OverlayStringDescription("Diagram_SelectToEnd");
        Page2_Text1.text = locHelper.OverlayStringDescription("Diagram_SelectToEnd1");
        Page2_Text2.text = locHelper.OverlayStringDescription("Diagram_SelectToEnd2");
        Page3_Title.text = locHelper.OverlayStringDescription("Diagram_StepsToSelectMultipleBlocks");
        Page3_Text1.text = locHelper.OverlayStringDescription("Diagram_StepsToSelectMutlipleBlocks1").Replace('\n', ' ');
        Page3_Text2.text = locHelper.OverlayStringDescription("Diagram_StepsToSelectMutlipleBlocks2").Replace('\n', ' ');
        Page4_Title.text = locHelper.OverlayStringDescription("Diagram_SelectionMenu");
        Page4_Text1.text = locHelper.OverlayStringDescription("Diagram_SelectionMenu1").Replace('\n', ' ');
        Page4_Text2.text = locHelper.OverlayStringDescription("Diagram_SelectionMenu2").Replace('\n', ' ');
        Page4_Text3.text = locHelper.OverlayStringDescription("Diagram_SelectionMenu3").Replace('\n', ' ');
    }

    void Update()
    {
        // A press records the starting page and a release snaps to a page, so OnClick always
        // compares against the page active when this gesture began.
        if (InputUtil.WasTouchOrMousePressed())
        {
            startPage = activePage;
        }

        if (InputUtil.WasTouchOrMouseReleased())
        {
            OnClick();
        }
    }

    public void OnScrollValueChanged()
    {
        float normPos = Mathf.Clamp01(ScrollRect.horizontalNormalizedPosition);
        // Rounds the normalized scroll to the nearest page. With 4 pages, 0.6 becomes 0.6 * 3 =
        // 1.8, which rounds to page 2.
        int pageNum = Mathf.RoundToInt(normPos * (numPages - 1));
        if (pageNum != activePage)
        {
            SetActivePage(pageNum);
        }
    }

    private void SetActivePage(int index)
    {
        // Turns off the previously lit dot before lighting the new one, so only one dot is active.
        pageDots[activePage].Deactivate();
        activePage = index;
        pageDots[activePage].Activate();
    }

    void OnClick()
    {
        targetPage = activePage;
        
        // Positive x velocity means the content is still moving right, which reveals the previous
        // page.
        if (ScrollRect.velocity.x > velocityThreshold)
        {
            targetPage--;
        }
        else if (ScrollRect.velocity.x < -velocityThreshold)
        {
            targetPage++;
        }
        targetPage = Mathf.Clamp(targetPage, 0, numPages - 1);

        // Limits one gesture to a single page. If startPage is 1 and the user dragged to page 3,
        // the target becomes 2.
        targetPage = Mathf.Clamp(targetPage, startPage - 1, startPage + 1);
        float newNormPos = 0;
        // With a single page the target stays at 0, avoiding a division by zero.
        if (numPages > 1)
        {
            newNormPos = (float)targetPage / (float)(numPages - 1);
        }
        // Stopping by name ends any running flip before the new one starts; this only matches
        // because the coroutine is started by its string name too.
        StopCoroutine("AnimatePageFlip");
        StartCoroutine("AnimatePageFlip", newNormPos);
    }

    System.Collections.IEnumerator AnimatePageFlip(float nextNormPos)
    {
        float prevNormPos = ScrollRect.horizontalNormalizedPosition;
        float lerpValue = 0;
        float actualLerp = lerpValue;

        bool firstRun = false;

        float normalizedDist = Mathf.Abs(prevNormPos - nextNormPos);
        // Distance in pages sets the duration. Going from 0 to 1 with 4 pages is 3 pages, so 3 *
        // 0.20 = 0.6 seconds.
        float dist = normalizedDist * (numPages - 1);
        // Runs until GuiUtil.GetLerpValue has brought lerpValue to exactly 1.0, writing one scroll
        // position per frame.
        while (lerpValue != 1.0f)
        {
            actualLerp = GuiUtil.GetLerpValue(ref lerpValue, ref firstRun, animSecondsPerPage * Mathf.Abs(dist));
            
            // The animation curve reshapes linear progress, so easing is set in the inspector.
            float newNormPos = Mathf.Lerp(prevNormPos, nextNormPos, pageAnimationCurve.Evaluate(actualLerp));
            ScrollRect.horizontalNormalizedPosition = newNormPos;

            yield return null;            
        }
    }

    void AdjustContent()
    {
        // resize text to minimum up to maximum width
        RectTransform portView = transform.FindChild("PortView") as RectTransform;
        RectTransform PortViewImageRT = portView.FindChild("Image") as RectTransform;
        // minUpper is the space from the top down to the bottom of the page-1 title. canvasHeight
        // is the height left between that and the port view's top offset; the later pages centre
        // their content in this band.
        float minUpper = Mathf.Abs(Page1_Title.rectTransform.offsetMin.y);
        float canvasHeight = canvasRT.sizeDelta.y - (minUpper + Mathf.Abs(portView.offsetMax.y));
        Vector2 size = PortViewerTap.GetSizeForString(PortViewerTap.text);
        float width = canvasRT.sizeDelta.x - portView.sizeDelta.x - PortViewImageRT.sizeDelta.x + PortViewerTap.rectTransform.anchoredPosition.x;
        // Caps the tap hint's width at the room left beside the port view and its image; the
        // height is two and a half times the measured height.
        PortViewerTap.rectTransform.sizeDelta = new Vector2(Mathf.Min(size.x, width), size.y * 2.5f);

        RectTransform Page1 = Pages[0];
        // The first three Image components under page 1, in hierarchy order, are laid out, so page
        // 1 must hold at least three.
        Image[] images = Page1.GetComponentsInChildren<Image>();

        // calculate total width of images
        float imagesWidth = 0;
        foreach (Image image in images)
        {
            imagesWidth += image.rectTransform.sizeDelta.x;
        }

        // center the images and place each one after the previous image, splitting the gap between them
        float imageGap = 80;
        // Centres the row. With a canvas 800 wide, images 500 wide in total and a gap of 80,
        // xOffset is 110. The second image starts 48 units past the first one's right edge, and
        // the third starts 32 units past the second's.
        float xOffset = (canvasRT.sizeDelta.x - imagesWidth - imageGap) * 0.5f;
        RectTransform rect0 = images[0].rectTransform;
        RectTransform rect1 = images[1].rectTransform;
        RectTransform rect2 = images[2].rectTransform;
        rect0.anchoredPosition = new Vector2(xOffset, rect0.anchoredPosition.y);
        rect1.anchoredPosition = new Vector2(rect0.offsetMax.x + imageGap * 0.6f, rect1.anchoredPosition.y);
        rect2.anchoredPosition = new Vector2(rect1.offsetMax.x + imageGap * 0.4f, rect2.anchoredPosition.y);

        RectTransform timeModeRT = Page2_Text1.transform.GetChild(0) as RectTransform;
        RectTransform distModeRT = Page2_Text2.transform.GetChild(0) as RectTransform;

        // xOffset centres the first mode icon; both texts then run from there to 20 units short of
        // the right edge.
        xOffset = (canvasRT.sizeDelta.x - timeModeRT.sizeDelta.x) * 0.5f;
        Page2_Text1.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, canvasRT.sizeDelta.x - (xOffset + 20));
        Page2_Text2.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, canvasRT.sizeDelta.x - (xOffset + 20));

        imageGap = 2;
        size = Page2_Text1.GetSizeForString(Page2_Text1.text);
        // Each mode icon sits under its own text, lowered by the measured text height plus a
        // 2-unit gap.
        timeModeRT.anchoredPosition = new Vector2(0.0f, -size.y - imageGap);
        Vector2 size2 = Page2_Text2.GetSizeForString(Page2_Text2.text);
        distModeRT.anchoredPosition = new Vector2(0.0f, -size2.y - imageGap);

        // calculate total length of modes combined and adjust vertical positioning
        float modeHeight = size.y + size2.y + timeModeRT.sizeDelta.y + distModeRT.sizeDelta.y + (imageGap * 2);
        // Vertical centring within the band. With minUpper 100, canvasHeight 500 and modeHeight
        // 300, y = -100 - (500 - 300) * 0.5 = -200.
        Page2_Text1.rectTransform.anchoredPosition = new Vector2(xOffset, -minUpper - ((canvasHeight - modeHeight) * 0.5f));
        // The second text starts below the first text's bottom, lowered further by the first
        // icon's height.
        Page2_Text2.rectTransform.anchoredPosition = new Vector2(xOffset, Page2_Text1.rectTransform.offsetMin.y - timeModeRT.sizeDelta.y);

        RectTransform Page3 = Pages[2];
        imageGap = 5;
        Image image_i = Page3.GetComponentInChildren<Image>();

        // textOffset is half the page-3 image width. The first text is that wide minus 20, and the
        // second is half the canvas minus 20.
        float textOffset = image_i.rectTransform.sizeDelta.x * 0.5f;
        Page3_Text1.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textOffset - 20);
        Page3_Text2.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, canvasRT.sizeDelta.x * 0.5f - 20);

        size = Page3_Text1.GetSizeForString(Page3_Text1.text);
        Vector2 size3 = Page3_Text2.GetSizeForString(Page3_Text2.text);
        float textMaxHeight = Mathf.Max(size.y, size3.y);
        
        // Both texts get the taller measured height, so the image placed below clears either one.
        Page3_Text1.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, textMaxHeight);
        Page3_Text2.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, textMaxHeight);

        image_i.rectTransform.anchoredPosition = new Vector2(0,-textMaxHeight-imageGap);
        Page3_Text2.rectTransform.anchoredPosition = new Vector2(textOffset, 0);

        modeHeight = textMaxHeight + image_i.rectTransform.sizeDelta.y;
        // The first text starts half the image width left of the canvas centre and is centred
        // vertically like page 2.
        Page3_Text1.rectTransform.anchoredPosition = new Vector2(canvasRT.sizeDelta.x * 0.5f - textOffset, -minUpper - ((canvasHeight - modeHeight) * 0.5f));

        RectTransform rerunRT = Page4_Text1.transform.GetChild(0) as RectTransform;
        RectTransform reloadRT = Page4_Text2.transform.GetChild(0) as RectTransform;
        RectTransform ledRT = Page4_Text3.transform.GetChild(0) as RectTransform;

        // check overflow and resize if necessary
        float totalTextWidth = rerunRT.sizeDelta.x + reloadRT.sizeDelta.x + ledRT.sizeDelta.x;
        imageGap = 10;
        // Horizontal scaling of the icons happens only when xOffset is clamped to 20. With a
        // canvas 700 wide and icons 660 wide, the desired offset is 20, so xOffset is max(20, 10)
        // = 20. The space becomes 700 - 20 - 40 = 640, and since 660 > 640 the icons shrink.
        float desiredXOffset = (canvasRT.sizeDelta.x - totalTextWidth - (imageGap * 2));
        xOffset = Mathf.Max(20, desiredXOffset * 0.5f);
        float textOverflowDistance = canvasRT.sizeDelta.x - (imageGap * 2) - (xOffset * 2);
        // if total text width is wider the the avaiable space then 
        if (totalTextWidth > textOverflowDistance)
        {
            // make textboxes smaller to fit by the difference in size
            float scale = 1 - ((totalTextWidth / textOverflowDistance) - 1.0f);
            // Uses scale = 2 - total / space. In the example above, 660 / 640 = 1.03125 gives a
            // scale of 0.96875, so the icons total about 639 units.
            Vector2 v = Vector2.one * scale;
            rerunRT.sizeDelta = Vector2.Scale(rerunRT.sizeDelta, v);
            reloadRT.sizeDelta = Vector2.Scale(reloadRT.sizeDelta, v);
            ledRT.sizeDelta = Vector2.Scale(ledRT.sizeDelta, v);
        }

        // Each text box takes its icon's width, then takes the height its string needs at that
        // width.
        Page4_Text1.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rerunRT.sizeDelta.x);
        size = Page4_Text1.GetSizeForString(Page4_Text1.text);
        Page4_Text1.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        Page4_Text2.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, reloadRT.sizeDelta.x);
        size = Page4_Text2.GetSizeForString(Page4_Text2.text);
        Page4_Text2.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        Page4_Text3.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ledRT.sizeDelta.x);
        size = Page4_Text3.GetSizeForString(Page4_Text3.text);
        Page4_Text3.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        // Icons drop below the tallest of the three texts, with 5 units to spare.
        textMaxHeight = Mathf.Max(Page4_Text1.rectTransform.sizeDelta.y, Mathf.Max(Page4_Text2.rectTransform.sizeDelta.y, Page4_Text3.rectTransform.sizeDelta.y));
        // place the images below the text
        float imageHeight = textMaxHeight + 5;

        // The outer icons sit 14 units lower than the middle one, and the height used for centring
        // includes that drop.
        modeHeight = ledRT.sizeDelta.y + (imageHeight + 14);
        float yPos = -minUpper - ((canvasHeight - modeHeight) * 0.5f);
        Page4_Text1.rectTransform.anchoredPosition = new Vector2(xOffset, yPos);
        // Texts run left to right, each starting where the previous icon's width plus a 10-unit
        // gap ends.
        Page4_Text2.rectTransform.anchoredPosition = new Vector2(Page4_Text1.rectTransform.anchoredPosition.x + rerunRT.sizeDelta.x + imageGap, yPos);
        Page4_Text3.rectTransform.anchoredPosition = new Vector2(Page4_Text2.rectTransform.anchoredPosition.x + reloadRT.sizeDelta.x + imageGap, yPos);

        rerunRT.anchoredPosition = new Vector2(rerunRT.anchoredPosition.x, -(imageHeight + 14));
        reloadRT.anchoredPosition = new Vector2(reloadRT.anchoredPosition.x, -imageHeight);
        ledRT.anchoredPosition = new Vector2(ledRT.anchoredPosition.x, -(imageHeight + 14));
    }
}
