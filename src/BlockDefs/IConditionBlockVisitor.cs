/*
 * One method each for wait, loop and switch blocks, with an untyped argument and result.
 */
namespace BlockDefs
{
	public interface IConditionBlockVisitor
	{
		object Visit_Wait(object arg);
		object Visit_Loop(object arg);
		object Visit_Switch(object arg);
	}
}
