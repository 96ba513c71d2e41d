// Stand-in for TMPro.TMP_TextUtilities (TextMesh Pro): hit tests on text.
using UnityEngine;

namespace TMPro
{
    /// <summary>Hit tests on text; nothing is laid out on screen here, so no link is ever hit.</summary>
    public static class TMP_TextUtilities
    {
        /// <summary>Index of the link under the position, or -1 (always -1 here).</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;
    }
}
