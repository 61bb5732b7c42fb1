/*
 * An internal adorner contract with paired methods to register and unregister a callback.
 */
namespace Views.Adorners
{
	internal interface IEfUpValuesAdorner
	{
		void RegisterCallback();
		void UnregisterCallback();
	}
}
