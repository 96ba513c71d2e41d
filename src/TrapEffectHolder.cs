/*
 * Tracks the agents inside a trap's zone and applies its enabled effects: an animator bool,
 * periodic damage, periodic buffs, an event value on entry, and movement between the start
 * position and PositionWhenOn. Zone membership arrives through AgentEnterZone from linked
 * TrapTrigger objects, with a per-agent count so overlapping triggers count once. Physical
 * collisions are kept in a separate set, used only to carry agents along when the trap moves.
 * Update runs in a fixed order: switch state, sweep and timers, animation, damage, buffs, then
 * movement.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrapEffectHolder : MonoBehaviour
{
    /// <summary>
    /// 代理类
    /// </summary>
    public class AgentHelper
    {
        /// <summary>
        /// 上帧滞留时间
        /// </summary>
        public float PrevStayTime = 0.0f;
        /// <summary>
        /// 滞留时间
        /// </summary>
        public float StayTimer = 0.0f;
        /// <summary>
        /// 触发（碰撞）计数
        /// </summary>
        public int Count = 1;

        /// <summary>
        /// 更新状态
        /// </summary>
        public void UpdateTimer(float deltaTime)
        {
            // Keeping the previous value gives each frame a span (PrevStayTime, StayTimer] for the
            // tick check to compare against.
            PrevStayTime = StayTimer;
            StayTimer = StayTimer + deltaTime;
        }

        /// <summary>
        /// 是否有效的跳数
        /// </summary>
        public bool HasValidTick(float interval)
        {
            // A zero interval ticks every frame. For example, with interval 1, PrevStayTime 0.95
            // and StayTimer 1.02 floor to 0 and 1, which gives one tick. A frame that spans
            // several boundaries still yields only one tick.
            if (interval == 0.0f)
            {
                return true;
            }
            int prevTicksCount = Mathf.FloorToInt(PrevStayTime / interval);
            int currTicksCount = Mathf.FloorToInt(StayTimer / interval);
            return (currTicksCount > prevTicksCount);
        }
    }
    /// <summary>
    /// 采用自动开关
    /// </summary>
    [Header("采用自动开关")]
    public bool IsAutoSwitch = false;
    /// <summary>
    /// 开启持续时间
    /// </summary>
    [Range(0.125f, 120.0f)]
    public float SwitchOnDuration = 1.0f;
    /// <summary>
    /// 关闭持续时间
    /// </summary>
    [Range(0.125f, 120.0f)]
    public float SwitchOffDuration = 1.0f;

    /// <summary>
    /// 采用动画控制
    /// </summary>
    [Header("动画控制")]
    public bool HasAnimationEffect = false;
    /// <summary>
    /// 动画控制参数名
    /// </summary>
    public string AnimParamName = string.Empty;
    /// <summary>
    /// 动画参数取反
    /// </summary>
    public bool IsAnimInverse = false;
    /// <summary>
    /// 造成伤害
    /// </summary>
    [Header("造成伤害")]
    public bool HasCauseDamageEffect = false;
    /// <summary>
    /// 伤害力度
    /// </summary>
    [Range(0, 30)]
    public int DamageStrenth = 1;
    /// <summary>
    /// 造成伤害间隔
    /// </summary>
    [Range(0.125f, 4.0f)]
    public float DamageInterval = 1.0f;
    /// <summary>
    /// 伤害数值
    /// </summary>
    [Range(0.0f, 999999.0f)]
    public float DamageAmount = 0.0f;
    /// <summary>
    /// 伤害数值按照最大生命值的比例
    /// </summary>
    public bool DamageByRate = false;
    /// <summary>
    /// 忽略敌方
    /// </summary>
    public bool IgnoreMonster = false;
    /// <summary>
    /// 忽略我方
    /// </summary>
    public bool IgnorePlayer = false;
    /// <summary>
    /// 附加Buff
    /// </summary>
    [Header("附加Buff")]
    public bool HasAttachBuffEffect = false;
    /// <summary>
    /// 附加Buff的Id
    /// </summary>
    public int BuffId = 0;
    /// <summary>
    /// Buff持续时间
    /// </summary>
    [Range(0.125f, 600.0f)]
    public float BuffDuration = 3.0f;
    /// <summary>
    /// 叠加层数
    /// </summary>
    public int BuffCount = 1;
    /// <summary>
    /// 附加Buff的间隔
    /// </summary>
    [Range(0.125f, 600.0f)]
    public float AttachInterval = 1.0f;
    /// <summary>
    /// 是否采用移动
    /// </summary>
    [Header("移动控制")]
    public bool HasTransitionEffect = false;
    /// <summary>
    /// 开启时候的位置
    /// </summary>
    public Transform PositionWhenOn = null;
    /// <summary>
    /// 移动持续时间
    /// </summary>
    [Range(0.125f, 60.0f)]
    public float MoveDuration = 1.0f;
    /// <summary>
    /// 是否采用事件标记
    /// </summary>
    [Header("陷阱事件")]
    public bool SetEventMark = false;
    /// <summary>
    /// 事件名
    /// </summary>
    public string EventName = string.Empty;
    /// <summary>
    /// 事件值
    /// </summary>
    public int EventValue = 0;
    /// <summary>
    /// 递增
    /// </summary>
    public bool Increase = false;
    // 动画控制器
    private Animator _animator;
    // 开/关状态计时器
    private float _switchTimer = 0.0f;
    // 角色组件
    private Dictionary<BaseAgent, AgentHelper> _agents = new Dictionary<BaseAgent, AgentHelper>();
    // 碰撞角色列表
    private HashSet<BaseAgent> _collideAgents = new HashSet<BaseAgent>();
    // 无效角色列表
    private HashSet<BaseAgent> _invalidAgents = new HashSet<BaseAgent>();
    // 内部的开关状态
    private bool _isOn = false;
    /// <summary>
    /// 开/关状态
    /// </summary>
    public bool IsOn { get { return _isOn; } set { if (_isOn != value) { _isOn = value; _switchTimer = 0.0f; } } }
    // 出生时的坐标
    private Vector3 _originPos = Vector3.zero;
    // 移动的比例
    private float _currTransRate = 0.0f;
    /// <summary>
    /// The local position is captured in Awake and restored on disable.
    /// </summary>
    private Vector3 _localPos;
    /// <summary>
    /// 移动的比例
    /// </summary>
    public float CurrTransRate { get { return _currTransRate; } private set { if (PositionWhenOn) { _currTransRate = Mathf.Clamp01(value); transform.position = Vector3.Lerp(_originPos, PositionWhenOn.position, _currTransRate); } } }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        gameObject.layer = XUtil.GetGGC().TriggerLayerId;
        _switchTimer = 0.0f;
        // The start point is stored in world space, so the ends of the lerp are fixed world
        // positions.
        _originPos = transform.position;
        _localPos = transform.localPosition;
        CurrTransRate = 0.0f;
    }

    private void OnDisable()
    {
        // On disable the local position is restored first. Setting the rate to 0 afterwards then
        // moves the trap back to the stored world start point when PositionWhenOn is set.
        transform.localPosition = _localPos;
        CurrTransRate = 0.0f;
    }

    /// <summary>
    /// The order matters. The switch state reads zone membership before this frame's sweep, and
    /// timers are advanced before the damage and buff ticks are tested, so the ticks see this
    /// frame's elapsed time.
    /// </summary>
    private void Update()
    {
        // 更新开启状态
        UpdateSwitchState(Time.deltaTime);
        // 清扫角色
        SweepAndUpdateAgents(Time.deltaTime);
        // 动画
        UpdateAnimationSwitch();
        // 造成伤害
        UpdateCauseDamageEffect();
        // 添加Buff
        UpdateAttachBuffEffect();
        // 更新移动
        UpdateTransitionEffect(Time.deltaTime);
    }

    // 碰撞触发(Normal)
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Collision agents are kept only so they can ride the moving trap; this set gives them no
        // damage or buff.
        BaseAgent agent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(collision.gameObject);
        if (agent)
        {
            _collideAgents.Add(agent);
        }
    }

    // 碰撞结束(Normal)
    private void OnCollisionExit2D(Collision2D collision)
    {
        BaseAgent agent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(collision.gameObject);
        if (agent)
        {
            _collideAgents.Remove(agent);
        }
    }

    // 角色进出区域(Trigger)
    public void AgentEnterZone(BaseAgent agent, bool enter)
    {
        AgentHelper helper = null;
        if (_agents.TryGetValue(agent, out helper))
        {
            // Repeat entries from overlapping triggers only raise the count, and the agent is
            // removed once its count falls below 1. An agent inside two triggers has a count of 2,
            // and after leaving one it has 1 and stays.
            helper.Count += enter ? 1 : -1;
            if (helper.Count < 1)
            {
                _agents.Remove(agent);
            }
        }
        else
        {
            // 有进入则触发, 离开则无效
            if (enter)
            {
                // On first entry, damage, buff and event mark fire at once. The new helper's
                // timers start at 0, so the next periodic tick comes one interval later.
                _agents.Add(agent, new AgentHelper());
                // 是否造成伤害
                if (HasCauseDamageEffect)
                {
                    CauseDamageToAgent(agent);
                }
                // 是否添加Buff
                if (HasAttachBuffEffect)
                {
                    AttachBuffToAgent(agent);
                }
                // 事件标记
                if (SetEventMark)
                {
                    Singleton<SaveDataManager>.Instance.SetEventValue(EventName, EventValue, Increase);
                }
            }
        }
    }

    // 更新开关状态
    private void UpdateSwitchState(float deltaTime)
    {
        _switchTimer = _switchTimer + deltaTime;
        if (IsAutoSwitch)
        {
            // The timer is advanced before the comparison. With SwitchOnDuration 1, the trap turns
            // off on the first frame its on-time exceeds 1 s, and the setter restarts the timer.
            if ((IsOn && (_switchTimer > SwitchOnDuration)) || (!IsOn && (_switchTimer > SwitchOffDuration)))
            {
                IsOn = !IsOn;
            }
        }
        else
        {
            // Without auto switching, the trap is on while at least one agent is in the zone.
            IsOn = _agents.Count > 0;
        }
    }

    // 清扫过期的角色
    private void SweepAndUpdateAgents(float deltaTime)
    {
        // 更新Trigger
        var ie = _agents.GetEnumerator();
        while (ie.MoveNext())
        {
            BaseAgent agent = ie.Current.Key;
            if (!agent || agent.IsDead || !agent.isActiveAndEnabled || ie.Current.Value.Count < 1)
            {
                // Invalid agents are gathered in a separate set because the dictionary and the
                // hash set cannot be changed while they are being enumerated. Only valid agents
                // have their timers advanced.
                _invalidAgents.Add(agent);
            }
            else
            {
                AgentHelper helper = ie.Current.Value;
                helper.UpdateTimer(deltaTime);
            }
        }
        // 更新碰撞
        var ie2 = _collideAgents.GetEnumerator();
        while (ie2.MoveNext())
        {
            BaseAgent agent = ie2.Current;
            if (!agent || agent.IsDead || !agent.isActiveAndEnabled)
            {
                _invalidAgents.Add(agent);
            }
        }
        // The same invalid set serves both collections and is cleared at the end of each sweep.
        _collideAgents.ExceptWith(_invalidAgents);
        // 清空过期数据
        if (_agents.Count > 0)
        {
            var ie3 = _invalidAgents.GetEnumerator();
            while (ie3.MoveNext())
            {
                _agents.Remove(ie3.Current);
            }
        }
        _invalidAgents.Clear();
    }

    // 更新动画switch效果
    private void UpdateAnimationSwitch()
    {
        if (HasAnimationEffect && _animator)
        {
            // IsOn is XORed with IsAnimInverse, so on with inverse gives false and off with
            // inverse gives true.
            bool value = IsAnimInverse ^ IsOn;
            _animator.SetBool(AnimParamName, value);
        }
    }

    // 更新造成伤害
    private void UpdateCauseDamageEffect()
    {
        if (HasCauseDamageEffect)
        {
            var ie = _agents.GetEnumerator();
            while (ie.MoveNext())
            {
                AgentHelper helper = ie.Current.Value;
                if (helper.HasValidTick(DamageInterval))
                {
                    CauseDamageToAgent(ie.Current.Key);
                }
            }
        }
    }

    // 造成伤害到特定的角色
    private void CauseDamageToAgent(BaseAgent agent)
    {
        // The side filters are checked first. After that, weak or dead agents take neither damage
        // nor the hit reaction.
        if ((agent.SideCode == ESideCode.Monster && IgnoreMonster) || agent.SideCode == ESideCode.Player && IgnorePlayer)
        {
            return;
        }
        if (!agent.IsWeak && !agent.IsDead)
        {
            // With DamageByRate, DamageAmount is a fraction of the Hp cap, so a cap of 200 and 0.1
            // gives 20. TakeDamage is called with null as its first argument.
            float damageAmount = DamageByRate ? agent.Properties.Hp.PropCap * DamageAmount : DamageAmount;
            agent.TakeDamage(null, damageAmount);
            agent.ActHit(DamageStrenth);
        }
    }

    // 更新添加Buff效果
    private void UpdateAttachBuffEffect()
    {
        if (HasAttachBuffEffect)
        {
            var ie = _agents.GetEnumerator();
            while (ie.MoveNext())
            {
                AgentHelper helper = ie.Current.Value;
                if (helper.HasValidTick(AttachInterval))
                {
                    AttachBuffToAgent(ie.Current.Key);
                }
            }
        }
    }

    // 添加Buff到角色
    private void AttachBuffToAgent(BaseAgent agent)
    {
        agent.AbilityMgr.AddPreBuff(BuffId, BuffDuration, BuffCount);
    }

    // 更新移动效果
    private void UpdateTransitionEffect(float deltaTime)
    {
        if (HasTransitionEffect && PositionWhenOn)
        {
            Vector3 from = transform.position;
            // The rate changes by deltaTime / MoveDuration. With MoveDuration 2 it moves 0.5 per
            // second, so a full trip takes 2 s in either direction.
            float unit = deltaTime / MoveDuration;
            CurrTransRate = CurrTransRate + (IsOn ? unit : -unit);
            Vector3 to = transform.position;
            // The trap's actual movement this frame is passed to every colliding agent so they
            // ride along. It is zero once the rate is clamped at either end.
            Vector3 deltaMove = to - from;
            foreach (var agent in _collideAgents)
            {
                agent.DeltaMoveByTrap(deltaMove);
            }
        }
    }

    private void UpdateAgentTimer(float deltaTime)
    {
        var ie = _agents.GetEnumerator();
        while (ie.MoveNext())
        {
            AgentHelper helper = ie.Current.Value;
            helper.UpdateTimer(deltaTime);
        }
    }
}
