/*
 * One visit method per action block kind, each taking an untyped argument and returning an untyped
 * result.
 */
namespace BlockDefs
{
	public interface IActionBlockVisitor
	{
		object Visit_MediumMotor(object arg);
		object Visit_Motor(object arg);
		object Visit_Move(object arg);
		object Visit_MoveTank(object arg);
		object Visit_Display(object arg);
		object Visit_Sound(object arg);
		object Visit_LED(object arg);			
	}
}
