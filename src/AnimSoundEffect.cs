/*
 * Plays SoundClip through AudioManager when the trigger built from PlayTime returns a value and
 * keeps the returned id. The clip plays in 3D attached to the animator's object or as a plain
 * clip. Awake sets the trigger's LoopShooting from PlayPerLoop. Enter resets the trigger and polls
 * it, and Update polls it. Exit can stop the sound by that id before clearing the id.
 */
using UnityEngine;

public class AnimSoundEffect : StateMachineBehaviour
{
    public AudioClip SoundClip;
    public bool IgnorePause;
    [Range(0, 1)]
    public float PlayTime;
    public bool StopOnExit;
    public bool IsAudio3D;

    public bool PlayPerLoop = true;
    /// <summary>
    /// -1 passes no specific id, and any other value is handed to AudioManager.
    /// </summary>
    public int SpecificPlayingId = -1;

    private AnimOneShotTrigger _playTrigger;
    /// <summary>
    /// Holds the id from the latest PlaySound, or -1 when there is none. A newer play overwrites
    /// it, so StopOnExit stops only the last sound.
    /// </summary>
    private int _soundId = -1;

    public void Awake()
    {
        _playTrigger = new AnimOneShotTrigger(this.PlayTime, true);
        _playTrigger.LoopShooting = PlayPerLoop;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _playTrigger.Reset();
        bool? shouldPlay = _playTrigger.Update(animatorStateInfo.normalizedTime);
        if (shouldPlay.HasValue &&
            this.SoundClip)
        {
            this.PlaySound(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? shouldPlay = _playTrigger.Update(animatorStateInfo.normalizedTime);
        if (shouldPlay.HasValue &&
            this.SoundClip)
        {
            this.PlaySound(animator);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (this.StopOnExit)
        {
            Singleton<AudioManager>.Instance.StopAudioClip(this._soundId);
        }

        this._soundId = -1;
    }

    private void PlaySound(Animator animator)
    {
        int? specificPlayingId = null;
        if (this.SpecificPlayingId != -1)
            specificPlayingId = this.SpecificPlayingId;

        if (IsAudio3D)
        {
            this._soundId = Singleton<AudioManager>.Instance.PlayAudioClip3D(this.SoundClip, animator.gameObject,
            false, specificPlayingId, this.IgnorePause);
        }
        else
        {
            this._soundId = Singleton<AudioManager>.Instance.PlayAudioClip(
                this.SoundClip, false, specificPlayingId, this.IgnorePause);
        }
    }
}
