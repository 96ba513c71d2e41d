/*
 * Flips the owning BaseAgent's facing once per state entry when the state's progress reaches
 * TriggerTime.
 */
using UnityEngine;

public class AnimTurnBack : StateMachineBehaviour 
{
    [Range(0, 1)]
    public float TriggerTime;

    BaseAgent _agent;
    AnimOneShotTrigger _trigger;

    void Awake()
    {
        // Non-looping, so a looping clip still flips only once per entry.
        _trigger = new AnimOneShotTrigger(TriggerTime, false);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {        
        _trigger.Reset();
        // The agent is looked up on the animator's object and cached; while none is found, updates
        // do nothing.
        if (!(bool)_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }

        if ((bool)_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                TurnBack();
            }

        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if ((bool)_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                TurnBack();
            }

        }
    }

    void TurnBack()
    {
        if ((bool)_agent)
        {
            _agent.SetFaceToRight(!_agent.IsFacingRight);
        }
    }
}
