// Stand-in for UnityEngine.PostProcessing.PostProcessingBehaviour (Post-processing Stack v1): holds the camera's profile.
namespace UnityEngine.PostProcessing
{
    /// <summary>Camera component holding a post-processing profile (no effects are drawn).</summary>
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
