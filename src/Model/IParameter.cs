using BlockDefs;

using Views;

namespace Model
{
	/// <summary>
	/// A parameter is contained inside a block mode or inside
	/// another parameter. It serves little purpose other
	/// than holding other parameters (i.e. the special IO
	/// parameter in Move Steering) and holding a decorator
	/// (adorner) in front of it.
	/// </summary>
	public interface IParameter : IAdornable
	{
        /// <summary>
        /// AdornerType, View and Definition can be reassigned after creation; Instruction is
        /// read-only.
        /// </summary>
        AdornerType AdornerType { get; set; }
		ParameterBlockView View { get; set; }
		
		IParameterDefinition Definition { get; set; }
		Instruction Instruction { get; }
	}
}
