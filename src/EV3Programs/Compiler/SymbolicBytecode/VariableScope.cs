/*
 * Scopes form a tree of same-kind parents and children, and each scope sorts its variables by size
 * into three lists. The 32-bit list holds ints and floats, the 16-bit list holds shorts, and the
 * 8-bit list holds bytes and fixed-size byte strings. Allocation only creates a variable and
 * appends it, in call order; no address is given here, so whatever lays out memory walks these
 * lists and subscopes.
 */
using System;
using System.Collections.Generic;
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;

namespace EV3Programs.Compiler.SymbolicBytecode
{
	/// <summary>
	/// At the moment, there are only "global" and "local" scope in EV3. Local scopes are
	/// the ones belonging to subroutines.
	/// </summary>
	public abstract class VariableScope
	{
		/// <summary>
		/// Null until the first child registers, which saves a list for leaf scopes.
		/// </summary>
		private List<VariableScope> subscopes;

		public VariableScope(VariableScope parent){
			if (parent != null) {
				// Runs in the base constructor, before the subclass body, and calls ScopeChar on
				// both scopes; that works because each override only returns a constant.
				parent.AddSubscope (this);
			}
		}

		private void AddSubscope(VariableScope child){
			// A 'G' scope under an 'L' parent, or the other way round, is rejected; the subclass
			// constructors' parameter types already keep a scope's parent to the same kind.
			if (child.ScopeChar () != ScopeChar ()) {
				throw new InternalCompilerException ("Invalid scope parent-child relation");
			}
			if (subscopes == null) {
				subscopes = new List<VariableScope> ();
			}
			subscopes.Add (child);
		}

		public IEnumerable<VariableScope> Subscopes(){
			if (subscopes == null) {
				// Yields an empty sequence instead of null, so callers can loop over the result
				// without checking.
				return EmptyEnumerable ();
			} else {
				return subscopes;
			}
		}

		private IEnumerable<VariableScope> EmptyEnumerable(){
			yield break;
		}

		public abstract char ScopeChar();

		/// <summary>
		/// Typed as List&lt;Var&gt; because AllocINT32 and AllocFloat both add here; a float takes
		/// a 32-bit slot.
		/// </summary>
		public readonly List<Var> vars32bits = new List<Var>();

		public readonly List<Var16> vars16bits = new List<Var16>();

		/// <summary>
		/// Holds both Var8 and VarS entries, so a VarS is sized by its Size, not by one byte.
		/// </summary>
		public readonly List<Var> vars8bits = new List<Var>();


		/// <param name="name">Name of the variable. This property may be <code>null</code>.</param>
		public Var Alloc(DataType type, String name)
		{
			// Only the four scalar types are accepted; a byte string needs AllocString, and any
			// other type throws.
			switch(type){
				case DataType.INT32: 
					return AllocINT32 (name);
				case DataType.INT16:
					return AllocINT16 (name);
				case DataType.INT8:
					return AllocINT8 (name);
				case DataType.FLOAT:
					return AllocFloat (name);
				default:
					throw new InternalCompilerException ("Bad datatype: " + type);
			}
		}

		public Var32 AllocINT32(String name)
		{
			var v = new Var32 (this, name);
			vars32bits.Add (v);
			return v;
		}

		public VarF AllocFloat(String name)
		{
			var v = new VarF (this, name);
			vars32bits.Add (v);
			return v;
		}

		public Var16 AllocINT16(String name)
		{
			var v = new Var16 (this, name);
			vars16bits.Add (v);
			return v;
		}

		public Var8 AllocINT8(String name)
		{
			var v = new Var8 (this, name);
			vars8bits.Add (v);
			return v;
		}

		public VarS AllocString (String name, int sizeInBytes)
		{
			var v = new VarS (this, name, sizeInBytes);
			vars8bits.Add (v);
			return v;
		}

		private Var AllocInto(Var v, List<Var> varList)
		{
			varList.Add (v);
			return v;
		}
	}

	public class GlobalVariableScope : VariableScope
	{
		public GlobalVariableScope(GlobalVariableScope parent) : base (parent){}

		public override char ScopeChar() {return 'G';}
	}

	public class LocalVariableScope : VariableScope
	{
		public LocalVariableScope(LocalVariableScope parent) : base (parent){}

		public override char ScopeChar() {return 'L';}
	}
}
