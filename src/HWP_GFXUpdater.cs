/*
 * Swaps the brick and background sprites on a hardware page between connected and disconnected
 * images. The swap is driven by brick connect and disconnect events, or by ResetValues, which
 * reads the current connection state. Initialize has to run before any background update, because
 * otherwise aspectIs1610 stays false and the non-16:10 assets and sizing are used. Sprites are
 * loaded by name through the app's SpriteManager.
 */
using Bluetooth;

using static Messaging.NotificationCenter;

using Managers;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handle the individual graphics updating
/// </summary>
public class HWP_GFXUpdater : HardwarePageBase
{
    public UnityEngine.UI.Image Background;
    public UnityEngine.UI.Image EV3;

    private bool aspectIs1610;

    public void Initialize()
    {
        // A ratio of 1.6 means 16:10. For example, 1920x1200 gives 1.6 and selects the _16x10
        // backgrounds, while 1920x1080 gives about 1.78 and does not.
        aspectIs1610 = (float)Screen.currentResolution.width / (float)Screen.currentResolution.height == 1.6f;
    }

    protected override void PBrickConnected(object sender, PBrickConnectedEventArgs e)
    {
        UpdateEV3(true);
        UpdateBackground(true);
    }

    protected override void PBrickDisconnected(object sender, PBrickEventArgs e)
    {
        PBrick pBrick = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.PBrick;
        // A disconnect only switches the page to its sleeping look when no brick remains or when
        // the dropped brick was the active one. Losing some other brick leaves the visuals
        // unchanged.
        if (pBrick == null || e.IsActiveBrickDisconnect)
        {
            UpdateEV3(false);
            UpdateBackground(false);
        }
    }

    private void UpdateEV3(bool connected)
    {
        if (connected)
        {
            EV3.sprite = AppManager.Instance.SpriteManager.Load("HWPage_Brick_On");
        }
        else
        {
            EV3.sprite = AppManager.Instance.SpriteManager.Load("HWPage_Brick_Zzz");
        }
    }

    // For pixel-perfection of non-16:10 resolutions, we need to load different assets for them.
    // This function selects the version of the background image to use based on whether
    // the hardware page is connected or not, and the screen aspect.
    private void UpdateBackground(bool connected)
    {
        string pictureName;
        if (aspectIs1610)
        {
            pictureName = connected ? "HWPage_Hardware_Background_Connected_Retail_16x10" : "HWPage_Hardware_Background_NotConnected_Retail_16x10";
        }
        else
        {
            // GetComponentInChildren also searches the Background object itself. The height of the
            // first RectTransform it finds is forced to 768 before the sprite is assigned.
            RectTransform backgroundRT = Background.gameObject.GetComponentInChildren<RectTransform>();
            backgroundRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 768f);

            pictureName = connected ? "HWPage_Hardware_Background_Connected_Retail" : "HWPage_Hardware_Background_NotConnected_Retail";
        }

        Background.sprite = AppManager.Instance.SpriteManager.Load(pictureName);
    }

    public void ResetValues()
    {
        var bluetoothManager = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper;

        // The method returns without touching any sprite when the Bluetooth wrapper or its comm
        // server does not exist yet.
        if (bluetoothManager == null || bluetoothManager.EV3CommServer == null)
        {
            return;
        }

        // A non-null PBrick is treated as connected.
        bool connected = bluetoothManager.EV3CommServer.PBrick != null;

        UpdateEV3(connected);
        UpdateBackground(connected);
    }
}
