// Stand-in for RenderHeads.Media.AVProVideo.IMediaControl (AVPro Video): playback control of a media player.
namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// Controls the playing media: volume, time and play state.
    /// </summary>
    public interface IMediaControl
    {
        void SetVolume(float volume);

        float GetCurrentTimeMs();

        bool IsPlaying();
    }
}
