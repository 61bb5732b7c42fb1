/*
 * Holds the row of palette views in a horizontal layout group and the screen area used to test
 * whether a pointer is over the palette. UpdatePaletteViews gets one tab's views from the factory,
 * ends any palette selection mode, destroys the current views, parents the new ones into the
 * layout group and resizes the panel to the row's width. ComputeRect derives the palette's pixel
 * band from the panel's share of the canvas height, and it runs again whenever UIScaleController
 * reports a rescale.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using Views;
using UnityEngine.UI;
using Managers;
using Modi;

namespace UI
{
    public class PalettePanel : BaseUIElement
    {
        public RectTransform poofEffectPrefab;
        public HorizontalLayoutGroup horizontalLayoutGroup;

        public enum PaletteViewState
        {
            GREEN,
            ORANGE,
            PURPLE
        }

        private Rect paletteRect;

        private List<PaletteView> paletteViews = new List<PaletteView>();

        public bool IsOverPalette(Vector2 screenPosition)
        {
            // Flips y before testing the rect. With Screen.height 1000 and a band 150 high,
            // paletteRect covers y 850 to 1000. A pointer at y 100 maps to 900 and counts as over
            // the palette, while one at y 400 maps to 600 and does not. Any y at or above 1000
            // also counts.
            Vector2 rectPos = new Vector2(screenPosition.x, Screen.height - screenPosition.y);
            return paletteRect.Contains(rectPos) || screenPosition.y >= Screen.height;
        }

        void Start()
        {
            ComputeRect();
            UIScaleController.onRescaled += ComputeRect;
        }

        public void ComputeRect()
        {
            RectTransform guiCanvasRT = (RectTransform) AppManager.Instance.GUIManager.PortViewCanvas.transform;
            RectTransform panelRT = (RectTransform)guiCanvasRT.GetChild(0);
            // The panel's share of the canvas height is scaled to pixels. A panel 120 high in a
            // 768-high canvas, on a 1536-pixel screen at scale 1, gives 240 pixels.
            float scaleFactor = panelRT.rect.height / guiCanvasRT.rect.height;
            float height = (Screen.height * scaleFactor) * panelRT.localScale.y;
            paletteRect = new Rect(0, Screen.height - height, Screen.width, height);
        }

        public override void InitializeFromAwake()
        {
            horizontalLayoutGroup = GetComponentInChildren<HorizontalLayoutGroup>();
        }

        public void AddView(PaletteView paletteView)
        {
            paletteViews.Add(paletteView);
            // Passing false keeps the view's local values, which are then reset to the layout
            // group's origin.
            paletteView.transform.SetParent(horizontalLayoutGroup.transform, false);
            paletteView.transform.localPosition = Vector3.zero;
            // New views start at zero scale.
            paletteView.transform.localScale = Vector3.zero;
        }

        public void ClearViews()
        {
            foreach (PaletteView pv in paletteViews)
            {
                Destroy(pv.gameObject);
            }

            paletteViews.Clear();
        }

        public void UpdatePaletteViews(PaletteViewState state)
        {
            List<PaletteView> paletteViews;
            switch (state)
            {
                case PaletteViewState.GREEN:
                    paletteViews = AppManager.Instance.PaletteViewFactory.CreateGreenTabViews();
                    break;
                case PaletteViewState.ORANGE:
                    // The ORANGE tab is filled from the factory's yellow tab views.
                    paletteViews = AppManager.Instance.PaletteViewFactory.CreateYellowTabViews();
                    break;
                case PaletteViewState.PURPLE:
                    paletteViews = AppManager.Instance.PaletteViewFactory.CreatePurpleTabViews();
                    break;
                default:
                    paletteViews = new List<PaletteView>();
                    break;
            }

            
			ProgrammingCanvasModus pcm;
            // Ends an active palette selection before the palette views are destroyed.
            if (AppManager.UIMainModus != null && AppManager.UIMainModus.IsInProgrammingCanvasMode(out pcm))
            {
                if (pcm.EditModus.Modus is PaletteSelectionEditModus)
                {
                    pcm.EditModus.ReplaceTopModus(new IdleEditModus());
                }
            }

            ClearViews();

            foreach (PaletteView paletteView in paletteViews)
            {
                AddView(paletteView);
            }

            UpdatePaletteRect();
        }

        private void UpdatePaletteRect()
        {
            RectTransform panelRT = (RectTransform)transform.GetChild(0);
            float width = 0.0f;
            for (int i = 0; i < paletteViews.Count; ++i)
            {
                float w = paletteViews[i].rectTransform.sizeDelta.x;
                width += w;
            }
            // Adds the gaps between views and the padding. Three views 100 wide with spacing 10
            // and padding 5 + 5 give 300 + 20 + 10 = 330.
            width += (paletteViews.Count - 1) * horizontalLayoutGroup.spacing + horizontalLayoutGroup.padding.left + horizontalLayoutGroup.padding.right;

            panelRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            panelRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, panelRT.rect.height);
        }

        void OnDestroy()
        {
            // Removes the rescale handler added in Start, so a destroyed panel is not called back.
            UIScaleController.onRescaled -= ComputeRect;
        }
    }
}
