/*
 * Holds the instructions nested inside a ScopeOwningInstruction: one first-inner chain, whose last
 * instruction is tracked as MainStreetEnd, any number of loose chains, and comments. Every change
 * to MainStreetEnd goes through InternalSetMainStreetEnd, which re-terminates the ExitWire. The
 * adopt and disown methods move chain heads between scopes, detaching them from any previous scope
 * first, and run with ModelInvariants suspended while links are inconsistent. OnPreDestroy removes
 * the exit wire and destroys the views of every inner chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Managers;
using UnityEngine;
using Views;

namespace Model
{
	public class Scope
	{
		private ExitWire ExitWire;
		
		public ScopeView View { get; set; }
		/// <summary>
		/// Heads of chains only; the rest of each chain is reached through NextInstruction.
		/// </summary>
		private Instruction firstInnerInstruction;
		private readonly List<Instruction> innerSequences = new List<Instruction>();
		private readonly List<Comment> innerComments = new List<Comment>();

		#region PUBLIC METHODS
		#region CONSTRUCTORS
		
		public Scope(ScopeOwningInstruction owningInstruction)
		{
			this.OwningInstruction = owningInstruction;
			// Both properties must be set before Initialize, because the ExitWire constructor
			// reads them for its endpoints.
			this.MainStreetEnd = owningInstruction;
			this.DefaultFirstInstructionId = Guid.NewGuid().ToString();
			Initialize();
			OnPostMainStreetEndChanged();
		}

		
		#endregion
		#region LIFETIME
		private void Initialize()
		{
			View = new ScopeView(this);
			
			ExitWire = new ExitWire(this);
		}

		private void OnPostMainStreetEndChanged()
		{
			ResetExitWire();
		}

		public void ResetExitWire()
		{
			// Skipped until both views exist; the owning instruction's view can still be null
			// while the scope is being constructed.
			if (OwningInstruction.View != null && View != null)
			{
				AppManager.Instance.WireManager.ResetWireTerminals(ExitWire);
			}
		}

		public void OnPreDestroy()
		{
			ExitWire.Destroy();
			
			if (FirstInnerInstruction != null)
			{
				DestroySequence(FirstInnerInstruction);
			}

			foreach (Instruction seq in InnerSequences)
			{
				DestroySequence(seq);
			}
		}

		/// <summary>
		/// Reads NextInstruction before destroying each view, so the walk can continue if
		/// destroying a view detaches the instruction.
		/// </summary>
		private void DestroySequence(Instruction ins)
		{
			while (ins != null)
			{
				Instruction nextIns = ins.NextInstruction;
				BlockView insView = ins.View;

				if (insView != null)
				{
					insView.DestroySelf();
				}

				ins = nextIns;
			}
		}

		public void UpdateExitWireUI()
		{
			ExitWire.ScheduleUpdate();
		}

		public void SetExitWireVisualOrigin(Instruction origin)
		{
			ExitWire.VisualOrigin = origin;
		}
		
		#endregion
		
		public string DefaultFirstInstructionId { get; private set; }
		public ScopeOwningInstruction OwningInstruction { get; private set; }
		public Instruction MainStreetEnd { get; private set; }

		/// <summary>
		/// Position of this scope in the owner's Scopes enumeration, or -1 if it is not found
		/// there.
		/// </summary>
		public int ScopeNumber
		{
			get
			{
				int scopeIndex = 0;
				foreach (Scope scope in this.OwningInstruction.Scopes)
				{
					if (scope == this)
					{
						return scopeIndex;
					}
					scopeIndex++;
				}
				return -1;
			}
		}
		
		public virtual Instruction FirstInnerInstruction
		{
			get { return firstInnerInstruction; }
		}

		/// <summary>
		/// Allowed only when there is no first-inner chain, since otherwise the end lies inside
		/// that chain.
		/// </summary>
		public void ResetMainStreetEnd()
		{
			if(firstInnerInstruction != null)
			{
				throw new ArgumentException("has first-inner");
			}
			
			InternalSetMainStreetEnd(OwningInstruction);
		}

		public void InternalDisown(Instruction value)
		{
			// Both values are captured before removal, because removing the instruction changes
			// what they report.
			bool wasOnMainStreet = value.IsOnMainStreet;
			Instruction yungerPrev = value.PredecessorOfAnyKind();
			
			InternalRemoveFromFirsts(value);
			if (wasOnMainStreet)
			{
				Instruction newMainStreetEnd = CalcNewMainStreetEnd(yungerPrev);
				InternalSetMainStreetEnd(newMainStreetEnd);
			}
		}

		public void InternalDisown(Comment value)
		{
			innerComments.Remove(value);
		}

		/// <summary>
		/// Only acts when the instruction belongs to this scope; it is cleared as first-inner, or
		/// else removed from the loose chains.
		/// </summary>
		public void InternalRemoveFromFirsts(Instruction value)
		{
			if (value.ContainingScope == this)
			{
				if (FirstInnerInstruction == value)
				{
					firstInnerInstruction = null;
				}
				else
				{
					innerSequences.Remove(value);
				}
			}
		}

		// there should never be a legitimate reason to call this EXCEPT Sequence itself so DO NOT CALL THIS EXCEPT FROM Sequence
		public void InternalSetMainStreetEnd(Instruction ins)
		{
			MainStreetEnd = ins;
			OnPostMainStreetEndChanged();
		}

		public void InternalAdoptAsFirst(Instruction value)
		{
			if (value == firstInnerInstruction)
			{
				return; // if WAS is now (no op)
			}

			// Only chain heads can be adopted.
			if (value.PreviousInstruction != null)
			{
				throw new Exception("Prev != null");
			}

			ModelInvariants.Suspend();
			{
				ModelInvariants.Mark(this);
				ModelInvariants.Mark(new[] {firstInnerInstruction, value});
				
				if(value.ContainingScope == this)
				{
					innerSequences.Remove(value);
				}
				else if (value.ContainingScope != null)
				{
					value.ContainingScope.InternalDisown(value);
				}

				// A previous first-inner chain is not dropped: it becomes a loose chain and is
				// demoted after the new head is in place.
				Instruction wasFirstInnerInstruction = firstInnerInstruction;
				if (wasFirstInnerInstruction != null)
				{
					innerSequences.Add(wasFirstInnerInstruction);
				}

				firstInnerInstruction = value;
				firstInnerInstruction.InternalSetContainingScope(this);

				if (wasFirstInnerInstruction != null)
				{
					wasFirstInnerInstruction.InternalDemoteFromFirstInner();
				}

				// When the scope had no first-inner chain, loose chains wired from the owner are
				// rewired to start at the right-most instruction of the new chain.
				if(wasFirstInnerInstruction == null)
				{
					Instruction rightMostInstruction = value.RightMostInstruction;
					foreach (Instruction innerSeq in InnerSequences)
					{
						if (innerSeq.PreviousWire != null && innerSeq.PreviousWire.Origin == OwningInstruction)
						{
							innerSeq.PreviousWire.Origin = rightMostInstruction;
							innerSeq.InternalOnPostPreviousWireChanged();
						}
					}
				}
			}
			ModelInvariants.Unsuspend();
		}

		public void InternalAdoptAsLoose(Instruction value)
		{
			if (innerSequences.Contains(value))
			{
				return; // if WAS is now (no op
			}

			if (value.PreviousInstruction != null)
			{
				throw new Exception("Prev != null");
			}

			ModelInvariants.Suspend();
			{
				ModelInvariants.Mark(this);
				ModelInvariants.Mark(new[] {firstInnerInstruction, value});

				bool wasFirstInner = false;
				if (value.ContainingScope == this)
				{
					if (firstInnerInstruction == value)
					{
						firstInnerInstruction = null;
						wasFirstInner = true;
					}
				}
				else if (value.ContainingScope != null)
				{
					value.ContainingScope.InternalDisown(value);
				}

				value.InternalSetContainingScope(this);
				innerSequences.Add(value);

				// When the first-inner chain becomes loose, the main street is empty, so its end
				// returns to the owner.
				if (wasFirstInner)
				{
					value.InternalDemoteFromFirstInner();
					ResetMainStreetEnd();
				}
			}
			ModelInvariants.Unsuspend();
		}

		public void InternalAdoptComment(Comment value)
		{
			if (innerComments.Contains(value))
			{
				return;
			}
			value.InternalSetContainingScope(this);
			innerComments.Add(value);
		}

		/// <summary>
		/// Fallback order: the given candidate, then the right-most instruction of the first-inner
		/// chain, then the owner. For example, removing the only main-street instruction passes a
		/// null predecessor and yields OwningInstruction.
		/// </summary>
		public Instruction CalcNewMainStreetEnd(Instruction candidate)
		{
			if (candidate != null)
			{
				return candidate;
			}
			
			if (FirstInnerInstruction != null)
			{
				return FirstInnerInstruction.RightMostInstruction;
			}

			return OwningInstruction;
		}

		#endregion

		public ReadOnlyCollection<Instruction> InnerSequences
		{
			get { return innerSequences.AsReadOnly(); }
		}

		public ReadOnlyCollection<Comment> InnerComments
		{
			get { return innerComments.AsReadOnly(); }
		}

		/// <summary>
		/// Lazily yields the first-inner chain, then each loose chain in list order, following
		/// NextInstruction.
		/// </summary>
		public IEnumerable<Instruction> AllInnerInstructions()
		{
			if (FirstInnerInstruction != null)
			{
				Instruction curr = FirstInnerInstruction;
				while (curr != null)
				{
					yield return curr;
					curr = curr.NextInstruction;
				}
			}

			foreach (Instruction seq in innerSequences)
			{
				Instruction curr = seq;
				while (curr != null)
				{
					yield return curr;
					curr = curr.NextInstruction;
				}
			}
		}

		/// <summary>
		/// Counts loose chains whose incoming wire starts at the owning instruction.
		/// </summary>
		public int InnerWiresCount
		{
			get
			{
				int count = 0;
				foreach (Instruction ins in innerSequences)
				{
					if (ins.PreviousWire != null && ins.PreviousWire.Origin == OwningInstruction)
					{
						count++;
					}
				}
				return count;
			}
		}
	}
}
