/*
 * Calls the agent's OnAnimJumpOff at most once per state visit, when normalized time reaches
 * StartTime. _executed records the call. If the state exits before the trigger fires and
 * ForceTrigger is set, the jump-off is sent on exit instead.
 */
using UnityEngine;

public class AnimJumpOffEvent : StateMachineBehaviour
{
    [Range(0f, 1f)]
    public float StartTime;
    public bool ForceTrigger = true; 

    private AnimOneShotTrigger _jumpTrigger;
    private BaseAgent _agent;
    private bool _executed;

    void Awake()
    {
        _jumpTrigger = new AnimOneShotTrigger(StartTime, true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Cleared before the check below, so that test always passes on entry; the flag matters in
        // update and exit.
        _executed = false;
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent && !_executed)
        {
            _jumpTrigger.Reset();

            if (_jumpTrigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                JumpOff();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent && !_executed)
        {
            if (_jumpTrigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                JumpOff();
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent && !_executed && ForceTrigger)
        {
            JumpOff();
        }
    }

    private void JumpOff()
    {
        _agent.OnAnimJumpOff();
        // Set after the call, so update and exit skip any repeat within the visit.
        _executed = true;
    }
}
