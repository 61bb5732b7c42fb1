/*
 * Base for instructions that own scopes. After its own reachability update it re-evaluates each
 * scope's first inner instruction and every inner sequence wired directly from this instruction.
 * Before losing a child it notifies the stretchable view, when one is attached.
 */
using System.Collections.Generic;
using UnityEngine;
using Views;

namespace Model
{
	public abstract class ScopeOwningInstruction : Instruction
	{
		public abstract Scope VisibleScope { get; }
		public abstract IEnumerable<Scope> Scopes { get; }

		
		//--------------------------------------------------------------------------
		

		public ScopeOwningInstruction(BlockDefs.IBlockDefinition blockDefinition, string id)
			: base(blockDefinition,id)
		{
		}

		protected override void UpdateReachabilityExtraActions()
		{
			base.UpdateReachabilityExtraActions();

			foreach( var scope in Scopes )
			{
				if( scope.FirstInnerInstruction != null )
					scope.FirstInnerInstruction.UpdateIsReachable();

				// Inner sequences wired from elsewhere get their reachability from that origin
				// instead.
				foreach( var innerSequence in scope.InnerSequences )
					if( innerSequence.PreviousWire != null && innerSequence.PreviousWire.Origin == this )
						innerSequence.UpdateIsReachable();
			}
		}

		public StretchableInstructionBlockView StretchableView
		{
			get
			{
				return View as StretchableInstructionBlockView;
			}
		}

		

		protected override void DoOnPreLoseChild( Instruction oldChild, Scope lostFromScope )
		{
			var stretchView = StretchableView;
			if( stretchView != null )
				stretchView.OnPreLoseChild( oldChild, lostFromScope );
		}

		public override bool IsScopeOwning 
		{ 
			get { return true; }
		}
	}
}
