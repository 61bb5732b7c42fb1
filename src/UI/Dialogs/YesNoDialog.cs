/*
 * Confirmation dialog with a header, a body and two buttons. Init fills in the texts and wires the
 * buttons, then a coroutine resizes the layout to fit the text once the frame ends. Each button
 * runs its optional callback and then closes the dialog with animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Managers;
using TMPro;
using Utils;


namespace UI.Dialogs
{
    public class YesNoDialog : BaseDialog
    {

        public TextMeshProUGUI headerText;
        public TextMeshProUGUI yesText;
        public TextMeshProUGUI noText;
        public TextMeshProUGUI bodyText;

        public Button yesButton;
        public Button noButton;

        public Sprite singleButtonImage;

        public System.Action onYesCallback;
        public System.Action onNoCallback;

        public string headerLabel;
        public string yesLabel;
        public string noLabel;
        public string bodyLabel;

        /// <summary>
        /// Container resized by ResizeNextFrame; Init must set it before that coroutine runs.
        /// </summary>
        DialogPanel dialogContainer;

        public override void OnFullyOpened()
        {
        }

        public override void InitializeFromAwake()
        {
            return;
        }

        /// <summary>
        /// Listeners are added on each call, so calling Init twice on one dialog runs a callback
        /// twice per click.
        /// </summary>
        public void Init(DialogPanel dialogContainer, string yesLabel, string noLabel, string headerLabel, string bodyLabel, System.Action yesCallback=null, System.Action noCallback=null)
        {
            this.dialogContainer = dialogContainer;
            this.yesLabel = yesLabel;
            this.noLabel = noLabel;
            this.headerLabel = headerLabel;
            this.bodyLabel = bodyLabel;
            this.onYesCallback = yesCallback;
            this.onNoCallback = noCallback;
            
            yesText.text = yesLabel;
            noText.text = noLabel;
            headerText.text = headerLabel;
            bodyText.text = bodyLabel;

            yesButton.onClick.AddListener(OnYesClick);
            noButton.onClick.AddListener(OnNoClick);

            StartCoroutine(ResizeNextFrame());
        }

        /// <summary>
        /// Swaps in the single-button sprite and anchors the button from (0,0) to (1,0), so it
        /// spans the parent's full width along its bottom edge.
        /// </summary>
        private void MakeButtonFillWidth(Button button)
        {
            button.image.sprite = this.singleButtonImage;
            button.image.rectTransform.anchorMin = Vector2.zero;
            button.image.rectTransform.anchorMax = Vector2.right;
        }

        public IEnumerator ResizeNextFrame()
        {
            yield return new WaitForEndOfFrame(); // let's wait for the layout to work before we grab the size
            
            // Resize the body
            Vector2 bodySize = bodyText.GetSizeForString(bodyText.text);
            // Min and preferred height both take the measured text height, so the body's row is
            // sized to its text.
            bodyText.GetComponentInParent<LayoutElement>().minHeight = bodySize.y;
            bodyText.GetComponentInParent<LayoutElement>().preferredHeight = bodySize.y;
            
            // Resize the title
            Vector2 titleSize = headerText.GetSizeForString(headerText.text);
            float titleHeight = titleSize.y;
            headerText.GetComponentInParent<LayoutElement>().minHeight = titleHeight;

            // Resize the dialog
            RectTransform rt = this.dialogContainer.transform as RectTransform;
            LayoutRebuilder.ForceRebuildLayoutImmediate(rt); // force update the new layout so we can calculate it's new height

            HorizontalOrVerticalLayoutGroup layoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, layoutGroup.minHeight);

            LayoutRebuilder.ForceRebuildLayoutImmediate(rt); // force update the new layout so we can calculate it's new height
        }

        public void OnYesClick()
        {
            // A null callback just closes the dialog.
            if (this.onYesCallback != null)
            {
                this.onYesCallback();
            }
            Close(true, null);
        }

        public void OnNoClick()
        {
            // A null callback just closes the dialog.
            if (this.onNoCallback != null)
            {
                this.onNoCallback();
            }
            Close(true, null);
        }
    }
}
