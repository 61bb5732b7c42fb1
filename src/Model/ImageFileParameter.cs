/*
 * A parameter that picks one image file from the allowed values, grouped by category. The
 * top-level list has one entry per category, in order of first appearance. Each entry opens an
 * ImageGrid of the images in that category.
 */
using BlockDefs;
using System.Collections.Generic;

namespace Model
	{
	public class ImageFileParameter : Parameter
		{
		public ImageFileValue[] AllowedValues { get; private set; }
		public AdornerTypeDefinition AdornerTypeDefinition { get; private set; }

		public ImageFileParameter(IParameterDefinition definition, Instruction instruction)
			: base(definition, instruction)
			{
			ImageFileParameterType parameterType = definition.ParameterType() as ImageFileParameterType;
			AllowedValues = parameterType.AllowedValues() as ImageFileValue[];

			AdornerType = AdornerType.List;

			RawValue = parameterType.AllowedValues()[parameterType.DefaultValueNr(BuildConfigurationManager.Instance.AppType)];
			DefaultRawValue = RawValue;
			
			List<string> labels = new List<string>();
			Dictionary<string, AdornerListOption> dictCache = new Dictionary<string, AdornerListOption>();
			List<AdornerListOption> advOptions = new List<AdornerListOption>();
			foreach (ImageFileValue option in AllowedValues)
				{
				string displayName;

				// WARNING - This stops manual additions of new files (This dict is cached during EV3 file loading phase)
				Managers.AppManager.Instance.EV3ResourcesManager.ImageCategories.TryGetValue(option.category, out displayName);
				// A category missing from ImageCategories, or mapped to an empty name, is shown
				// under its raw category name.
				displayName = string.IsNullOrEmpty(displayName) ? option.category : displayName;
				// The cache is keyed by the raw category, so each category gets one entry. For
				// example, values in categories A, B, A give two entries, and A holds two images.
				if (!dictCache.ContainsKey(option.category))
					{
					labels.Add(displayName);
					dictCache[option.category] = new AdornerListOption(displayName, null, string.Empty, AdornerType.ImageGrid);
					advOptions.Add(dictCache[option.category]);
					}

				dictCache[option.category].AddDrillDownOption(new AdornerListOption(
					parameterType.DisplayName(option, BuildConfigurationManager.Instance.LocalizationHelper),
					option,
					parameterType.IconName(option.imageSuffix)));

				}

			AdornerTypeDefinition = new AdornerTypeDefinition(AdornerType, 
				null, 
				AdornerSpawnDirection.Right, 
				Definition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper), 
                listAdornerOptions: advOptions);         
			// The top-level category list shows no icons.
			AdornerTypeDefinition.ListAdornerShowIcons = false;
			}
		}
	}
