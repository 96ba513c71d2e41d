/*
 * Adds a buff through the agent's ability manager when a one-shot trigger reports at EventTime,
 * with an optional ability-mark gate. A flag records whether this visit added the buff. On exit,
 * if RemoveBuffOnExit is set, the buff is undone by sending it again with a negated count.
 */
using UnityEngine;

/// <summary>
/// 动画Buff事件
/// </summary>
public class AnimBuffEvent : StateMachineBehaviour
{
    // 事件触发的归一化时间
    [Range(0.0f, 1.0f)]
    public float EventTime = 0.0f;
    // 是否循环触发
    public bool LoopTrigger = false;
    // Buff的Id
    public int BuffId = 0;
    // Buff的持续时间
    public float BuffDuration= 0.0f;
    // Buff叠加的层数
    public int BuffCount = 1;
    // 是否退出时移除Buff
    public bool RemoveBuffOnExit = false;
    // 是否触发移除事件
    public bool TriggerDispearEvent = false;
    [Header("（检查标记）")]
    // Buff的触发必须需要此Mark为本值才行
    public string SwitchMark = string.Empty;
    // 是否在拥有Mark时有效（否则在没有Mark时有效）
    public bool ValidIfMarkEquals = true;

    // 触发器
    private AnimOneShotTrigger _trigger = null;
    // 角色对象
    private BaseAgent _agent;
    // 是否自动添加过Buff
    private bool _addedBuff = false;

    public void Awake()
    {
        // LoopTrigger is passed as the trigger's second argument. The trigger is built once and
        // only reset after that.
        _trigger = new AnimOneShotTrigger(EventTime, LoopTrigger);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();
        // Clearing the flag here means removal on exit only covers buffs added during the current
        // state visit.
        _addedBuff = false;
        if (!_agent)
        {
            // 只会获取一次，这使得这个玩意只能用到ObjectAgent上
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            bool? hit = _trigger.Update(animatorStateInfo.normalizedTime);
            // Any non-null result adds the buff, as long as the agent has an ability manager and
            // the mark check passes.
            if (hit != null && _agent.AbilityMgr != null && IsMarkValid())
            {
                _agent.AbilityMgr.AddPreBuff(BuffId, BuffDuration, BuffCount);
                _addedBuff = true;
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            bool? hit = _trigger.Update(animatorStateInfo.normalizedTime);
            if (hit != null && _agent.AbilityMgr != null && IsMarkValid())
            {
                _agent.AbilityMgr.AddPreBuff(BuffId, BuffDuration, BuffCount);
                _addedBuff = true;
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent && RemoveBuffOnExit && _agent.AbilityMgr != null && _addedBuff)
        {
            // Removal reuses AddPreBuff with -BuffCount, so 2 stacks added become -2.
            // TriggerDispearEvent is passed only on this path.
            _agent.AbilityMgr.AddPreBuff(BuffId, BuffDuration, -BuffCount, TriggerDispearEvent);
        }
        _trigger.Reset();
    }

    // 检查Mark是否有效
    private bool IsMarkValid()
    {
        // With no SwitchMark the check always passes. Otherwise the mark's presence must equal
        // ValidIfMarkEquals, so with ValidIfMarkEquals false the buff applies only while the mark
        // is absent.
        if (SwitchMark.Length > 0)
        {
            bool valid = _agent.AbilityMgr.HasAbilityMark(SwitchMark);
            return valid == ValidIfMarkEquals;
        }
        return true;
    }
}
