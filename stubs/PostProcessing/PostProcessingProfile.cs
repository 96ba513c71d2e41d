// Stand-in for UnityEngine.PostProcessing.PostProcessingProfile (Post-processing Stack v1): the effect settings asset.
namespace UnityEngine.PostProcessing
{
    /// <summary>Effect settings; only bloom is used.</summary>
    public class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
    }
}
