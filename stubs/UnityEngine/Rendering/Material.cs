// Stand-in for UnityEngine.Material and Shader: named property values kept in dictionaries; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>The Standard shader's properties the game names: colour, main texture, emission.</summary>
        internal static readonly HashSet<string> properties = new HashSet<string> { "_Color", "_MainTex", "_EmissionColor" };

        public Shader() { name = "Standard"; }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        HashSet<string> m_Keywords = new HashSet<string>();

        /// <summary>The renderer this material was made for or given to through Renderer.material.</summary>
        [System.NonSerialized] internal Renderer owner;

        public Material() : this((Shader)null) { }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        /// <summary>A copy with the same shader, values and keywords.</summary>
        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        public Shader shader
        {
            get { return m_Shader ?? (m_Shader = new Shader()); }
            set { m_Shader = value; }
        }

        /// <summary>The "_Color" property; white until set.</summary>
        public Color color
        {
            get { Color c; return m_Colors.TryGetValue("_Color", out c) ? c : Color.white; }
            set { m_Colors["_Color"] = value; }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>Whether the shader has the property, set or not.</summary>
        public bool HasProperty(string name)
        {
            return Shader.properties.Contains(name);
        }

        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }

        /// <summary>Nothing is drawn; reports success.</summary>
        public bool SetPass(int pass) { return true; }
    }
}
