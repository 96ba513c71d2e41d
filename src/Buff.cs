/*
 * Timed runtime state attached to an agent, built from BuffData and a duration. Update counts
 * RemainTime down by the frame delta, and IsOutOfTime turns true once it drops below zero. The
 * stack count is clamped to the data's capacity and pushed into every property adjustment whenever
 * it changes. RefreshDuration can only lengthen the remaining time. OnEquip and OnTakeOff fire the
 * attach and disappear combat events, which are suppressed under Seal, and they start and stop the
 * attached spell and sprite effects tracked by the play ids.
 */
using System;
using UnityEngine;

/// <summary>
/// 增益，用于描述属性限制效果的能力，会根据设置计时，存在持续时间，状态消失时会消失
/// </summary>
public class Buff : AbilityCarrier
{
    private string _iconName = null;
    private int _stackCount = 0;

    /// <summary>
    /// The value -1 marks that no effect is playing. OnTakeOff stops these effects and resets the
    /// ids to -1.
    /// </summary>
    private int _fxPlayId = -1;
    private int _spriteFxPlayId = -1;

    public Buff(BuffData data, float duration)
        : base(data.Id, data)
    {
        StackCount = 1;
        RemainTime = duration;
        Duration = duration;
    }

    public override bool IsReadyToUse
    {
        get { return false; }
    }

    public override bool IsBuff
    {
        get { return true; }
    }

    public BuffData SrcData
    {
        get { return (BuffData)_sourceData; }
    }

    public string IconName
    {
        get
        {
            // Null, not empty, marks the trimmed name as not yet cached. The trim is done once and
            // the result reused.
            if (_iconName == null)
            {
                _iconName = SrcData.IconName.Trim();
            }
            return _iconName;
        }
    }

    public int BuffNameMLId
    {
        get { return SrcData.BuffNameMLId; }
    }

    public EBuffState StateType
    {
        get { return SrcData.StateType; }
    }

    /// <summary>
    /// 叠加层数上限
    /// </summary>
    public int StackCapacity
    {
        // Caps below 1 are raised to 1, so a StackCap of 0 still allows one stack.
        get { return SrcData.StackCap < 1 ? 1 : SrcData.StackCap; }
    }

    /// <summary>
    /// 执行buff的目标身上播放的法术特效id，！和下面的特效id不一样！
    /// </summary>
    public int FxId
    {
        get { return SrcData.FxId; }
    }

    /// <summary>
    /// 图片特效，不是法术特效（FXDef）
    /// </summary>
    public string SpriteFxName
    {
        get { return SrcData.SpriteFxName; }
    }

    /// <summary>
    /// 播放特效的offset，是相对object本身的，没有左右关系
    /// </summary>
    public Vector2 FxOffset
    {
        get { return SrcData.FxOffset; }
    }

    /// <summary>
    /// 重力系数，值越小表现上看起来落体越慢
    /// </summary>
    public float GravityFactor
    {
        get { return SrcData.GravityFactor; }
    }

    /// <summary>
    /// 会让角色掉落的状态下是否免疫掉落
    /// </summary>
    public bool IsInvicible
    {
        get { return SrcData.IsInvicible; }
    }

    /// <summary>
    /// 状态持续时间
    /// </summary>
    public float Duration
    {
        get;
        private set;
    }

    /// <summary>
    /// 离状态结束剩余时间
    /// </summary>
    public float RemainTime
    {
        get;
        private set;
    }

    /// <summary>
    /// 状态计时是否结束
    /// </summary>
    public bool IsOutOfTime
    {
        // The test is strictly below zero, so a buff with exactly 0 remaining still counts as in
        // time.
        get { return RemainTime < 0; }
    }

    /// <summary>
    /// 状态持续时间百分比
    /// </summary>
    public float LifePercent
    {
        // The fraction of the duration used up: Duration 10 with RemainTime 4 gives 1 - 0.4 = 0.6.
        get { return 1 - Mathf.Clamp01(RemainTime / Duration); }
    }

    /// <summary>
    /// 状态图标是否在hud中显示
    /// </summary>
    public bool IsVisibleInHUD
    {
        // Uses the trimmed name, so a whitespace-only icon name hides the buff.
        get { return IconName.Length > 0; }
    }

    /// <summary>
    /// 当前增益叠加层数，由于每种状态必须保证只有一个出现在角色身上，
    /// 所以角色身上的同一个状态的叠加是通过累积该状态计算出来的，
    /// 并不是出现了多个该状态，所有每次调整会导致重新刷新所有属性增幅
    /// </summary>
    public override int StackCount
    {
        get { return _stackCount; }
        set
        {
            // The attach event fires on any requested increase, even one the cap then clamps away.
            // For example, at cap 3 with 3 stacks, a request for 4 still fires it.
            if (value > _stackCount)
            {
                TriggerAbilities(ECombatEventType.OnBuffAttached, null, Id);
            }
            int count = Mathf.Clamp(value, 0, StackCapacity);
            // The adjustments are refreshed only when the clamped count actually changes.
            if (_stackCount != count)
            {
                _stackCount = count;
                RefreshStackCount();
            }
        }
    }

    public override void OnEquip(BaseAgent owner)
    {
        base.OnEquip(owner);
        // 在seal state不会触发事件
        if (Owner && !Owner.AbilityMgr.IsInState(EBuffState.Seal))
        {
            // The attach event and effects are skipped while Seal is active, but the effect and
            // bullet preparation below still runs.
            TriggerAbilities(ECombatEventType.OnBuffAttached, null, Id);
            RefreshFx();
            // 给怪物刷新buff标签
            var mobAgent = owner as MobSpineAgent;
            if (mobAgent)
            {
                mobAgent.CheckBuffMark(this);
            }
        }
        XUtil.PrepareFxsAndBulletsForBuff(this.Id);
    }

    public override void OnTakeOff(bool triggerDisapearEvent = true)
    {
        // Owner maybe null, cause whole agent may destroyed before this buff finished.
        if (Owner)
        {
            if (triggerDisapearEvent == true)
            {
                // Story-state buffs fire their disappear event even under Seal.
                if (!Owner.AbilityMgr.IsInState(EBuffState.Seal) || StateType == EBuffState.Story)
                {
                    TriggerAbilities(ECombatEventType.OnBuffDisapear, null, Id);
                }
            }

            // Stop the attached fx
            if (_fxPlayId != -1)
            {
                Owner.StopAttachedFx(_fxPlayId);
                _fxPlayId = -1;
            }
            if (_spriteFxPlayId != -1)
            {
                Owner.StopAttachedSpriteFx(_spriteFxPlayId);
                _spriteFxPlayId = -1;
            }
            var mobAgent = Owner as MobSpineAgent;
            if (mobAgent)
            {
                mobAgent.RemoveBuffMark(this);
            }
        }
        base.OnTakeOff(triggerDisapearEvent);
    }

    /// <summary>
    /// 当层数变化时刷新所有属性
    /// </summary>
    public void RefreshStackCount()
    {
        if (PropAdjusts.Count > 0)
        {
            foreach (var pa in PropAdjusts)
            {
                pa.StackCount = this.StackCount;
            }
        }
    }

    /// <summary>
    /// 当持续时间变化时刷新
    /// </summary>
    public void RefreshDuration(float duration)
    {
        // Only extends the timer: a new 5 with 2 remaining gives 5 and 5, while a new 1 with 2
        // remaining keeps 2 and sets Duration to 2. Either way LifePercent restarts at 0.
        if (duration > RemainTime)
        {
            RemainTime = duration;
        }
        Duration = RemainTime;
        RefreshFx();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        RemainTime -= deltaTime;
    }

    public void RefreshFx()
    {
        if (!Owner)
        {
            return;
        }

        if (FxId != -1)
        {
            // A running effect is replayed rather than duplicated. A new one starts only if the id
            // is neither playing nor queued.
            if (Singleton<FXManager>.Instance.IsFxPlayIdPlaying(_fxPlayId))
            {
                Singleton<FXManager>.Instance.ReplayFx(_fxPlayId);
            }
            else if (!Singleton<FXManager>.Instance.IsFxPlayIdInOrder(_fxPlayId))
            {
                _fxPlayId = Owner.PlayAttachedFx(FxId, FxOffset);
            }
        }
        // A sprite fx still playing or queued is kept, so the one id stopped on take-off is the
        // only one started.
        if (SpriteFxName.Length > 0 && !Singleton<SpriteFxManager>.Instance.IsPlayIdInOrderOrPlaying(_spriteFxPlayId))
        {
            _spriteFxPlayId = Owner.PlayAttachedSpriteFx(SpriteFxName, FxOffset);
        }
    }
}
