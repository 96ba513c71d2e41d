// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine): property values by id, copied into a renderer by SetPropertyBlock.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Per-renderer property overrides, kept by property id.</summary>
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetFloat(int nameID, float value) => values[nameID] = value;

        public void SetColor(int nameID, Color value) => values[nameID] = value;

        public void SetTexture(int nameID, Texture value) => values[nameID] = value;
    }
}
