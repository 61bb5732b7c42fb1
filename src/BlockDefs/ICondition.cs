/*
 * A condition dispatches to a typed visitor, passing along an argument of type A.
 */
namespace BlockDefs
{
	public interface ICondition
	{ 
		void VisitWith<A>(IConditionVisitor<A> visitor, A arg);
	}
}
