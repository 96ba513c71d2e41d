// Stand-in for UnityEngine.Video.VideoClip (Unity engine): a video asset with no frames (its length is 0).
namespace UnityEngine.Video
{
    /// <summary>Video asset with no frames.</summary>
    public class VideoClip : Object
    {
        internal VideoClip()
        {
        }
    }
}
