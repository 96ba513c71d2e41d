/*
 * Turns the agent's outline on while the state's normalized time is inside the StartTime to
 * EndTime window and off when it leaves. The switch follows the value of each non-null interval
 * trigger result. Exit closes the outline whenever an agent was found, whether or not the window
 * was reached.
 */
using UnityEngine;

public class AnimOutlineEvent : StateMachineBehaviour
{
    [Range(0f, 1f)]
    public float StartTime;
    [Range(0f, 1f)]
    public float EndTime = 1f;
    
    private AnimIntervalTrigger _trigger;
    private BaseAgent _agent;
    
    void Awake()
    {
        // The bounds are passed as set, with no swap when StartTime exceeds EndTime.
        _trigger = new AnimIntervalTrigger(StartTime, EndTime);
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
            var Trigger = _trigger.Update(animatorStateInfo.normalizedTime);
            if (Trigger != null)
            {
                ControlOutline((bool)Trigger);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            var Trigger = _trigger.Update(animatorStateInfo.normalizedTime);
            if (Trigger != null)
            {
                ControlOutline((bool)Trigger);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        ControlOutline(false);
    }

    /// <summary>
    /// True calls StartOutline and false calls CloseOutline; without an agent, nothing happens.
    /// </summary>
    private void ControlOutline(bool switchOn)
    {
        if (_agent)
        {
            if (switchOn)
            {
                _agent.StartOutline();
            }
            else
            {
                _agent.CloseOutline();
            }
        }
    }
}
