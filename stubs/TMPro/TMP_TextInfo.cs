// Stand-in for TMPro.TMP_TextInfo (TextMesh Pro): layout facts of a text.
namespace TMPro
{
    /// <summary>Characters and links of a laid-out text.</summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }
}
