// Stand-in for UnityEngine.Material (Unity engine): keeps its shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Material asset: a shader plus property values kept by property id.</summary>
    public class Material : Object
    {
        private const int FloatKind = 0, TextureKind = 1, OffsetKind = 2, ScaleKind = 3;
        private static readonly int s_MainTex = Shader.PropertyToID("_MainTex");
        private readonly Dictionary<(int, int), object> _values;

        internal Material()
        {
            _values = new Dictionary<(int, int), object>();
        }

        public Material(Shader shader) : this()
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _values = new Dictionary<(int, int), object>(source._values);
        }

        public Shader shader { get; set; }

        public Texture mainTexture => _values.TryGetValue((s_MainTex, TextureKind), out object t) ? (Texture)t : null;

        public void SetFloat(int nameID, float value) => _values[(nameID, FloatKind)] = value;

        /// <summary>
        /// A property that was never set gives 0 in this stub, unlike Unity, where the material
        /// starts with its shader's default values.
        /// </summary>
        public float GetFloat(int nameID) => _values.TryGetValue((nameID, FloatKind), out object v) ? (float)v : 0f;

        public void SetTexture(int nameID, Texture value) => _values[(nameID, TextureKind)] = value;

        public void SetTextureOffset(int nameID, Vector2 value) => _values[(nameID, OffsetKind)] = value;

        public void SetTextureScale(int nameID, Vector2 value) => _values[(nameID, ScaleKind)] = value;
    }
}
