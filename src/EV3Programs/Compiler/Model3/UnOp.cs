namespace EV3Programs.Compiler.Model3 {
	/// <summary>
	/// Unary operators of a computation step.
	/// </summary>
	public enum UnOp {
		ABS
	}
}
