/*
 * Sends a named frame event to the owning agent at a set point of an animator state, throttled by
 * Cooldown. A new trigger is built with LoopTrigger on each entry and polled on entry and on each
 * update. On exit, ForceTriggerOnExit sends the event if the trigger never fired.
 */
using UnityEngine;

public class AnimFrameEvent : StateMachineBehaviour
{
    [Range(0.0f, 1.0f)]
    public float EventTime;
    
    public string EventName = string.Empty;
    
    public bool ForceTriggerOnExit = true;
    public bool LoopTrigger;

    [Range(0f, 10f)]
    public float Cooldown;
    private AnimOneShotTrigger oneShotTrigger;
    private float _cdTimeMark;
    private BaseAgent _agent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo,
        int layerIndex)
    {
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            oneShotTrigger = new AnimOneShotTrigger(EventTime, LoopTrigger);
            if (oneShotTrigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                DoTrigger();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            if (oneShotTrigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                DoTrigger();
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if(_agent &&ForceTriggerOnExit && !oneShotTrigger.Triggered)
        {
            DoTrigger();
        }
    }

    void DoTrigger()
    {
        // A cooldown of zero or less always sends. With Cooldown 2 and the last send at time 5,
        // the next send passes only after time 7. The mark carries across entries and can also
        // block the exit send.
        if (Cooldown <= 0f || Time.time - _cdTimeMark > Cooldown)
        {
            _agent.OnAnimFrame(EventName);
            _cdTimeMark = Time.time;
        }
    } 
}
