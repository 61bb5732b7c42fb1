/*
 * Numeric keypad popup that builds digit, sign and decimal buttons and turns the typed text into
 * the adorned parameter's value. The digits and the sign are stored separately, then joined for
 * display and for parsing. The buttons call back into AppendString and NegateField. After each
 * accepted edit the text is redrawn; when it parses, the value is clamped to the definition's
 * minimum and maximum and written to ParameterRawValue, and a red border marks a clamped value.
 * ClearField resets the input, the border and the delete button.
 */
using System.Globalization;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Managers;
using Utils;
using UI;

namespace Views
{
    public class DialPadAdorner : BaseAdorner
    {
        public TMPro.TextMeshProUGUI InputText;
        public GameObject DialPadButtonPrefab;
        public RectTransform ButtonArea;
        public Button DeleteAllButton;
        public Image TextBorder;

        /// <summary>
        /// Both sprites are loaded in Initialize: the grey one is the normal border and the red one
        /// marks a clamped value.
        /// </summary>
        private Sprite greyBorder;
        private Sprite redBorder;

        /// <summary>
        /// Initialize sets both flags to true, so both bounds are checked on every update.
        /// </summary>
        private bool doRangeCheckMin;
        private bool doRangeCheckMax;
        private float minValue;
        private float maxValue;

        /// <summary>
        /// Listed in keypad order, with 7-8-9 on the top row; Initialize adds the culture's decimal
        /// separator after "0".
        /// </summary>
        private string[] buttons = new string[] {
            "7", "8", "9", "4", "5", "6", "1", "2", "3", "+/-", "0"
        };

        private string inputValue = string.Empty;
        /// <summary>
        /// Holds either "-" or an empty string, kept apart from the digits so that toggling the
        /// sign never changes them.
        /// </summary>
        private string inputIsNegative = string.Empty;

        public override void Initialize(IAdornable iAdornable, AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container)
        {
            base.Initialize(iAdornable, adornerTypeDefinition, container);

            AdornerType = AdornerType.DialPad;
            DeleteAllButton.interactable = false;

            SpriteManager spriteManager = AppManager.Instance.SpriteManager;
            greyBorder = spriteManager.Load("GreyBorder",string.Empty);
            redBorder = spriteManager.Load("RedBorder",string.Empty);

            TextBorder.sprite = greyBorder;

            minValue = adornerTypeDefinition.MinValue;
            maxValue = adornerTypeDefinition.MaxValue;
            doRangeCheckMin = true;
            doRangeCheckMax = true;

            // Removes any buttons left from an earlier setup so the keypad is not built twice.
            foreach (Transform child in ButtonArea)
            {
                Destroy(child.gameObject);
            }
            foreach (string button in buttons)
            {
                CreateDialPadButton(button);
            }

            // Add decimal input
            CreateDialPadButton(BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat.NumberDecimalSeparator);

            // Called once all twelve buttons have been created.
            SetLayoutParamsToRectTransform();
        }

        void CreateDialPadButton(string value)
        {
            GameObject buttonPrefab = Instantiate(DialPadButtonPrefab);
            // Each button gets this adorner and its own label so it can call back when pressed.
            buttonPrefab.GetComponent<AdornerDialPadButton>().Initialize(this, value);
            RectTransform buttonTransform = buttonPrefab.transform as RectTransform;
            buttonTransform.SetParent(ButtonArea);
            // Scale is reset after reparenting so the button keeps its prefab size.
            buttonTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// For example, "-" and "12" give "-12".
        /// </summary>
        string CombinedInput { get { return inputIsNegative + inputValue; } }

        public void ClearField()
        {
            inputValue = string.Empty;
            inputIsNegative = string.Empty;
            InputText.text = string.Empty;
            DeleteAllButton.interactable = false;
            TextBorder.sprite = greyBorder;
            InputText.color = Consts.BlackColor;
        }

        void UpdateParameterValue()
        {
            float value;
            // The current separator is swapped for "." and parsed invariantly, so input like "1,5"
            // under a comma culture parses as 1.5. Text that fails to parse leaves the parameter
            // unchanged.
            if (float.TryParse(CombinedInput.Replace(
                    BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat.NumberDecimalSeparator, "."), 
                NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
                // Example: with min 0 and max 100, typing 150 stores 100 and shows the red border,
                // while the text still reads 150.
                bool inRange = true;
                if (doRangeCheckMin && value < minValue)
                {
                    inRange = false;
                    value = minValue;
                }
                if (doRangeCheckMax && value > maxValue)
                {
                    inRange = false;
                    value = maxValue;
                }

                if (!inRange)
                {
                    TextBorder.sprite = redBorder;
                } else
                {
                    TextBorder.sprite = greyBorder;
                    InputText.color = Consts.BlackColor;
                }

                ParameterRawValue = value;
            }

        }

        void UpdateDisplayValue()
        {
            TextHelper.SetTextAndTruncateWithDots(InputText, CombinedInput);
        }

        public void AppendString(string str)
        {
            // Builds the candidate text without the sign, which is added only later through
            // CombinedInput.
            string possibleNewInput = (inputValue + str).Trim();

            //Input is empty or just a decimal, reset
            if (possibleNewInput == string.Empty ||
                possibleNewInput == BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat.NumberDecimalSeparator)
            {
                // An empty input or a lone separator is kept without parsing, because a lone
                // separator does not parse; the parameter keeps its value.
                inputValue = possibleNewInput;
                UpdateDisplayValue();
                if (possibleNewInput == BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat.NumberDecimalSeparator)
                {
                    DeleteAllButton.interactable = true;
                }
                return;
            }

            float value;
            // Input that does not parse is dropped and the stored text stays as it was; for
            // example, typing a second separator after "1.5" fails to parse.
            if (!float.TryParse(possibleNewInput.Replace(BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat.NumberDecimalSeparator, "."), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return;
            }

            DeleteAllButton.interactable = true;

            // Try needed to remove un-needed first zero.
            if (inputValue == "0" && str != BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat.NumberDecimalSeparator)
            {
                // For example, "0" followed by "5" becomes "5", while "0" followed by the
                // separator becomes "0." so the zero is kept.
                inputValue = str;
            } else 
            {
                inputValue = possibleNewInput;
            }

            UpdateDisplayValue();
            // The display is updated before the parameter, so the text shows what was typed even
            // when the value is clamped.
            UpdateParameterValue();
        }

        public void NegateField()
        {
            inputIsNegative = (inputIsNegative == string.Empty) ? "-" : string.Empty;
            UpdateDisplayValue();
            // Checks the displayed text, so a lone "-" still enables the delete-all button.
            if (InputText.text.Length > 0)
            {
                DeleteAllButton.interactable = true;
            }
            else
            {
                DeleteAllButton.interactable = false;
            }
            // The parameter is updated only when there are digits; "-" alone or a minus with a
            // lone separator would not parse.
            if (inputValue.Length > 0 && inputValue != BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat.NumberDecimalSeparator)
            {
                UpdateParameterValue();
            }
        }

    }
}
