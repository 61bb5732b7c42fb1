/*
 * Singleton factory that turns a block definition into an instruction. It compares the definition
 * by reference against the loop, switch and start shortcuts to pick the subclass, and falls back
 * to a regular instruction.
 */
using System;

namespace Model
{
	public class InstructionFactory
	{
		//--------------------------------------------------------------------------

		static private InstructionFactory instance;

		//--------------------------------------------------------------------------

		private InstructionFactory()
		{

		}
		
		static public InstructionFactory Instance 
		{
			get 
			{
				return instance ?? ( instance = new InstructionFactory() );
			}
		}

		public Instruction CreateInstruction( BlockDefs.IBlockDefinition blockDefinition, string id = null )
		{
			// Only null gets a fresh GUID string as id; any other value, even empty, is kept as
			// given.
			if( id == null )
				id = Guid.NewGuid().ToString();

			if( blockDefinition == BlockDefShortcuts.Instance.Loop )
				return new LoopInstruction(blockDefinition, id);

			if (blockDefinition == BlockDefShortcuts.Instance.Switch)
				return new SwitchInstruction(blockDefinition, id);
			
			if (blockDefinition == BlockDefShortcuts.Instance.Start)
				return new StartInstruction(blockDefinition, id);

			return new RegularInstruction( blockDefinition, id );
		}
	}
}
