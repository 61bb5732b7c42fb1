/*
 * Fills a brick information panel with localized labels and sizes it to fit, and it also starts
 * and cancels editing of the brick name. While the view is enabled, Localize is subscribed to
 * locale changes. Each call sets every label from its string key and then runs AdjustWidth.
 * AdjustWidth widens the parent panel to fit the battery label and pushes the new width down to
 * every descendant tagged BrickInfoAdjustable. Awake records the parent's starting width, which
 * AdjustWidth uses as the minimum.
 */
using Managers;

using TMPro;

using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class BrickInformationView : MonoBehaviour
    {
        // unity handles in Editor
        public BrickNameEditor brickNameEditor;
        public EditBar editBar;

        public TextMeshProUGUI BrickInformationTitleLabel;
        public TextMeshProUGUI NameLabel;
        public TextMeshProUGUI BatteryLevelLabel;
        public TextMeshProUGUI FirmwareLabel;
        public TextMeshProUGUI MemoryLabel;

        public Button DisconnectBtn;
        public Button AvailableBricksBtn;

        private static readonly string BrickInformationTitleKey = "TabletStrings.HardwarePageBrickInfoTitleLabel";
        private static readonly string NameKey = "TabletStrings.HardwarePageBrickNameLabel";
        private static readonly string BatteryLevelKey = "TabletStrings.HardwarePageBrickBatteryLabel";
        private static readonly string FirmwareKey = "TabletStrings.HardwarePageBrickFirmwareLabel";
        private static readonly string MemoryKey = "TabletStrings.HardwarePageBrickMemoryLabel";

        private static readonly string DisconnectKey = "DeviceManager.TooltipDisconnect";
        public static readonly string AvailableBricksKey = "TabletStrings.HardwarePageDeviceListHeaderLabel";

        private float defaultPanelWidth;
        private const float margin = 40f;

        void Awake()
        {
            // The parent's width at wake is kept as the baseline, so the panel never shrinks below
            // its authored size.
            defaultPanelWidth = (transform.parent as RectTransform).rect.width;
        }

        private void AdjustWidth()
        {
            float w = BatteryLevelLabel.GetWidthForString(BatteryLevelLabel.text) + 35;
            // For example, with defaultPanelWidth 400 and margin 40, the floor is 360. A battery
            // text 300 wide gives w = 335, so newWidth stays 360 and the parent stays 400. A text
            // 400 wide gives 435, and the parent becomes 475.
            float newWidth = Mathf.Max(defaultPanelWidth - margin, w); // margin is the juiciness we put for padding
            (transform.parent as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth + margin);
            AdjustChildren(transform, newWidth);
        }

        private void AdjustChildren(Transform t, float newWidth)
        {
            RectTransform rt = null;
            foreach (Transform child in t)
            {
                if (child == t)
                {
                    continue;
                }

                rt = child as RectTransform;
                // Only tagged RectTransforms are resized to the inner width. The recursion still
                // descends through every child, so tagged objects nested under untagged ones are
                // reached as well.
                if (rt.tag.Equals("BrickInfoAdjustable"))
                {
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
                }

                AdjustChildren(child, newWidth);
            }
        }

        private void Localize(BlockDefs.ILocalizationHelper loc)
        {
            BrickInformationTitleLabel.text = loc.LocalizedString(BrickInformationTitleKey);
            NameLabel.text = loc.LocalizedString(NameKey);
            BatteryLevelLabel.text = loc.LocalizedString(BatteryLevelKey);
            FirmwareLabel.text = loc.LocalizedString(FirmwareKey);
            MemoryLabel.text = loc.LocalizedString(MemoryKey);
            // The name label's minimum layout width is set to its localized text width, so the
            // layout cannot squeeze it below the translated string.
            NameLabel.GetComponent<LayoutElement>().minWidth = NameLabel.GetWidthForString(NameLabel.text);

            // Button captions are relabeled only while the button object is active. A button
            // activated later keeps its previous text until the next locale change.
            if (DisconnectBtn.gameObject.activeSelf)
            {
                if (DisconnectBtn.GetComponentInChildren<TextMeshProUGUI>() != null)
                {
                    DisconnectBtn.GetComponentInChildren<TextMeshProUGUI>().text = loc.LocalizedString(DisconnectKey);
                }
            }

            if (AvailableBricksBtn.gameObject.activeSelf)
            {
                if (AvailableBricksBtn.GetComponentInChildren<TextMeshProUGUI>() != null)
                {
                    // The caption gets the connected EV3 count appended, for example "header (2)".
                    AvailableBricksBtn.GetComponentInChildren<TextMeshProUGUI>().text = loc.LocalizedString(AvailableBricksKey) + " (" + AppManager.Instance.BluetoothManager.ConnectedEV3s.Count + ")";
                }
            }

            // Width is adjusted after every label has its new text, because it measures the
            // battery label's text.
            AdjustWidth();
        }

        private void OnEnable()
        {
            BuildConfigurationManager.Instance.OnLocaleChanged += Localize;
        }

        private void OnDisable()
        {
            BuildConfigurationManager.Instance.OnLocaleChanged -= Localize;
        }

        public void CancelEditBrickName()
        {
            // Editor cancellation is skipped when the editor is missing or inactive, but the edit
            // bar fades out in every case.
            if (brickNameEditor != null && brickNameEditor.isActiveAndEnabled)
            {
                brickNameEditor.CancelEdit();
            }

            editBar.FadeOut();
        }

        // Events trigger
        public void BeginEditBrickName()
        {
            editBar.FadeIn();

            editBar.OnEditNameActivated(null);

            // The editor opens with the current brick's stored name taken from the
            // BluetoothManager.
            var brick = AppManager.Instance.BluetoothManager.Brick;
            brickNameEditor.Activate(brick.BrickInformation.BrickName);
        }
    }
}
