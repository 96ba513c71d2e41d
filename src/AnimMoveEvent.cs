/*
 * Calls the agent's OnAnimMove with true on state entry and false on exit, caching the agent on
 * the first lookup. Exit does nothing if no agent was found.
 */
using UnityEngine;

public class AnimMoveEvent : StateMachineBehaviour
{
    private BaseAgent _agent;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            _agent.OnAnimMove(true);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            _agent.OnAnimMove(false);
        }
    }
}
