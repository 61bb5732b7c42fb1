using Messaging;
using UnityEngine;

public class HardwarePageBase : MonoBehaviour {

    void OnEnable() {
        // Mode events are only heard while the component is enabled, so disabling it mid-page
        // skips the leave callbacks.
        Messaging.NotificationCenter.Instance.ModusEnter += ModusEnter;
        Messaging.NotificationCenter.Instance.ModusLeave += ModusLeave;
    }

    void OnDisable () {
        Messaging.NotificationCenter.Instance.ModusEnter -= ModusEnter;
        Messaging.NotificationCenter.Instance.ModusLeave -= ModusLeave;
    }

    void ModusEnter(object sender, NotificationCenter.ModusEventArgs args) {
        // Both enter and leave react only to edit-mode entries of the hardware page mode.
        if (args.IsEditModus && args.Modus is Modi.HardwarePageModus) {
            // Brick connect events are subscribed only while the hardware page mode is active, and
            // ModusLeave removes them again. A leave missed while disabled left them subscribed,
            // so they are removed first and never held twice.
            NotificationCenter.Instance.PBrickConnected -= PBrickConnected;
            NotificationCenter.Instance.PBrickDisconnected -= PBrickDisconnected;
            NotificationCenter.Instance.PBrickConnected += PBrickConnected;
            NotificationCenter.Instance.PBrickDisconnected += PBrickDisconnected;

            HardwarePageModusEnter();
        }
    }

    void ModusLeave(object sender, NotificationCenter.ModusEventArgs args) {
        if (args.IsEditModus && args.Modus is Modi.HardwarePageModus) {
            NotificationCenter.Instance.PBrickConnected -= PBrickConnected;
            NotificationCenter.Instance.PBrickDisconnected -= PBrickDisconnected;

            HardwarePageModusLeave();
        }
    }

    protected virtual void HardwarePageModusEnter () { }
    protected virtual void HardwarePageModusLeave () { }

    protected virtual void PBrickConnected(object sender, NotificationCenter.PBrickConnectedEventArgs e) { }
    protected virtual void PBrickDisconnected (object sender, NotificationCenter.PBrickEventArgs e) { }
}
