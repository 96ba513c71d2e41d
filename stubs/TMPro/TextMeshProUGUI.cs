// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro): UI text on a canvas.
namespace TMPro
{
    /// <summary>TextMesh Pro text on a canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
