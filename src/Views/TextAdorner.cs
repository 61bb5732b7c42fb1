/*
 * Edits a text parameter in an input field that starts focused and shows the stored value.
 * Finishing the edit stores the text and returns the canvas to idle editing. ShowError enlarges
 * the panel by 50 for the error line.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using BlockDefs;

namespace Views {
	public class TextAdorner : BaseAdorner {
		public CustomInputField InputField;
		public LayoutElement ErrorContainer;
		private float preferredHeight;
		private Vector2 orgSize;

		public override void Initialize(IAdornable iAdornable, Model.AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container) {
			base.Initialize(iAdornable, adornerTypeDefinition, container);
			AdornerType = Model.AdornerType.Text;
			SetLayoutParamsToRectTransform();
			preferredHeight =  LayoutParams.PreferredHeight;
			orgSize = (transform as RectTransform).sizeDelta;
			InputField.ActivateInputField();
			// ToString needs a non-null raw value.
			InputField.text = ParameterRawValue.ToString();
		}

		public void OnEndEdit(string value) {
			SetValue(value);
			Modi.ProgrammingCanvasModus pcm = Managers.AppManager.UIMainModus.Modus as Modi.ProgrammingCanvasModus;
			pcm.EditModus.ReplaceTopModus(new Modi.IdleEditModus());
		}

		public void SetValue(string value) {
			// Equals is true only when the raw value is a string with the same characters, so a
			// raw value of any other type is always replaced.
			if (value.Equals(ParameterRawValue)) {
				return;
			}

			InputField.text = value;
			ParameterRawValue = value;
		}

		public bool ShowError(bool show) {
			(transform as RectTransform).sizeDelta = new Vector2(orgSize.x, orgSize.y + (show ? 50 : 0));
			// The 65 against 15 here matches the 50 added to the width and height settings.
			ErrorContainer.minHeight = show ? 65 : 15;
			LayoutParams.PreferredHeight = show ? preferredHeight + 50 : preferredHeight;
			Container.Resize(LayoutParams, 0);

			return show;
		}
	}
}
