/*
 * Binds a parameter definition to its owning instruction and picks an editing adorner from the
 * definition's ID and type during construction. Min and max are read from the definition on each
 * access, and fall back to float extremes when the type is not numeric.
 */
using System;
using BlockDefs;
namespace Model
{
	public  abstract class Parameter : IAdornable, IParameter
	{
		public  Parameter(IParameterDefinition definition, Instruction instruction) : base()
		{
			Instruction = instruction;
			Definition = definition;
			// Must run after Definition is assigned, since it reads it. A numeric type with an
			// unrecognized adorner ID throws ArgumentException here, so construction fails.
			// Non-numeric, non-string types other than NOTE leave AdornerType at its default.
			AdornerTypeFromParameterType ( );
		}

		public AdornerType AdornerType { get; set; }

		public Views.ParameterBlockView View { get; set; }

		public IParameterDefinition Definition { get; set; }

		public Instruction Instruction { get; private set; }

		public object RawValue { get; set; }

		public object DefaultRawValue { get; protected set; }

		public float MinValue { 
			get {
				var np = Definition.ParameterType() as NumericParameterType;
				return np != null? np.MinValue() : float.MinValue;
			}
		}

		public float MaxValue { 
			get {
				var np = Definition.ParameterType() as NumericParameterType;
				return np != null? np.MaxValue() : float.MaxValue;
			}
		}

		/// <summary> False for inputs that don't work so well on a tablet. (not slider or dialpad) </summary>
		public bool IsHardwareSensible { get; set; }


		public string[] Modes { get; set; }

		private void AdornerTypeFromParameterType() {
			// NOTE is tested first, so it gets the piano adorner whatever its parameter type is.
			if (this.Definition.ID() == ParameterID.NOTE)
				this.AdornerType = AdornerType.Piano;
			else if (this.Definition.ParameterType() is StringParameterType)
				this.AdornerType = AdornerType.Text;
			else if (this.Definition.ParameterType() is NumericParameterType) {
				NumericParameterType pt = this.Definition.ParameterType() as NumericParameterType;
				// Matches are exact and case-sensitive. Slider IDs accept both casings of the
				// suffix, but the display and note selector IDs accept only the spelling listed.
				if (pt.AdornerID() == "SliderVertical.custom"
					|| pt.AdornerID() == "SliderHorizontal.custom"
					|| pt.AdornerID() == "SliderVertical.Custom"
					|| pt.AdornerID() == "SliderHorizontal.Custom")
					this.AdornerType = AdornerType.Slider;
				else if (pt.AdornerID() == "XDisplay.Custom")
					this.AdornerType = AdornerType.BrickDisplayX;
				else if (pt.AdornerID() == "YDisplay.Custom")
					this.AdornerType = AdornerType.BrickDisplayY;
				else if (pt.AdornerID() == "NoteSelector.custom")
					this.AdornerType = AdornerType.DialPad;
				else if (pt.AdornerID() == "default") { // The default view for numeric parameters
					// A range reaching below zero, such as a minimum of -100, selects
					// DialPadPositive; a minimum of 0 selects DialPad.
					if (pt.MinValue() < 0)
						this.AdornerType = AdornerType.DialPadPositive;
					else
						this.AdornerType = AdornerType.DialPad;
				} else
					throw new ArgumentException("Cannot infer AdornerType from parameter type "+pt);
			}
		}
	}
}
