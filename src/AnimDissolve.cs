/*
 * Drives the owning agent's dissolve effect from an animator state. When EnableDissolve is set,
 * the dissolve starts once the trigger reaches StartTime. When it is clear, entering the state
 * resets the dissolve instead.
 */
using UnityEngine;

public class AnimDissolve : StateMachineBehaviour
{

    public bool EnableDissolve;
    [Range(0.0f, 1.0f)]
    public float StartTime;

    private BaseAgent _agent;

    private AnimOneShotTrigger oneShotTrigger;

    void Awake()
    {
        oneShotTrigger = new AnimOneShotTrigger(StartTime);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // The trigger is reset before the first check of each entry, so every entry can start the
        // dissolve again.
        oneShotTrigger.Reset(); 
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();

        }
        if (_agent)
        {
            // Both the enter path and the update path below start the dissolve only when
            // EnableDissolve is set.
            if (oneShotTrigger.Update(animatorStateInfo.normalizedTime)!=null && EnableDissolve)
            {
                _agent.StartDissolve();
            }
            else if (!EnableDissolve)
            {
                // With dissolve disabled, entry resets it right away without waiting for
                // StartTime, and the update path has no matching reset.
                _agent.ResetDissolve();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            if (oneShotTrigger.Update(animatorStateInfo.normalizedTime)!=null && EnableDissolve)
            {

                _agent.StartDissolve();
            }           
        }
    }

    /// <summary>
    /// Exit leaves the dissolve as it is.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {

    }
}
