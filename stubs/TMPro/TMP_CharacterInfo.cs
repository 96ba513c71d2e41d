// Stand-in for TMPro.TMP_CharacterInfo (TextMesh Pro): where one character sits.
using UnityEngine;

namespace TMPro
{
    /// <summary>Position of one laid-out character.</summary>
    public struct TMP_CharacterInfo
    {
        public Vector3 bottomLeft;
    }
}
