/*
 * Charges the owning agent the EP Cost at a set point of an animator state, and CostOnLoop is
 * handed to the trigger for looping states.
 */
using UnityEngine;

public class AnimConsumeEP : StateMachineBehaviour
{
    [Range(0.0f,1.0f)]
    public float ConsumeTime;

    public float Cost = 10.0f;

    public bool CostOnLoop;

    private AnimOneShotTrigger _trigger;
    private BaseAgent _agent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            // A new trigger is built on every entry instead of being reset. When no agent is found
            // it is never built, and updates then stop at the agent check.
            _trigger = new AnimOneShotTrigger(ConsumeTime,CostOnLoop);
            if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                _agent.OnAnimConsumeEP(Cost);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                _agent.OnAnimConsumeEP(Cost);
            }
        }
    }
}
