/*
 * Overlay with a title and a requirements label, both filled from the overlay string table when
 * the base class localizes text.
 */
using UnityEngine;
using UnityEngine.UI;

public class WiringOverlay : BaseOverlay
{
    public TMPro.TextMeshProUGUI Title;
    public TMPro.TextMeshProUGUI Label;

    public override void Initialize()
    {
        base.Initialize();
    }

    protected override void LocalizeText()
    {
        base.LocalizeText();
        
        Title.text = locHelper.OverlayStringDescription("Wiring_Title");
        Label.text = locHelper.OverlayStringDescription("Wiring_Requirements");
    }

}
