/*
 * Binds one Port model to a port widget in a Unity UI hierarchy and redraws it on request. The
 * constructor finds the background, type and mode images and the value text among the widget's
 * children. UpdateState then redraws all of them from the Port's current fields; the background
 * also depends on the app's Bluetooth brick.
 */
using System.Reflection;
using Bluetooth.EV3;
using DeviceTypes;
using LEGO.WelraLor.Logger;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EV3UI
{
    public class UIPort
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Image backgroundImg;
        private TextMeshProUGUI value;
        private Image typeImage;
        private Image modeImage;

        Port port;
        public Port Port { get { return this.port; } }

        /// <summary>
        /// Images are matched by exact GameObject name, and the background must be named "Port "
        /// plus the port name, e.g. "Port A". If several children share a name, the last one found
        /// is kept. Missing parts are only logged, so construction still completes.
        /// </summary>
        public UIPort(GameObject obj, Port port)
        {
            // Must be set before the loop because Port.Name reads this field.
            this.port = port;
            foreach (Image img in obj.GetComponentsInChildren<Image>())
            {
                if (img.name.Equals("TypeImg"))
                {
                    typeImage = img;
                }
                else if (img.name.Equals("ModeImg"))
                {
                    modeImage = img;
                }
                else if (img.name.Equals("Port " + Port.Name))
                {
                    backgroundImg = img;
                }
            }
            value = obj.GetComponentInChildren<TextMeshProUGUI>();
            if (backgroundImg == null || typeImage == null || modeImage == null || value == null)
            {
                logger.Error("UIPort - not all fields initialized correctly for Port '" + Port.Name + "' - Background: " + backgroundImg + ", DeviceType image: " + typeImage + ", Mode image: " + modeImage + ", Value: " + value);
            }
        }

        public void UpdateState()
        {
            UpdateBackground();
            UpdateValue();
            UpdateDeviceTypeAndMode();
        }

        public void UpdateBackground()
        {
            // The active sprite needs a detected, not manually added, device and a connected
            // brick. For port A this loads "MiniHardware_A_Active", and otherwise
            // "MiniHardware_A_Normal".
            if (Port.DeviceType != null && !Port.IsDeviceManuallyAdded && AppManager.Instance.BluetoothManager.Brick.PBrick != null)
            {
                backgroundImg.sprite = AppManager.Instance.SpriteManager.Load("MiniHardware_" + Port.Name + "_Active", string.Empty);
            }
            else
            {
                backgroundImg.sprite = AppManager.Instance.SpriteManager.Load("MiniHardware_" + Port.Name + "_Normal", string.Empty);
            }
        }

        public void UpdateValue()
        {
            string finalValue = null;
            
            // NaN counts as no reading. Without a reading, a manually added device shows "0" and
            // any other port shows an empty string. Readings are formatted with the current
            // culture.
            if (Port.Value != null && !float.IsNaN(Port.Value.Value))
            {
                finalValue = Port.Value.Value.ToString();
            }
            else if (Port.IsDeviceManuallyAdded)
            {
                finalValue = "0";
            }
            else
            {
                finalValue = string.Empty;
            }
            value.text = finalValue;
        }

        public void UpdateDeviceTypeAndMode()
        {
            typeImage.sprite = DeviceTypeUIHelper.GetTypeImage(Port.DeviceType);
            // The mode image follows the detected ModeID, not ManuallyConfiguredModeID, and is
            // cleared when no mode is reported.
            if (Port.ModeID != null)
            {
                modeImage.sprite = DeviceTypeUIHelper.GetModeImage(Port.DeviceType, Port.ModeID.Value);
            }
            else
            {
                modeImage.sprite = null;
            }
        }
    }
}
