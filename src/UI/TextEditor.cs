/*
 * A reusable inline text editor built around an input field. Activate shows the parent object and
 * loads the starting text, and every change filters unprintable characters, updates a
 * remaining-character counter and runs Validate. Validate's result drives the error text, IsValid
 * and the field's background sprite. With rich text on, the input field's own text is made
 * transparent and a separate Text mirrors it each frame, wrapping illegal characters in red when
 * the input is invalid. Closing applies the edit only when it is valid and not cancelled, then
 * hides the parent at the end of the frame.
 */
using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
namespace UI
{
    public class TextEditor : MonoBehaviour
    {
        protected const string regexSpacesOnly = "^[\\s]+$";
        /// <summary>
        /// Subclasses set this and regexIllegalChars; ColorText uses regexIllegalChars as the
        /// replace pattern.
        /// </summary>
        protected string regexValidation;
        protected string regexIllegalChars;

        public CustomInputField customInputField;
        public Text displayText;

        public TextMeshProUGUI characterCounter;
        public TextMeshProUGUI errorText;

        public Sprite validBackground, invalidBackground;
        public bool setPositionOnInit;
        public bool useRichText = true;
        public float offsetFromTopBar = 10.0f;

        public bool isActive
        {
            get; set;
        }

        [System.NonSerialized]
        protected string currentString;

        public bool wasCanceled = false;

        private bool isValid;
        public bool IsValid
        {
            get
            {
                return isValid;
            }
            protected set
            {
                // Setting validity also swaps the field's background between the valid and invalid
                // sprites.
                customInputField.image.sprite = value ? validBackground : invalidBackground;
                isValid = value;
            }
        }


        /// <summary>
        /// Returns an error message, or an empty string when the input is acceptable; this base
        /// accepts everything.
        /// </summary>
        protected virtual string Validate()
        {
            return string.Empty;
        }

        protected virtual void ApplyEdit()
        {
            StartCoroutine(DeactivateTextEditor());
        }

        protected virtual void AttemptToClose()
        {
            if (IsValid && !wasCanceled)
            {
                ApplyEdit();
            }
        }

        protected virtual void Awake()
        {
            displayText.gameObject.SetActive(useRichText);
            // In rich-text mode the field's own glyphs get alpha 0, so only the overlaid
            // displayText is seen.
            customInputField.textComponent.color = useRichText ? new Color(0f, 0f, 0f, 0f) : new Color(0f, 0f, 0f, 1f);

            customInputField.onValueChange.RemoveAllListeners();
            customInputField.onValueChange.AddListener(OnValueChanged);

            customInputField.onEndEdit.RemoveAllListeners();
            // Ending the edit, whatever the text, goes through AttemptToClose, so the validity and
            // cancel checks always apply.
            customInputField.onEndEdit.AddListener((string a) => { AttemptToClose(); });

            if (setPositionOnInit)
            {
                SetPosition();
            }
        }

        void Update()
        {
            // Refreshes only when the mirror differs from the field, so the regex does not run on
            // unchanged frames.
            if (useRichText && displayText.text != customInputField.textComponent.text)
            {
                if (!IsValid)
                {
                    ColorText();
                }
                else
                {
                    displayText.text = customInputField.textComponent.text;
                }
            }

            // Escape closes only for BrickNameEditor instances; other editors ignore it here.
            if (Input.GetKeyDown(KeyCode.Escape) && this is BrickNameEditor)
            {
                AttemptToClose();
            }
        }

        private void SetPosition()
        {
            RectTransform rt = transform as RectTransform;
            // Puts the editor a fixed 23 units plus offsetFromTopBar below the top; with the
            // default 10 the y position is -33.
            rt.anchoredPosition = new Vector3(rt.anchoredPosition.x, -(23.0f + offsetFromTopBar), 0);
        }

        public void Activate(string initialText)
        {
            // The flag is reset so a cancel from a previous session does not block applying this
            // one.
            wasCanceled = false;
            transform.parent.gameObject.SetActive(true);

            isActive = true;

            EventSystem.current.SetSelectedGameObject(customInputField.gameObject);

            currentString = initialText;
            customInputField.text = initialText;
            if (useRichText)
            {
                displayText.text = customInputField.textComponent.text;
            }

            UpdateCounter();
        }

        public void CancelEdit()
        {
            // Set before the text is restored so a later AttemptToClose does not apply the
            // restored text.
            wasCanceled = true;
            customInputField.text = currentString;
            customInputField.Deselect();

            StartCoroutine(DeactivateTextEditor());
        }

        protected IEnumerator DeactivateTextEditor()
        {
            // Hiding waits until the end of the frame, after this frame's input and end-edit
            // handling.
            yield return new WaitForEndOfFrame();
            transform.parent.gameObject.SetActive(false);
            isActive = false;
        }

        protected void UpdateCounter()
        {
            if (characterCounter != null)
            {
                // Shows how many characters are left; a limit of 30 with "abc" entered shows 27.
                characterCounter.text = (customInputField.characterLimit - customInputField.text.Length).ToString();
            }
        }

        protected void ColorText()
        {
            if (useRichText)
            {
                MatchEvaluator marker = new MatchEvaluator(MarkAsInvalid);
                displayText.text = Regex.Replace(customInputField.textComponent.text, regexIllegalChars, marker);
            }
        }

        protected string MarkAsInvalid(Match match)
        {
            // Wraps each illegal match in a red rich-text colour tag.
            return "<color=#ff0000ff>" + match.Value + "</color>";
        }

        public virtual void OnValueChanged(string newValue)
        {
            string newText = TextHelper.FilterUnprintableCharacters(customInputField.text);
            // When filtering removed characters, the cleaned text is written back and this call
            // returns before counting or validating.
            if (!newText.Equals(customInputField.text))
            {
                customInputField.text = newText;
                return;
            }

            UpdateCounter();

            errorText.text = Validate();
            // Validity comes only from whether Validate returned an empty message.
            IsValid = errorText.text == string.Empty;
        }
    }
}
