/*
 * Base for UI components. Awake runs the subclass's InitializeFromAwake and then caches the
 * RectTransform for screen-point hit tests against the main camera. Helper methods instantiate
 * prefabs as children.
 */
using UnityEngine;

namespace UI
{
    public abstract class BaseUIElement : MonoBehaviour
    {
        protected RectTransform RectTransform;
        public abstract void InitializeFromAwake();

        protected virtual void Awake()
        {
            // Runs before RectTransform is assigned, so subclass initialization cannot use it
            // during the first Awake.
            InitializeFromAwake();
            RectTransform = transform as RectTransform;
        }

        public bool ContainsPoint(Vector2 screenPoint)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(RectTransform, screenPoint, Camera.main);
        }

        protected GameObject InitializeElement(GameObject panel)
        {
            var gameObject = Instantiate(panel);
            // Passing false keeps the prefab's local layout instead of its world position.
            gameObject.transform.SetParent(transform, false);
            return gameObject;
        }

        protected GameObject InitializeElement(GameObject panel, Transform parentTransform)
        {
            var gameObject = Instantiate(panel);
            gameObject.transform.SetParent(parentTransform, false);
            return gameObject;
        }
    }
}
