/*
 * Builds a selection of instructions that all follow Root within Root's scope, and keeps a running
 * list of its leaves. Callers add nodes, then call FinishInit, which checks that every leaf links
 * back to Root through selected instructions and freezes the selection. MoveToScope and
 * SnapAsFirstInnerOf then move the whole tree. They first check for cycles, then suspend
 * ModelInvariants while rewiring, then verify.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LEGO.WelraLor.Logger;
using Managers;
using UnityEngine;
using Views;

namespace Model
{
	public class InstructionTreeSelection
	{
		//--------------------------------------------------------------------------

		private static readonly ILog logger = LogManager.GetLogger( System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType );

		//--------------------------------------------------------------------------

		public readonly Instruction Root;

		/// <summary>
		/// Every selected instruction, Root first, in insertion order.
		/// </summary>
		private readonly List<Instruction> instructions;
		/// <summary>
		/// Selected instructions with no selected successor seen so far; starts as just Root and is
		/// kept current by DoAdd.
		/// </summary>
		private readonly List<Instruction> leaves;
		private bool isFinalized;

		//--------------------------------------------------------------------------

		public InstructionTreeSelection( Instruction root )
		{
			if( root == null )
				throw new Exception( "tree root cannot be null" );

			instructions = new List<Instruction>();
			leaves = new List<Instruction>();

			Root = root;
			instructions.Add( root );
			leaves.Add( root );
		}


		public ReadOnlyCollection<Instruction> Instructions
		{
			get
			{
				return instructions.AsReadOnly();
			}
		}

		public ReadOnlyCollection<Instruction> Leaves
		{
			get
			{
				return leaves.AsReadOnly();
			}
		}

		public int LeafCount
		{
			get
			{
				return leaves.Count;
			}
		}

		public Instruction SingleRightLeaf
		{
			get
			{
				// Null unless the selection has exactly one leaf, as in a straight chain.
				return leaves.Count != 1 ? null : leaves[0];
			}
		}


		//--------------------------------------------------------------------------


		public void Add( Instruction node )
		{
			if( isFinalized )
				throw new Exception( "selection finalized, no more adding!" );

			if( node == null )
				throw new Exception( "null, no adding to tree" );

			// A duplicate is ignored silently, while every other failed check throws.
			if( instructions.Contains( node ) )
				return;

			if( node.ContainingScope != Root.ContainingScope )
				throw new Exception( "instruction not in the same scope" );

			if( !Root.IsTransitivePredecessorOf( node ) )
				throw new Exception( "root not pred of ins!" );

			DoAdd( node );

		}

		/// <summary>
		/// Runs the same checks as Add but returns false instead of throwing, including for a
		/// duplicate.
		/// </summary>
		public bool TryAdd( Instruction node )
		{
			if( isFinalized )
				return false;

			if( node == null )
				return false;

			if( instructions.Contains( node ) )
				return false;

			if( node.ContainingScope != Root.ContainingScope )
				return false;

			if( !Root.IsTransitivePredecessorOf( node ) )
				return false;

			DoAdd( node );

			return true;
		}

		/// <summary>
		/// A node that follows a leaf replaces it, and a node that precedes a leaf is not a leaf.
		/// Otherwise it becomes a new leaf. Example: root A with leaves [A]; adding B after A gives
		/// [B]; adding C, which neither follows nor precedes B, gives [B, C].
		/// </summary>
		private void DoAdd( Instruction node )
		{
			instructions.Add( node );

			var didminmax = false;
			for( var i=0; i < leaves.Count; i++ ) 
			{
				if( leaves[i].IsTransitivePredecessorOf( node ) )
				{
					didminmax = true;
					leaves[i] = node;
					break;	
				}

				if( node.IsTransitivePredecessorOf( leaves[i] ) )
				{
					didminmax = true;
					break;
				}
			}

			if( !didminmax )
				leaves.Add( node );
		}


		public bool Contains( Instruction ins )
		{
			return instructions.Contains( ins );
		}
			
		

		//--------------------------------------------------------------------------


		public void FinishInit()
		{
			// Walks predecessor links from each leaf toward Root and throws if a gap outside the
			// selection is found. A walk that reaches null before Root ends without error.
			foreach( var leaf in leaves )
			{
				var n = leaf;
				while( n != null && n != Root )
				{
					if( n == null )
						break;

					if( !instructions.Contains( n ) )
						throw new Exception( "tree not tight" );

					n = n.PredecessorOfAnyKind();
				}
			}

			isFinalized = true;
		}

		/// <summary>
		/// Does nothing for a null scope or Root's own scope. It throws if the target scope's owner
		/// lies inside the selection, since that would nest the tree in itself. It also throws if
		/// Root is up or to the left of that owner.
		/// </summary>
		public void CheckScopeTransferIfDisconnected( Scope scope )
		{
			if( scope == Root.ContainingScope )
				return;

			if( scope == null )
				return;

			if( Root.IsStart )
				throw new ArgumentException( "can't move start" );

			foreach( var ins in instructions ) 
			{
				if( scope.OwningInstruction.IsDescendantOf( ins ) )
					throw new ArgumentException( "cycle=" );				
			}

			if( Root.IsSomewhereUpOrToTheLeftOf( scope.OwningInstruction ) )
				throw new ArgumentException( "will not build hybrid cycles." );
		}

		public void MoveToScope( Scope scope )
		{
			if( Managers.AppManager.Instance.FeatureManager.FeatureIsEnabled( FeatureManager.Feature.DEBUG_MODEL ) )
				logger.Debug("MoveInstructionTreeToScope - " + this + " - of " + (scope == null ? null : scope.OwningInstruction));
			
			if( scope == Root.ContainingScope )
				return;

			// Only a tree already detached from everything before it can move.
			if( Root.HasPredecessorOfAnyKind() )
				throw new ArgumentException( "Disconnect from predecessors first." );

			CheckScopeTransferIfDisconnected( scope );

			// Marks the old predecessor and both scopes so Verify checks them once rewiring ends.
			ModelInvariants.Suspend();
			ModelInvariants.Mark( Root.PreviousInstruction );
			ModelInvariants.Mark( Root.ContainingScope, scope );

			MoveSequencesToScope( scope, Root, null );

			ModelInvariants.Unsuspend();
			ModelInvariants.Verify();
		}

		public void SnapAsFirstInnerOf( Scope scope )
		{
			if( Managers.AppManager.Instance.FeatureManager.FeatureIsEnabled( FeatureManager.Feature.DEBUG_MODEL ) )
				logger.Debug("SnapInstructionTreeAsFirstInnerOf - " + this + " - of " + (scope == null ? null : scope.OwningInstruction));

			if( scope == null )
				throw new ArgumentException( "null scope" );

			if( Root.IsStart )
				throw new ArgumentException( "can't set start to first inner of" );

			CheckScopeTransferIfDisconnected( scope );

			// Snapping needs a single end so the old first inner instruction can be chained after
			// it.
			if( LeafCount != 1 )
				throw new ArgumentException( "too many leaves" );

			if( SingleRightLeaf.NextWires.Count > 0 && Root.ContainingScope == scope )
				throw new ArgumentException( "next wire in the way" );

			if( Root.PreviousWire != null && Root.ContainingScope == scope && !Root.PreviousWire.IsInnerWire )
				throw new ArgumentException( "prev wire in the way" );
		
			// Checked only after the validation above, so a no-op snap still throws on bad input.
			if( scope.FirstInnerInstruction == Root )
				return;

			var rightLeaf = SingleRightLeaf;

			ModelInvariants.Suspend();

			Root.DisconnectFromPredecessors();

			if( Root.PreviousWire != null )
				Root.RemovePrevWire();

			// Cuts each leaf from the strip that followed it, notifying the detached instructions.
			InternalDisconnectLeavesFromStrips( true );

			if( scope != Root.ContainingScope )
				this.MoveToScope( scope );


			// Inner sequences wired directly from the scope owner must be rewired to hang off the
			// new tree's end.
			var stillConnectedToScope = new List<Instruction>();

			foreach( var inner in scope.InnerSequences )
			{
				if( inner.PreviousWire != null && inner.PreviousWire.Origin == scope.OwningInstruction )
					stillConnectedToScope.Add( inner );
			}

			var oldFirstInnerInstruction = scope.FirstInnerInstruction;
			var oldMainStreetEnd = scope.MainStreetEnd;

			// Root becomes first inner, and the previous first inner is chained after the single
			// leaf.
			scope.InternalAdoptAsFirst( Root );

			if( oldFirstInnerInstruction != null )
			{
				oldFirstInnerInstruction.DisconnectFromPredecessors();

				rightLeaf.InternalInsertStripAfterThis( oldFirstInnerInstruction );
			}

			// When the main street ended at the owner itself, the scope had no inner strip, so the
			// tree's leaf becomes the new end.
			if( oldMainStreetEnd == scope.OwningInstruction )
				scope.InternalSetMainStreetEnd( rightLeaf );
			else
				scope.InternalSetMainStreetEnd( oldMainStreetEnd );


			foreach( var rewireme in stillConnectedToScope ) 
			{
				rewireme.RemovePrevWire();
				rewireme.AddPrevWire( rightLeaf );
			}


			ModelInvariants.Unsuspend();
			ModelInvariants.Verify();

			// Change notifications are sent only after Verify, so listeners see a consistent
			// model.
			Root.InternalOnPostPreviousInstructionChanged();

			if( oldFirstInnerInstruction != null )
				oldFirstInnerInstruction.InternalOnPostPreviousInstructionChanged();
		}

		public void InternalDisconnectLeavesFromStrips( bool notify )
		{
			foreach( var leaf in leaves )
			{
				if( leaf.NextInstruction != null )
				{
					var oldInstruction = leaf.NextInstruction;
					oldInstruction.DisconnectFromPredecessors();

					if( notify )
						oldInstruction.InternalOnPostPreviousInstructionChanged();
				}
			}
		}

		//--------------------------------------------------------------------------

		private void MoveSequencesToScope( Scope scope, Instruction sequence, Instruction wireTo )
		{
			// Follows NextInstruction while it stays selected, and cuts the first unselected
			// successor loose. It drops wires to unselected targets, adopts the sequence into the
			// scope, or detaches it when scope is null, then recurses into wired selected
			// sequences. Finally it rewires this sequence's start to wireTo, the end of the parent
			// sequence.
			var root = sequence;
			var lastInSequence = sequence;
			var current = sequence;

			ModelInvariants.Mark( current );
			while( current.NextInstruction != null && instructions.Contains( current.NextInstruction ) )
			{
				ModelInvariants.Mark( current );
				current = current.NextInstruction;
			}

			ModelInvariants.Mark( current.NextInstruction );

			if( current.NextInstruction != null )
				current.NextInstruction.DisconnectFromPredecessors();


			var nextSequences = new List<Instruction>();

			foreach( var nextWire in current.NextWires )
				if( !instructions.Contains( nextWire.Target ) )
					nextSequences.Add( nextWire.Target );

			foreach( var destr in nextSequences )
				destr.RemovePrevWire();

			nextSequences.Clear();

			// Collected after the unselected targets lost their wires, so these are the selected
			// wired targets.
			foreach( var nextWire in current.NextWires )
				nextSequences.Add( nextWire.Target );

			if(scope != null)
				scope.InternalAdoptAsLoose( lastInSequence );
			else
				sequence.DisconnectFromContainingScope();



			foreach( var next in nextSequences )
				MoveSequencesToScope( scope, next, current );

			if( wireTo != null )
				root.AddPrevWire( wireTo );
		}
	}
}
