namespace EV3Programs.Compiler.SymbolicBytecode
{
	/// <summary>
	/// Each running "fork" requires its own object to work on, to prevent race conditions. Each thread
	/// running a subroutine needs its own copy of that subroutine's variable. The
	/// <see cref="SubroutineAliasObject"/> acts as such a container, which is copied in a on-demand-basis.
	/// </summary>
	public class SubroutineAliasObject : VMObject
	{
		/// <summary>
		/// The shared definition this per-thread copy stands for; several aliases may point at the
		/// same definition.
		/// </summary>
		public readonly SubroutineDefinitionObject aliasOf;

		public SubroutineAliasObject (SubroutineDefinitionObject aliasOf) : base (null, null)
		{
			this.aliasOf = aliasOf;
		}
	}
}
