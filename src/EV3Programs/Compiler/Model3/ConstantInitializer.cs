namespace EV3Programs.Compiler.Model3 {
	/// <summary>
	/// Makes the step that gives a global constant's variable its value.
	/// </summary>
	public delegate SimpleStep ConstantInitializer(VariableDecl variable);
}
