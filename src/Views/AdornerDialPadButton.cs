/*
 * Builds one key of a dial pad: the label text is shown, and a click either negates the dial pad's
 * field, for the "+/-" key, or appends the label to that field.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class AdornerDialPadButton : MonoBehaviour
    {
        public DialPadAdorner DialPad;

        public TextMeshProUGUI Value;

        public void Initialize(DialPadAdorner dialPad, string value)
        {
            DialPad = dialPad;
            Value.text = value;
            if (value == "+/-")
            {
                GetComponent<Button>().onClick.AddListener(() => dialPad.NegateField());
            }
            else
            {
                GetComponent<Button>().onClick.AddListener(() => dialPad.AppendString(value));
            }
        }
    }
}
