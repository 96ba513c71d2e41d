/*
 * Stops the FXManager effect with UniquePlayingId when the trigger built from StopTime returns a
 * value during updates; ids of zero or less are ignored. OnEnable creates the trigger, and each
 * state entry resets it.
 */
using UnityEngine;

public class AnimStopFxByPlayingId : StateMachineBehaviour
{
    [Range(0, 1)]
    public float StopTime;
    public int UniquePlayingId;

    private AnimOneShotTrigger _trigger;

    private void OnEnable()
    {
        _trigger = new AnimOneShotTrigger(StopTime, true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? shouldStop = _trigger.Update(animatorStateInfo.normalizedTime);
        if (shouldStop.HasValue && this.UniquePlayingId > 0)
        {
            Singleton<FXManager>.Instance.StopFx(this.UniquePlayingId);
        }
    }
}
