/*
 * Runs an attack delivered by one named body part of the agent. Two interval triggers split the
 * state into a wind-up window (ValidStart to HitStart) and a hit window (HitStart to HitEnd). Each
 * non-null trigger result is passed to the agent together with BodyPartName, both on entry and on
 * every update. Exit sends only a hit-off call for the part.
 */
using UnityEngine;

/// <summary>
/// 动画部位攻击事件
/// </summary>
public class AnimBodyPartAttackEvent : StateMachineBehaviour
{
    // 部位名（仅限ModelAgent识别的Body Key）了
    public string BodyPartName = string.Empty;
    // 前摇开始时间
    [Range(0.0f, 1.0f)]
    public float ValidStart = 0.0f;
    // 攻击开始时间
    [Range(0.0f, 1.0f)]
    public float HitStart = 0.0f;
    // 攻击结束时间
    [Range(0.0f, 1.0f)]
    public float HitEnd = 1.0f;
    /// <summary>
    /// 伤害系数
    /// </summary>
    public float DamageFactor = 1.0f;
    // 攻击力度
    public int Strenth = 0;
    /// <summary>
    /// 是否采用特定的击飞距离
    /// </summary>
    public bool SpecifyDistance = false;
    /// <summary>
    /// 击飞的距离（如果采用了特定距离）
    /// </summary>
    public float HitMoveDistance = 0;
    // 攻击类型
    public EAttackType AttackType = EAttackType.NormalAtk;
    // 刀魂攻击点
    public int BladeSoulPoint = 1;
    // 攻击特效的Id（如果是-1则采用角色默认的）
    public int HitFxId = -1;
    // 是否茫然攻击
    public bool ChaoAttack = false;
    // 是否反向攻击方向
    public bool ReverseAttackDirection = false;
    // 有效（前摇）段数触发器
    private AnimIntervalTrigger _preAttackTrigger;
    // 伤害段数的集合
    private AnimIntervalTrigger _hitTrigger;
    // 角色对象
    private BaseAgent _agent;

    private void Awake()
    {
        // The times are put in order so that ValidStart ≤ HitStart ≤ HitEnd. For example,
        // ValidStart 0.7 with HitStart 0.4 is clamped to 0.4.
        if (HitStart > HitEnd)
        {
            XMath.Swap(ref HitStart, ref HitEnd);
        }
        if (ValidStart > HitStart)
        {
            ValidStart = HitStart;
        }
        // The wind-up window ends where the hit window begins. With times 0.1, 0.4 and 0.8, the
        // part reports attacking over 0.1..0.4 and hitting over 0.4..0.8.
        _preAttackTrigger = new AnimIntervalTrigger(ValidStart, HitStart);
        _hitTrigger = new AnimIntervalTrigger(HitStart, HitEnd);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        // Each trigger is reset just before its first update, so a state that is entered again
        // tests both windows from scratch at the entry time.
        if (_agent)
        {
            // 前摇阶段
            _preAttackTrigger.Reset();
            bool? result = _preAttackTrigger.Update(animatorStateInfo.normalizedTime);
            if (result != null)
            {
                _agent.OnAnimBodyPartAttacking(BodyPartName, result.Value);
            }

            // 攻击阶段
            _hitTrigger.Reset();
            bool? hitResult = _hitTrigger.Update(animatorStateInfo.normalizedTime);
            if (hitResult != null)
            {
                _agent.OnAnimBodyPartHit(BodyPartName, hitResult.Value, DamageFactor, Strenth, SpecifyDistance, HitMoveDistance, AttackType, HitFxId, ChaoAttack, ReverseAttackDirection);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // If no agent was found on entry, updates do nothing.
        if (_agent)
        {
            // 前摇阶段
            bool? result = _preAttackTrigger.Update(animatorStateInfo.normalizedTime);
            if (result != null)
            {
                _agent.OnAnimBodyPartAttacking(BodyPartName, result.Value);
            }

            // 攻击阶段
            bool? hitResult = _hitTrigger.Update(animatorStateInfo.normalizedTime);
            if (hitResult != null)
            {
                _agent.OnAnimBodyPartHit(BodyPartName, hitResult.Value, DamageFactor, Strenth, SpecifyDistance, HitMoveDistance, AttackType, HitFxId, ChaoAttack, ReverseAttackDirection);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            // Exit passes false with zeroed values and HitFxId -1. No wind-up signal is sent here.
            _agent.OnAnimBodyPartHit(BodyPartName, false, 0.0f, 0.0f, false, 0.0f, EAttackType.NormalAtk, -1, false, false);
        }
    }
}
