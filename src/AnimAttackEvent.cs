/*
 * Drives a melee attack on the agent from an animator state. A wind-up interval runs from
 * ValidStart to HitEnd, and there is either one hit interval or HitCount evenly spaced one-shot
 * hits between HitStart and HitEnd. Awake orders the times and builds the triggers. Entry caches
 * the agent, sets its hit freeze, resets the triggers and runs a first evaluation, and each update
 * evaluates again. Exit sends the agent not-attacking and hit-off signals. Every evaluation is
 * skipped while any required ability mark is missing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 动画攻击事件
/// </summary>
public class AnimAttackEvent : StateMachineBehaviour
{
    // 前摇开始时间
    [Range(0.0f, 1.0f)]
    public float ValidStart = 0.0f;
    // 攻击开始时间
    [Range(0.0f, 1.0f)]
    public float HitStart = 0.0f;
    // 攻击结束时间
    [Range(0.0f, 1.0f)]
    public float HitEnd = 1.0f;
    // 攻击段数
    [Range(1, 20)]
    public int HitCount = 1;
    // 攻击范围的形状
    public EAttackShape AttackShape;
    /// <summary>
    /// 伤害系数
    /// </summary>
    public float DamageFactor = 1.0f;
    // 攻击力度
    public int Strenth = 0;
    // 是否反转击飞力度
    public bool ReverseHitDirection = false;
    /// <summary>
    /// 是否采用特定的击飞距离
    /// </summary>
    public bool SpecifyDistance = false;
    /// <summary>
    /// 击飞的距离（如果采用了特定距离）
    /// </summary>
    public float HitMoveDistance = 0;
    // 攻击前摇范围
    public float PreAttackRange = 3.0f;
    // 攻击范围
    public float AttackRange = 2.0f;
    // 攻击范围的偏移量
    public Vector2 AttackOffset = Vector2.zero;
    // 攻击类型
    public EAttackType AttackType = EAttackType.NormalAtk;
    // 刀魂攻击点
    public int BladeSoulPoint = 1;
    // 攻击特效的Id（如果是-1则采用角色默认的）
    public int HitFxId = -1;
    // 击中产生的打击感
    public string HitSpriteFxName = string.Empty;
    // 本次攻击是否可以被Block
    public bool CanBeBlock = true;
    // 攻击命中时的硬直时间
    public float HitFreeze = 0.0f;
    // 击破盾牌的伤害
    public int ShieldDamage = 0;
    // 是否茫然攻击
    public bool ChaosAttack = false;
    // 达到该Mark才会成功设置Hit为true
    public List<string> AbilityMarkChecks = new List<string>();
    // 伤害段数的集合
    private List<AnimTrigger> _hitTriggers = new List<AnimTrigger>();
    // 有效（前摇）段数触发器
    private AnimIntervalTrigger _validTrigger;
    // 角色对象
    private BaseAgent _agent;

    private void Awake()
    {
        // The times are put in order so that ValidStart ≤ HitStart ≤ HitEnd. For example, HitStart
        // 0.6, HitEnd 0.3 and ValidStart 0.5 are swapped to 0.3..0.6, and ValidStart is then
        // clamped to 0.3.
        if (HitStart > HitEnd)
        {
            XMath.Swap(ref HitStart, ref HitEnd);
        }
        if (ValidStart > HitStart)
        {
            ValidStart = HitStart;
        }
        _validTrigger = new AnimIntervalTrigger(ValidStart, HitEnd);

        // HitCount is forced to at least 1. A single hit uses one interval trigger that covers the
        // whole hit window, while the multi-hit branch divides by HitCount - 1, which is then at
        // least 1.
        HitCount = Mathf.Max(1, HitCount);
        if (HitCount == 1)
        {
            _hitTriggers.Add(new AnimIntervalTrigger(HitStart, HitEnd));
        }
        else if (HitCount > 1)
        {
            // The hits include both ends of the window. HitStart 0.2, HitEnd 0.8 and HitCount 4
            // give an interval of 0.2 and one-shots at 0.2, 0.4, 0.6 and 0.8.
            float interval = (HitEnd - HitStart) / (HitCount - 1);
            for (int i = 0; i < HitCount; ++i)
            {
                _hitTriggers.Add(new AnimOneShotTrigger(HitStart + i * interval, true));
            }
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
            // The agent's HitFreeze is set once per entry, before any hit is sent.
            _agent.HitFreeze = HitFreeze;
        }
        // The triggers are reset before the first RunHit, so a state that is entered again starts
        // every window from the beginning.
        ResetTriggers();
        RunHit(animatorStateInfo.normalizedTime);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        RunHit(animatorStateInfo.normalizedTime);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            // Exit switches off both the wind-up and the hit state with neutral values, so leaving
            // the state in the middle of an attack does not leave them on.
            _agent.OnAnimAttacking(false, Vector2.zero, EAttackShape.FaceSide, 0.0f);
            _agent.OnAnimHitValid(false, Vector2.zero, EAttackShape.FaceSide, 0.0f, 0.0f, false, false, 0.0f, 0.0f, EAttackType.NormalAtk, 1.0f, -1);
        }
    }

    private void ResetTriggers()
    {
        _validTrigger.Reset();
        foreach (var trigger in _hitTriggers)
        {
            trigger.Reset();
        }
    }

    /// <summary>
    /// 正常的帧数使用1.0f, 特异的帧速率可能需要调整
    /// </summary>
    private void RunHit(float normalizedTime)
    {
        if (_agent)
        {
            bool enable = true;
            // Every non-empty mark in AbilityMarkChecks must be present. An empty list, or one
            // holding only empty strings, leaves enable true. If a mark is missing the call
            // returns early, so neither the wind-up trigger nor any hit trigger is updated.
            foreach (string mark in AbilityMarkChecks)
            {
                if (!string.IsNullOrEmpty(mark))
                {
                    enable = enable && _agent.AbilityMgr.HasAbilityMark(mark);
                }
            }
            if (!enable) return;

            // The wrapped time keeps only the fraction of looping playback, so 2.3 becomes 0.3.
            // The triggers below still receive the raw normalizedTime.
            float currNormal = normalizedTime % 1f;

            // 如果是多段攻击, 则可能超出了结束区间, 需要停止该段攻击, 整场攻击必须要让空隙来调节
            if (HitCount > 1)
            {
                // For multi-hit attacks, when the wrapped time falls outside ValidStart..HitEnd
                // while the agent is still attacking, both signals are switched off and this
                // frame's trigger updates are skipped.
                if ((currNormal > HitEnd || currNormal < ValidStart) && _agent.IsAttacking)
                {
                    _agent.OnAnimAttacking(false, Vector2.zero, EAttackShape.FaceSide, 0.0f);
                    _agent.OnAnimHitValid(false, Vector2.zero, EAttackShape.FaceSide, 0.0f, 0.0f, false, false, 0.0f, 0.0f, EAttackType.NormalAtk, 1.0f, -1);
                    return;
                }
            }

            // 前摇阶段
            bool? validResult = _validTrigger.Update(normalizedTime);
            if (validResult != null)
            {
                // A non-null result turns the wind-up on or off according to its value, and uses
                // PreAttackRange rather than AttackRange.
                _agent.OnAnimAttacking(validResult.Value, AttackOffset, AttackShape, PreAttackRange, ChaosAttack);
            }

            // 遍历每一段的攻击序列
            foreach(var hitTrigger in _hitTriggers)
            {
                // Each hit trigger is updated on its own, so several can report in the same frame
                // and each one sends its own on or off call.
                bool? hitResult = hitTrigger.Update(normalizedTime);
                if (hitResult != null)
                {
                    StartHit(hitResult.Value, normalizedTime);
                }
            }
        }
    }

    /// <summary>
    /// 开始/结束攻击
    /// </summary>
    public void StartHit(bool hit, float time = 0.0f)
    {
        // The hit flag goes straight through as on or off, together with every configured attack
        // parameter.
        _agent.OnAnimHitValid(hit, AttackOffset, AttackShape, DamageFactor, Strenth, ReverseHitDirection, SpecifyDistance, HitMoveDistance, AttackRange, AttackType, BladeSoulPoint, HitFxId, HitSpriteFxName, CanBeBlock, ShieldDamage, ChaosAttack);
    }
}
