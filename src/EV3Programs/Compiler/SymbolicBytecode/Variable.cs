/*
 * Variable parameters: each Var records its scope, name, data type and an addressable slot. The
 * sized subclasses read their value back out of a raw memory dump at the address held in that
 * slot. BitConverter decodes in the machine's own byte order, and reading past the end of the
 * array throws.
 */
using System;
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;

namespace EV3Programs.Compiler.SymbolicBytecode
{
	public class Var : Param
	{
		public readonly VariableScope scope;
		public readonly String name;
		public readonly DataType type;
		public readonly AddressableResource address = new AddressableResource ();

		/// <summary>
		/// Internal: code outside the assembly gets variables only from VariableScope's Alloc
		/// methods, which also add them to the scope's size lists.
		/// </summary>
		internal Var (VariableScope scope, String name, DataType type)
		{
			this.scope = scope;
			this.name = name;
			this.type = type;
		}

		/// <summary>
		/// Scope char, name and hash code, e.g. G_speed_1234, so same-named variables usually print
		/// apart; a null name gives G__1234.
		/// </summary>
		public override string ToString () {return scope.ScopeChar() + "_" + name + "_" + this.GetHashCode ();}

		public override void VisitWith (ParamVisitor v){
			v.Var (this);
		}
	}

	public class VarF : Var
	{
		internal VarF (VariableScope scope, String name) : base (scope, name, DataType.FLOAT)
		{}

		public float DecodeFrom(byte[] data)
		{
			return BitConverter.ToSingle (data, address.GetAddress()); 
		}
	}

	public class Var32 : Var
	{
		internal Var32 (VariableScope scope, String name) : base (scope, name, DataType.INT32)
		{}

		public int DecodeFrom(byte[] data)
		{
			return BitConverter.ToInt32 (data, address.GetAddress());
		}

		/// <summary>
		/// Reads a 32-bit int at an explicit byte offset, for callers that hold an address but no
		/// Var.
		/// </summary>
		public static int DecodeFromAt(byte[] data, int address)
		{
			return BitConverter.ToInt32 (data, address);
		}
	}

	public class Var16 : Var
	{
		internal Var16 (VariableScope scope, String name) : base (scope, name, DataType.INT16)
		{}

		public short DecodeFrom(byte[] data)
		{
			return BitConverter.ToInt16 (data, address.GetAddress());
		}
	}

	public class Var8 : Var
	{
		internal Var8 (VariableScope scope, String name) : base (scope, name, DataType.INT8)
		{}

		public byte DecodeFrom(byte[] data)
		{
			int addr = address.GetAddress();
			return data [addr];
		}
	}

	public class VarS : Var
	{
		public readonly int Size;

		/// <summary>
		/// Tagged INT8 and stored by AllocString in the 8-bit list; Size is the byte count that is
		/// copied out on decoding.
		/// </summary>
		internal VarS (VariableScope scope, String name, int size) : base (scope, name, DataType.INT8)
		{
			Size = size;
		}

		public byte[] DecodeAsArrayFrom(byte[] data)
		{
			int addr = address.GetAddress();
			byte[] rslt = new byte[Size];
			// Copies Size bytes starting at the address; this throws if they would run past the
			// end of data.
			Array.Copy (data, addr, rslt, 0, Size);
			return rslt;
		}
	}
}
