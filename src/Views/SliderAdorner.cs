/*
 * Binds a slider to a float parameter in both directions. Slider changes write the parameter, and
 * Update pushes changes made elsewhere into the slider.
 */
using UnityEngine;
using UnityEngine.UI;
using BlockDefs;
using Views.Adorners;

namespace Views {
	public class SliderAdorner : BaseAdorner, IEfUpValuesAdorner
	{
		public Slider slider;

		private float oldRawValue;
		public override void Initialize(IAdornable iAdornable, Model.AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container)
		{
			base.Initialize(iAdornable, adornerTypeDefinition, container);
			
			AdornerType = Model.AdornerType.Slider;
			slider.minValue = adornerTypeDefinition.MinValue;
			slider.maxValue = adornerTypeDefinition.MaxValue;
			// The raw value must be a boxed float. The listener is added only after this
			// assignment, so the initial value is not written back.
			slider.value = (float)ParameterRawValue;
			oldRawValue = (float)ParameterRawValue;

			SetLayoutParamsToRectTransform();

			RegisterCallback();
		}

		private void Update()
		{
			// oldRawValue holds the last value shown, so the slider is set only when the parameter
			// has changed elsewhere.
			var parameterRawValue = (float)ParameterRawValue;
			if (oldRawValue != parameterRawValue)
			{
				slider.value = parameterRawValue;
				oldRawValue = parameterRawValue;
			}
		}

		public void RegisterCallback() {
			slider.onValueChanged.AddListener((float value) => {
				ParameterRawValue = value;
			});
		}

		public void UnregisterCallback() {
			slider.onValueChanged.RemoveAllListeners();
		}
	}
}
