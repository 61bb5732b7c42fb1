/*
 * Builds one mode of an instruction from its definition by creating its parameters and its port.
 * The caller passes in parameter and port dictionaries, and definitions already in them are reused
 * rather than created again. Callers that pass the same dictionaries therefore get the same
 * parameter and port objects for a given definition, and new entries are added to those
 * dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using BlockDefs;

namespace Model
	{
	public class BlockMode : IBlockMode
		{
		public IBlockModeDefinition Definition { get; private set; }

		public Instruction Instruction { get; private set; }

		public Port Port { get; private set; }

		public IParameter[] Parameters { get; private set; }

		public bool HasPorts
			{
			get { return Definition.PortParameter() != null; }
			}

		public bool HasSpecialParameter { get; private set; }

		public BlockMode(Instruction instruction, IBlockModeDefinition definition, Dictionary<IParameterDefinition, IParameter> existingParameters, Dictionary<IPortParameterDefinition, Port> existingPorts)
			{
			Instruction = instruction;
			Definition = definition;

			// This is reset before the parameters are built because CreateParameter sets it.
			// ToArray runs the lazy Select at once, so the flag is final when the constructor
			// returns.
			HasSpecialParameter = false;
			Parameters = definition.Parameters().Select(paramDef => CreateParameter(paramDef, Instruction, existingParameters)).ToArray();
			Port = CreatePort(definition.PortParameter(), Instruction, existingPorts);
			}

		private IParameter CreateParameter(IParameterDefinition parameterDef, Instruction instruction, Dictionary<IParameterDefinition, IParameter> existingParameters)
			{
			IParameter parameter;

			if (!existingParameters.TryGetValue(parameterDef, out parameter))
				{
				parameter = ParameterFactory.Instance.CreateParameter(parameterDef, instruction);
				existingParameters.Add(parameterDef, parameter);
				}

			// The flag is checked for reused parameters as well as new ones.
			if (parameter.Definition.Visibility() == ParameterVisibility.SPECIAL)
				{
				HasSpecialParameter = true;
				}

			return parameter;
			}

		private Port CreatePort(IPortParameterDefinition portDef, Instruction instruction, Dictionary<IPortParameterDefinition, Port> existingPorts)
			{
			// A mode without a port definition gets a new Port with a null definition, and that
			// port is never cached. HasPorts is false for such a mode.
			if (portDef == null)
				{
				return new Port(instruction, null);
				}

			Port port;

			if (!existingPorts.TryGetValue(portDef, out port))
				{
				port = new Port(instruction, portDef);
				existingPorts.Add(portDef, port);
				}

			return port;
			}
		}
	}
