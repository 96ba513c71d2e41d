// Stand-in for TMPro.TextMeshPro (TextMesh Pro): text placed in the world.
namespace TMPro
{
    /// <summary>TextMesh Pro text in the world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
