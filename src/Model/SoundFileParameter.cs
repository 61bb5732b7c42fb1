/*
 * Sets up a list parameter for picking a sound file. The allowed values and the starting selection
 * come from the SoundFileParameterType for the current app type. Values are grouped into one
 * drill-down option per category, in order of first appearance, and those category options become
 * the top-level entries of the list adorner.
 */
using System;
using System.Collections.Generic;
using BlockDefs;

namespace Model
{
	public class SoundFileParameter : Parameter
	{
		public SoundFileParameter(IParameterDefinition definition, Instruction instruction)
			: base(definition, instruction)
		{
			SoundFileParameterType soundFileParameterType = definition.ParameterType() as SoundFileParameterType;
			AllowedValues = soundFileParameterType.AllowedValues() as SoundFileValue[];
			AdornerType = AdornerType.List;

		    // Raw and default use the same index, taken from the type's default for the current
		    // AppType, so both start at the same allowed value.
		    DefaultRawValue = soundFileParameterType.AllowedValues()[soundFileParameterType.DefaultValueNr(BuildConfigurationManager.Instance.AppType)];
		    RawValue = soundFileParameterType.AllowedValues()[soundFileParameterType.DefaultValueNr(BuildConfigurationManager.Instance.AppType)];

            //Build adornertypes
            List<string> categories = new List<string>();
            var options = new Dictionary<string, AdornerListOption>();
            List<AdornerListOption> topLevelOptions = new List<AdornerListOption>();

            foreach (SoundFileValue value in AllowedValues)
            {
	            string categoryName;
	            Managers.AppManager.Instance.EV3ResourcesManager.SoundCategories.TryGetValue(value.category, out categoryName);
                // A missing or empty display name from the sound category resources falls back to
                // the raw category key.
                categoryName = string.IsNullOrEmpty(categoryName) ? value.category : categoryName;
	            
                // Keyed by the raw category, so each category gets exactly one top-level option
                // even when several categories share a display name.
                if (!options.ContainsKey(value.category))
                {
                    categories.Add(categoryName);
                    options[value.category] = new AdornerListOption(categoryName, null, String.Empty, AdornerType.List,
						false, false, string.Empty);
                    topLevelOptions.Add(options[value.category]);
                }
                // Each leaf carries its SoundFileValue as the option's value, shown under its
                // localised display name.
                options[value.category].AddDrillDownOption(new AdornerListOption(soundFileParameterType.DisplayName(value, BuildConfigurationManager.Instance.LocalizationHelper), value, String.Empty,
					AdornerType.Unknown, false, false, string.Empty));
            }

            AdornerTypeDefinition = new AdornerTypeDefinition(AdornerType, null, AdornerSpawnDirection.Right, Definition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper),
				Single.MinValue, Single.MaxValue, listAdornerOptions: topLevelOptions);
            // The list adorner for sound files is shown without icons.
            AdornerTypeDefinition.ListAdornerShowIcons = false;
		}

		public SoundFileValue[] AllowedValues { get; private set; }

		public AdornerTypeDefinition AdornerTypeDefinition { get; private set; }
	}
}
