/*
 * Shows a scrollable help dialog for connecting over Bluetooth, with three text steps, an image, a
 * help link and a connect button, sized to fit its content. Initialize starts the SetupLayout
 * coroutine. The coroutine waits until layout gives the image a width, then sizes the image row
 * and adds up the child heights. It limits the dialog to three quarters of the adorner canvas,
 * resizes and repositions the container, and then fires OnInitCompleted. The connect path starts
 * scanning and opens the connection dialog if Bluetooth is on; otherwise it asks the user to turn
 * Bluetooth on and, if that succeeds, runs again on the BluetoothOn notification. A brick
 * connection, an app pause or Close destroys the container.
 */
using System;
using System.Collections;
using BlockDefs;
using Bluetooth;
using LEGO.WelraLor.Logger;
using Managers;
using Messaging;
using Model;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Views
{
    public class ConnectHelpAdorner : BaseAdorner, IDrillDown
    {
        /// <summary>
        /// Its top offset (offsetMax.y) is subtracted from the summed content height in
        /// GetContentHeight.
        /// </summary>
        public RectTransform scrollWindow;
        public RectTransform content;
        public Image imageEV3;
        public TextMeshProUGUI stepOneText;
        public TextMeshProUGUI stepTwoText;
        public TextMeshProUGUI stepThreeText;
        public TextMeshProUGUI moreHelpLink;
        public TextMeshProUGUI connectButtonLabel;

        /// <summary>
        /// Assigned from Container in SetupLayout and null before that, which is why Close checks
        /// it.
        /// </summary>
        private AdornerContainerView adornerContainerView;
        private VerticalLayoutGroup vertLayoutGroup;
        /// <summary>
        /// Three quarters of the adorner canvas height, set in SetDialogSize; it stays zero until
        /// SetupLayout reaches that step.
        /// </summary>
        private float maxHeight;

        private const float popupOffset = 5f;

        /// <summary>
        /// Invoked once, at the very end of SetupLayout, after the dialog has been sized and
        /// repositioned.
        /// </summary>
        public Action OnInitCompleted;

        public ListAdorner ParentListAdorner { get; set; }

        public void Awake()
        {
            vertLayoutGroup = content.GetComponent<VerticalLayoutGroup>();
            SetTextColors();
        }

        /// <summary>
        /// Putting the app in the background closes the help dialog by destroying its container.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                adornerContainerView.DestroySelf(false);
            }
        }

        void OnDestroy()
        {
            // Removes both handlers so these singletons stop calling into a destroyed object;
            // RelaunchInAppBluetooth may never have been added, and removing a handler that is
            // absent does nothing.
            BuildConfigurationManager.Instance.OnLocaleChanged -= SetLocalizedText;
            NotificationCenter.Instance.BluetoothOn -= RelaunchInAppBluetooth;
        }

        public override void Initialize(IAdornable iAdornable, AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container)
        {
            base.Initialize(iAdornable, adornerTypeDefinition, container);
            StartCoroutine(SetupLayout());
            // Any brick connection closes this help dialog.
            NotificationCenter.Instance.PBrickConnected += (sender,e) => Close();
        }

        IEnumerator SetupLayout()
        {
            adornerContainerView = Container;
            // Reparented under the container before any measuring, so the rects read below are in
            // its layout.
            transform.SetParent(adornerContainerView.transform);

            // init content size
            content.sizeDelta = new Vector2(content.sizeDelta.x, 1000);

            // Localize text
            BuildConfigurationManager.Instance.OnLocaleChanged += SetLocalizedText;

            // Waits frame by frame until layout gives the image a nonzero width, because
            // SetEV3ImageHeight scales by that width and would otherwise get a zero height.
            while (Mathf.Approximately(imageEV3.rectTransform.rect.width, 0f))
            {
                yield return null;
            }
            // The image row must be sized first, because its height is one of the child heights
            // that GetContentHeight adds up.
            SetEV3ImageHeight();
            float contentHeight = GetContentHeight();
            SetDialogSize(contentHeight);

            // The preferred height is the full content and the maximum is capped; for example, an
            // 800-unit canvas gives maxHeight 600, so 900 units of content show in a 600-unit
            // dialog that scrolls.
            LayoutParams.PreferredWidth = (transform as RectTransform).rect.width;
            LayoutParams.MaxHeight = Mathf.Min(maxHeight, contentHeight);
            LayoutParams.PreferredHeight = contentHeight;

            // The content keeps its full height so that every child lies inside the scroll area
            // even when the dialog is capped.
            content.sizeDelta = new Vector2(content.sizeDelta.x, contentHeight);

            // resize parent dialog if it's initialized already
            if (adornerContainerView.CurrentAdorner == this)
            {
                adornerContainerView.Resize(LayoutParams, 0f);
            }
            // Puts the content back at the top of the scroll view.
            content.anchoredPosition3D = Vector3.zero;
            adornerContainerView.Reposition();
            if (OnInitCompleted != null)
            {
                OnInitCompleted();
            }
        }

        /// <summary>
        /// Locale-change handler that replaces the title and every label with the string for the
        /// new locale.
        /// </summary>
        void SetLocalizedText(ILocalizationHelper locHelper)
        {
            Title = locHelper.LocalizedString("Android.ConnectHelpHeader");
            stepOneText.text = locHelper.LocalizedString("Android.ConnectHelpStepOne");
            stepTwoText.text = locHelper.LocalizedString("Android.ConnectHelpStepTwo");
            stepThreeText.text = locHelper.LocalizedString("Android.ConnectHelpStepThree");
            connectButtonLabel.text = locHelper.LocalizedString("Android.ConnectHelpConnectButtonLabel");
            moreHelpLink.text = locHelper.LocalizedString("Android.ConnectHelpMoreHelpLinkLabel");
        }

        void SetTextColors()
        {
            // The colour is applied to the parent of each step text, so it reaches the graphics in
            // that step's row and not only the label.
            GuiUtil.SetGraphicColor(stepOneText.transform.parent, Consts.GrayTextColor);
            GuiUtil.SetGraphicColor(stepTwoText.transform.parent, Consts.GrayTextColor);
            GuiUtil.SetGraphicColor(stepThreeText.transform.parent, Consts.GrayTextColor);
        }

        string GetLocalizedURL()
        {
           // The help URL comes from the configuration endpoint data, and OpenHelpLink opens it.
           return AppManager.Instance.ConfigurationEndPointManager.ConfigurationData.endpoints.tabletbluetoothsupport;
        }

        void SetEV3ImageHeight()
        {
            Vector2 imageDim = new Vector2(imageEV3.sprite.texture.width, imageEV3.sprite.texture.height);
            // Scales the texture to the width the image got from layout; for example, a 400×200
            // texture in a 300-wide rect gives a ratio of 0.75 and a height of 150, plus the row's
            // top and bottom padding.
            float aspectRatio = (float)(imageEV3.rectTransform.rect.width / imageDim.x);

            var layoutGroup = imageEV3.transform.parent.GetComponent<HorizontalLayoutGroup>();
            var layoutElement = imageEV3.transform.parent.GetComponent<LayoutElement>();

            float height = imageDim.y * aspectRatio + layoutGroup.padding.top + layoutGroup.padding.bottom;

            // Setting both the minimum and the preferred height stops the layout from shrinking
            // the image row.
            layoutElement.minHeight = height;
            layoutElement.preferredHeight = height;
        }

        public float GetContentHeight()
        {
            float height = 0f;
            float childrenWithHeight = 0f;
            // Iterates over the direct children of content. For example, children of 100, 200 and
            // 50 with padding 10+10 and spacing 20 give 350 + 20 + 40 = 410, and a negative
            // offsetMax.y then adds that inset to the total.
            foreach (RectTransform rt in content)
            {
                height += rt.rect.height;
                childrenWithHeight++;
            }

            float verticalPadding = vertLayoutGroup.padding.top + vertLayoutGroup.padding.bottom;
            float totalSpacing = vertLayoutGroup.spacing * (childrenWithHeight - 1);

            return height + verticalPadding + totalSpacing - scrollWindow.offsetMax.y;
        }

        void SetDialogSize(float totalHeight)
        {
            // The cap is 75% of the canvas height; SetupLayout also reuses it as
            // LayoutParams.MaxHeight.
            maxHeight = (AppManager.Instance.GUIManager.AdornerCanvas.transform as RectTransform).rect.height * 0.75f;
            (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Min(maxHeight, totalHeight));
            (content.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalHeight);
        }

        public void OpenHelpLink()
        {
            Application.OpenURL(GetLocalizedURL());
        }

        /// <summary>
        /// Called from the dialog's connect button and again from RelaunchInAppBluetooth after
        /// Bluetooth turns on.
        /// </summary>
        public void LaunchInAppBluetooth()
        {
            if (AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.IsBluetoothEnabled)
            {
                logger.Debug("LaunchInAppBluetooth");
                IBluetoothManagerWrapper wrapper = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper;
                wrapper.StartScanningForEV3s();

                AppManager.Instance.GUIManager.DialogController.DisplayConnectionDialog();
            }
            else
            {
                // Any running scan is stopped before the enable prompt is shown.
                AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.StopScanningForEV3s();
                AppManager.Instance.GUIManager.DialogController.DisplayEnableBluetoothDialog(
                    () => { EnableBluetooth(); },
                    () => {
                        logger.Debug("User did NOT accept to enable bluetooth in app");
                    }
                );
            }
        }

        public void Close()
        {
            if (adornerContainerView != null)
            {
                adornerContainerView.DestroySelf(false);
            }
        }

        /// <summary>
        /// Runs on the BluetoothOn notification and does nothing while another dialog is on screen.
        /// </summary>
        void RelaunchInAppBluetooth(object sender, EventArgs e) {
            if (!AppManager.Instance.GUIManager.IsDisplayingDialog())
            {
                LaunchInAppBluetooth();
            }
        }

        void EnableBluetooth()
        {
            logger.Debug("User accepted to enable bluetooth in app");
            // If the enable request is accepted, the dialog waits for BluetoothOn to retry the
            // connection; removing the handler before adding it keeps a single subscription when
            // the user accepts more than once.
            bool accepted = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EnableBluetooth();
            if (accepted)
            {
                NotificationCenter.Instance.BluetoothOn -= RelaunchInAppBluetooth;
                NotificationCenter.Instance.BluetoothOn += RelaunchInAppBluetooth;
                return;
            }
            // If Bluetooth could not be enabled, an error dialog is shown, built from localization
            // keys.
            AppManager.Instance.GUIManager.DialogController.DisplayErrorDialog(
                "Android.UnableToEnableBluetoothTitle",
                "Android.UnableToEnableBluetooth",
                "GeneralEditor.OkButton",
                null
            );
        }

        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
