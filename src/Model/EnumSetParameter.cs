using System;
using BlockDefs;
using System.Collections.Generic;

namespace Model
	{
	/// <summary>
	/// Any subset of enum values, kept as a uint bitmask where bit n stands for the value whose
	/// AsInt is n.
	/// </summary>
	public class EnumSetParameter : Parameter
		{
		public BlockDefs.EnumValue[] AllowedValues { get; private set; }
		public AdornerTypeDefinition AdornerTypeDefinition { get; private set; }

		public EnumSetParameter(IParameterDefinition definition, Instruction instruction)
			: base(definition, instruction)
			{
			EnumParameterType parameterType = definition.ParameterType() as EnumParameterType;
			AllowedValues = parameterType.AllowedValues();

			AdornerType = AdornerType.ListMultiSelect;

			//value that are allowed to be set in the mask.
			RawValue = (uint)1 << parameterType.DefaultValueNr(BuildConfigurationManager.Instance.AppType);
			DefaultRawValue = RawValue;
			// Sets the same bit again, so the mask does not change.
			AddValue(parameterType.AllowedValues()[parameterType.DefaultValueNr(BuildConfigurationManager.Instance.AppType)]);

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
			//value should also appear in the UI.
			AdornerTypeDefinition.ListAdornerShowIndex = true;
			}

		//sets the bit of the given value
		public void AddValue(BlockDefs.EnumValue value)
			{
			// Values with AsInt of 32 or more wrap, because C# masks a uint shift count to five
			// bits.
			uint internalValue = (uint)RawValue | ((uint)1 << value.AsInt());
			RawValue = internalValue;
			}

		//clears the bit of the given value
		public void RemoveValue(BlockDefs.EnumValue value)
			{
			uint internalValue = (uint)RawValue & ~((uint)1 << value.AsInt());
			RawValue = internalValue;
			}

		//returns whether the bit of the given value is set
		public bool ContainsValue(BlockDefs.EnumValue value)
		{
			return ((uint)RawValue & ((uint)1 << value.AsInt())) != 0;
		}

		//returns a readable version for the corresponding non-decimal binary bit-code
		public string DisplayValue()
		{
			uint internalValue = (uint)RawValue;
			string valueString = "[";
			for (int i = 0; i < AllowedValues.Length ; i++)
			{
				if ((internalValue & ((uint)1 << i)) != 0)
					{
					valueString = valueString + i + ";";
					}
			}
			if (valueString.Equals("["))
			{
				return "[]";
			} 
			return valueString.Remove(valueString.Length - 1, 1) + "]";
		}

		// return Hamming weight of binary representation of the bitmask
		// (number of set bits).  The following magic numbers 
		// set mask of only the every nth bit.
		//
		// See http://en.wikipedia.org/wiki/Hamming_weight for Hamming weight
		// of an integer and magic number mask values stored 
		// as binary constants in this method.
		public int CountSetValues()
		{
			uint internalValue = (uint)RawValue;
			internalValue = internalValue - ((internalValue >> 1) & 0x55555555U); // every 2
			internalValue = (internalValue & 0x33333333U) + ((internalValue >> 2) & 0x33333333U); // every 4
			return (int)((((internalValue + (internalValue >> 4)) & 0x0F0F0F0FU) * 0x01010101U) >> 24); // everey 16 (8)
		}

		//gives out the internal set bits with a binary & operation
		//the result must be fed into the right array (so hopefully nobody is going to use this wrong (you can check with CountSetValues to verify))
		public EnumValue[] ToEnumValueArray()
			{
			EnumValue[] values = new EnumValue[CountSetValues()];
			uint internalValue = (uint)RawValue;
			int valueCounter = 0;
			for (int i = 0; i < AllowedValues.Length; i++)
				{
				if ((internalValue & ((uint)1 << i)) != 0)
					{
					values[valueCounter++] = AllowedValues[i];
					}
				}
			return values;
			}
		}
	}
