/*
 * A single port toggle that carries its label as Value and calls its PortSelectionAdorner when it
 * is switched on. ChangeStateWithoutUpdate lets the adorner flip it without that callback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Views {
	public class PortSelectionButton : MonoBehaviour {
		public TextMeshProUGUI Label;

		private Toggle toggle;

		public string Value { get; private set; }

		public bool IsOn {
			get {
				return toggle.isOn;
			}
		}

		private int row;

		public Sprite blue;
		public Sprite white;

		private PortSelectionAdorner portSelector;

		public void Initialize(PortSelectionAdorner portSelector, string value, int row) {
			Label.text = value;
            Value = value;
			this.portSelector = portSelector;
			this.row = row;

	        toggle = GetComponent<Toggle>();
			toggle.group = GetComponentInParent<ToggleGroup>();
			toggle.onValueChanged.AddListener(OnValueChanged);
		}

		/// <summary>
		/// Cleared while the adorner sets the state itself, because otherwise the adorner's own
		/// toggle changes would call ProcessButtonSelect again. A state set this way, on or off,
		/// takes the else branch and gets the white highlight.
		/// </summary>
		private bool modifyParent = true;
		private void OnValueChanged(bool isTrue) {
			if (isTrue && modifyParent) {
				var prevState = toggle.spriteState;
				toggle.spriteState = new SpriteState
				{
					disabledSprite = prevState.disabledSprite,
					pressedSprite = prevState.pressedSprite,
            		highlightedSprite = blue
        		};

				portSelector.ProcessButtonSelect(Value, row);
			}
			else {
				var prevState = toggle.spriteState;
				toggle.spriteState = new SpriteState
				{
					disabledSprite = prevState.disabledSprite,
					pressedSprite = prevState.pressedSprite,
            		highlightedSprite = white
        		};
			}
		}

		public void ChangeStateWithoutUpdate(bool newState) {
			modifyParent = false;
			toggle.isOn = newState;
			modifyParent = true;
		}
    }
}
