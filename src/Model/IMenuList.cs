/*
 * An adornable menu list that carries its adorner kind and an IMenuListDefinition, both settable.
 */
using BlockDefs;

namespace Model {
	public interface IMenuList : IAdornable
	{
		AdornerType AdornerType { get; set; }
		IMenuListDefinition Definition { get; set; }
	}
}
