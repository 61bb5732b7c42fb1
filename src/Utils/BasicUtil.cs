using Model;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Utils
{
    public abstract class BasicUtil
    {
        // The maximum recursion depth when calculating the individual fitness of a scope.
		// Recursion depths around 52 already resulted in stack overflows. Not sure why though, because
		// the allowed stack size is larger than 1 MB.
		public const int MaxNestingLevel = 8;

        /// <summary>
        /// Applies the layer to the whole hierarchy under transform. The recursion depth equals the
        /// hierarchy depth.
        /// </summary>
        public static void SetLayerRecursively(Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            foreach(Transform t in transform)
            {
                if(t != transform)
                {
                    t.gameObject.layer = layer;
                    SetLayerRecursively(t, layer);
                }
            }
        }
    }
}
