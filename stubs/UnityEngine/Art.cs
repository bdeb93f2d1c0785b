// Engine stand-in: art and sound assets as plain data (nothing is drawn or played).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>
        /// The pivot is stored as passed; Unity's Create takes it normalized to the rect (0 to 1)
        /// while the pivot property reports pixels, so (0.5, 0.5) on a 64-pixel rect reads back as
        /// (32, 32) there.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
    }

    public sealed class Mesh : Object
    {
        public Vector2[] uv { get; set; } = new Vector2[0];
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, float> _globals = new Dictionary<string, float>();
        private static readonly HashSet<string> _keywords = new HashSet<string>();

        internal static void Reset()
        {
            _globals.Clear();
            _keywords.Clear();
        }

        public static float GetGlobalFloat(string name) => _globals.TryGetValue(name, out var v) ? v : 0f;
        public static void SetGlobalFloat(string name, float value) => _globals[name] = value;
        public static void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => _keywords.Remove(keyword);
    }

    public sealed class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        /// <summary>
        /// Only sets the flag; Unity compiles the collection's shader variants.
        /// </summary>
        public void WarmUp() => isWarmedUp = true;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var p in source._floats) _floats[p.Key] = p.Value;
            foreach (var p in source._textures) _textures[p.Key] = p.Value;
            foreach (var p in source._offsets) _offsets[p.Key] = p.Value;
            foreach (var p in source._scales) _scales[p.Key] = p.Value;
            _keywords.UnionWith(source._keywords);
        }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public Texture GetTexture(string name) => _textures.TryGetValue(name, out var v) ? v : null;
        public void SetTexture(string name, Texture value) => _textures[name] = value;
        public Vector2 GetTextureOffset(string name) => _offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => _offsets[name] = value;
        public Vector2 GetTextureScale(string name) => _scales.TryGetValue(name, out var v) ? v : Vector2.one;
        public void SetTextureScale(string name, Vector2 value) => _scales[name] = value;
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
    }
}
