// Stand-in for the Unity engine's Material and Shader.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Holds its shader and the properties set on it by name; nothing is drawn.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        /// <summary>The renderer whose own material this is, if any.</summary>
        internal Renderer m_instanceOf;

        public Shader shader { get; set; }
        public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        /// <summary>A copy of the source material with all its properties.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { Texture t; return m_textures.TryGetValue("_MainTex", out t) ? t : null; }
            set { m_textures["_MainTex"] = value; }
        }

        /// <summary>A property exists once something was set under its name.</summary>
        public bool HasProperty(string propertyName)
        {
            return m_colors.ContainsKey(propertyName) || m_floats.ContainsKey(propertyName) || m_textures.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color value)
        {
            m_colors[propertyName] = value;
        }

        /// <summary>An unset colour reads as white, the default of Unity's shaders.</summary>
        public Color GetColor(string propertyName)
        {
            Color c;
            return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetFloat(string propertyName, float value)
        {
            m_floats[propertyName] = value;
        }

        /// <summary>Nothing is drawn here, so every pass is ready.</summary>
        public bool SetPass(int pass)
        {
            return true;
        }
    }

    /// <summary>A shader is only its name; Find gives the same object for the same name.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> g_shaders = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        public static Shader Find(string name)
        {
            lock (g_shaders)
            {
                Shader shader;
                if (!g_shaders.TryGetValue(name, out shader))
                {
                    shader = new Shader(name);
                    g_shaders[name] = shader;
                }
                return shader;
            }
        }
    }
}
