/*
 * Runs one timed page that fades in, stays shown, fades out and can carry a video clip. A caller
 * runs Prepare, which resets timers and alpha and, when VideoName is set, requests that clip from
 * the "fin" bundle, then checks IsReady, calls FadeIn and calls DoUpdate each frame. DoUpdate
 * advances LifeTimer and moves Progress from FadeIn to Showing to FadeOut to Finished, driving the
 * CanvasGroup alpha from one shared fade timer. Playback starts on the first update after the clip
 * has arrived, and the player is cleared once the page is Finished.
 */
using UnityEngine;
using UnityEngine.Video;

[RequireComponent(typeof(CanvasGroup))]
public class FinPage : MonoBehaviour {

    public enum EProgress {
        None,
        FadeIn,
        Showing,
        FadeOut,
        Finished
    }

    public VideoPlayer PageVideoPlayer;
    public string VideoName;
    public float Duration = 5;
    public float FadeDuration = 0.75f;

    private CanvasGroup _cg;
    private float _fadeTimer;
    private bool _isVideoPlayed;

    /// <summary>
    /// Fetched lazily; on first access the group is made non-interactive and non-blocking so the
    /// page does not take UI input.
    /// </summary>
    public CanvasGroup CanvasG {  
        get {
            if (!_cg) {
                _cg = GetComponent<CanvasGroup>();
                _cg.interactable = false;
                _cg.blocksRaycasts = false;
            }
            return _cg;
        }
    }

    public float CanvasAlpha {
        get { return CanvasG.alpha; }
        set { CanvasG.alpha = value; } 
    }

    public EProgress Progress { get; private set; }
    public float LifeTimer { get; private set; }

    /// <summary>
    /// True when no video is wanted, or once OnVideoReturn has put a clip on the player.
    /// </summary>
    public bool IsReady {
        get {
            return string.IsNullOrEmpty(VideoName) ? true : PageVideoPlayer.clip != null;
        }
    }

    public void Prepare() {
        Progress = EProgress.None;

        LifeTimer = 0;
        CanvasAlpha = 0;
        _isVideoPlayed = false;

        // Trimmed first so a name of only whitespace counts as no video.
        VideoName = VideoName.Trim();
        if (!string.IsNullOrEmpty(VideoName)) {
            MonoBehaviourSingleton<PreloadAssetMono>.Instance.LoadAssetVideoFromBundle("fin", VideoName, OnVideoReturn);
        }
    }

    public void ForceFinish() {
        Progress = EProgress.Finished;
        LifeTimer = 0;
        CanvasAlpha = 0;
        ClearVideo();
    }

    public void FadeIn(float fadeDuration) {
        Progress = EProgress.FadeIn;
        _fadeTimer = 0;
        FadeDuration = fadeDuration;
    }

    public void FadeOut(float fadeDuration) {
        Progress = EProgress.FadeOut;
        _fadeTimer = 0;
        FadeDuration = fadeDuration;
    }

    /// <summary>
    /// Nothing advances while Progress is None, so Prepare alone keeps the page hidden. Fade-out
    /// starts by itself once LifeTimer passes Duration minus FadeDuration: with 5 and 0.75 it
    /// starts after 4.25 s.
    /// </summary>
    public void DoUpdate(float deltaTime) {
        if (Progress != EProgress.None) {
            LifeTimer += deltaTime;
            if (Progress != EProgress.FadeOut && Progress != EProgress.Finished && LifeTimer > (Duration - FadeDuration)) {
                Progress = EProgress.FadeOut;
                _fadeTimer = 0;
            }
            // Tried again each frame until the clip has loaded, because PlayVideo does nothing
            // without a clip.
            if(_isVideoPlayed == false) {
                PlayVideo();
            }
        }

        if (Progress == EProgress.FadeIn) {
            _fadeTimer += deltaTime;
            // Alpha is the elapsed fraction of the fade: 0.3 s into a 0.75 s fade gives 0.4.
            CanvasAlpha = Mathf.Clamp01(_fadeTimer / FadeDuration);
            if (_fadeTimer > FadeDuration) {
                Progress = EProgress.Showing;
                PlayVideo();
            }
        } else if (Progress == EProgress.FadeOut) {
            _fadeTimer += deltaTime;
            CanvasAlpha = 1 - Mathf.Clamp01(_fadeTimer / FadeDuration);
            if (_fadeTimer > FadeDuration) {
                Progress = EProgress.Finished;
            }
        }

        // Repeats on every update while Finished.
        if (Progress == EProgress.Finished) {
            ClearVideo();
        }
    }

    public void PlayVideo() {
        if (PageVideoPlayer && PageVideoPlayer.clip != null) {
            PageVideoPlayer.Play();
            _isVideoPlayed = true;
        }
    }

    private void ClearVideo() {
        if (PageVideoPlayer) {
            PageVideoPlayer.Stop();
            PageVideoPlayer.clip = null;
            PageVideoPlayer.targetTexture.Release();
        }
    }

    /// <summary>
    /// Bundle callback that assigns the loaded clip and starts preparing it; from here on IsReady
    /// is true.
    /// </summary>
    private void OnVideoReturn(string orderName, VideoClip clip) {
        PageVideoPlayer.source = VideoSource.VideoClip;
        PageVideoPlayer.clip = clip;
        PageVideoPlayer.Prepare();
    }
}
