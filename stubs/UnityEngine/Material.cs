// Stand-in for UnityEngine.Material (Unity engine): keeps the properties set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public void SetFloat(string propertyName, float value)
        {
            m_Floats[propertyName] = value;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            m_Textures[propertyName] = value;
        }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.m_Floats = new Dictionary<string, float>(m_Floats);
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            return copy;
        }
    }
}
