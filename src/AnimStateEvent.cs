/*
 * Reports the state's lifecycle to the BaseAgent as named events: FadeIn on enter, Loop from
 * updates and FadeOut on exit, each switched by its own Trigger flag. Enter caches the agent and,
 * when TriggerOnLoop is set, creates a trigger at normalized time 1 that Update polls.
 */
using UnityEngine;

public class AnimStateEvent : StateMachineBehaviour
{
    public string EventName = string.Empty;
    public bool TriggerOnEnter = true;
    public bool TriggerOnLoop = true;
    public bool TriggerOnExit = true;

    private BaseAgent _agent;

    private AnimOneShotTrigger loopTrigger;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!this._agent)
            this._agent = animator.GetComponent<BaseAgent>();

        if (this._agent)
        {
            if (this.TriggerOnLoop)
            {
                // A new trigger is created on every such entry instead of resetting the old one.
                loopTrigger = new AnimOneShotTrigger(1, true);
            }

            if (this.TriggerOnEnter)
            {
                this._agent.OnAnimState(this.EventName, EAnimState.FadeIn);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Loop events need loopTrigger, which exists only after an entry with TriggerOnLoop set
        // and an agent found.
        if (this._agent && this.loopTrigger != null)
        {
            bool? onLoop = loopTrigger.Update(animatorStateInfo.normalizedTime);
            if (onLoop.HasValue)
            {
                this._agent.OnAnimState(this.EventName, EAnimState.Loop);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (this._agent && this.TriggerOnExit)
        {
            this._agent.OnAnimState(this.EventName, EAnimState.FadeOut);
        }
    }
}
