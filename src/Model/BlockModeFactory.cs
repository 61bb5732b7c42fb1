/*
 * A lazily created singleton that builds BlockMode objects. It passes the caller's parameter and
 * port dictionaries straight through, so any reuse of parameters and ports happens inside
 * BlockMode.
 */
using System.Collections.Generic;
using BlockDefs;

namespace Model
	{
	public class BlockModeFactory
		{
		private static BlockModeFactory instance;

		private BlockModeFactory()
			{
			}

		public static BlockModeFactory Instance
			{
			get
				{
				if (instance == null)
					{
					instance = new BlockModeFactory();
					}
				return instance;
				}
			}

		public IBlockMode CreateBlockMode(Instruction instruction, IBlockModeDefinition definition, Dictionary<IParameterDefinition, IParameter> existingParameters, Dictionary<IPortParameterDefinition, Port> existingPorts)
			{
			return new BlockMode(instruction, definition, existingParameters, existingPorts);
			}
		}
	}
