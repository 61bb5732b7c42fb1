/*
 * Assembles a symbolic program into an RBF byte image in two passes. First, objects are ordered
 * and numbered with the entry object first, globals get addresses, and the header plus one
 * descriptor per object are written with 32-bit gaps for the program size, code offsets and local
 * area sizes. Second, each object's code is appended and its gaps are filled with that code's
 * offset and local area size; aliases of one subroutine definition share a single emitted body
 * through a dictionary. TranslateDirectCommand reuses the same variable allocator and code emitter
 * on a bare instruction list, with no header or descriptors.
 */
using System;
using System.Collections.Generic;
using EV3Programs.Compiler.BCTranslation;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Subroutines;
using EV3Programs.Compiler.SymbolicBytecode;

namespace EV3Programs.Compiler.Emitter {
	public class Assembler {
		public static byte[] Translate(Program program) 
		{
			// Serialize the VMObjects into a list for initial addressing
			VMObject[] vmObjs = OrderVMObjects(program);
			int nObjs = vmObjs.Length;

			// Globals are addressed from offset 0, so the returned end offset is also the global
			// area size stored in the header.
			int globalVarAreaSize = AllocateVariables(program.globalRootScope);

			GapByteStream programStream = new GapByteStream();
			RBFEmitter emitter = new RBFEmitter(programStream);
			// The program size is only known once all code is appended, so its header field is
			// reserved as a gap and filled at the end.
			Gap32 programSizeGap = emitter.EmitFileHeader(nObjs, globalVarAreaSize);

			Gap32[] objectOffsets = new Gap32[nObjs];
			Gap32[] localAreaSizeGaps = new Gap32[nObjs];

			// All descriptors are written back to back before any code, which is why code offsets
			// and local sizes can only be filled in the second loop.
			for (int i = 0; i < nObjs; i++) {
				emitter.EmitObjectDescriptor(vmObjs[i], out objectOffsets[i], out localAreaSizeGaps[i]);
			}

			Dictionary<VMObject, ObjectDescriptor> knownDescriptors = new Dictionary<VMObject, ObjectDescriptor>();

			for (int i = 0; i < nObjs; i++) {
				VMObject obj = vmObjs[i];
				ObjectDescriptor descriptor = DescriptorForObject(obj, knownDescriptors, programStream);

				objectOffsets[i].Fill(descriptor.objectOffset);
				localAreaSizeGaps[i].Fill(descriptor.localAreaSize);
			}

			// The size covers the whole stream, header and descriptors included.
			int programSize = programStream.Size();
			programSizeGap.Fill(programSize);

			return programStream.Result();
		}

		struct ObjectDescriptor {
			public int objectOffset;
			public int localAreaSize;
		}

		static ObjectDescriptor DescriptorForObject(VMObject obj, Dictionary<VMObject, ObjectDescriptor> descriptors, GapByteStream programStream) 
		{
			// All aliases of one definition resolve to the same descriptor, so the body is emitted
			// once; for example, three instances of a subroutine produce three descriptors
			// pointing at a single code block.
			if (obj is SubroutineAliasObject) {
				// Find or emit the underlying stuff
				SubroutineDefinitionObject baseobj = ((SubroutineAliasObject)obj).aliasOf;
				ObjectDescriptor existingDescriptor;
				if (descriptors.TryGetValue(baseobj, out existingDescriptor)) {
					return existingDescriptor;
				} else {
					ObjectDescriptor newDescriptor = EmitCodeAndCreateDescriptor(baseobj, programStream);
					descriptors.Add(baseobj, newDescriptor);
					return newDescriptor;
				}
			}
			
			// Non-alias objects are not cached and are emitted each time they are reached.
			return EmitCodeAndCreateDescriptor(obj, programStream);
		}

		static ObjectDescriptor EmitCodeAndCreateDescriptor(VMObject obj, GapByteStream programStream) 
		{
			LocalVariableScope scope = obj.LocalRootScope();
			// An object without a local scope gets a local area size of 0.
			int localVarAreaSize = (scope == null) ? 0 : AllocateVariables(scope);
			ObjectDescriptor newDsc;
			// The offset is taken before the parameter spec is written, so for a subroutine it
			// points at the parameter count byte, not at the first instruction.
			newDsc.objectOffset = programStream.Size();
			newDsc.localAreaSize = localVarAreaSize;

			if (obj is SubroutineDefinitionObject) {
				SubroutineDefinitionObject sub = obj as SubroutineDefinitionObject;
				EmitParameterListSpec(sub.api.formalParameters, programStream);
			}

			RBFEmitter subEmitter = new RBFEmitter(programStream);
			subEmitter.EmitObjectCode(obj);
			return newDsc;
		}

		static void EmitParameterListSpec(SubroutineParameter[] parameters, GapByteStream programStream) 
		{
			programStream.WriteByte((byte)parameters.Length);
			
			for (int i = 0; i < parameters.Length; i++) {
				SubroutineParameter param = parameters[i];
				/*
		 * Parameter type description, packed in 1 byte like this:
		 *   VVTT SSSS
		 * V: visibility, 10 = in, 01 = out
		 * TT: type, 00 = 8bits, 01 = 16bits, 10 = 32bits, 11 = float
		 * SSSS: 0000 - no strings
		 */
				byte visibilityDescriptor = (!param.isOutParameter) ? (byte)0x80 : (byte)0x40;
				byte typeDescriptor;
				switch (param.type) {
				case DataType.INT8:
					typeDescriptor = 0;
					break;
				case DataType.INT16:
					typeDescriptor = 0x01;
					break;
				case DataType.INT32:
					typeDescriptor = 0x02;
					break;
				case DataType.FLOAT:
					typeDescriptor = 0x03;
					break;
				default:
					throw new ArgumentException("type " + param.type);
				}

				// For example, an in INT32 parameter gives 0x80|0x02 = 0x82, and an out FLOAT
				// gives 0x40|0x03 = 0x43.
				programStream.WriteByte((byte)(visibilityDescriptor | typeDescriptor));
			}
		}

		public static byte[] TranslateDirectCommand(List<Instruction> instructions, GlobalVariableScope globalVarScope, LocalVariableScope localVarScope,
			                                    out int globalAreaSize, out int localAreaSize) 
		{
			// Both areas are allocated from offset 0 and their sizes are returned to the caller
			// instead of being written into a header.
			globalAreaSize = AllocateVariables(globalVarScope);
			localAreaSize = AllocateVariables(localVarScope);

			ThreadObject dirObject = new ThreadObject(null, instructions, localVarScope);
			BytecodeStream dirStream = new BytecodeStream();
			RBFEmitter emitter = new RBFEmitter(dirStream);
			emitter.EmitObjectCode(dirObject);

			return dirStream.Result();
		}

		static VMObject[] OrderVMObjects(Program program) 
		{
			int n = program.threadObjects.Count + program.blockObjects.Count;

			foreach (Subroutine sub in program.subroutines) {
				n += sub.Instances().Count;
			}

			VMObject[] objectList = new VMObject[n];
			int p = 0;
			/* Entry point first. */
			VMObject entryObj = program.entry.obj;
			// The entry object is placed first, and the thread loop skips it so it is not listed
			// twice.
			objectList[p++] = entryObj;

			foreach (ThreadObject to in program.threadObjects) {
				if (to == entryObj) {
					/* Skip */
				} else {
					objectList[p++] = to;
				}
			}

			foreach (BlockObject bo in program.blockObjects) {
				objectList[p++] = bo;
			}

			foreach (Subroutine sub in program.subroutines) {
				foreach (SubroutineAliasObject sbo in sub.Instances()) {
					objectList[p++] = sbo;
				}
			}

			for (int i = 0; i < objectList.Length; i++) {
				// Addresses are the 1-based position in this list, so the entry object is 1 and
				// the i-th descriptor written belongs to the object with address i+1.
				objectList[i].AssignAddress(i+1);
			}

			return objectList;
		}


		/** 
	 * startOffset: the address of the first unassigned location; or if
	 *       nothing is unassigned, startOffset should point at an aligned address
	 *       (the size of the largest data type *used from the appropriate
	 *       storage area* will be enough)
	 *
	 * Returns the address of the first unallocatable ("next available") byte
	 * if you were to add another variable.
	 */
		static int AllocateVariables(VariableScope scope, int startOffset = 0) 
		{
			// Variables are placed largest first, so one initial alignment keeps every 32-bit and
			// 16-bit variable aligned; e.g. starting at 5 with one 32-bit, one 16-bit and a 3-byte
			// string gives addresses 8, 12, 14 and returns 17.
			int offs = startOffset;

			// Align to the largest possible data type
			if (scope.vars32bits.Count > 0) {
				offs = F.align32bits(offs);
			} else if (scope.vars16bits.Count > 0) {
				offs = F.align16bits(offs);
			}

			foreach (Var v in scope.vars32bits) {
				v.address.AssignAddress(offs);
				offs += 4;
			}

			foreach (Var16 v in scope.vars16bits) {
				v.address.AssignAddress(offs);
				offs += 2;
			}

			foreach (Var v in scope.vars8bits) {
				v.address.AssignAddress(offs);
				offs += (v is VarS) ? ((VarS)v).Size : 1;
			}

			int firstFreeAfterVars = offs;
			int maxFirstFree = offs;

			/* Cannot tell how much stuff is needed for subscopes; at least they don't
		 overlap */
			foreach (VariableScope vs in scope.Subscopes()) {
				// Every sibling subscope starts at the same offset after this scope's own
				// variables, so siblings share space; the result is the largest end among them,
				// e.g. subscopes ending at 20 and 24 give 24.
				int subscopeFirst = AllocateVariables(vs, firstFreeAfterVars);
				if (subscopeFirst > maxFirstFree)
					maxFirstFree = subscopeFirst;
			}

			return maxFirstFree;
		}
	}
}
