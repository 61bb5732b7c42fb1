/*
 * Models the wire drawn from a scope's main-street end back to the instruction that owns the
 * scope. It registers with the wire manager when constructed and unregisters in Destroy, and it
 * takes both visual endpoints from its scope.
 */
using UnityEngine;
using Managers;

namespace Model
{
	internal class ExitWire : AbstractWire
	{
		private readonly Scope scope;

		public bool IsConnectedToSomething
		{
		    get {
                
                // True once the main-street end has moved off the owning instruction, which is the
                // scope's reset state.
                return scope.MainStreetEnd != scope.OwningInstruction;
            }
		}

		public ExitWire(Scope scope)
		{
			this.scope = scope;

			ResetVisualLinkPoints();
			AppManager.Instance.WireManager.OnPostAdded(this);
		}
		
		public void Destroy()
		{
			AppManager.Instance.WireManager.OnPostRemoved(this);
		}
		
		public override bool ShouldBeVisible()
		{
			return true;
		}

		public override Scope WireScope()
		{
			return scope;
		}

		public override void ResetVisualLinkPoints()
		{
			VisualOrigin = scope.MainStreetEnd;
			VisualTarget = scope.OwningInstruction;
		}

		private static RectTransform TransformOf(Component comp)
		{
			return comp.transform as RectTransform;
		}
	}
}
