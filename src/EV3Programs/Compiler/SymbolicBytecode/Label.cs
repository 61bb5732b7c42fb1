using EV3Programs.Common;

namespace EV3Programs.Compiler.SymbolicBytecode
{
	/// <summary>
	/// A label represents a position (and optionally an address) in a <see cref="Subroutine"/>.
	/// It is used to jump (or call) other labels in same subroutine.
	/// </summary>
	public class Label : Param
	{
		public readonly AddressableResource address = new AddressableResource ();

		public override void VisitWith (ParamVisitor v){
			v.Label (this);
		}

		/// <summary>
		/// Uses the hash code so every label prints a distinct name.
		/// </summary>
		public override string ToString () {return "lbl_" + this.GetHashCode ();}
	}
}
