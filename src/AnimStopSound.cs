/*
 * Stops the AudioManager sound with UniquePlayingId when the trigger built from StopTime returns a
 * value in OnStateUpdate; the default of -1 disables it. OnEnable creates the trigger, and each
 * entry resets it without polling.
 */
using UnityEngine;

public class AnimStopSound : StateMachineBehaviour
{
    [Range(0, 1)]
    public float StopTime;
    public int UniquePlayingId = -1;

    private AnimOneShotTrigger _trigger;

    private void OnEnable()
    {
        _trigger = new AnimOneShotTrigger(StopTime, true);
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _trigger.Reset();
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? shouldStop = _trigger.Update(animatorStateInfo.normalizedTime);
        if (shouldStop.HasValue && this.UniquePlayingId != -1)
        {
            Singleton<AudioManager>.Instance.StopAudioClip(this.UniquePlayingId);
        }
    }
}
