/*
 * Wraps an int constant as a parameter, printed as plain digits and passed to visitors.
 */
namespace EV3Programs.Compiler.SymbolicBytecode
{
	public class IntLit : Param
	{
		public readonly int value;

		public IntLit(int v) {value = v;}

		public override string ToString () {return string.Empty + value;}

		public override void VisitWith (ParamVisitor v){
			v.IntLit (value);
		}
	}
}
