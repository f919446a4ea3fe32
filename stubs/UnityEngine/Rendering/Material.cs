// Stand-in for Unity's UnityEngine.Material: shader properties by name (colors, textures and their offset and scale); renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private const string MainColor = "_Color";
        private const string MainTexture = "_MainTex";

        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

        /// <summary>A blank material (not Unity's; Unity builds one from a shader).</summary>
        public Material()
        {
        }

        /// <summary>A copy of source, with its own property values.</summary>
        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFrom(source);
        }

        public Color color
        {
            get { return GetColor(MainColor); }
            set { SetColor(MainColor, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTexture); }
            set { SetTexture(MainTexture, value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale(MainTexture); }
            set { SetTextureScale(MainTexture, value); }
        }

        /// <summary>White when the color was never set, as a fresh material shows.</summary>
        public Color GetColor(string name)
        {
            Color value;
            return m_Colors.TryGetValue(name, out value) ? value : Color.white;
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return m_Textures.TryGetValue(name, out value) ? value : null;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_Offsets[name] = value;
        }

        public Vector2 GetTextureScale(string name)
        {
            Vector2 value;
            return m_Scales.TryGetValue(name, out value) ? value : Vector2.one;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            m_Scales[name] = value;
        }

        /// <summary>Takes over every property value of source (used by copies).</summary>
        internal void CopyPropertiesFrom(Material source)
        {
            Copy(source.m_Colors, m_Colors);
            Copy(source.m_Textures, m_Textures);
            Copy(source.m_Offsets, m_Offsets);
            Copy(source.m_Scales, m_Scales);
        }

        private static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
        {
            to.Clear();
            foreach (KeyValuePair<string, T> pair in from)
            {
                to[pair.Key] = pair.Value;
            }
        }
    }
}
