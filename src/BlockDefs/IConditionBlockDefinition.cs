/*
 * Adds untyped visitor dispatch to block definitions for condition-driven blocks.
 */
namespace BlockDefs
{
	public interface IConditionBlockDefinition : IBlockDefinition
	{
		object VisitWith(IConditionBlockVisitor visitor, object arg);
	}
}
