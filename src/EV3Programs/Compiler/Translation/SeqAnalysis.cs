using System;
using System.Collections.Generic;
using EV3Programs.Common;
using EV3Programs.Compiler.Model1;
using m2 = EV3Programs.Compiler.Model2;
using Void = EV3Programs.Common.Void;

namespace EV3Programs.Compiler.Translation {
	/// <summary>
	/// Translator that takes the EBS data structure and
	/// produces an equivalent that makes explicit all possible thread branchings.
	/// </summary>
	public class SeqAnalysis {
		public static m2.Program Translate(Program program) {
			return DoProgram(program);
		}

		static m2.Program DoProgram(Program program) {
			// This root sequence is only a holder; its successors become the program's start
			// sequences.
			m2.Sequence rootSeq = new m2.Sequence(new List<StepWithID>(), true);
			DoScope(program.rootScope, rootSeq);

			List<m2.StartSequence> startSequences = new List<m2.StartSequence>(rootSeq.successors.Count);
			// The cast holds because at root level only sequences that begin with a start step are
			// hung on the entry sequence.
			foreach (m2.Sequence sq in rootSeq.successors) startSequences.Add((m2.StartSequence)sq);

			return new m2.Program(startSequences);
		}

		static m2.Sequence DoConnectedScope(ConnectedScope scope1) {
			// The first sequence in the optimized scope serves only as an entry point,
			// as if any steps it contained could not be predecessors of other steps
			// in the scope.
			m2.Sequence entrySeq = new m2.Sequence(new List<StepWithID>(), true);

			// This is a dictionary of natural-path sequences.
			var naturalPathSet = new Dictionary<Sequence, Void>(new IdentityEqualityComparer<Sequence>());

			// Connected scopes reach their contents only through the given entry sequence, never
			// through start steps.
			return DoSequences(scope1.sequences, entrySeq, false, scope1.entry, naturalPathSet);
		}

		static m2.Sequence DoScope(Model1.Scope scope1, m2.Sequence entrySeq) {
			return DoSequences(scope1.sequences, entrySeq, true, null, null);
		}

		/// <param name="allowStarts">If true, "start" steps are implicit succesors of the entry sequence.</param>
		static m2.Sequence DoSequences(List<Sequence> sequences1, m2.Sequence entrySeq, bool allowStarts, Sequence entry1, Dictionary<Sequence, Void> naturalPathSet) {
			// A list of model-2 sequences, lined up with model-1 sequences
			// Sequence i in Model-2 is the optimized version of Sequence i in Model-1
			List<m2.Sequence> seqs2 = new List<m2.Sequence>();
			// The list keeps entrySeq at index 0 so that seqs2[0] can be returned as the scope's
			// entry.
			seqs2.Add(entrySeq); // ID 0 corresponds to entrySeq

			// create model-2 versions of live sequences
			// ignore dead ones
			foreach (Sequence seq1 in sequences1) {
				m2.Sequence predecessor;
				// A predecessor must appear earlier in the list; otherwise its model2Version is
				// not yet set, or is left over from elsewhere.
				if (seq1.predecessor != null) {
					predecessor = seq1.predecessor.model2Version;
				} else {
					if (allowStarts && seq1.steps.Count > 0 && seq1.steps[0].step is StartStep) {
						predecessor = entrySeq;
					} else if (ReferenceEquals(seq1, entry1)) {
						predecessor = entrySeq;
					} else {
						// A sequence with no predecessor, no leading start step and not the entry
						// is unreachable and gets dropped.
						predecessor = null;
					}
				}

				if (predecessor == null) {
					Console.WriteLine("Pruning sequence '" + seq1.id + "'");
				} else {
					m2.Sequence seq2 = DoSequence(seq1);
					if (naturalPathSet != null && naturalPathSet.ContainsKey(seq1)) {
						// This replaces any natural successor already set on the predecessor.
						predecessor.naturalSuccessor = seq2;
					} else {
						predecessor.successors.Add(seq2);
					}

					seqs2.Add(seq2);
					// Later sequences find their model-2 predecessor through this field.
					seq1.model2Version = seq2;
				}
			}

			OptimizeScope(seqs2);

			return seqs2[0];
		}

		static m2.Sequence DoSequence(Sequence seq1) {
			// Create a Model-2 sequence following Model-1 sequence spec

			List<StepWithID> steps2 = new List<StepWithID>();

			bool isStartSequence = false;
			string startStepID = null;
			foreach (StepWithID sid in seq1.steps) {
				Step step = sid.step;
				if (step is StartStep) {
					isStartSequence = true;
					startStepID = sid.id;
					steps2.Add(new StepWithID(new m2.StartStep(), sid.id));
				} else {
					steps2.Add(DoStep(sid));
				}
			}

			// Only the last start step's ID is kept when several are present.
			return isStartSequence ? new m2.StartSequence(steps2, startStepID) : new m2.Sequence(steps2, false);
		}

		static StepWithID DoStep(StepWithID step1WithID) {
			{
				if (step1WithID.step is StepWithSubSequences) {
					StepWithSubSequences stepWithSSeq1 = step1WithID.step as StepWithSubSequences;
					// Sub-scopes are translated recursively, and each one is optimized on its own.
					Step step2 = stepWithSSeq1.VisitWith(new SubscopeTransformer());
					return new StepWithID(step2, step1WithID.id);
				} else
					return step1WithID;
			}
		}

		class SubscopeTransformer : StepWithSubSequencesVisitor<Step> {

			public override Step LoopStep(LoopStep step) {
				m2.Sequence bodySeq2 = DoConnectedScope(step.bodyScope);
				// The until condition is passed on unchanged; only the body is restructured.
				return new m2.LoopStep(bodySeq2, step.untilCond);
			}

			public override Step IfSwitchStep(IfSwitchStep step) {
				m2.Sequence thenSeq2 = DoConnectedScope(step.thenScope);
				m2.Sequence elseSeq2 = DoConnectedScope(step.elseScope);
				return new m2.IfSwitchStep(step.cond, thenSeq2, elseSeq2);
			}

			public override Step CaseSwitchStep(CaseSwitchStep step) {
				var cases2 = new m2.Case[step.cases.Count];
				for (int i = 0; i < cases2.Length; i++) {
					MultiwayCase mc1 = step.cases[i];
					m2.Case case2 = new m2.Case(mc1.caseValue, DoConnectedScope(mc1.scope));
					cases2[i] = case2;
				}

				// Cases keep their order, so defaultCaseIndex still points at the same case.
				return new m2.CaseSwitchStep(step.disc, step.defaultCaseIndex, cases2);
			}
		}

		/// <summary>
		/// Makes some optimizations on the scope, by redefining (e.g.) some of the parent-successor
		/// relationships.
		/// </summary>
		static void OptimizeScope(List<m2.Sequence> scope_seqs) {
			// Merge children sequences that are natural successors.
			// We do this backwards so that any newly merged child may also participate.
			for (int i = scope_seqs.Count - 1; i >= 0; i--) {
				m2.Sequence seq = scope_seqs[i];
				// This merges only a sole successor into a sequence that has no natural successor
				// yet, so running it on the same thread gives up no parallelism.
				if (seq.naturalSuccessor == null && seq.successors.Count == 1) {
					m2.Sequence child = seq.successors[0];
					// Sequences that need their own thread, such as entry points, must stay
					// separate successors.
					if (!child.mustHaveOwnThread) {
						seq.naturalSuccessor = child;
						seq.successors.RemoveAt(0);
					}
				}
			}
		}
	}
}
