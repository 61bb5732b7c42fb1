/*
 * Extends block definitions with a visitor hook taking and returning untyped objects.
 */
namespace BlockDefs
{
	public interface IActionBlockDefinition : IBlockDefinition {
		     object VisitWith (IActionBlockVisitor visitor, object arg);
	}
}
