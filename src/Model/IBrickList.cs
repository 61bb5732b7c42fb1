/*
 * An adornable list exposing its adorner kind, a linked list of PBrick entries and its definition.
 */
using System.Collections.Generic;

using Bluetooth;
using BlockDefs;

namespace Model {
	public interface IBrickList : IAdornable
	{
		AdornerType AdornerType { get; set; }
		LinkedList<PBrick> Bricks { get; set; }
		IBrickListDefinition Definition { get; set; }
	}
}
