/*
 * A parameter that takes one value from an enum parameter type and is edited through a List
 * adorner. Its current and default raw values both start at the allowed value whose index
 * DefaultValueNr gives for the running app type. The list offers one option for each allowed
 * value, in order, with a localized name, the value itself and an icon.
 */
using BlockDefs;
using System.Collections.Generic;

namespace Model
	{
	public class EnumParameter : Parameter
		{
		public BlockDefs.EnumValue[] AllowedValues { get; private set; }
		public AdornerTypeDefinition AdornerTypeDefinition { get; private set; }

		public EnumParameter(IParameterDefinition definition, Instruction instruction)
			: base(definition, instruction)
			{
			EnumParameterType parameterType = definition.ParameterType() as EnumParameterType;
			AllowedValues = parameterType.AllowedValues();

			AdornerType = AdornerType.List;

			RawValue = parameterType.AllowedValues()[parameterType.DefaultValueNr(BuildConfigurationManager.Instance.AppType)];
			DefaultRawValue = RawValue;
			
			List<AdornerListOption> advOptions = new List<AdornerListOption>();
			foreach (var option in parameterType.AllowedValues())
				{
				advOptions.Add(new AdornerListOption(
					parameterType.DisplayName(option, BuildConfigurationManager.Instance.LocalizationHelper),
					option,
					parameterType.IconName(option.imageSuffix)));
				}

			AdornerTypeDefinition = new AdornerTypeDefinition(AdornerType,
				null,
				AdornerSpawnDirection.Down,
				Definition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper),
				listAdornerOptions:advOptions);

			// Boolean enum types are shown without index numbers, and all other enum types show
			// them.
			AdornerTypeDefinition.ListAdornerShowIndex = !parameterType.IsBool();
			}
		}
	}
