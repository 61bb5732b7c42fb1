/*
 * Encodes symbolic instructions for one VM object into a BytecodeStream, then resolves labels and
 * copies the bytes into a larger GapByteStream. Operands pass through a ParamVisitor that picks
 * the smallest encoding: a one-byte short form when the value fits, otherwise a long header
 * followed by 1, 2 or 4 bytes. Labels are written as gaps (markers and references), so
 * WriteResultTo must run after every instruction, letting LabelCalculator compute them before each
 * gap writes itself out.
 */
using EV3Programs.Common;
using EV3Programs.Compiler.BCTranslation;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Subroutines;
using EV3Programs.Compiler.SymbolicBytecode;

namespace EV3Programs.Compiler.Emitter {
	internal class ObjectEmitter {
		readonly BytecodeStream str;
		readonly EmitterParamVisitor paramVisitor;

		public ObjectEmitter(BytecodeStream str) 
		{
			this.str = str;
			paramVisitor = new EmitterParamVisitor(str);
		}

		private class EmitterParamVisitor : ParamVisitor {
			private BytecodeStream str;

			public EmitterParamVisitor(BytecodeStream str) 
			{
				this.str = str;
			}

			public void IntLit(int v) 
			{
				EmitTaggedInt(v);
			}

			public void FloatLit(float v) 
			{
				// Floats always use the long 4-byte constant form and never the short form.
				str.WriteByte(C.PARAM_LONG | C.PARAM_ENC_4BYTES);
				str.WriteFloat(v);
			}

			public void StringLit(string v) 
			{
				/*
				 * 1000 0100 - long value, string
				 * With bytes: string contents, then a terminating zero
				 */
	
				byte header = (byte)(C.PARAM_LONG | C.PARAM_ENC_STRING);
				str.WriteByte(header);

				// Characters outside 1..255 become '?', so embedded zeros cannot end the string
				// early; 'é' (233) is kept, while '€' is truncated to a different byte and
				// replaced.
				foreach (char c in v) {
					byte b = (byte)c;
					if (b == 0 || b != c) {
						b = (byte)'?';
					}
					str.WriteByte(b);
				}

				str.WriteByte(0);
			}

			public void ObjectRef(VMObject obj) 
			{
				EmitTaggedInt(obj.GetAddress());
			}

			public void Var(SymbolicBytecode.Var v) 
			{
				bool global = v.scope is GlobalVariableScope;
				int varNr = v.address.GetAddress();
				EmitTaggedVarNr(global, varNr);
			}

			private void EmitTaggedInt(int value) 
			{
				// For example, 31 becomes the single byte 0x1F, -1 becomes 0x3F, and 32 takes the
				// long form 0x81 0x20.
				if (F.fitsInConstantNonflags(value)) {
					byte header = (byte)(0x00); // 00xx xxxx, short constant
					str.WriteByte((byte)((value & C.PARAM_CONSTANT_NONFLAGS) | header));
				} else {
					EmitLongTaggedInt(0x00, value);
				}
			}

			private void EmitTaggedVarNr(bool isGlobal, int value) 
			{
				// 0x40 marks a variable and 0x60 also sets the global bit; local variable 20 is
				// outside -16..15, so it is written as 0xC1 0x14.
				byte typebits = (byte)(isGlobal ? 0x60 : 0x40);

				if (F.fitsInVariableNonflags(value)) {
					F.WriteShortVariableParam(str, typebits, value);
				} else {
					EmitLongTaggedInt(typebits, value);
				}
			}

			private void EmitLongTaggedInt(byte typebits, int value) 
			{
				// The ranges are signed: -128..127 takes one byte and -32768..32767 takes two;
				// anything else takes four.
				if (F.fitsIn1Byte(value)) {
					F.WriteLong1Param(str, typebits, value);
				} else if (F.fitsIn2Bytes(value)) {
					F.WriteLong2Param(str, typebits, value);
				} else {
					F.WriteLong4Param(str, typebits, value);
				}
			}

			public void Label(Label label) 
			{
				LabelReferenceInfo info = new LabelReferenceInfo(label);
				str.WriteLabelGap(info);
			}
		}

		private class LabelEmitter : LabeledStream<LabelInfo>.LabelGapAction {
			public LabelEmitter() 
			{
			}

			public void ActOnLabel(LabeledStream<LabelInfo>.LabelGap lg, GapByteStream dest) 
			{
				lg.label.WriteTo(dest);
			}
		}

		public void WriteResultTo(GapByteStream dest) 
		{
			LabelCalculator.CalculateLabels(str);
			str.WriteTo(dest, new LabelEmitter());
		}

		public void EmitInstruction(Instruction ins0) 
		{
			if (ins0 is NormalInstruction) {
				NormalInstruction ins = ins0 as NormalInstruction;
				str.WriteByte((byte)ins.opcode);
				for (int i = 0; i < ins.ParamCount(); i++) {
					EmitParameter(ins.Parameter(i));
				}
			} else if (ins0 is SubInstruction) {
				SubInstruction ins = ins0 as SubInstruction;
				// Sub-opcodes are written as two bytes, high byte first.
				ushort sub = (ushort)ins.opcode;
				str.WriteByte((byte)(sub >> 8));
				str.WriteByte((byte)(sub & 0xFF));
				for (int i = 0; i < ins.ParamCount(); i++) {
					EmitParameter(ins.Parameter(i));
				}
			} else if (ins0 is LabelInstruction) {
				LabelInstruction ins = ins0 as LabelInstruction;
				// The marker is given the stream so the label's position can be worked out when
				// labels are calculated.
				LabelMarkerInfo info = new LabelMarkerInfo(ins.label, str);
				str.WriteLabelGap(info);
			} else if (ins0 is CompositeInstruction) {
				CompositeInstruction ins = ins0 as CompositeInstruction;
				for (int i = 0; i < ins.instructions.Count; i++) {
					EmitInstruction(ins.instructions[i]);
				}
			} else {
				// Any other instruction type stops emission with an exception.
				throw new InternalCompilerException("Invalid instruction type: " + ins0.GetType().Name);
			}
		}

		private void EmitParameter(Param parameter) 
		{
			parameter.VisitWith(paramVisitor);
		}
	}
}
