/*
 * A single, lazily created factory turns a parameter definition into the Parameter subclass that
 * matches its parameter type. It clears the hardware-sensible flag on every parameter it returns.
 */
using System;
using BlockDefs;
namespace Model
{
	public class ParameterFactory
	{
		private static ParameterFactory instance;

		private ParameterFactory()
		{
		}

		public static ParameterFactory Instance {
			get {
				// Created on first access and reused for every later access.
				if (instance == null)
					instance = new ParameterFactory();
				return instance;
			}
		}

		private ParameterType ParameterTypeNumberInput { get; set; }

		public IParameter CreateParameter(BlockDefs.IParameterDefinition definition, Instruction instruction)
		{
			ParameterType pt = definition.ParameterType();
			Parameter p;

			// Type tests run in this order and the first match wins. Enum types split on
			// IsMultiSelect, and any unmatched type throws with the type in the message.
			if (pt is NumericParameterType)
				p = new FloatParameter(definition, instruction);

			else if (pt is StringParameterType)
				p = new StringParameter(definition, instruction);

			else if (definition.ParameterType() is ImageFileParameterType)
				p = new ImageFileParameter(definition, instruction);

			else if (definition.ParameterType() is SoundFileParameterType)
				p = new SoundFileParameter(definition, instruction);

			else if (definition.ParameterType() is SoundRecordingParameterType)
				p = new SoundRecordingParameter(definition, instruction);

			else if (pt is EnumParameterType)
				if ((pt as EnumParameterType).IsMultiSelect())
					p = new EnumSetParameter(definition, instruction);
				else
					p = new EnumParameter(definition, instruction);

			else throw new Exception("Parameter type was \""+definition.ParameterType()+"\"");
			// Set after construction, so it overrides any value a subclass constructor gave.
			p.IsHardwareSensible = false;
			return p;
		}

	}
}
