/*
 * Reports to the agent through OnAnimInterval(EventName, bool) as the state's normalized time
 * enters and leaves the EventStart to EventEnd window. Awake orders the bounds, entry builds a
 * fresh interval trigger, and update feeds that trigger. Exit sends a closing false if the trigger
 * had fired.
 */
using UnityEngine;

/// <summary>
/// animator only!!
/// </summary>
public class AnimIntervalEvent : StateMachineBehaviour
{
    [Range(0f, 1f)]
    public float EventStart;
    [Range(0f, 1f)]
    public float EventEnd = 1f;
    public string EventName = string.Empty;

    private AnimIntervalTrigger intervalTrigger;
    private BaseAgent _agent;

    void Awake()
    {
        if (EventStart > EventEnd)
        {
            XMath.Swap<float>(ref EventStart, ref EventEnd);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            // A new trigger on each entry takes the place of a Reset call, so every state visit
            // starts from the unfired state.
            intervalTrigger = new AnimIntervalTrigger(EventStart, EventEnd);
            var isEventStart = intervalTrigger.Update(animatorStateInfo.normalizedTime);
            if (isEventStart != null)
            {
                _agent.OnAnimInterval(EventName, (bool)isEventStart);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            var isEventStart = intervalTrigger.Update(animatorStateInfo.normalizedTime);
            if (isEventStart != null)
            {
                _agent.OnAnimInterval(EventName, (bool)isEventStart);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Sends false on exit after any firing, so a listener may receive false twice if the
        // window closed before exit.
        if (_agent && intervalTrigger.Triggered)
        {
            _agent.OnAnimInterval(EventName, false);
        }
    }
}
