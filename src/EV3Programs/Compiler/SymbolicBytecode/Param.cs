/*
 * Base class for instruction parameters and a visitor with one callback per kind; each subclass
 * shown calls its matching callback, so consumers need no type checks.
 */
using System;
using Object = System.Object;

namespace EV3Programs.Compiler.SymbolicBytecode
{
	public interface ParamVisitor
	{
		void Var (Var v);

		void Label(Label l);

		void StringLit (String s);

		void IntLit (int val);

		void FloatLit (float val);

		void ObjectRef (VMObject obj);
	}

	public abstract class Param
	{
		protected Param()
		{}

		public abstract void VisitWith(ParamVisitor visitor);
	}
}
