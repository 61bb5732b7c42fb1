using System;
using System.Collections;
using System.Collections.Generic;

namespace Model
{
	/// <summary>
	/// WARNING!
	/// This class is intended for debugging IDEEA.Model only, and is not intended not to be used within production code.
	/// Use it for debugging by inserting the calls to Verify wherever you want to verify that the Program model it is left valid.
	/// A InvalidOperationException will be thrown if any of the model invariants are falsified.
	/// Use the Stacktrace and remove this object from the call stack iteratively to figure out where was the invariant broken.
	/// </summary>
	public class ModelInvariants
	{
		/// <summary>
		/// Instructions and scopes queued by Mark wait here until the next Verify runs while
		/// unsuspended; the list is shared by every caller and keeps its entries until then.
		/// </summary>
		static List<Instruction> markedInstructions = new List<Instruction>();
		static List<Scope> markedScopes = new List<Scope>();
		/// <summary>
		/// Nesting depth of Suspend calls. Verify does nothing while this is above zero, so several
		/// edits can leave the model inconsistent in between.
		/// </summary>
		static int suspendLevel = 0;

		public static void Mark(params Instruction[] il) {
			foreach (Instruction i in il)
				Mark(i);
		}

		public static void Mark(params Scope[] sl) {
			foreach (Scope s in sl)
				Mark(s);
		}

		public static void Mark(Instruction i) {
			if (i != null)
				markedInstructions.Add(i);
		}

		public static void Mark(Scope s) {
			if (s != null)
				markedScopes.Add(s);
		}

		public static void Suspend() {
			suspendLevel++;
		}

		/// <summary>
		/// Each Suspend needs exactly one Unsuspend. Only the outermost one runs Verify on
		/// everything marked in the meantime.
		/// </summary>
		public static void Unsuspend() {
			suspendLevel--;
			if (suspendLevel == 0)
				Verify();
		}

		/// <summary>
		/// Runs the checks for every marked instruction, then every marked scope. The lists are
		/// cleared even when a check throws, so one failure does not fail again on the next Verify.
		/// </summary>
		public static void Verify() {
			if (suspendLevel > 0) return;
			try {
				foreach (Instruction i in markedInstructions)
					Check(i);
				foreach (Scope s in markedScopes)
					Check(s);
			} finally {
				markedInstructions.Clear();
				markedScopes.Clear();
			}
		}

		///<summary> Checks invariants. Throws Exception if inconsistent.</summary>
		public static void Check(Instruction i) {
			try {
				DoCheck(i);
			} catch (Exception exc) {
				// The message describes the instruction at two depths, so its neighbours are
				// visible too. The inner stack trace is added to the text because the rethrow
				// replaces it.
				throw new Exception(exc.Message+" for instruction "+Describe(i, 1)+"//"+Describe(i, 2)+"\n** Stacktrace: "+exc.StackTrace);
			}
		}

		///<summary> Checks scope invariants. Throws Exception if inconsistent.</summary>
		public static void Check(Scope s) {
			try {
				DoCheck(s);
			} catch (Exception exc) {
				throw new Exception(exc.Message+" for instruction "+Describe(s, 1)+"//"+Describe(s, 2));
			}
		}

		///<summary> Checks wire invariants. Throws Exception if inconsistent.</summary>
		public static void Check(Wire w) {
			try {
				DoCheck(w);
			} catch (Exception exc) {
				throw new Exception(exc.Message+" for instruction "+Describe(w, 1)+"//"+Describe(w, 2));
			}
		}

		public static string Describe(Instruction obj, int level) {
			string d = ShortDesc(obj);
			// The scope is described at the same level rather than level - 1. Depth still drops
			// because the scope's own links are described at level - 1.
			if (obj != null && level > 0)
				d += "(prev="+Describe(obj.PreviousInstruction, level - 1)+" next="+Describe(obj.NextInstruction, level - 1)+" scope="+Describe(obj.ContainingScope, level)
						+" prevWire="+Describe(obj.PreviousWire, level - 1)+" |nextWires|="+obj.NextWires.Count+")";
			return d;
		}

		public static string Describe(Scope obj, int level) {
			string d = ShortDesc(obj);
			if (obj != null && level > 0)
				d += "(firstInner="+Describe(obj.FirstInnerInstruction, level - 1)+" mainEnd="+Describe(obj.MainStreetEnd, level - 1)+" owner="+Describe(obj.OwningInstruction, level - 1)
						+" |seqs|="+obj.InnerSequences.Count+" |seqs.asSet|="+ListAsSet(obj.InnerSequences).Count+")";
			return d;
		}

		static string Describe(Wire obj, int level) {
			string d = ShortDesc(obj);
			if (obj != null && level > 0)
				d += "(isInner="+obj.IsInnerWire+" origin="+Describe(obj.Origin, level - 1)+" target="+Describe(obj.Target, level - 1)+")";
			return d;
		}

		static string ShortDesc(object obj) {
			return obj == null? "null" : obj+"/"+obj.GetType().Name+"@"+obj.GetHashCode();
		}

		public static void DoCheck(Instruction i) {
			if (i == null) return;

			// Revlank PREV <-> NEXT
			AssertImplies("INS-PREV-NEXT-revlink", i.PreviousInstruction != null,
				() => i.PreviousInstruction.NextInstruction == i);
			AssertImplies("INS-NEXT-PREV-revlink", i.NextInstruction != null,
				() => i.NextInstruction.PreviousInstruction == i);

			// Noncycles on PREV, NEXT
			AssertImplies("INS-PREV-diff", true, () => i.PreviousInstruction != i);
			AssertImplies("INS-NEXT-diff", true, () => i.NextInstruction != i);
			AssertImplies("INS-PREV-NEXT-diff", i.PreviousInstruction != null, () => i.PreviousInstruction != i.NextInstruction);
			// Walking NextInstruction from here must reach null. Also returns false right away
			// when the instruction has no next.
			AssertImplies("INS-NEXT-noncycle", true, () => ! LeadsToCycle(i, x => x.NextInstruction));

			// Instructions on the same path are in the same scope
			AssertImplies("INS-PREV-SCOPE-same", i.PreviousInstruction != null,
				() => i.PreviousInstruction.ContainingScope == i.ContainingScope);
			AssertImplies("INS-NEXT-SCOPE-same", i.NextInstruction != null,
				() => i.NextInstruction.ContainingScope == i.ContainingScope);

			// Scope-PrevInst-NextInst mutex interval relation
			AssertImplies("INS-PREV-SCOPE-FIRST-not-in", i.PreviousInstruction != null && i.ContainingScope != null,
				() => i.ContainingScope.FirstInnerInstruction != i);
			AssertImplies("INS-PREV-SCOPE-SEQ-not-in", i.PreviousInstruction != null && i.ContainingScope != null,
				() => ! i.ContainingScope.InnerSequences.Contains(i));
			// An instruction with no predecessor inside a scope must start that scope: either its
			// first inner instruction or one of its loose inner sequences.
			AssertImplies("INS-NOPREV-SCOPE-in", i.PreviousInstruction == null && i.ContainingScope != null,
				() => (i.ContainingScope.FirstInnerInstruction == i) || (i.ContainingScope.InnerSequences.Contains(i)));

			// No containment cycles
			AssertImplies("INS-SCOPE-noncycle", true, () => ! LeadsToCycle<Instruction>(i, x => (x.ContainingScope == null)? null : x.ContainingScope.OwningInstruction));

			// The list NextWires is a set
			AssertImplies("INS-NEXTWIRE-isset", true, () => i.NextWires.Count == ListAsSet(i.NextWires).Count);
			foreach (Wire w in i.NextWires)
				AssertImplies("INS-NEXTWIRE-ORIGIN-same", true, () => w.Origin == i);

			AssertImplies("INS-PREVWIRE-TARGET-same", i.PreviousWire != null, () => i.PreviousWire.Target == i);

			// Previous vs. previouswire is mutually exclusive
			AssertImplies("INS-PREVWIRE-PREV-mutexcl", i.PreviousWire != null, () => i.PreviousInstruction == null);
			AssertImplies("INS-PREVWIRE-ISFIRSTINNER-mutexcl", i.PreviousWire != null, () => ! i.IsFirstInnerOfScope);

			// Next/nextwires is mutually exclusive
			AssertImplies("INS-NEXTWIRE-NEXT-mutexcl", i.NextWires.Count > 0, () => i.NextInstruction == null);

			// Covers both links and wires together, so a loop made of both is still caught.
			AssertImplies("WIRE-PREDECESSOR-noncycle", true,
				() => ! LeadsToCycle(i, x => x.PredecessorOfAnyKind()));

		}

		///<summary> Checks scope invariants. Throws Exception if inconsistent.</summary>
		public static void DoCheck(Scope s) {
			if (s == null) return;

			// First, seq, main <-> containing scope, owner
			AssertImplies("SCOPE-FIRST-SCOPE-revlink", s.FirstInnerInstruction != null,
				() => s.FirstInnerInstruction.ContainingScope == s);
			AssertImplies("SCOPE-FIRST-PREV-none", s.FirstInnerInstruction != null,
				() => s.FirstInnerInstruction.PreviousInstruction == null);
			foreach (Instruction i in s.InnerSequences) {
				AssertImplies("SCOPE-SEQ-SCOPE-revlink", true,
					() => i.ContainingScope == s);
				AssertImplies("SCOPE-SEQ-PREV-none", true,
					() => i.PreviousInstruction == null);

				// FIRST non-empty mutex PREVWIRE scope
				AssertImplies("SCOPE-LOOSEINNER-PREVWIRE-FIRSTINNER-mutexcl",
					i.PreviousWire != null && i.PreviousWire.Origin == s.OwningInstruction,
					() => s.FirstInnerInstruction == null);
			}

			// FIRST vs/ SEQ
			AssertImplies("SCOPE-FIRST-SEQ-disj", true,
				() => ! s.InnerSequences.Contains(s.FirstInnerInstruction));

			// InnerSequences are a set
			AssertImplies("SCOPE-SEQ-isset", true,
				() => s.InnerSequences.Count == ListAsSet(s.InnerSequences).Count);

			AssertImplies("SCOPE-MAIN-nonnull", true,
				() => s.MainStreetEnd != null);

			// The end of the main street must be in the scope --unless it is the scope itself.
			AssertImplies("SCOPE-MAIN-within", s.MainStreetEnd != s.OwningInstruction,
				() => s.MainStreetEnd.ContainingScope == s);

			// Assumes OwningInstruction is not null; a scope with no owner throws
			// NullReferenceException here instead of failing this assertion.
			AssertImplies("SCOPE-MAIN-connected", true,
				() => s.OwningInstruction.IsTransitivePredecessorOf(s.MainStreetEnd));

			// With first non-empty mutex main
			AssertImplies("SCOPE-MAIN-FIRST-mutexcl", s.FirstInnerInstruction != null,
				() => s.MainStreetEnd != s.OwningInstruction);

			// With seq non-empty mutex main
			AssertImplies("SCOPE-MAIN-NEXT-mutexcl", s.MainStreetEnd != s.OwningInstruction,
				() => s.MainStreetEnd.NextInstruction == null);
		}

		///<summary> Checks wire invariants. Throws Exception if inconsistent.</summary>
		public static void DoCheck(Wire w) {
			if (w == null) return;

			// Origin <-> target
			AssertImplies("WIRE-ORIGIN-TARGET-diff", true,
				() => w.Origin != w.Target);
			AssertImplies("WIRE-TARGET-PREVWIRE-same", true,
				() => w.Target.PreviousWire == w);
			AssertImplies("WIRE-ORIGIN-NEXTWIRE-in", ! w.IsInnerWire,
				() => w.Origin.NextWires.Contains(w));

			// Origin/target scopes
			AssertImplies("WIRE-ORIGIN-TARGET-SCOPE-same", ! w.IsInnerWire,
				() => w.Origin.ContainingScope == w.Target.ContainingScope);
			AssertImplies("WIRE-ORIGIN-innerwire", w.IsInnerWire,
				() => w.Target.ContainingScope != null && w.Target.ContainingScope.OwningInstruction == w.Origin);
		}

		///<summary> Converts ordered lists into sets. </summary>
		static Dictionary<T, T> ListAsSet<T>(IEnumerable<T> list) {
			// Dictionary.Add throws ArgumentException on a repeated element. A list with
			// duplicates therefore throws instead of giving a smaller count.
			Dictionary<T, T> set = new Dictionary<T, T>();
			foreach (T o in list)
				set.Add(o, o);
			return set;
		}

		// Performs the Floyd's algorithm in a generic manner
		// https://en.wikipedia.org/wiki/Cycle_detection
		static bool LeadsToCycle<T>(T start, NextFun<T> next) where T:class {
			// Floyd's cycle detection: the hare takes two steps for each step of the tortoise. It
			// uses constant memory and reports a cycle as soon as they meet.
			T tortoise = start;
			T hare = start;
			while (hare != null) {
				hare = next(hare);
				if (hare == tortoise) return true;
				// A null step ends the chain. Checking before the second step keeps next from
				// being called with null.
				if (hare == null) return false;
				hare = next(hare);
				if (hare == tortoise) return true;
				tortoise = next(tortoise);
			}
			return false;
		}

		/// <summary>
		/// Checks a logical implication. The assertion is evaluated lazily and only when the
		/// condition holds, so it may dereference whatever the condition already checked for null.
		/// </summary>
		private static void AssertImplies(string tag, bool condition, Assertion assertion) {
			if (! condition)
				return;
			if (! assertion())
				throw new Exception("Assertion failed: "+tag);
		}

		private delegate bool Assertion();

		private delegate T NextFun<T>(T x);
	}

}
