// Stand-in for TMPro.TMP_SpriteAsset (TextMesh Pro): the sprite sheet inline icons come from (an art asset placeholder).
using UnityEngine;

namespace TMPro
{
    /// <summary>Sprite sheet for inline icons; loaded as a named placeholder.</summary>
    public class TMP_SpriteAsset : ScriptableObject
    {
    }
}
