/*
 * Port parameters share the base members but report a PortParameterType instead.
 */
namespace BlockDefs
{
	public interface IPortParameterDefinition : IBaseParameterDefinition
	{
		     PortParameterType ParameterType();		
	}
}
