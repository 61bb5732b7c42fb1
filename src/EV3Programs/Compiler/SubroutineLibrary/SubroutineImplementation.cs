using EV3Programs.Compiler.Model3;

namespace EV3Programs.Compiler.SubroutineLibrary
{
    /// <summary>
    /// Builds the body of a library subroutine from its parameter variables.
    /// </summary>
    public delegate SimpleStep SubroutineImplementation(ISubroutineInstantiationContext context, params VariableDecl[] parameters);
}
