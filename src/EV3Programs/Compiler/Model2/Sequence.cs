/*
 * Intermediate program model in which steps are grouped into sequences that link to other
 * sequences. Control structures are steps that point at nested Sequence objects: a loop body, then
 * and else branches, or one sequence per case. Each Sequence also keeps a successors list and a
 * settable naturalSuccessor, which start empty and null and can be changed later. The Model2
 * StepVisitor extends the Model1 visitor, adds methods for these step types and makes the Model1
 * control-step methods throw, so any such step still present when a Model2 visitor runs is
 * reported as an internal compiler error.
 */
using System.Text;
using System.Collections.Generic;
using EV3Programs.Compiler.Model1;
using EV3Programs.Common;

namespace EV3Programs.Compiler.Model2 {
	public class Sequence {
		public readonly List<StepWithID> steps;
		public readonly bool mustHaveOwnThread;
		
 		/// <summary>
 		/// Not readonly and null after construction; ToString prints it as the continuation only
 		/// when it is set.
 		/// </summary>
 		public Sequence naturalSuccessor;
		public readonly List<Sequence> successors;
		
		public Sequence(List<StepWithID> steps, bool mustHaveOwnThread) {
			this.steps = steps;
			this.naturalSuccessor = null;
			this.successors = new List<Sequence>();
			this.mustHaveOwnThread = mustHaveOwnThread;
		}
		
		/// <summary>
		/// Prints the steps, then recursively each successor and the natural successor, and tags
		/// every sequence with GetHashCode so a sequence that appears twice can be matched up in
		/// the output.
		/// </summary>
		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("seq(" + GetHashCode() + "){\n");
			foreach(StepWithID s in steps) {
				sb.Append("\t\t" + s.id + ":" + s.step + "\n");
			}
			foreach(Sequence seq in successors) {
				sb.Append("\t\tSucc: " + seq.GetHashCode() +  " = " + seq + "\n");
			}
			if(naturalSuccessor != null) {
				sb.Append("\t\tContinuation: " + naturalSuccessor.GetHashCode() + " = " + naturalSuccessor + "\n");
			}
			sb.Append("\t}");
			return sb.ToString();
		}
	}
	
	public class StartSequence : Sequence {
		public readonly string StartID;

		/// <summary>
		/// Start sequences always pass mustHaveOwnThread as true.
		/// </summary>
		public StartSequence(List<StepWithID> steps, string startID) : base(steps, true) {
			StartID = startID;
		}
	}

	/// <summary>
	/// Unlike other steps, these carry a settable StepID.
	/// </summary>
	public abstract class StepWhichHandlesItsOwnTracing : Step {
		protected StepWhichHandlesItsOwnTracing() : base() {}
		public string StepID {get; set;}
	}
	
	public class StartStep : StepWhichHandlesItsOwnTracing {
		public StartStep() : base() {}

		/// <summary>
		/// The visitor passed in must be a Model2.StepVisitor, because the as-cast yields null for
		/// any other visitor.
		/// </summary>
		public override void Visit (Model1.StepVisitor v)
		{
			(v as Model2.StepVisitor).StartStep(this);
		}
	}
	
	public class LoopStep : StepWhichHandlesItsOwnTracing {
		public readonly Sequence entry;
		public readonly Condition untilCond;
		
		public LoopStep(Sequence entry, Condition untilCond) : base() {
			this.entry = entry;
			this.untilCond = untilCond;
		}

		public override void Visit (Model1.StepVisitor v)
		{
			(v as Model2.StepVisitor).LoopStep(this);
		}
		public override string ToString() {
			return "LoopStep(" + untilCond
				    + ") {" + entry 
					+ "}";
		}
	}
	
	public class IfSwitchStep : StepWhichHandlesItsOwnTracing {
		public readonly Condition cond;
		public readonly Sequence thenSeq;
		public readonly Sequence elseSeq;
		
		public IfSwitchStep(Condition cond, Sequence thenSeq, Sequence elseSeq) : base() {
			this.cond = cond;
			this.thenSeq = thenSeq;
			this.elseSeq = elseSeq;
		}
		
		public override void Visit (Model1.StepVisitor v)
		{
			(v as Model2.StepVisitor).IfSwitchStep(this);
		}

		public override string ToString() {
			return "IfSwitchStep(" + cond
				    + ") {" + thenSeq 
					+ "} else {" + elseSeq + "}";
		}
	}
	
	public class CaseSwitchStep : StepWhichHandlesItsOwnTracing {
		public readonly DiscreteSource disc;
		public readonly int defaultCaseIndex;
		public readonly Case[] cases;
		
		public CaseSwitchStep(DiscreteSource disc, int defaultCaseIndex, Case[] cases) : base() {
			this.disc = disc;
			this.defaultCaseIndex = defaultCaseIndex;
			this.cases = cases;
		}
		
		public override void Visit (Model1.StepVisitor v)
		{
			(v as Model2.StepVisitor).CaseSwitchStep(this);
		}
		
		/// <summary>
		/// Marks the default case with an asterisk. n++ is compared before it increments, so the
		/// case at position defaultCaseIndex gets the star: with defaultCaseIndex 1 and case values
		/// 0, 1, 2 the text reads 0 =&gt; ...;;1* =&gt; ...;;2 =&gt; ...;;.
		/// </summary>
		public override string ToString ()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("CaseSwitchStep(");
			sb.Append(disc);
			sb.Append("){");
			int n = 0;
			foreach(Case cc in cases) {
				sb.Append(cc.caseValue);
				if(n++ == defaultCaseIndex) {
					sb.Append("*");
				}
				sb.Append(" => ");
				sb.Append(cc.seq);
				sb.Append(";;");
			}
			sb.Append("}");
			return sb.ToString();  
		}
	}
	
	/// <summary>
	/// Pairs a case value with the sequence for that case.
	/// </summary>
	public class Case {
		public readonly int caseValue;
		public readonly Sequence seq;
		public Case(int caseValue, Sequence seq) {
			this.caseValue = caseValue;
			this.seq = seq;
		}
	}
	
	/// <summary>
	/// Sealing the Model1 overrides so that they throw keeps a derived visitor from handling those
	/// steps; the four new abstract overloads take the Model2 step types of the same names instead.
	/// </summary>
	public abstract class StepVisitor : Model1.StepVisitor {
		public override sealed void StartStep(Model1.StartStep step) {
			throw new InternalCompilerException("Leftover M1.StartStep");
		}
		public override sealed void LoopStep(Model1.LoopStep step) {
			throw new InternalCompilerException("Leftover M1.LoopStep");
		}
		public override sealed void IfSwitchStep(Model1.IfSwitchStep step) {
			throw new InternalCompilerException("Leftover M1.IfSwitchStep");
		}
		public override sealed void CaseSwitchStep(Model1.CaseSwitchStep step) {
			throw new InternalCompilerException("Leftover M1.CaseSwitchStep");
		}
		
		public abstract void StartStep(StartStep step);
		public abstract void LoopStep(LoopStep step);
		public abstract void IfSwitchStep(IfSwitchStep step);
		public abstract void CaseSwitchStep(CaseSwitchStep step);
	}
}
