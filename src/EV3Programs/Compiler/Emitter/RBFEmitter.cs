using EV3Programs.Common;
using EV3Programs.Compiler.BCTranslation;
using EV3Programs.Compiler.Subroutines;
using EV3Programs.Compiler.SymbolicBytecode;

namespace EV3Programs.Compiler.Emitter {
	/// <summary>
	/// Writes the file framing into the shared output stream: the header, the descriptors and each
	/// object's finished code.
	/// </summary>
	internal class RBFEmitter {
		GapByteStream str;

		public RBFEmitter(GapByteStream str) 
		{
			this.str = str;
		}

		/** Emit the
	 *	 file header with the file description (program size)
	 *   global area size, and the number of object descriptors
	 * @return
	 *    a reference to the program size so it can be filled later  */

		internal Gap32 EmitFileHeader(int nThreadObjects, int dataAreaSize) 
		{
			// File header
			str.WriteInt32(C.RBF_MAGIC);

			Gap32 progsizeGap = str.Reserve32();

			str.WriteInt16(C.FORMAT_VERSION);
			// Thread and block count
			str.WriteInt16((short)nThreadObjects);
			// Global var area size
			str.WriteInt32(dataAreaSize);

			return progsizeGap;
		}

		internal void EmitObjectDescriptor(VMObject obj, out Gap32 codeOffsetGap, out Gap32 localAreaSizeGap) 
		{
			// Blocks get flag 1 and their trigger count; subroutine aliases get flag 0 with extra
			// 1; threads get 0 and 0.
			short flags;
			short extra;
			if ((obj is SubroutineAliasObject)) {
				flags = 0;
				extra = (short)1;
			} else if (obj is BlockObject) {
				BlockObject blo = (BlockObject)obj;
				flags = (short)1;
				extra = (short)blo.TriggerCount;
			} else {
				flags = (short)0;
				extra = (short)0;
			}

			// Each descriptor is 12 bytes: a code offset, two 16-bit fields and a local area size,
			// with both 32-bit fields filled in later.
			codeOffsetGap = str.Reserve32();
			str.WriteInt16(flags);
			str.WriteInt16(extra);
			localAreaSizeGap = str.Reserve32();
		}

		internal void EmitObjectCode(VMObject obj) 
		{
			// Code goes into a separate stream first so labels can be resolved before the bytes
			// reach the file.
			BytecodeStream objStr = new BytecodeStream();
			ObjectEmitter emitter = new ObjectEmitter(objStr);
			foreach (Instruction ins in obj.instructions) {
				emitter.EmitInstruction(ins);
			}
			emitter.WriteResultTo(str);
		}
	}
}
