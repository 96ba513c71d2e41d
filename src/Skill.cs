/*
 * A cooldown-gated ability built from SkillData. Cooldown is tracked as the time mark of the last
 * start and measured against Time.time, with its length picked by skill level from the data's
 * extra cooldown list. Conditions are built once from the data through AbilityCondition.Factory.
 * IsReadyToUse requires the cooldown to be complete and every condition to pass. A combat event
 * matching ResponseType casts the skill, and a successful cast restarts the cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能，用户主动操作的能力
/// </summary>
public class Skill : AbilityCarrier
{
    /// <summary>
    /// 用于冷却的时间记录
    /// </summary>
    private float _cdTimeMark = 0;

    /// <summary>
    /// 技能等级，影响自身冷却等属性
    /// </summary>
    private int _skillLevel = 1;

    public Skill(SkillData data)
        : base(data.Id, data)
    {
        // Backdating the mark by one full cooldown makes a new skill start already cooled.
        _cdTimeMark = Time.time - GetActuralCooldown();
        Conditions = new List<AbilityCondition>();
        BuildUpConditions(data.ConditionDatas);
    }

    public SkillData SrcData
    {
        get { return (SkillData)_sourceData; }
    }

    public ECombatEventType ResponseType
    {
        get { return SrcData.ResponseType; }
    }

    /// <summary>
    /// 技能的基础冷却时间
    /// </summary>
    public float DefaultCooldown
    {
        get
        {
            return SrcData.Cooldown;
        }
    }

    /// <summary>
    /// 技能等级提升后会影响到技能的冷却时间
    /// </summary>
    public List<float> ExtraLevelCooldown
    {
        get
        {
            return SrcData.ExtraLevelCooldown;
        }
    }

    public bool NotForEasy
    {
        get
        {
            return SrcData.NotForEasy;
        }
    }

    public string IconName
    {
        get
        {
            return SrcData.IconName;
        }
    }

    /// <summary>
    /// 是否在FightingPanel的技能列表中显示
    /// </summary>
    public bool ShowIconInHUD
    {
        get
        {
            return SrcData.ShowIconInHUD;
        }
    }

    /// <summary>
    /// 检查是否满足所有限制条件
    /// </summary>
    public bool AreAllConditionsPassed
    {
        get
        {
            bool passedCond = true;
            foreach (var cond in Conditions)
            {
                // The && short-circuits, so after the first failure later checks are not run; a
                // chance roll, for example, is skipped. An empty list passes.
                passedCond = passedCond && cond.Check(Owner);
            }
            return passedCond;
        }
    }

    /// <summary>
    /// 技能等级的整数值，1级起
    /// </summary>
    public int SkillLevel
    {
        get
        {
            return _skillLevel;
        }
        set
        {
            // Skill level minimum value is 1.
            _skillLevel = Mathf.Max(value, 1);
            // Owner props are refreshed on every set, even when the level does not change.
            RefreshOwnerAdjustableProps();
        }
    }

    /// <summary>
    /// 技能是否可以使用
    /// </summary>
    public override bool IsReadyToUse
    {
        get { return IsCooled && AreAllConditionsPassed; }
    }

    public override bool IsBuff
    {
        get { return false; }
    }

    /// <summary>
    /// 技能的冷却时间是否已转好
    /// </summary>
    public bool IsCooled
    {
        get { return CDPercent >= 1; }
    }

    /// <summary>
    /// 技能冷却进度，从0到1，用于ui显示技能转cd的过程
    /// </summary>
    public float CDPercent
    {
        get
        {
            // A zero cooldown counts as always cooled, which avoids the division. Otherwise, for
            // example, a 3 s cooldown with 1.5 s elapsed gives 0.5.
            return (GetActuralCooldown() == 0) ? 1 : Mathf.Clamp01((Time.time - _cdTimeMark) / GetActuralCooldown());
        }
    }

    /// <summary>
    /// 条件列表，数据由技能数据类的值构建，所有条件必须满足才能释放技能
    /// </summary>
    public List<AbilityCondition> Conditions
    {
        get;
        private set;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
    }

    /// <summary>
    /// 使用技能，如果未冷却或不满足使用条件则失败
    /// </summary>
    public override bool Cast(BaseAgent target = null)
    {
        bool castSucceed = base.Cast(target);
        if (castSucceed)
        {
            StartCooldown();
        }
        return castSucceed;
    }

    public override void OnEquip(BaseAgent owner)
    {
        base.OnEquip(owner);
        XUtil.PrepareFxsAndBulletsForSkill(this.Id);
    }

    public override void OnCombatEvent(ECombatEventType respType, BaseAgent target)
    {
        if (respType == ResponseType)
        {
            // Cast's own result decides whether the cooldown restarts. Base handling runs whether
            // or not the cast succeeded.
            Cast(target);
        }
        base.OnCombatEvent(respType, target);
    }

    /// <summary>
    /// 让技能提前转cd
    /// </summary>
    public void Cool(float fill)
    {
        // Moves the mark back, so fill extra seconds count as already elapsed.
        _cdTimeMark -= fill;
    }

    /// <summary>
    /// 开始转cd
    /// </summary>
    public void StartCooldown()
    {
        _cdTimeMark = Time.time;
    }

    /// <summary>
    /// 获得基于技能等级后修改过的实际冷却时间
    /// </summary>
    public float GetActuralCooldown()
    {
        if (_skillLevel > 1 && ExtraLevelCooldown.Count > 0)
        {
            // Level 2 reads entry 0, and levels past the end of the list reuse the last entry. For
            // example, level 5 with two entries gives min(5, 3) - 2 = 1.
            int idx = Mathf.Min(SkillLevel, ExtraLevelCooldown.Count + 1) - 2;
            return ExtraLevelCooldown[idx];
        }
        return DefaultCooldown;
    }

    private void BuildUpConditions(List<AbilityConditionData> acDatas)
    {
        foreach (var acData in acDatas)
        {
            var cond = AbilityCondition.Factory(acData);
            // Condition data that Factory does not recognise is dropped, so it never blocks the
            // skill.
            if (cond == null)
                continue;
            Conditions.Add(cond);
        }
    }
}
