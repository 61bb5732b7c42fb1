// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): colour and material holders; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;
        private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The nearest Canvas on this object or its parents, or null.</summary>
        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        /// <summary>Would ask the renderer to rebuild this graphic; nothing is rendered here.</summary>
        public virtual void SetAllDirty()
        {
        }

        /// <summary>Would fill the vertex buffer for rendering; no caller here, subclasses may override.</summary>
        [Obsolete("Use OnPopulateMesh instead.", false)]
        protected virtual void OnFillVBO(List<UIVertex> vbo)
        {
        }

        /// <summary>No pixel snapping without a renderer: returns the point unchanged.</summary>
        public Vector2 PixelAdjustPoint(Vector2 point)
        {
            return point;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
