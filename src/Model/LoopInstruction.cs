/*
 * Scope-owning instruction with exactly one scope, created in the constructor. That scope is both
 * the visible scope and the only element of Scopes.
 */
using System.Collections.Generic;

namespace Model
{
	public class LoopInstruction : ScopeOwningInstruction
	{
		//--------------------------------------------------------------------------

		private Scope scope;

		//--------------------------------------------------------------------------

		public LoopInstruction(BlockDefs.IBlockDefinition blockDefinition, string id)
			: base(blockDefinition,id)
		{
			scope = new Scope( this );
		}

		public Wire InnerWire { get; set; }

		public Scope LoopScope
		{
			get
			{
				return scope;
			}
		}

		public override Scope VisibleScope
		{
			get 
			{
				return scope;
			}
		}

		public override IEnumerable<Scope> Scopes
		{
			get 
			{
				return new[] { LoopScope };
			}
		}
	}
}
