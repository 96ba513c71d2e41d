/*
 * Applies GravityFactor to the agent during a StartTime to EndTime window of the state's
 * normalized time. Awake orders the bounds and builds the interval trigger. Each entry resets the
 * trigger and the window flag, so every visit starts outside the window. Entry and update both
 * pass each trigger change to HandleGravityFactor.
 */
using UnityEngine;

public class AnimGravityFactor : StateMachineBehaviour
{
    [Range(0f, 1f)]
    public float StartTime;
    [Range(0f, 1f)]
    public float EndTime = 1f;
    [Range(-4, 9999)]
    public float GravityFactor = 1f;

    private AnimIntervalTrigger _trigger;
    private BaseAgent _agent;
    /// <summary>
    /// Tracks whether the factor is applied. Each non-null trigger result flips it, and the
    /// result's own value is not read.
    /// </summary>
    private bool _inWindow;

    void Awake()
    {
        if (StartTime > EndTime)
        {
            // Swapping keeps a reversed Inspector setting usable: 0.8 and 0.2 become a window from
            // 0.2 to 0.8.
            XMath.Swap(ref StartTime, ref EndTime);
        }
        _trigger = new AnimIntervalTrigger(StartTime, EndTime);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();
        _inWindow = false;

        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            var Trigger = _trigger.Update(animatorStateInfo.normalizedTime);
            // Entering the interval applies the factor; leaving it restores the value, as does exit.
            if (Trigger != null)
            {
                HandleGravityFactor();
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
                HandleGravityFactor();
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {

        if (_agent)
        {
            // Runs on every exit that has an agent, even if the window was never entered.
            _agent.ResetGravityFactor();   
        }
    }

    private void HandleGravityFactor()
    {
        _inWindow = !_inWindow;
        if (_inWindow)
        {
            _agent.GravityFactor = GravityFactor;
        }
        else
        {
            _agent.ResetGravityFactor();
        }
    }
}
