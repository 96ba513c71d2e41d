// Stand-in for TMPro.TMP_LinkInfo (TextMesh Pro): one <link> of a text.
namespace TMPro
{
    /// <summary>A link of a text and its id.</summary>
    public struct TMP_LinkInfo
    {
        internal string linkId;

        public string GetLinkID() => linkId;
    }
}
