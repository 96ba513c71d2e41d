/*
 * Plays a full-screen video with subtitles in the video window and finishes only when the window
 * reports that playback is done. Preload looks up the subtitle group and preloads its video.
 * Active forces the event to block and tells the game manager a full-screen video is playing;
 * OnVideoPlayingFinished hides the window and clears that state before finishing.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_PlayVideo : GameEvent
{
    public int SubtitleId = 0;

    public override bool NeedInteraction
    {
        get { return true; }
    }
    
    public override void Preload ()
    {
        base.Preload ();

        JsonConfig.SubtitleGroupData videoData = ConfigManager.SubtitleDatas.GetData(SubtitleId);
        if(videoData)
        {
            // The video name is passed both lower-cased and as written.
            MonoBehaviourSingleton<PreloadAssetMono>.Instance.PreloadAssetVideo(
                videoData.VideoName.ToLower(),
                 videoData.VideoName);
        }
    }

	public override void Active ()
    {
        base.Active();
        
        // Forced to block whatever the event was configured with, so finishing depends only on the
        // playback listener.
        IsNonBlock = false;

        Singleton<UIManager>.Instance.ShowUI<VideoPlayWindow>(EMenuType.VideoPlayWindow, 
            (video, info) =>
            {
                if(video)
                {
                    video.Play(SubtitleId);
                    video.AddFinishPlayingListoner(OnVideoPlayingFinished);
                }
            });

        Singleton<ManagerRoot>.Instance.GM.OnFullScreenVideoPlaying(true);

    }

    void OnVideoPlayingFinished()
    {
        Singleton<UIManager>.Instance.HideUI(EMenuType.VideoPlayWindow);
        Singleton<ManagerRoot>.Instance.GM.OnFullScreenVideoPlaying(false);

        OnFinish();

    }

}
