/*
 * At TriggerTime in the state, tells the BaseAgent to stop both its anim-stoppable effects and its
 * anim-stoppable sprite effects. Enter caches the agent, resets the trigger and polls it. Update
 * and Exit poll it too, so reaching the time on the exit frame still triggers the stop.
 */
using UnityEngine;

public class AnimStopAllAnimFx : StateMachineBehaviour
{
    [Range(0, 1)]
    public float TriggerTime;

    private AnimOneShotTrigger _trigger;
    private BaseAgent _agent;

    public void Awake()
    {
        _trigger = new AnimOneShotTrigger(this.TriggerTime, true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!this._agent)
            this._agent = animator.GetComponent<BaseAgent>();

        _trigger.Reset();

        bool? shouldFire = _trigger.Update(animatorStateInfo.normalizedTime);
        if (shouldFire.HasValue)
        {
            this.DoStop();
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? shouldFire = _trigger.Update(animatorStateInfo.normalizedTime);
        if (shouldFire.HasValue)
        {
            this.DoStop();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? shouldFire = _trigger.Update(animatorStateInfo.normalizedTime);
        if (shouldFire.HasValue)
        {
            this.DoStop();
        }
    }

    private void DoStop()
    {
        // The sprite effect behaviours register ids with AddAnimStopableSpriteFx when AnimStopable
        // is set. DoStop dereferences the agent found on enter.
        this._agent.OnAnimStopAnimStopableFx();
        this._agent.OnAnimStopAnimStopableSpriteFx();
    }
}
