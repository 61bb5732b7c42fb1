namespace EV3Programs.Compiler.Model3 {
	/// <summary>
	/// Binary operators of a computation step. RL is a left rotation.
	/// </summary>
	public enum BinOp {
		ADD, SUB, MUL, DIV, AND, OR, XOR, RL
	}
}
