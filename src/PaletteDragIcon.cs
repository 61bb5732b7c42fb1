/*
 * Drives the drag icon for a palette entry during palette selection. While the pointer stays over
 * the palette, the icon follows it in palette-canvas units. Once the pointer leaves the palette,
 * the selected palette view is enabled and asked to create a block or comment view at the
 * pointer's world position. Ending a drag returns the edit mode to idle, but only when this icon
 * is the one the selection mode holds.
 */
using Managers;
using Modi;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PaletteDragIcon : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private RectTransform rectTransform;
	private RectTransform paletteCanvasRectTransform;

    protected LEGO.WelraLor.Logger.ILog log;

    void Awake()
    {
        log = LEGO.WelraLor.Logger.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Cached once here, because OnDrag divides by its sizeDelta on every frame the pointer is
        // over the palette.
        this.paletteCanvasRectTransform = AppManager.Instance.GUIManager.PaletteCanvas.transform as RectTransform;
        rectTransform = transform as RectTransform;
        // Removes the PaletteView component from this same GameObject, leaving only the icon
        // behaviour on it.
        Destroy(GetComponent<Views.PaletteView>());
        
        LayoutElement le = GetComponent<LayoutElement>();
        // Keeps the parent layout group from placing the icon, since OnDrag sets anchoredPosition
        // itself.
        le.ignoreLayout = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {

    }

    public void OnDrag(PointerEventData eventData)
    {
        ProgrammingCanvasModus pcm;
        // Drag events outside programming-canvas palette selection are ignored.
        if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out pcm)) return;
        if (!(pcm.EditModus.Modus is PaletteSelectionEditModus)) return;
        var psem = pcm.EditModus.Modus as PaletteSelectionEditModus;

        Views.PaletteView pv = psem.SelectedPaletteView;
        if (pv != null)
        {
            if (!AppManager.Instance.GUIManager.PalettePanel.IsOverPalette(eventData.position))
            {
                pv.SetEnabled(true);
                // Comment palette views use their own instantiation call and take a separate value
                // from the selection mode.
                if (pv is Views.CommentPaletteView)
                {
                    pv.InstantiateCommentView(Camera.main.ScreenToWorldPoint(eventData.position), eventData, psem.TakeCommentInstantiation());
                }
                else
                {
                    pv.InstantiateView(Camera.main.ScreenToWorldPoint(eventData.position), eventData, psem.TakeInstantiation());
                }
            }
            else
            {
                // Maps screen pixels to canvas units and back. For a 1024x768 canvas on a
                // 2048x1536 screen, a pointer at (1024,768) gives scale (0.5,0.5), pos (512,384),
                // scaledPos (0.5,0.5) and anchoredPosition (512,384).
                var scale = new Vector2(paletteCanvasRectTransform.sizeDelta.x / Screen.width, paletteCanvasRectTransform.sizeDelta.y / Screen.height);
                var pos = Vector2.Scale(eventData.position, scale);
                var scaledPos = new Vector2(pos.x / paletteCanvasRectTransform.sizeDelta.x, pos.y / paletteCanvasRectTransform.sizeDelta.y);
                if (Application.isMobilePlatform)
                {
                    // On mobile the y factor drops by one, shifting the result down by a full
                    // canvas height (0.5 becomes -0.5, so -384 in the example above).
                    scaledPos = new Vector2(scaledPos.x, scaledPos.y - 1);
                }

				rectTransform.anchoredPosition = Vector2.Scale(paletteCanvasRectTransform.sizeDelta, scaledPos);
            }
        }
    }
    
    public void OnEndDrag(PointerEventData eventData)
    {
        ProgrammingCanvasModus pcm;
        if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out pcm)) return;
        if (!(pcm.EditModus.Modus is PaletteSelectionEditModus)) return;
        var psem = pcm.EditModus.Modus as PaletteSelectionEditModus;

        // Other icons cannot end the selection mode.
        if (psem.PaletteDragIcon == this)
        {
            pcm.EditModus.ReplaceTopModus(new IdleEditModus());
        }
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
