// Stand-in for Unity's Material and Shader: properties kept per name; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            // Every name gives a shader here, made and cached on first request, unlike Unity,
            // where a name that matches no shader gives null.
            if (!found.TryGetValue(name, out Shader shader))
                found[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Shader shader;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);

        public Material(Shader shader)
        {
            this.shader = shader;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color v) ? v : default(Color); }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }

        public void CopyPropertiesFromMaterial(Material source)
        {
            Copy(source.floats, floats);
            Copy(source.colors, colors);
            Copy(source.vectors, vectors);
            mainTextureScale = source.mainTextureScale;
        }

        static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
        {
            to.Clear();
            foreach (var pair in from) to[pair.Key] = pair.Value;
        }
    }
}
