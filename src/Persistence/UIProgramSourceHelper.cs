/*
 * Translates an editor program model (instruction sequences, nested scopes and comments) into
 * calls on a generic ProgramBuilder, which produces a TProgram. DoProgram brackets the work with
 * OnBegin and OnEnd. DoScope orders each scope's sequences so that the sequence a wire comes from
 * is built before the sequence it feeds, then emits one builder sequence per chain of
 * instructions. DoStep sends action blocks to a block-mode visitor and condition blocks to a
 * condition-block visitor; that visitor uses a condition visitor and calls back into
 * DoConnectedScope for loop and switch bodies, so scopes are walked recursively. An optional
 * instructionSet limits output to selected instructions, and null means every instruction is
 * included.
 */
using System;
using System.Linq;
using Model;
using EV3Programs.Representation;
using System.Collections.Generic;
using BlockDefs;

using Comparison = EV3Programs.Representation.Comparison;
using ColorLEDPattern = EV3Programs.Representation.BrickLEDPattern;
using ColorLEDColor = EV3Programs.Representation.BrickLEDColor;

namespace Persistence {
	/// <summary>
	/// The type parameters are opaque here and only passed through to the builder. The TSeq class
	/// constraint lets null stand for "no sequence" in wiring and entry/exit results, and TMotorDur
	/// values are only created by the builder and passed back to it.
	/// </summary>
	internal class UIProgramSourceHelper<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>
		where TSeq : class
		where TMotorDur: struct
	{
		/// <summary>
		/// Receives every output call; the nested serializers are given this same instance.
		/// </summary>
		private readonly ProgramBuilder<TConnectedScope, TScope, TSeq, TStep,
			TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc,
			TProgram> builder;

		/// <summary>
		/// Stateful visitor reused for every action block; its result slot is reset on each
		/// Serialize call.
		/// </summary>
		private readonly MyBlockModeSerializer blockModeSerializer;

		/// <summary>
		/// Built with a reference to this helper so loop and switch bodies can recurse into
		/// DoConnectedScope.
		/// </summary>
		private readonly MyConditionBlockSerializer conditionBlockSerializer;

		/// <summary>
		/// Counter behind NewSeqID; it is never reset, so ids stay unique across every scope
		/// serialized by one helper instance.
		/// </summary>
		private int sequenceId = 0;

		public UIProgramSourceHelper(ProgramBuilder<TConnectedScope, TScope, TSeq, TStep,
			TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder)
		{
			this.builder = builder;
			this.blockModeSerializer = new MyBlockModeSerializer (builder);
			// Must follow the builder assignment above, because MyConditionBlockSerializer reads
			// main.builder in its constructor.
			this.conditionBlockSerializer = new MyConditionBlockSerializer (this);
		}

		/// <summary>
		/// Builds the root scope between OnBegin and OnEnd; the result of OnEnd is the finished
		/// program. A null instructionSet serializes everything, otherwise only instructions
		/// present as keys.
		/// </summary>
		public TProgram DoProgram(IEnumerable<Instruction> sequences,
			IEnumerable<Model.Comment> comments, 
			Dictionary<Model.Instruction, bool> instructionSet)
		{
			this.builder.OnBegin ();
			TScope rootScope = this.builder.GetRootScope ();
			DoScope (rootScope, sequences, comments, instructionSet);
			return this.builder.OnEnd ();
		}

		private string NewSeqID()
		{
			// Pre-increments, so the first id is "seq1", then "seq2", and so on.
			return string.Format("{0}{1}", "seq", ++sequenceId);
		}

		/// <summary>
		/// Serializes a nested body (loop or switch tab) into its own builder scope and wraps it
		/// with the sequences where control enters and leaves.
		/// </summary>
		public TConnectedScope DoConnectedScope(Model.Scope scope)
		{
			TScope innerScope = this.builder.CreateScope();
			TSeq entrySeq, exitSeq;
            // When the body's main street ends somewhere other than the owning instruction, the
            // exit is the head of that last chain; otherwise there is no exit instruction and
            // DoScope may use its synthetic sequence.
            Instruction exitInstruction = scope.MainStreetEnd != scope.OwningInstruction ? scope.MainStreetEnd.LeftMostInstruction : null;
			// Passes a null instructionSet, so nested bodies are always emitted whole even when
			// the top level is restricted to a selection.
			DoScope (innerScope,
				scope.InnerSequences, scope.InnerComments,
				scope.FirstInnerInstruction, exitInstruction,
				out entrySeq, out exitSeq, true,
				null);
			return this.builder.CreateConnectedScope (innerScope, entrySeq, exitSeq);
		}

		/// <summary>
		/// Root-level overload: no entry or exit instruction, no synthetic sequence, and the
		/// entry/exit outputs are discarded.
		/// </summary>
		public void DoScope(TScope scope,
			IEnumerable<Instruction> sequences,
			IEnumerable<Model.Comment> comments,
			Dictionary<Model.Instruction, bool> instructionSet)
		{
			TSeq _0, _1;
			DoScope (scope, sequences, comments, null, null,
				out _0, out _1, false,
				instructionSet);
		}

		/// <summary>
		/// Emits comments and sequences for one scope and reports which emitted sequences
		/// correspond to entrySequence and exitSequence. Both outputs start null and stay null
		/// unless one of the cases below assigns them.
		/// </summary>
		public void DoScope(TScope scope,
			IEnumerable<Instruction> sequences,
			IEnumerable<Model.Comment> comments,
			Instruction entrySequence, Instruction exitSequence,
			out TSeq serEntrySeq, out TSeq serExitSeq, bool inConnectedScope,
			Dictionary<Model.Instruction, bool> instructionSet)
		{
			TSeq syntheticSeq = null;
			serExitSeq = serEntrySeq = null;

			// Only connected scopes get a synthetic sequence, and only when there is no real entry
			// instruction; it sits at (0,0), has no incoming wire, and is the target for wires
			// that come from the parent instruction.
			if (inConnectedScope) {
				if (entrySequence == null) {
					syntheticSeq = builder.AddSequence (scope, 0, 0, NewSeqID (), null).value;
					serEntrySeq = syntheticSeq;
				}
				if (exitSequence == null) {
					
					// If an exit instruction exists, the loop below overwrites this; if
					// entrySequence was given, syntheticSeq is null here and the exit stays null
					// unless matched below.
					serExitSeq = syntheticSeq;
				}
			}


			// Comments go to the builder before any sequence of the same scope.
			foreach(Model.Comment comment in comments) {
				DoComment (scope, comment);
			}

			Dictionary<Instruction, TSeq> seqMap = new Dictionary<Instruction, TSeq>();
			// Ordering matters: CalcWireFromSeq looks up the origin's sequence in seqMap, so the
			// origin must already have been emitted.
			foreach (Instruction ins in SortSequences(sequences, entrySequence, instructionSet)) {
				// The id is taken before DoSequence recurses into nested scopes, so this sequence
				// gets a lower number than any sequence inside its blocks, e.g. seq3 here and seq4
				// onward for a loop body.
				string id = NewSeqID ();
				TSeq seq = DoSequence (scope, ins, id, CalcWireFromSeq(ins, seqMap, syntheticSeq, instructionSet), instructionSet);
				// Dictionary.Add throws on a duplicate key; SortSequences yields each instruction
				// at most once.
				seqMap.Add (ins, seq);
				if (ins == entrySequence) {
					serEntrySeq = seq;
				}
				if (ins == exitSequence) {
					serExitSeq = seq;
				}
			}
		}

        /// <summary>
        /// Returns the entry sequence first (if any), then the given sequences, each one preceded
        /// by the in-selection sequence its incoming wire comes from. Duplicates are dropped
        /// through addedSeqs.
        /// </summary>
        private static IEnumerable<Instruction> SortSequences(IEnumerable<Instruction> sequences,
            Instruction entrySequence,
            Dictionary<Model.Instruction, bool> instructionSet)
        {
            List<Instruction> sortedSeqs = new List<Instruction>();
            Dictionary<Instruction, bool> addedSeqs = new Dictionary<Instruction, bool>();

            if (entrySequence != null)
            {
                EnsureAdded(sortedSeqs, addedSeqs, entrySequence, instructionSet);
            }
            foreach (Instruction seq in sequences)
            {
                EnsureAdded(sortedSeqs, addedSeqs, seq, instructionSet);
            }
            return sortedSeqs;
        }

        /// <summary>
        /// Depth-first insertion: the wire source is added before seq itself, so sources always
        /// precede the sequences they feed.
        /// </summary>
        private static void EnsureAdded(List<Instruction> sortedSeqs, Dictionary<Instruction, bool> addedSeqs, Instruction seq,
            Dictionary<Model.Instruction, bool> instructionSet)
        {
            if (addedSeqs.ContainsKey(seq))
            {
                return;
            }
            // Wires from the parent instruction are skipped because they map to the synthetic
            // sequence, not to a sibling sequence; sources outside the selection are skipped
            // because they are never emitted.
            if (seq.PreviousWire != null && WireOrigin(seq.PreviousWire) != seq.ParentInstruction)
            {
                if (ContainedInSelection(WireOrigin(seq.PreviousWire), instructionSet))
                {
                    EnsureAdded(sortedSeqs, addedSeqs, WireOrigin(seq.PreviousWire), instructionSet);
                }
            }
            // seq is marked as added only after its source has been handled.
            sortedSeqs.Add(seq);
            addedSeqs.Add(seq, true);
        }

		/// <summary>
		/// Picks the builder sequence that feeds this one: null when there is no incoming wire or
		/// the source lies outside the selection, syntheticEntry when the wire comes from the
		/// parent instruction, otherwise the already-emitted sequence headed by the source.
		/// </summary>
		private static TSeq CalcWireFromSeq(Instruction sequence, Dictionary<Instruction, TSeq> seqMap, TSeq syntheticEntry,
            Dictionary<Model.Instruction, bool> instructionSet)
		{
			Wire wire = sequence.PreviousWire;
			if (wire != null) {
				Instruction origin = WireOrigin (wire);
				if (origin != sequence.ParentInstruction) {
                    if (ContainedInSelection(origin, instructionSet))
                    {
                        // Throws KeyNotFoundException if the source sequence was not emitted
                        // earlier, which the ordering from SortSequences is meant to prevent.
                        return seqMap[LeftMostWithinSelection(origin, instructionSet)];
					}
                    else
                    {
						return null;
					}
				}
                else
                {
					return syntheticEntry;
				}
			}
            else
            {
				return null;
			}
		}

        /// <summary>
        /// With a selection, walks back through PreviousInstruction only while each predecessor is
        /// selected. For chain A-B-C with only B and C selected, starting at C gives B. With no
        /// selection, returns the chain's overall leftmost instruction.
        /// </summary>
        private static Instruction LeftMostWithinSelection(Instruction ins, 
            Dictionary<Model.Instruction, bool> instructionSet)
        {
            if (instructionSet != null)
            {
                while (ins.PreviousInstruction != null &&
                    instructionSet.ContainsKey(ins.PreviousInstruction))
                {
                    ins = ins.PreviousInstruction;
                }
                return ins;
            }
            else
            {
                return ins.LeftMostInstruction;
            }
        }

		/// <summary>
		/// Inner wires report their origin instruction as is, while other wires report the head of
		/// the origin's chain, which is the key sequences are stored under.
		/// </summary>
		private static Instruction WireOrigin(Wire wire)
		{
			if (wire == null) {
				return null;
			} else if (wire.IsInnerWire) {
				return wire.Origin;
			} else {
				return wire.Origin.LeftMostInstruction;
			}
		}

        /// <summary>
        /// A null set means no selection, so every instruction counts as contained.
        /// </summary>
        private static bool ContainedInSelection(Instruction instruction, 
            Dictionary<Model.Instruction, bool> instructionSet)
        {
            return instructionSet == null || instructionSet.ContainsKey(instruction);
        }

		/// <summary>
		/// Comments without a view carry no position or size and are skipped.
		/// </summary>
		private void DoComment(TScope scope, Model.Comment comment)
		{
			if (comment.View == null) {
				return;
			}

			var vlocal = comment.View.RelativePosition;
			var rect = comment.View.Bounds;
			// The int casts truncate toward zero, e.g. 12.7 becomes 12 and -3.5 becomes -3.
			this.builder.AddComment (scope, (int)vlocal.x, (int)vlocal.y, (int)rect.width, (int)rect.height, 
				comment.Color, comment.Text, comment.Id);
		}

		/// <summary>
		/// Adds a builder sequence at the head instruction's view position, wired from wireFrom,
		/// then appends one step per instruction along the NextInstruction chain.
		/// </summary>
		private TSeq DoSequence(TScope scope, Instruction sequence, string seqId, TSeq wireFrom, 
            Dictionary<Model.Instruction, bool> instructionSet)
		{
			var vlocal = sequence.View.RelativePosition;

			NonNull<TSeq> res = builder.AddSequence (scope, (int)vlocal.x, (int)vlocal.y, seqId, wireFrom);

			for (Instruction ins = sequence; ins != null; ins = ins.NextInstruction) {
                // Stops at the first unselected instruction, so later instructions in the chain
                // are dropped even if they are selected.
                if (!ContainedInSelection(ins, instructionSet)) {
                    break;
                }
				TStep step = DoStep (ins);
				this.builder.AddStepToSequence (res.value, step, ins.Id);
			}
			return res.value;
		}

		/// <summary>
		/// Dispatches on the block definition: action blocks are checked first, then condition
		/// blocks, then the Start definition by reference.
		/// </summary>
		private TStep DoStep(Instruction ins)
		{
			IBlockDefinition blockDef = ins.BlockDefinition;
			IBlockMode mode = ins.ActiveMode;

			if (blockDef is IActionBlockDefinition) {
				return DoActionBlock ((blockDef as IActionBlockDefinition), mode);
			} else if (blockDef is IConditionBlockDefinition) {
				return DoConditionBlock ((blockDef as IConditionBlockDefinition), mode);
			} else if (blockDef == BlockDefShortcuts.Instance.Start) {
				return builder.AddStartStep ();
			} else {
				// Any other definition aborts serialization, with its localized display name in
				// the message.
				throw new System.ArgumentOutOfRangeException ("Unknown BlockDefinition: " + blockDef.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper));
			}
		}

		private TStep DoActionBlock(IActionBlockDefinition blockDef, IBlockMode mode)
		{
			return blockModeSerializer.Serialize (mode);
		}

		private TStep DoConditionBlock(IConditionBlockDefinition blockDef, IBlockMode mode)
		{
			return this.conditionBlockSerializer.Serialize (blockDef, mode);
		}

		/// <summary>
		/// Visitor that turns one action block mode into one builder step. Each Visit method
		/// receives the port strings and parameter values unpacked by the block definition and
		/// stores the built step in result.
		/// </summary>
		private class MyBlockModeSerializer : IBlockModeVisitor
		{
			private readonly ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder;

			private TStep _result;
			private bool _result_set;
			/// <summary>
			/// Reading result before any Visit method has set it throws, so a mode whose visit
			/// builds nothing fails inside Serialize instead of returning a default step.
			/// </summary>
			private TStep result {
				get {
					if (!_result_set) {
						throw new Exception ("Internal error: No step built");
					} else {
						return _result;
					}
				}
				set {
					_result = value;
					_result_set = true;
				}
			}

			public MyBlockModeSerializer(ProgramBuilder<TConnectedScope, TScope, TSeq, TStep,
				TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, 
				TProgram> builder)
			{
				this.builder = builder;
			}


			/// <summary>
			/// Ports and parameter values are extracted from the mode; the definition then calls
			/// back the matching Visit method with them.
			/// </summary>
			public TStep Serialize(IBlockMode mode)
			{
				string[] ports = mode.Port.GetPortParameters ();
				object[] parameters = AllParameters.ParameterValues (mode.Parameters);
				// Cleared before every visit so a step from the previous block can never be
				// returned again.
				this._result_set = false;
				mode.Definition.VisitWith (this, ports, parameters);
				return this.result;
			}

			/// <summary>
			/// Sets no result, so Serialize throws if a mode reaches this method; Start blocks are
			/// handled in DoStep before this visitor is used.
			/// </summary>
			public void Visit_Start() {
				//Not implemented
			}

			/// <summary>
			/// Stop modes pass only the off action: no on action and no duration.
			/// </summary>
			public void Visit_MediumMotor_Stop (string port, int BrakeAtEnd)
			{
				this.result = builder.AddMotorStep (MotorType.Medium, OneOutputPort (port),
					null, null,
					new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			/// <summary>
			/// Unlimited modes pass only the on action, with no duration and no off action.
			/// </summary>
			public void Visit_MediumMotor_Unlimited (string port, float Speed)
			{
				this.result = builder.AddMotorStep (MotorType.Medium, OneOutputPort (port),
					new MotorOn (Speed),
					null, null);
			}

			/// <summary>
			/// Timed, degree and rotation modes pass all three parts: speed on, a builder-made
			/// duration, and the off action applied at the end.
			/// </summary>
			public void Visit_MediumMotor_Time (string port, float Speed, float Seconds, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewTimeMotorDuration (Seconds);
				this.result = builder.AddMotorStep (MotorType.Medium, OneOutputPort (port), new MotorOn (Speed), 
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_MediumMotor_Degrees (string port, float Speed, float Degrees, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewDegreesMotorDuration (Degrees);
				this.result = builder.AddMotorStep (MotorType.Medium, OneOutputPort (port), new MotorOn (Speed), 
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_MediumMotor_Rotations (string port, float Speed, float Rotations, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewRotationsMotorDuration (Rotations);
				this.result = builder.AddMotorStep (MotorType.Medium, OneOutputPort (port), new MotorOn (Speed), 
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			/// <summary>
			/// Same five patterns as the medium motor, with MotorType.Large.
			/// </summary>
			public void Visit_Motor_Stop (string port, int BrakeAtEnd)
			{
				this.result = builder.AddMotorStep (MotorType.Large, 
					OneOutputPort (port),
					null, null,
					new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_Motor_Unlimited (string port, float Speed)
			{
				this.result = builder.AddMotorStep (MotorType.Large, OneOutputPort (port),
					new MotorOn (Speed),
					null, null);
			}

			public void Visit_Motor_Time (string port, float Speed, float Seconds, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewTimeMotorDuration (Seconds);
				this.result = builder.AddMotorStep (MotorType.Large, OneOutputPort (port), new MotorOn (Speed), 
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_Motor_Degrees (string port, float Speed, float Degrees, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewDegreesMotorDuration (Degrees);
				this.result = builder.AddMotorStep (MotorType.Large, OneOutputPort (port), new MotorOn (Speed), 
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_Motor_Rotations (string port, float Speed, float Rotations, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewRotationsMotorDuration (Rotations);
				this.result = builder.AddMotorStep (MotorType.Large, OneOutputPort (port), new MotorOn (Speed), 
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			private static OutputPort OneOutputPort(string port)
			{
				return RepresentationUtil.OutputPortFromString (port);
			}

			/// <summary>
			/// Move steering runs two output ports in one step, with the same
			/// stop/unlimited/limited pattern as single motors.
			/// </summary>
			public void Visit_Move_Stop (string port1, string port2, int BrakeAtEnd)
			{
				this.result = builder.AddMoveSteeringStep (OneOutputPort (port1), OneOutputPort (port2),
					null, null, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			/// <summary>
			/// The visit receives Steering before Speed, but MotorSteeringOn takes Speed first,
			/// hence the swapped order.
			/// </summary>
			public void Visit_Move_Unlimited (string port1, string port2, float Steering, float Speed)
			{
				this.result = builder.AddMoveSteeringStep (OneOutputPort (port1), OneOutputPort (port2),
					new MotorSteeringOn (Speed, Steering),
					null, null);
			}

			public void Visit_Move_Time (string port1, string port2, float Steering, float Speed, float Seconds, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewTimeMotorDuration (Seconds);
				this.result = builder.AddMoveSteeringStep (OneOutputPort (port1), OneOutputPort (port2),
					new MotorSteeringOn (Speed, Steering),
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_Move_Degrees (string port1, string port2, float Steering, float Speed, float Degrees, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewDegreesMotorDuration (Degrees);
				this.result = builder.AddMoveSteeringStep (OneOutputPort (port1), OneOutputPort (port2),
					new MotorSteeringOn (Speed, Steering),
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_Move_Rotations (string port1, string port2, float Steering, float Speed, float Rotations, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewRotationsMotorDuration (Rotations);
				this.result = builder.AddMoveSteeringStep (OneOutputPort (port1), OneOutputPort (port2),
					new MotorSteeringOn (Speed, Steering),
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}


			/// <summary>
			/// Tank mode gives each of the two ports its own power (left, right) instead of speed
			/// plus steering.
			/// </summary>
			public void Visit_MoveTank_Stop (string port1, string port2, int BrakeAtEnd)
			{
				this.result = builder.AddMoveTankStep (OneOutputPort (port1), OneOutputPort (port2),
					null, null, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_MoveTank_Unlimited (string port1, string port2, float left, float right)
			{
				this.result = builder.AddMoveTankStep (OneOutputPort (port1), OneOutputPort (port2),
					new DualMotorOn (left, right),
					null, null);
			}

			public void Visit_MoveTank_Time (string port1, string port2, float left, float right, float Seconds, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewTimeMotorDuration (Seconds);
				this.result = builder.AddMoveTankStep (OneOutputPort (port1), OneOutputPort (port2),
					new DualMotorOn (left, right),
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_MoveTank_Degrees (string port1, string port2, float left, float right, float Degrees, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewDegreesMotorDuration (Degrees);
				this.result = builder.AddMoveTankStep (OneOutputPort (port1), OneOutputPort (port2),
					new DualMotorOn (left, right),
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_MoveTank_Rotations (string port1, string port2, float left, float right, float Rotations, int BrakeAtEnd)
			{
				TMotorDur dur = builder.NewRotationsMotorDuration (Rotations);
				this.result = builder.AddMoveTankStep (OneOutputPort (port1), OneOutputPort (port2),
					new DualMotorOn (left, right),
					dur, new MotorOff (EnumToBool(BrakeAtEnd)));
			}

			public void Visit_Display_File (string Filename, int ClearScreen, float X, float Y)
			{
				// The last argument is always false, so image drawing never uses the invert flag
				// from the UI.
				this.result = builder.AddDrawImageStep (Filename, X, Y, EnumToBool(ClearScreen), false);
			}

			public void Visit_Display_String (string Text, int ClearScreen, float X, float Y, int InvertColor, int Size)
			{
				// Size indexes Enums.FontIDs: 0 normal, 1 bold, 2 large; other values throw
				// IndexOutOfRangeException.
				this.result = builder.AddDrawTextStep (Text, 
					Enums.FontIDs [Size], 
					ScreenUnit.PIXELS, X, Y, 
					EnumToBool(ClearScreen), EnumToBool(InvertColor));
			}

			public void Visit_Display_StringGrid (string Text, int ClearScreen, float Column, float Row, int InvertColor, int Size)
			{
				// Same as the pixel variant, but Column and Row are given in ScreenUnit.GRID.
				this.result = builder.AddDrawTextStep (Text, 
					Enums.FontIDs [Size], 
					ScreenUnit.GRID, Column, Row, 
					EnumToBool(ClearScreen), EnumToBool(InvertColor));
			}

			public void Visit_Display_Line (int ClearScreen, float X1, float Y1, float X2, float Y2, int InvertColor)
			{
				this.result = builder.AddDrawLineStep (X1, Y1, X2, Y2, EnumToBool(ClearScreen), EnumToBool(InvertColor));
			}

			public void Visit_Display_Circle (int ClearScreen, float X, float Y, float Radius, int Fill, int InvertColor)
			{
				this.result = builder.AddDrawCircleStep (X, Y, Radius, EnumToBool(Fill), EnumToBool(ClearScreen), EnumToBool(InvertColor));
			}

			public void Visit_Display_Rectangle (int ClearScreen, float X, float Y, float Width, float Height, int Fill, int InvertColor)
			{
				this.result = builder.AddDrawRectangleStep (X, Y, Width, Height, 
					EnumToBool(Fill), EnumToBool(ClearScreen), EnumToBool(InvertColor));
			}

			public void Visit_Display_Point (int ClearScreen, float X, float Y, int InvertColor)
			{
				this.result = builder.AddDrawPointStep (X, Y, EnumToBool(ClearScreen), EnumToBool(InvertColor));
			}

			public void Visit_Display_Clear ()
			{
				this.result = builder.AddDrawClearStep ();
			}

			public void Visit_Sound_Stop ()
			{
				this.result = builder.AddStopSoundStep ();
			}

			public void Visit_Sound_File (string FileName, float Volume, int PlayType)
			{
				// Files from the sound library are marked as StockSound, unlike recorded sounds,
				// which carry their own data.
				this.result = builder.AddPlaySoundFileStep (FileName,
					new StockSound (),
					Volume, Enums.SoundPlayModes [PlayType]);
			}

			public void Visit_Sound_Tone (float Frequency, float Duration, float Volume, int PlayType)
			{
				this.result = builder.AddPlayToneStep (Frequency, Duration, Volume, Enums.SoundPlayModes [PlayType]);
			}

			public void Visit_Sound_Note (string Note, float Duration, float Volume, int PlayType)
			{
				this.result = builder.AddPlayNoteStep (Note, Duration, Volume, Enums.SoundPlayModes [PlayType]);
			}

			public void Visit_Sound_Record (SoundRecordValue record, float Volume, int PlayType)
			{
				// Recorded sounds pass their audio data inside CustomSound along with the file
				// name.
				this.result = builder.AddPlaySoundFileStep (record.filename, new CustomSound (record.soundData), 
					Volume, Enums.SoundPlayModes [PlayType]);
			}

			public void Visit_LED_Off ()
			{
				// "Off" is expressed as a constant black light.
				this.result = builder.AddBrickLightStep (ColorLEDColor.BLACK, ColorLEDPattern.CONSTANT);
			}

			public void Visit_LED_On (int Color, int Pulse)
			{
				// Through EnumToBool, Pulse 0 selects PULSE and any other value selects CONSTANT;
				// Color indexes green, orange, red.
				this.result = builder.AddBrickLightStep (Enums.BrickLEDColors[Color],
					EnumToBool(Pulse) ? ColorLEDPattern.PULSE : ColorLEDPattern.CONSTANT);
			}

			public void Visit_LED_Reset ()
			{
				// Reset restores a pulsing green light.
				this.result = builder.AddBrickLightStep (ColorLEDColor.GREEN, ColorLEDPattern.PULSE);
			}


            /// <summary>
            /// Wait, loop and switch blocks are condition blocks, which DoStep routes to
            /// MyConditionBlockSerializer, so these visits throw if reached.
            /// </summary>
            public void Visit_Wait(ICondition condition, string[] ports, object[] parameters)
            {
                throw new Exception("Should not be here.");
            }

            public void Visit_Loop(ICondition condition, string[] ports, object[] parameters)
            {
                throw new Exception("Should not be here.");
            }

            public void Visit_IfSwitch(ICondition condition, string[] ports, object[] parameters)
            {
                throw new Exception("Should not be here.");
            }

            public void Visit_CaseSwitch(IDiscreteMeasurementSource condition, string[] ports, object[] parameters)
            {
                throw new Exception("Should not be here.");
            }

            /// <summary>
            /// UI choice 0 maps to true and every other value to false, e.g. BrakeAtEnd 0 gives
            /// true and 1 gives false.
            /// </summary>
            private bool EnumToBool(int enumValue)
			{
				return (enumValue == 0);
			}
		}

		/// <summary>
		/// Visitor for wait, loop and switch blocks. It builds the condition or selector first,
		/// then serializes nested bodies through main.DoConnectedScope, then adds the step.
		/// </summary>
		private class MyConditionBlockSerializer : IConditionBlockVisitor
		{
			private readonly UIProgramSourceHelper<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> main;
			private readonly ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder;

			private readonly MyConditionSerializer conditionSerializer;

			public MyConditionBlockSerializer(UIProgramSourceHelper<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> main)
			{
				this.main = main;
				this.builder = main.builder;
				this.conditionSerializer = new MyConditionSerializer (builder);
			}

			public TStep Serialize(IConditionBlockDefinition blockDef, IBlockMode mode)
			{
				// The visitor interface returns object, so the step is cast back to TStep here.
				return (TStep)blockDef.VisitWith (this, mode);
			}

			private ICondition ConditionOfBlockMode(object arg)
			{
				return ConditionOfBlockMode((IBlockMode)arg);
			}

			/// <summary>
			/// The cast throws InvalidCastException unless the mode definition is a
			/// ConditionBlockModeDefinition.
			/// </summary>
			private ICondition ConditionOfBlockMode(IBlockMode mode)
			{
				var condMode = (ConditionBlockModeDefinition)mode.Definition;
				return condMode.condition;
			}

			/// <summary>
			/// A wait step is just the serialized condition.
			/// </summary>
			public object Visit_Wait (object rawMode)
			{
				IBlockMode mode = (IBlockMode)rawMode;
				ICondition condition = ConditionOfBlockMode (mode);
				var allParameters = new AllParameters (mode);
				TCond cond = this.conditionSerializer.Serialize (condition, allParameters);
				return builder.AddWaitStep (cond);
			}

			/// <summary>
			/// The loop body scope comes from ins.LoopScope; dimensions need the view to be a
			/// StretchableInstructionBlockView, since a null view would be dereferenced.
			/// </summary>
			public object Visit_Loop (object rawMode)
			{
				IBlockMode mode = (IBlockMode)rawMode;
				ICondition condition = ConditionOfBlockMode (mode);
				var allParameters = new AllParameters (mode);
				LoopInstruction ins = (LoopInstruction) mode.Instruction;

				// The condition is stored in a local before DoConnectedScope runs, because nested
				// blocks reuse the same conditionSerializer and its result slot.
				TCond cond = this.conditionSerializer.Serialize (condition, allParameters);
				StretchableDimensions dimensions = SerializeStretchableDimensions(ins.View as Views.StretchableInstructionBlockView);
				TConnectedScope loopScope = this.main.DoConnectedScope (ins.LoopScope);
				return builder.AddLoopStep (cond, loopScope, dimensions);
			}

            /// <summary>
            /// Switch blocks come in two kinds, selected by the mode definition's type: a boolean
            /// condition (two-way) or a selector source (multi-way case).
            /// </summary>
            public object Visit_Switch(object arg)
            {
                IBlockMode mode = (IBlockMode)arg;
                if (mode.Definition is ConditionBlockModeDefinition)
                {
                    return this.SerializeIfSwitch(mode, (ConditionBlockModeDefinition)mode.Definition);
                }
                else if (mode.Definition is SelectorBlockModeDefinition)
                {
                    return this.SerializeCaseSwitch(mode, (SelectorBlockModeDefinition)mode.Definition);
                }
                else
                {
                    
                    // Any other definition type is rejected with its type name.
                    throw new System.ArgumentException("bad switch mode: " + mode.Definition.GetType().Name);
                }
            }


            /// <summary>
            /// If-switch: tab 0 becomes the true body, tab 1 the false body, and any further tabs
            /// go as an extra array; at least two tabs are required or tabs[1] throws.
            /// </summary>
            private TStep SerializeIfSwitch(IBlockMode mode, ConditionBlockModeDefinition condModeDef)
            {
                var condition = condModeDef.condition;
                var allParameters = new AllParameters(mode);
                SwitchInstruction ins = (SwitchInstruction)mode.Instruction;

                TCond cond = this.conditionSerializer.Serialize(condition, allParameters);
                int selected, def;
                List<BranchCase<TConnectedScope>> tabs = SerializeTabs(ins, out selected, out def);
                StretchableDimensions dimensions = SerializeStretchableDimensions(ins.View as Views.StretchableInstructionBlockView);
                // With 4 tabs, GetRange(2, 2) passes tabs 2 and 3 as extras; with exactly 2 it
                // passes an empty array.
                return builder.AddIfThenBranchStep(cond, tabs[0].body, tabs[1].body,
                    tabs.GetRange(2, tabs.Count - 2).ToArray(), selected, dimensions);
            }

            /// <summary>
            /// Case-switch: a discrete selector source drives a multi-way branch whose cases are
            /// added one at a time through the context object.
            /// </summary>
            private TStep SerializeCaseSwitch(IBlockMode mode, SelectorBlockModeDefinition selectorModeDef)
            {
                var selectorSource = selectorModeDef.SelectorSource();
                var allParameters = new AllParameters(mode);
                SwitchInstruction ins = (SwitchInstruction)mode.Instruction;

                TDiscreteSrc src = this.conditionSerializer.DoSelector(selectorSource, allParameters);
                StretchableDimensions dimensions = SerializeStretchableDimensions(ins.View as Views.StretchableInstructionBlockView);
                TMultiWayBranch multiCtx;
                // The branch step and its context are created before the tab bodies are
                // serialized; cases are then added in tab order and the branch is closed.
                TStep step = builder.AddMultiWayBranchStep(src, out multiCtx, dimensions);
                int selected, def;
                List<BranchCase<TConnectedScope>> tabs = SerializeTabs(ins, out selected, out def);
                foreach (var tab in tabs)
                {
                    builder.AddMultiWayCase(multiCtx, tab);
                }
                // Closes with 1-based default and selected tab numbers, or -1 when no tab matched.
                builder.CloseMultiWayBranch(multiCtx, def, selected);
                return step;
            }

            /// <summary>
            /// Serializes every tab body in order and finds which tabs are active and default. Both
            /// numbers are 1-based (index 2 gives 3) and stay -1 if no tab matches.
            /// </summary>
            private List<BranchCase<TConnectedScope>> SerializeTabs(SwitchInstruction ins, out int selected_nr, out int default_nr)
            {
                selected_nr = -1;
                default_nr = -1;
                System.Collections.ObjectModel.ReadOnlyCollection<SwitchTab> tabs = ins.Tabs;
                var res = new List<BranchCase<TConnectedScope>>();
                for (int i = 0; i < tabs.Count; i++)
                {
                    TConnectedScope body = this.main.DoConnectedScope(tabs[i].Scope);
                    BranchCase<TConnectedScope> tab = new BranchCase<TConnectedScope>(
                        tabs[i].CaseValue >= 0 ? (int?) tabs[i].CaseValue : null,
                        body);
                    res.Add(tab);
                    if (ins.ActiveTab == tabs[i])
                    {
                        selected_nr = 1 + i;
                    }
                    if (ins.DefaultTab == tabs[i])
                    {
                        default_nr = 1 + i;
                    }
                }
                return res;
            }

            /// <summary>
            /// Copies the view's horizontal size and top/bottom heights; the view must not be null.
            /// </summary>
            private StretchableDimensions SerializeStretchableDimensions(Views.StretchableInstructionBlockView view)
            {
                return new StretchableDimensions(view.VisualSizeX, view.HTop, view.HBot);
            }
		}

		/// <summary>
		/// Visitor that turns a condition plus the block's ports and parameters into a TCond, and
		/// also builds analog and discrete sources. Its result slot works like the block-mode
		/// serializer's.
		/// </summary>
		private class MyConditionSerializer : IConditionVisitor<AllParameters>
		{
			private readonly ProgramBuilder<TConnectedScope, TScope, TSeq, TStep,
				TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder;

			private TCond _result;
			private bool _result_set;
			private TCond result
			{
				get {
					if (!_result_set) {
						throw new Exception("Internal error: No step built");
					} else {
						return _result;
					}
				}
				set {
					_result = value;
					_result_set = true;
				}
			}

			public MyConditionSerializer(ProgramBuilder<TConnectedScope, TScope, TSeq, TStep,
				TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, 
				TProgram> builder)
			{
				this.builder = builder;
			}

			/// <summary>
			/// Clears the slot, visits, then returns the slot, which throws if the visit built
			/// nothing.
			/// </summary>
			public TCond Serialize(ICondition cond, AllParameters allParameters)
			{
				_result_set = false;
				cond.VisitWith(this, allParameters);
				return this.result;
			}

			public void Visit_Never(AllParameters args)
			{
				this.result = builder.NewNeverCondition ();
			}

			public void Visit_Count(AllParameters args)
			{
				// Parameter 0 is unboxed as float, then truncated, so 3.9 gives a count of 3;
				// unboxing throws if it is not a boxed float.
				var count = (int)(float)args.parameters [0];
				this.result = builder.NewCountCondition (count);
			}

			public void Visit_TimeRelativeCondition (AllParameters args)
			{
				float t = (float)args.parameters [0];
				this.result = builder.NewTimeCondition (t);
			}

			/// <summary>
			/// Comparison condition: the source consumes its leading parameters, and paramOffset
			/// points at the comparison index and threshold that follow.
			/// </summary>
			public void Visit_AbsoluteCondition (AllParameters args, IAnalogMeasurementSource src)
			{
				int paramOffset;
				TAnalogSrc s = DoAnalogSource (src, args, out paramOffset);
				// Example: for an IR beacon source, parameters are [channel, comparison, value],
				// so the offset is 1; comparison 4 gives LessThan.
				int compKind = (int)args.parameters [paramOffset];
				float value = (float)args.parameters [paramOffset + 1];
				this.result = builder.NewCompareCondition (s, Enums.Comparisons[compKind], value);
			}

			public void Visit_RelativeCondition (AllParameters args, IAnalogMeasurementSource src)
			{
				int paramOffset;
				TAnalogSrc s = DoAnalogSource (src, args, out paramOffset);
				// Change direction index: 0 increase, 1 decrease, 2 any change.
				int changeCnd = (int)args.parameters [paramOffset];
				float value = (float)args.parameters [paramOffset + 1];
				this.result = builder.NewChangeCondition (s, Enums.ChangeDirections[changeCnd], value);
			}
				
			/// <summary>
			/// Builds a bit mask of the discrete values that satisfy the condition.
			/// </summary>
			public void Visit_DiscreteMembershipCondition (AllParameters args, IDiscreteMeasurementSource src)
			{
				int paramOffset;
				bool isYesNo;
				TDiscreteSrc s = DoDiscreteSource (src, args, out paramOffset, out isYesNo);
				UInt32 valueSet;
				if (isYesNo) {
					// Yes/no sources (ultrasonic presence, brick-button check) always use bit 1,
					// i.e. mask value 2.
					valueSet = (1 << 1);
				} else if (src == BlockDefs.BlockDefs.dms_Touch) {
					// Touch takes its state index from parameter 0, e.g. 2 gives mask 4.
					valueSet = (UInt32) (1 << (int)args.parameters [0]);
				} else {
					// Convert.ToUInt32 accepts any boxed numeric type, unlike a direct unboxing
					// cast.
					valueSet = Convert.ToUInt32 (args.parameters [paramOffset]);
				}
				this.result = builder.NewDiscreteMembershipCondition (s, valueSet);
			}

			/// <summary>
			/// A change condition needs only the source; the returned offset and yes/no flag are
			/// ignored.
			/// </summary>
			public void Visit_DiscreteChangeCondition (AllParameters args, IDiscreteMeasurementSource src)
			{
				int paramOffset;
				bool isYesNo;
				TDiscreteSrc s = DoDiscreteSource (src, args, out paramOffset, out isYesNo);
				this.result = builder.NewDiscreteChangeCondition (s);
			}

			/// <summary>
			/// Maps the source's measurement type string to a builder source on ports[0], so at
			/// least one port is required. Only beacon sources consume a parameter, and paramOffset
			/// tells the caller where its own parameters start.
			/// </summary>
			private TAnalogSrc DoAnalogSource(IAnalogMeasurementSource src, AllParameters args, out int paramOffset)
			{

				int beaconId = -1;
				paramOffset = 0;
				if (src == BlockDefs.BlockDefs.ams_IRBeaconHeading ||
				    src == BlockDefs.BlockDefs.ams_IRBeaconProximity) 
				{
					// The channel parameter is stored plus one, so UI index 0 becomes beaconId 1;
					// other sources keep -1.
					beaconId = (int)args.parameters [0] + 1;
					paramOffset = 1;
				}
                string port = args.ports[0];
                switch (src.MType()) {
					
				case "Reflected-Light": return builder.NewReflectedLightIntensitySource (InputPort (port));
				case "Ambient-Light": return builder.NewAmbientLightIntensitySource (InputPort (port));
				case "IR-Proximity": return builder.NewIRProximitySource (InputPort (port));
				case "IR-Beacon-Heading":  return builder.NewIRBeaconHeadingSource (InputPort (port), beaconId);
				case "IR-Beacon-Proximity": return builder.NewIRBeaconProximitySource (InputPort (port), beaconId);
				// The object cast forces a reference comparison: only the centimeters source
				// definition gives Cm, every other distance source gives Inch.
				case "US-Distance": return builder.NewUltrasonicDistanceSource (InputPort (port), 
						(System.Object)src == BlockDefs.BlockDefs.ams_USDistanceCentimeters ? LengthUnit.Cm : LengthUnit.Inch);
				case "Gyro-Angle": return builder.NewGyroAngleSource (InputPort (port));
				case "Gyro-Rate": return builder.NewGyroRateSource (InputPort (port));
                // Motor sources read their port as an output port rather than an input port.
                case "Motor-Degrees": return builder.NewMotorDegreesSource(OutputPort(port));
                case "Motor-Rotations": return builder.NewMotorRotationsSource(OutputPort(port));
                case "Motor-Speed": return builder.NewMotorSpeedSource(OutputPort(port));

				// Unknown measurement types abort with the type string as the message.
				default: throw new ArgumentException (src.MType());
				}

			}

            /// <summary>
            /// Entry point for case-switch selectors; the parameter offset and yes/no flag are not
            /// needed there and are discarded.
            /// </summary>
            public TDiscreteSrc DoSelector(IDiscreteMeasurementSource src, AllParameters args)
            {
                int paramOffset;
                bool isYesNo;
				return DoDiscreteSource(src, args, out paramOffset, out isYesNo);
            }

            /// <summary>
            /// Like DoAnalogSource but for discrete sources; it also reports whether the source is
            /// yes/no, which decides the membership mask.
            /// </summary>
            private TDiscreteSrc DoDiscreteSource(IDiscreteMeasurementSource src, AllParameters args, out int paramOffset, out bool isYesNo)
			{
                bool hasPort = args.ports.Length > 0;
                // Sources with no port parameters (the brick-button sources) still get a value,
                // Port1, which their builder calls do not use.
                InputPort port = hasPort ? InputPort(args.ports[0]) : EV3Programs.Representation.InputPort.Port1;
                paramOffset = 0;
                isYesNo = false;
                int remoteChannel;
                uint buttonCheckMask;
                int buttonCheckType;
                switch (src.MType())
                {
                    case "Touch": return builder.NewTouchSource(port);
                    case "Color": return builder.NewColorSource(port);
                    case "US-Presence":
                        isYesNo = true;
                        return builder.NewUltrasonicPresenceSource(port);
                    case "IR-Remote":
                        // Same index-plus-one mapping as beacon channels, e.g. 0 becomes channel
                        // 1.
                        remoteChannel = (int)args.parameters[0] + 1;
                        paramOffset = 1;
                        return builder.NewIRRemoteSource(port, remoteChannel);
                    case "Pressed-Brick-Button":
                        return builder.NewPressedBrickButtonSource();
                    case "Brick-Buttons-Check":
                        isYesNo = true;
                        // Parameter 0 must be a boxed UInt32 or the unboxing throws; parameter 1
                        // indexes ButtonCheckTypes (0 released, 1 pressed, 2 bumped).
                        buttonCheckMask = (UInt32)args.parameters[0];
                        buttonCheckType = (int)args.parameters[1];
                        paramOffset = 2;
                        return builder.NewBrickButtonsCheckSource(buttonCheckMask, Enums.ButtonCheckTypes[buttonCheckType]);
                    default: throw new ArgumentException(src.MType());
                }
			}

			private static InputPort InputPort(string port)
			{
				return RepresentationUtil.InputPortFromString (port);
			}

			private static OutputPort OutputPort(string port)
			{
				return RepresentationUtil.OutputPortFromString (port);
			}
		}


		/// <summary>
		/// Lookup tables turning integer UI choices into representation values; the array position
		/// is the UI value, and an index outside a table throws IndexOutOfRangeException.
		/// </summary>
		internal static class Enums
		{
			public static FontID[] FontIDs = new FontID[] {
				FontID.NORMAL, FontID.BOLD, FontID.LARGE
			};

			public static SoundPlayMode[] SoundPlayModes = new SoundPlayMode[] {
				SoundPlayMode.WaitForCompletion, SoundPlayMode.Once, SoundPlayMode.Repeat
			};

			public static BrickLEDColor[] BrickLEDColors = new BrickLEDColor[] {
				BrickLEDColor.GREEN, BrickLEDColor.ORANGE, BrickLEDColor.RED
			};

			/// <summary>
			/// Order matters: index 0 is Equal and index 5 is LessThanOrEqual.
			/// </summary>
			public static Comparison[] Comparisons = new Comparison[] {
				Comparison.Equal, Comparison.NotEqual, Comparison.GreaterThan,
				Comparison.GreaterThanOrEqual, Comparison.LessThan, Comparison.LessThanOrEqual
			};

			public static ChangeDirection[] ChangeDirections = new ChangeDirection[] {
				ChangeDirection.Increase, ChangeDirection.Decrease, ChangeDirection.AnyChange
			};

			public static ButtonCheckType[] ButtonCheckTypes = new ButtonCheckType[] {
				ButtonCheckType.Released, ButtonCheckType.Pressed, ButtonCheckType.Bumped
			};
		}
	}
}
