/*
 * Freezes the animator by setting speed to 0 when the state reaches StartTime, then sets speed
 * back to 1 once PauseTime seconds of Time.time have passed. Entry builds the trigger lazily and
 * resets it. Both entry and update can start the pause and check whether it has ended.
 */
using UnityEngine;

public class AnimPause : StateMachineBehaviour
{
    [Range(0f, 1f)]
    public float StartTime;
    public float PauseTime;

    private AnimOneShotTrigger pauseTrigger;
    private float _pauseTime;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (pauseTrigger == null)
        {
            pauseTrigger = new AnimOneShotTrigger(StartTime, false);
        }
        pauseTrigger.Reset();
        var data = pauseTrigger.Update(animatorStateInfo.normalizedTime);
        if (data.HasValue && data.Value)
        {
            animator.speed = 0f;
            // Time.time keeps running while speed is 0: a pause starting at 10 with PauseTime 0.5
            // ends on the first check after 10.5.
            _pauseTime = Time.time + PauseTime;
        }

        if (_pauseTime < Time.time && animator.speed == 0f)
        {
            animator.speed = 1f;

        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        var data = pauseTrigger.Update(animatorStateInfo.normalizedTime);
        if (data.HasValue && data.Value)
        {
            animator.speed = 0f;
            _pauseTime = Time.time + PauseTime;
        }

        if (_pauseTime < Time.time && animator.speed == 0f)
        {
            animator.speed = 1f;
        }
    }
}
