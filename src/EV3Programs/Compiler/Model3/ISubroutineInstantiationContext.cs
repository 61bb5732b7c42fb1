using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Subroutines;

namespace EV3Programs.Compiler.Model3 {
	/// <summary>
	/// What a subroutine needs while it is instantiated: global constants and the other
	/// subroutines it calls.
	/// </summary>
	public interface ISubroutineInstantiationContext {
		VariableDecl VariableForConstant(string constantID, DataType type, ConstantInitializer initializer);
		InstantiatedSubroutine InstantiateSubroutine(Model3InstatiableSubroutine sub);
	}
}
