/*
 * Moves copies of the edit and drawer buttons onto the live lobby's buttons and also gives the
 * Reptar copy the original's world size. From the edges of the drawer row and the Reptar button,
 * Initialize sizes the background pieces in the parent's units and toggles the Reptar pieces by
 * the container's slim mode. It then lays out the three placeholders from the container's
 * ButtonSize and Spacing and fits the hint texts. LocalizeText reads the same slim-mode flag to
 * choose the drawer label.
 */
using TMPro;
using UI;
using UnityEngine;
using Utils;

/// <summary>
/// Dims the program lobby except the edit button, the expand/collapse drawer row and, in slim
/// mode, the Reptar button. It also places three program placeholders that line up with the lobby
/// grid.
/// </summary>
public class LobbyOverlay : BaseOverlay
{
    public RectTransform OriginalEditButton;
    public RectTransform OriginalExpandCollapseButton;
    public RectTransform OriginalReptarButton;

    public RectTransform EditButton;
    public RectTransform ExpandCollapseButton;
    public RectTransform ReptarButton;

    public RectTransform BGExpandLeft;
    public RectTransform BGExpandRight;
    public RectTransform BGReptarLeft;
    public RectTransform BGReptarRight;
    public RectTransform BGtop;
    public RectTransform BGbot;
    public RectTransform BGmid;

    public RectTransform Prog1;
    public RectTransform Prog2;
    public RectTransform Prog3;

    public TextMeshProUGUI DeleteOrDuplicate;
    public TextMeshProUGUI ExpandCollapse;
    public TextMeshProUGUI TapToRename;
    public TextMeshProUGUI TapToOpen;
    public TextMeshProUGUI ReptarText;

    private LobbyProgramContainer programContainer;

    public override void Initialize()
    {
        programContainer = FindObjectOfType<LobbyProgramContainer>();
        base.Initialize();

        EditButton.position = OriginalEditButton.position;
        EditButton.AdjustLocalPositionZ(0);

        ExpandCollapseButton.position = OriginalExpandCollapseButton.position;
        ExpandCollapseButton.AdjustLocalPositionZ(0);

        Vector3[] corners = new Vector3[4];
        OriginalReptarButton.GetWorldCorners(corners);
        // Only the Reptar copy is resized, by converting the original's world extent into this
        // overlay's units.
        Vector2 size = new Vector2(corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        size = transform.InverseTransformVector(size);
        ReptarButton.sizeDelta = size;
        ReptarButton.position = OriginalReptarButton.position;
        ReptarButton.AdjustLocalPositionZ(0);
        
        RectTransform T = transform.parent as RectTransform;
        float width = T.sizeDelta.x;
        float height = T.sizeDelta.y;
        
        RectTransform ExS = ExpandCollapseButton;
        RectTransform Hel = ReptarButton;
        // These are the edges of the drawer button (x1/x2, y1/y2) and of the Reptar button (x3/x4,
        // y3/y4), combined with the parent's sizeDelta as the full extent.
        float x1 = ExS.anchoredPosition.x + ExS.rect.xMin;
        float x2 = ExS.anchoredPosition.x + ExS.rect.xMax;
        float y1 = ExS.anchoredPosition.y + ExS.rect.yMin;
        float y2 = ExS.anchoredPosition.y + ExS.rect.yMax;

        float x3 = Hel.anchoredPosition.x + Hel.rect.xMin;
        float x4 = Hel.anchoredPosition.x + Hel.rect.xMax;
        float y3 = Hel.anchoredPosition.y + Hel.rect.yMin;
        float y4 = Hel.anchoredPosition.y + Hel.rect.yMax;

        // "tall" is true when the lobby shows more than one row of programs; the Reptar pieces
        // stay active only when this flag is false.
        bool tall = !programContainer.IsSlimMode;
        BGReptarLeft.gameObject.SetActive(!tall);
        BGReptarRight.gameObject.SetActive(!tall);
        BGmid.gameObject.SetActive(!tall);
        ReptarButton.gameObject.SetActive(!tall);

        //Position Static Sizes
        BGbot.anchoredPosition3D = Vector3.zero;
        BGbot.sizeDelta = new Vector2(width, y1);
        BGtop.anchoredPosition3D = Vector3.zero;
        // BGtop's height runs from the highest hole to height: from the Reptar top y4 in slim
        // mode, from the drawer top y2 otherwise.
        BGtop.sizeDelta = new Vector2(width, !tall ? (height - y4) : (height - y2));
        // BGmid fills y2..y3; its height is positive only when the Reptar button sits above the
        // drawer row.
        BGmid.anchoredPosition3D = new Vector3(0, y2, 0);
        BGmid.sizeDelta = new Vector3(width, (y3 - y2), 0);

        //Position Expanding Pieces
        BGExpandLeft.sizeDelta = new Vector2(x1, y2 - y1);
        BGExpandLeft.anchoredPosition3D = new Vector3(0, y1, 0);
        // The right-hand pieces are also placed at x 0, with a width of width − x2 or width − x4,
        // so their anchors and pivots, left untouched here, decide which side they sit on.
        BGExpandRight.sizeDelta = new Vector2(width - x2, y2 - y1);
        BGExpandRight.anchoredPosition3D = new Vector3(0, y1, 0);

        BGReptarLeft.sizeDelta = new Vector2(x3, y4 - y3);
        BGReptarLeft.anchoredPosition3D = new Vector3(0, y3, 0);
        BGReptarRight.sizeDelta = new Vector2(width-x4, y4 - y3);
        BGReptarRight.anchoredPosition3D = new Vector3(0, y3, 0);
        
        Vector2 ProgSize = programContainer.ButtonSize; 
        Prog1.sizeDelta = ProgSize;
        Prog2.sizeDelta = ProgSize;
        Prog3.sizeDelta = ProgSize;

        Vector2 progPivot = new Vector2(.5f, 1);
        Prog1.pivot = progPivot;
        Prog2.pivot = progPivot;
        Prog3.pivot = progPivot;

        Vector2 progSpacing = programContainer.Spacing;
        float progX1 = progSpacing.x;

        float progHalfX1 = progX1 * .5f;
        float progHalfWidth = ProgSize.x * .5f;

        // The placeholders sit in grid columns 1 to 3, with column 0 skipped, and their tops 5.5
        // units below the drawer row. Spacing 20 and width 100 give x = 10 + 50 + k × 120, so 180,
        // 300 and 420.
        Prog1.anchoredPosition = new Vector2(progHalfX1 + progHalfWidth + 1 * (progX1 + ProgSize.x) , y1 - 5.5f);
        Prog2.anchoredPosition = new Vector2(progHalfX1 + progHalfWidth + 2 * (progX1 + ProgSize.x), y1 - 5.5f);
        Prog3.anchoredPosition = new Vector2(progHalfX1 + progHalfWidth + 3 * (progX1 + ProgSize.x), y1 - 5.5f);

        // The sizes follow the text the labels hold at this point, so they fit the localized
        // strings only if LocalizeText has already run.
        ReptarText.rectTransform.sizeDelta = ReptarText.GetSizeForString(ReptarText.text);
        TapToOpen.rectTransform.sizeDelta = TapToOpen.GetSizeForString(TapToOpen.text);

        RectTransform tTO = TapToOpen.rectTransform;
        Rect tTORect = PositionHelper.RectTransformRectOnScreen(tTO);
        // If TapToOpen starts left of the screen edge, the overflow is converted to local units
        // (change.x is negative). The label then narrows by the overflow plus 8 and grows to four
        // times its height, so width 300 with a 40-unit overflow gives 252. ReptarText also drops
        // its line breaks.
        if (tTORect.xMin < 0)
        {
            Vector2 change = PositionHelper.GetScreenToRectTransformPoint(new Vector2(tTORect.xMin, 0), tTO) - PositionHelper.GetScreenToRectTransformPoint(new Vector2(0, 0), tTO);
            tTO.sizeDelta = new Vector2(tTO.rect.width + change.x - 8, tTO.sizeDelta.y * 4);
            ReptarText.text = ReptarText.text.Replace('\n', ' ');
        }

        RectTransform arrow = Prog3.FindChild("Arrow") as RectTransform;
        RectTransform rename = arrow.FindChild("RenameText") as RectTransform;
        TextMeshProUGUI renametmp = rename.GetComponent<TextMeshProUGUI>();
        // The rename hint is capped at the room between its start and the parent's right edge.
        // Width 1000 and offsets 700, 50 and 30 leave 220, so a 300-wide string is clipped to 220.
        float available = width - (Prog3.offsetMax.x + arrow.offsetMax.x + rename.anchoredPosition.x);
        Vector2 neededSize = renametmp.GetSizeForString(renametmp.text);
        rename.sizeDelta = new Vector2(Mathf.Min(neededSize.x, available), rename.sizeDelta.y);

    }

    protected override void LocalizeText()
    {
        base.LocalizeText();
        
        // The drawer label offers to collapse an expanded lobby and to expand a slim one.
        ExpandCollapse.text = locHelper.OverlayStringDescription("Lobby_DrawerExpand");
        if (!programContainer.IsSlimMode)
        {
            ExpandCollapse.text = locHelper.OverlayStringDescription("Lobby_DrawerCollapse");
        }
        DeleteOrDuplicate.text = locHelper.OverlayStringDescription("Lobby_DeleteDuplicatePrograms");
        TapToOpen.text = locHelper.OverlayStringDescription("Lobby_TapToOpen");
        // ReptarText reuses TapToOpen's key.
        ReptarText.text = locHelper.OverlayStringDescription("Lobby_TapToOpen");
        TapToRename.text = locHelper.OverlayStringDescription("Lobby_TapToRename");
    }
}
