/*
 * Holds the settings an adorner is built from: its type, spawn direction, title, numeric range,
 * list display flags, list options and an optional brick display draw command. The constructor
 * copies the arguments into fields and then lets some adorner types override them. Most fields
 * stay public and writable, so callers such as list-based parameters change flags after
 * construction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BlockDefs;
namespace Model
	{
	public class AdornerTypeDefinition
		{
		public readonly AdornerType	AdornerType;
		public readonly AdornerSpawnDirection SpawnDirection;	// only relevant if parameter has an adorner.
		public IParameterDefinition ParameterDefinition;
		public float MinValue;
		public float MaxValue;
		public string Title;
		public bool ListAdornerShowIcons;
		public bool ListAdornerShowIndex;
		public bool ListAdornerMultiSelect;
		public bool ListAdornerCloseOnSelect;
		public AdornerListOption[] ListAdornerOptions;
		public BrickDisplayDrawCommand DrawCommand;

		public AdornerTypeDefinition(
			AdornerType type,
			IParameterDefinition parameterDefinition 	= null,
			AdornerSpawnDirection spawnDirection 		= AdornerSpawnDirection.Down,
			string title 								= "Param Name",
			float minValue 								= Single.MinValue,
			float maxValue 								= Single.MaxValue,
			bool listAdornerShowIcons					= true,
			bool listAdornerShowIndex					= false,
			bool listAdornerMultiSelect					= false,
			bool listAdornerCloseOnSelect				= false,
			IEnumerable<AdornerListOption> listAdornerOptions = null,
			BrickDisplayDrawCommand drawCommand			= null
		)
			{
			AdornerType		= type;
			ParameterDefinition = parameterDefinition;
			SpawnDirection = spawnDirection;
			Title = title;
			ListAdornerShowIcons = listAdornerShowIcons;
			ListAdornerShowIndex = listAdornerShowIndex;
			ListAdornerMultiSelect = listAdornerMultiSelect;
			ListAdornerCloseOnSelect = listAdornerCloseOnSelect;
			// A null sequence becomes an empty array, so readers can iterate the options without a
			// null check; any other sequence is turned into a new array with ToArray.
			ListAdornerOptions = listAdornerOptions != null
				? listAdornerOptions.ToArray()
				: new AdornerListOption[0];

			// A ListMultiSelect adorner always allows multi-select, even when
			// listAdornerMultiSelect is passed as false.
			if (type == AdornerType.ListMultiSelect)
				{
				ListAdornerMultiSelect = true;
				}
			DrawCommand = drawCommand;

			if (type == AdornerType.BrickDisplayX)
				{
				// Brick width - used only for math
				MinValue = -177;
				MaxValue = 177;
				}
			if (type == AdornerType.BrickDisplayY)
				{
				// Brick height - used only for math
				MinValue = -127;
				MaxValue = 127;
				}

			// Overwrite auto-configured mins and maxes with specific min max values
			MinValue = minValue;
			MaxValue = maxValue;

			// This runs after minValue and maxValue are assigned, so a DialPadPositive adorner
			// always starts at 0. For example, passing -100 and 100 gives a range of 0 to 100.
			if (type == AdornerType.DialPadPositive)
				{
				// Hack in dialpad Zero value override
				MinValue = 0.0f;
				}
			}
		}
	}
