/*
 * Reports an EMotionType interval to the agent instead of a named event, and only when an optional
 * ability mark check passes. The mark check runs once per state visit, lazily on the first
 * interval change. Its result is kept in _isWorking, so the start and end calls of one visit
 * agree.
 */
using UnityEngine;

public class AnimIntervalEvent_Predefine : StateMachineBehaviour
{
    public EMotionType MotionType;
    [Range(0f, 1f)]
    public float EventStart;
    [Range(0f, 1f)]
    public float EventEnd = 1f;

    [Header("（检查标记）")]
    public string SwitchMark = string.Empty;
    public bool ValidIfMarkEquals = true;

    private AnimIntervalTrigger intervalTrigger;
    private BaseAgent _agent;

    /// <summary>
    /// True until the first TrySetAnimInterval call after an entry; Reset sets it back to true on
    /// every entry.
    /// </summary>
    private bool _firstRun = true;
    private bool _isWorking;

    void Awake()
    {
        // Trimming makes a value of only spaces count as empty, which disables the mark check.
        SwitchMark = SwitchMark.Trim();
        if (EventStart > EventEnd)
        {
            XMath.Swap<float>(ref EventStart, ref EventEnd);
        }
        intervalTrigger = new AnimIntervalTrigger(EventStart, EventEnd);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            this.Reset();            
            var isEventStart = intervalTrigger.Update(animatorStateInfo.normalizedTime);
            if (isEventStart != null)
            {
                TrySetAnimInterval(isEventStart.Value);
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
                TrySetAnimInterval(isEventStart.Value);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent && intervalTrigger.Triggered)
        {
            TrySetAnimInterval(false);
        }
    }

    private void TrySetAnimInterval(bool set)
    {
        if (_firstRun)
        {
            // Reading the mark only once keeps start and end paired: if the mark changes
            // mid-state, the end call still goes out whenever the start call did.
            _isWorking = this.IsMarkValid();
            _firstRun = false;
        }

        if (_isWorking)
        {
            _agent.OnAnimInterval(MotionType, set);
        }
    }

    private void Reset()
    {
        _firstRun = true;
        intervalTrigger.Reset();
    }

    private bool IsMarkValid()
    {
        if (SwitchMark.Length > 0)
        {
            var has = _agent.AbilityMgr.HasAbilityMark(this.SwitchMark);
            return has == this.ValidIfMarkEquals;
        }
        return true;
    }
}
