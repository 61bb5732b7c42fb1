/*
 * Links one instruction to a port parameter and exposes the chosen ports as a PortSelection, along
 * with the adorner kind implied by the parameter's port cardinality. The default value is built
 * without an instruction, so it holds only the definition's default. The live value is also passed
 * the instruction, which lets PortSelection move it onto ports that have matching devices
 * connected. GetPortString and GetPortParameters render the live selection as text according to
 * the same cardinality switch.
 */
using System;
using BlockDefs;
using EV3Programs.Representation;

namespace Model
{
	public class Port : IAdornable
	{
		/// <summary>
		/// One instance kept for the object's lifetime: the RawValue setter copies fields into it
		/// rather than replacing it.
		/// </summary>
		private readonly PortSelection rawValue;
		private readonly object defaultRawValue;
		
		private readonly AdornerType adornerType;
		private readonly IPortParameterDefinition definition;
		private readonly Instruction instruction;

		public Port(Instruction instruction, IPortParameterDefinition definition)
		{
			this.instruction = instruction;
			this.definition = definition;
			this.adornerType = CalcAdornerType(definition);
			// Passing a null instruction skips the connected-device lookup, so this stays at the
			// definition's own default.
			this.defaultRawValue = new PortSelection(definition, null);
			this.rawValue = new PortSelection(definition, instruction);
		}

		#region PUBLIC METHODS
		public object RawValue
		{
			get { return rawValue; }
			// Throws InvalidCastException if the value is not a PortSelection, and
			// NullReferenceException if it is null.
			set { rawValue.CopyFrom((PortSelection)value); }
		}

		public object DefaultRawValue
		{
			get { return defaultRawValue; }
		}

		public float MinValue {get { return Single.MinValue; }}
		public float MaxValue {get { return Single.MaxValue; }}
		public AdornerType AdornerType { get { return adornerType; } }
		public IPortParameterDefinition Definition { get { return definition; } }
		public Instruction Instruction { get { return instruction; } }
		#endregion

		#region PRIVATE METHODS
		/// <summary>
		/// A null definition gives Unknown; any cardinality besides the three handled ones throws.
		/// </summary>
		private static AdornerType CalcAdornerType(IPortParameterDefinition definition)
		{
			if (definition != null)
			{
				PortParameterCardinality cardinality = definition.ParameterType().Cardinality();
				switch (cardinality)
				{
				case PortParameterCardinality.ONE_INPUT_PORT:
					return AdornerType.PortInput;
	
				case PortParameterCardinality.ONE_OUTPUT_PORT:
					return AdornerType.PortOutput;
	
				case PortParameterCardinality.TWO_OUTPUT_PORTS:
					return AdornerType.PortDualOutput;
	
				default:
					throw new ArgumentOutOfRangeException("Port parameter cardinality " + cardinality);
				}
			}
			else
			{
				return AdornerType.Unknown;
			}
		}

		//Lookup the string used for ports for this adornertype/ (includes both ports for type: DualOutPort)
		public string GetPortString()
		{
			PortSelection model = RawValue as PortSelection;
			
			if (Definition != null)
			{
				switch (Definition.ParameterType().Cardinality())
				{
					case PortParameterCardinality.ONE_INPUT_PORT:
						return RepresentationUtil.InputPortToString(model.InputPort);
					case PortParameterCardinality.ONE_OUTPUT_PORT:
						return RepresentationUtil.OutputPortToString(model.OutputPort1);
					case PortParameterCardinality.TWO_OUTPUT_PORTS:
						// Dual output ports are joined with '+', matching the "X+Y" form that
						// PortSelection parses from default values.
						return RepresentationUtil.OutputPortToString(model.OutputPort1) + "+" + RepresentationUtil.OutputPortToString(model.OutputPort2);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// No definition means there is no port text, so null is returned here, while
			// GetPortParameters returns an empty array instead.
			return null;
		}
		
		public string[] GetPortParameters()
		{
			PortSelection model = RawValue as PortSelection;

			if (Definition != null)
			{
				switch (Definition.ParameterType().Cardinality())
				{
					case PortParameterCardinality.ONE_INPUT_PORT:
						return new[] { RepresentationUtil.InputPortToString(model.InputPort) };
					case PortParameterCardinality.ONE_OUTPUT_PORT:
						return new[] { RepresentationUtil.OutputPortToString(model.OutputPort1) };
					case PortParameterCardinality.TWO_OUTPUT_PORTS:
						return new[] { RepresentationUtil.OutputPortToString(model.OutputPort1), RepresentationUtil.OutputPortToString(model.OutputPort2) };
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			
			return new string[0];
		}
		#endregion
	}
}
