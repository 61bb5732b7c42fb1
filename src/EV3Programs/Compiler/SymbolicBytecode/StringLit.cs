/*
 * Wraps a string constant as a parameter, printed between single quotes with no escaping.
 */
namespace EV3Programs.Compiler.SymbolicBytecode
{
	public class StringLit : Param
	{
		public readonly string value;

		public StringLit(string v) {value = v;}

		public override string ToString ()
		{
			return "'" + value +"'";
		}

		public override void VisitWith (ParamVisitor v){
			v.StringLit (value);
		}
	}
}
