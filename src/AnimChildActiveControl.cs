/*
 * Shows or hides one child of the owning agent at a set point of an animator state. The agent is
 * looked up once and cached. On entry the trigger is reset and checked, on each update it is
 * checked again, and each hit passes ChildIndex and ShowOrHide to the agent.
 */
using UnityEngine;
using XInputDotNetPure;

public class AnimChildActiveControl : StateMachineBehaviour
{ 
    [Range(0.0f, 1.0f)]
    public float TriggerTime;
    public int ChildIndex = -1;
    public bool ShowOrHide = true;

    private AnimOneShotTrigger _trigger;

    private BaseAgent _agent;

    void Awake()
    {
        _trigger = new AnimOneShotTrigger(TriggerTime);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {

        _trigger.Reset();
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                ActiveControl();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // If no BaseAgent was found on entry, updates do nothing.
        if (_agent)
        {

            if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)            
            {
                ActiveControl();
            }
        }
    }

    void ActiveControl()
    {
        if (_agent)
        {
            _agent.ShowHideChild(ChildIndex, ShowOrHide);
        }
    }

}
