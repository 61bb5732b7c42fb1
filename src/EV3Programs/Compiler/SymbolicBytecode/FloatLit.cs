/*
 * Wraps a float constant as a parameter, printed with an f suffix and passed to visitors.
 */
namespace EV3Programs.Compiler.SymbolicBytecode
{
	public class FloatLit : Param
	{
		public readonly float value;

		public FloatLit(float v) {value = v;}

		public override string ToString () {return value +"f";}

		public override void VisitWith (ParamVisitor v){
			v.FloatLit (value);
		}
	}
}
