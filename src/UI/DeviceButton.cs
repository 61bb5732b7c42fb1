/*
 * Button for one detected device. A click disables every DeviceButton in the scene and tells the
 * owning DetectedDevice that pairing began. It then shows the load spinner and starts the
 * connection through the device.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace UI
{
    public class DeviceButton : MonoBehaviour
    {
        public DetectedDevice Device;
        public Image LoadIndicatorImage;

        TextMeshProUGUI DeviceName;
        Button button;

        void Awake()
        {
            DeviceName = GetComponentInChildren<TextMeshProUGUI>();
            DeviceName.color = Consts.DarkGrayTextColor;
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        public void SetDeviceName(string newName)
        {
            DeviceName.text = newName;
        }

        public void OnClick()
        {
            // The search finds this button too, so it also turns non-interactive and loses its
            // listeners.
            DeviceButton[] buttons = FindObjectsOfType(typeof(DeviceButton)) as DeviceButton[];

            foreach(DeviceButton button in buttons)
            {
                button.Deactivate();
            }

            // Called without a null check, so the device's onBeganPairing needs a subscriber.
            Device.onBeganPairing(Device);
            ToggleLoadIndicator(true);
            Device.ConnectToEV3();
        }

        // prevent the user from being able to press another button
        // after user has chosen to pair with a device. 
        public void Deactivate()
        {
            button.interactable = false;
            button.onClick.RemoveAllListeners();
        }

        public void ToggleLoadIndicator(bool enable)
        {
            LoadIndicatorImage.gameObject.SetActive(enable);
        }
    }
}
