/*
 * Plays one randomly chosen sound name from Sounds when the state's normalized time reaches
 * PlayTime, either in 3D at the animator's position or as a plain clip. The audio manager reports
 * the playing id through OnPlayIdReturn, which keeps it in _soundId so exit can stop that sound
 * when StopOnExit is set. Awake builds the trigger and sets LoopShooting from PlayPerLoop, and
 * each entry resets the trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimMultiSoundEvent : StateMachineBehaviour
{
    public List<string> Sounds;
    [Range(0f, 1f)]
    public float PlayTime;
    public bool StopOnExit;

    private AnimOneShotTrigger _playTrigger;
    public bool PlayPerLoop = true;
    public bool IsAudio3D = true;//是路人角色：设为true; 是主角:设为false
    /// <summary>
    /// -1 means no specific id, and PlaySound then passes null instead.
    /// </summary>
    public int SpecificPlayingId = -1;

    /// <summary>
    /// Holds only the latest returned id; if several sounds play in one visit, exit can stop only
    /// the last one.
    /// </summary>
    private int _soundId = -1;

    public void Awake()
    {
        _playTrigger = new AnimOneShotTrigger(PlayTime, true);
        _playTrigger.LoopShooting = PlayPerLoop;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _playTrigger.Reset();

        bool trigger = (_playTrigger.Update(animatorStateInfo.normalizedTime).HasValue);
        if (trigger)
        {
            this.PlaySound(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool trigger = (_playTrigger.Update(animatorStateInfo.normalizedTime).HasValue);
        if (trigger)
        {
            this.PlaySound(animator);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (StopOnExit)
        {
            Singleton<AudioManager>.Instance.StopAudioClip(_soundId);   
        }
        _soundId = -1;
    }

    private void PlaySound(Animator anim)
    {
        string soundName = Sounds.GetRandomElement();

        // A null or empty name from GetRandomElement skips playing.
        if (string.IsNullOrEmpty(soundName))
        {
            return;
        }

        int? playingId = null;
        if (SpecificPlayingId != -1)
        {
            playingId = SpecificPlayingId;
        }
        if (IsAudio3D)
        {
            Singleton<AudioManager>.Instance.PlaySouldClip3D(soundName, XUtil.GetAudioABNameByCharacter(), anim.gameObject.transform.position, false, playingId,
                                                false, OnPlayIdReturn);
        }
        else
        {
            Singleton<AudioManager>.Instance.PlaySoundClip(soundName, XUtil.GetAudioABNameByCharacter(), false, playingId, false, OnPlayIdReturn);
        }
    }

    private void OnPlayIdReturn(int id)
    {
        _soundId = id;
    }
}
