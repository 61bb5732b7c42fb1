/*
 * Adds a ParameterType to the shared parameter ID, name and visibility members.
 */
namespace BlockDefs
{
	public interface IParameterDefinition : IBaseParameterDefinition
	{
		     ParameterType ParameterType();
	}
}
