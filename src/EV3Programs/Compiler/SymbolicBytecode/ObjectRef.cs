/*
 * Refers to a VMObject as a parameter; its text form shows the object's hash code, not its
 * contents.
 */
namespace EV3Programs.Compiler.SymbolicBytecode
{
	public class ObjectRef : Param
	{
		public readonly VMObject obj;

		public ObjectRef(VMObject obj) {this.obj = obj;}

		public override string ToString () {return "obj("+obj.GetHashCode()+")";}

		public override void VisitWith (ParamVisitor v){
			v.ObjectRef (obj);
		}
	}
}
