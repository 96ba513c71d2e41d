/*
 * Calls the agent's OnAnimJump with the set ground burst, air burst and horizontal speed when the
 * state's normalized time reaches StartTime. A new one-shot trigger is built on every entry that
 * finds an agent, so the jump can fire again on each visit.
 */
using UnityEngine;

public class AnimJumpEvent : StateMachineBehaviour
{
    [Range(0f, 1f)]
    public float StartTime;
    public float GroundBurst = 12;
    public float AirBurst = 10;
    public float HoriSpeed = 0f;

    private AnimOneShotTrigger jumpTrigger;
    private BaseAgent _agent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // The agent lookup is cached; an entry without an agent leaves the behaviour idle.
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            jumpTrigger = new AnimOneShotTrigger(StartTime, false);
            if (jumpTrigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                _agent.OnAnimJump(GroundBurst, AirBurst, HoriSpeed);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            if (jumpTrigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                _agent.OnAnimJump(GroundBurst, AirBurst, HoriSpeed);
            }
        }
    }
}
