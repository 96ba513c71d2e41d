/*
 * Sets the agent's HidingHeadHUD flag to HideHUD once per state visit, when normalized time
 * reaches TriggerTime. The trigger is built in Awake and reset on each entry. Nothing undoes the
 * flag on exit.
 */
using System;
using UnityEngine;

public class AnimHideMobHUD : StateMachineBehaviour
{
    [Range(0f, 1f)]
    public float TriggerTime;
    public bool HideHUD = true;

    private AnimOneShotTrigger _trigger;
    private BaseAgent _agent;

    void Awake()
    {
        _trigger = new AnimOneShotTrigger(TriggerTime, false);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();

        // The agent is cached after the first successful lookup; without one, nothing fires.
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                SetHUDHide();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                SetHUDHide();
            }
        }
    }

    private void SetHUDHide()
    {
        _agent.HidingHeadHUD = HideHUD;
    }
}
