/*
 * Runs one configured ability of a combat agent: it is built from an AbilityData, hangs off a
 * carrier that supplies the owner agent and a stack count, and fires a subclass-specific effect.
 * Factory maps each data subtype to its concrete class, and the constructor takes the data's
 * special costs and builds the condition objects. Update counts the cooldown down each frame and
 * fires Periodicity abilities by itself; abilities with other response types run only when outside
 * code calls Trigger. Trigger checks readiness (cooled, conditions passed, costs affordable, not
 * sealed, owner not weak), pays the costs, calls DoTrigger, then restarts the cooldown and can
 * force a skill's cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Ability
{
    public Ability(AbilityCarrier carrior, AbilityData data)
    {
        this.Carrier = carrior;
        // The data sits behind an XWeakRef, and every config property reads it through
        // _data.Target on each access instead of caching values.
        this._data = new XWeakRef<AbilityData>(data);
        this.Conditions = new List<AbilityCondition>();
        this.SpecialCosts = data.SpecialCostDatas;
        // Conditions is created on the line before because BuildUpConditions adds straight into
        // it.
        this.BuildUpConditions(data.ConditionDatas);
    }

    /// <summary>
    /// Checks data types in the order written and returns at the first match, so a data class
    /// deriving from an earlier listed one gets the earlier ability. Any other data type yields
    /// null, which callers must handle.
    /// </summary>
    public static Ability Factory(AbilityCarrier carrior, AbilityData data)
    {
        if (data is AData_CauseDamage)
        {
            return new CauseDamageAbility(carrior, (AData_CauseDamage)data);
        }
        if (data is AData_ChangeHp)
        {
            return new ChangeHpAbility(carrior, (AData_ChangeHp)data);
        }
        if (data is AData_FillSkill)
        {
            return new FillSkillAbility(carrior, (AData_FillSkill)data);
        }
        if (data is AData_AttachBuff)
        {
            return new AttachBuffAbility(carrior, (AData_AttachBuff)data);
        }
        if (data is AData_AttachBuffInPool)
        {
            return new AttachBuffInPoolAbility(carrior, (AData_AttachBuffInPool)data);
        }
        if (data is AData_SummonObject)
        {
            return new SummonObjectAbility(carrior, (AData_SummonObject)data);
        }
        if (data is AData_Dispel)
        {
            return new DispelAbility(carrior, (AData_Dispel)data);
        }
        if (data is AData_EraseState)
        {
            return new EraseStateAbility(carrior, (AData_EraseState)data);
        }
        if (data is AData_Dizzy)
        {
            return new DizzyAbility(carrior, (AData_Dizzy)data);
        }
        if (data is AData_ShootBullet)
        {
            return new ShootBulletAbility(carrior, (AData_ShootBullet)data);
        }
        if (data is AData_AreaEffect)
        {
            return new AreaEffectAbility(carrior, (AData_AreaEffect)data);
        }
        if (data is AData_BeatBack)
        {
            return new BeatBackAbility(carrior, (AData_BeatBack)data);
        }
        if (data is AData_ChangeEp)
        {
            return new ChangeEpAbility(carrior, (AData_ChangeEp)data);
        }
        if (data is AData_PlayFx)
        {
            return new PlayFxAbility(carrior, (AData_PlayFx)data);
        }
        if (data is AData_DragToSelf)
        {
            return new DragToSelfAbility(carrior, (AData_DragToSelf)data);
        }
        if (data is AData_ShakeCamera)
        {
            return new ShakeCameraAbility(carrior, (AData_ShakeCamera)data);
        }
        if (data is AData_ChangeEquipedArtifactMana)
        {
            return new ChangeEquipedArtifactManaAbility(carrior, (AData_ChangeEquipedArtifactMana)data);
        }
        if (data is AData_PlayTutorialHUD)
        {
            return new PlayTutorialHUDAbility(carrior, (AData_PlayTutorialHUD)data);
        }
        if (data is AData_TeleportToObjectWithTag)
        {
            return new TeleportToObjectWithTag(carrior, (AData_TeleportToObjectWithTag)data);
        }
        if (data is AData_SummonAgent)
        {
            return new SummonAgentAbility(carrior, (AData_SummonAgent)data);
        }
        if (data is AData_FinishSummonAgent)
        {
            return new FinishSummonAgentAbility(carrior, (AData_FinishSummonAgent)data);
        }
        if (data is AData_AttackShield)
        {
            return new AttackShieldAbility(carrior, (AData_AttackShield)data);
        }
        if (data is AData_ActAnimation)
        {
            return new ActAnimationAbility(carrior, (AData_ActAnimation)data);
        }
        if (data is AData_Vibration)
        {
            return new VibrationAbility(carrior, (AData_Vibration)data);
        }
        if (data is AData_DisapearControl)
        {
            return new DisapearControlAbility(carrior, (AData_DisapearControl)data);
        }
        if (data is AData_ClearBullets)
        {
            return new ClearBulletAbility(carrior, (AData_ClearBullets)data);
        }
        if (data is AData_DropReward)
        {
            return new DropRewardAbility(carrior, (AData_DropReward)data);
        }
        return null;
    }

    public ECombatEventType ResponseType
    {
        get
        {
            return this._data.Target.ResponseType;
        }
    }

    public bool IncludeWeakTarget
    {
        get
        {
            return this._data.Target.IncludeWeakTarget;
        }
    }

    public float Cooldown
    {
        get
        {
            // Periodicity abilities get a floor of 0.0166666675 s (about 1/60 s). Trigger resets
            // _remainCD to this positive value, so the while loop in Update stops after one
            // firing. A cooldown of 0 without the floor would keep IsCooled true forever.
            return (this.ResponseType != ECombatEventType.Periodicity) ? this._data.Target.Cooldown : Mathf.Max(0.0166666675f, this._data.Target.Cooldown);
        }
    }

    public bool LoopTrigger
    {
        get
        {
            return this._data.Target.LoopTrigger;
        }
    }

    public int CauseSkillCooldown
    {
        get
        {
            return this._data.Target.CauseSkillCooldown;
        }
    }

    public List<AbilityCondition> Conditions { get; private set; }

    public List<AbilitySpecialCostData> SpecialCosts { get; private set; }

    public AbilityCarrier Carrier { get; private set; }

    public BaseAgent Owner
    {
        get
        {
            return (!(this.Carrier != null)) ? null : this.Carrier.Owner;
        }
    }

    public bool IsCooled
    {
        get
        {
            return this._remainCD <= 0f;
        }
    }

    public bool HasSpecialCost
    {
        get
        {
            return this.SpecialCosts.Count > 0;
        }
    }

    /// <summary>
    /// Uses &amp;= so every cost's Check runs even after one has failed; an empty cost list gives
    /// true.
    /// </summary>
    public bool CanAffordAllCosts
    {
        get
        {
            bool flag = true;
            foreach (AbilitySpecialCostData abilitySpecialCostData in this.SpecialCosts)
            {
                flag &= abilitySpecialCostData.Check(this.Owner);
            }
            return flag;
        }
    }

    /// <summary>
    /// Short-circuits: after the first failing condition the remaining Check calls are skipped. No
    /// conditions means true.
    /// </summary>
    public bool AreAllConditionsPassed
    {
        get
        {
            bool flag = true;
            foreach (AbilityCondition abilityCondition in this.Conditions)
            {
                flag = (flag && abilityCondition.Check(this.Owner));
            }
            return flag;
        }
    }

    public bool IsReadyToTrigger
    {
        get
        {
            if (this.Owner == null)
            {
                return false;
            }
            // The Seal state blocks triggering, except for a Buff carrier whose StateType is
            // Story, where the seal flag is cleared.
            bool flag = this.Owner.AbilityMgr.IsInState(EBuffState.Seal);
            if (this.Carrier is Buff)
            {
                Buff buff = this.Carrier as Buff;
                flag &= buff.StateType != EBuffState.Story;
            }
            // A weak owner may fire only when it is dead and the ability responds to Dead. For
            // example, a weak but living owner blocks even a cooled Dead-response ability.
            return this.IsCooled && this.AreAllConditionsPassed && this.CanAffordAllCosts && !flag && (!this.Owner.IsWeak || (this.Owner.IsDead && this.ResponseType == ECombatEventType.Dead));
        }
    }

    public bool IsReadyToCoolDown
    {
        get
        {
            // Same owner rule as IsReadyToTrigger, without the cooldown, condition, cost and seal
            // checks, so a sealed ability still counts its cooldown down.
            return this.Owner && (!this.Owner.IsWeak || (this.Owner.IsDead && this.ResponseType == ECombatEventType.Dead));
        }
    }

    public int StackCount
    {
        get
        {
            // Without a carrier the stack count is 1; subclasses multiply their amounts by this
            // value.
            return (this.Carrier != null) ? this.Carrier.StackCount : 1;
        }
    }

    /// <summary>
    /// While cooling is blocked, _remainCD is held at the full Cooldown. A recovered owner
    /// therefore waits a whole cooldown before firing. Periodicity abilities fire from here with a
    /// null target, and other types count down only.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (this.IsReadyToCoolDown)
        {
            if (this.ResponseType == ECombatEventType.Periodicity)
            {
                this._remainCD -= deltaTime;
                while (this.IsReadyToTrigger)
                {
                    this.Trigger(null);
                    // An ability aimed at the event target has none here and fires nothing, so
                    // the cooldown was not restarted: stop instead of retrying forever.
                    if (this.IsCooled)
                    {
                        break;
                    }
                }
                // If conditions or costs stopped the trigger, the timer restarts anyway. A blocked
                // Periodicity ability then rechecks once per cooldown instead of every frame.
                if (this.IsCooled)
                {
                    this._remainCD = this.Cooldown;
                }
            }
            else
            {
                this._remainCD -= deltaTime;
            }
        }
        else
        {
            this._remainCD = this.Cooldown;
        }
    }

    public virtual void Trigger(BaseAgent target = null)
    {
        if (this.IsReadyToTrigger)
        {
            // A null target passes, which is how Periodicity firing from Update gets through. A
            // weak target passes only with IncludeWeakTarget or for a DispelSuccess response.
            if (target == null || !target.IsWeak || this.IncludeWeakTarget || this.ResponseType == ECombatEventType.DispelSuccess)
            {
                // LoopTrigger repeats pay-then-fire while every cost stays affordable, capped at
                // 100 rounds. If the costs can be paid 3 times, DoTrigger runs 3 times. With no
                // special costs it fires once.
                if (this.LoopTrigger && this.HasSpecialCost)
                {
                    int num = 0;
                    while (this.CanAffordAllCosts && num < 100)
                    {
                        this.PayAllCosts();
                        this.DoTrigger(target);
                        num++;
                    }
                }
                else
                {
                    this.PayAllCosts();
                    this.DoTrigger(target);
                }
                // The cooldown restarts only after a firing; a call that is rejected leaves
                // _remainCD unchanged.
                this._remainCD = this.Cooldown;
                // A value of -1 means no skill cooldown is forced.
                if (this.CauseSkillCooldown != -1)
                {
                    Owner.AbilityMgr.ForceSkillStartCooldown(this.CauseSkillCooldown);
                }
            }
        }
    }

    public void ForceCooldown()
    {
        // Makes IsCooled true at once, but if the owner cannot cool down, the next Update resets
        // the timer to the full Cooldown.
        this._remainCD = 0f;
    }

    private void BuildUpConditions(List<AbilityConditionData> acDatas)
    {
        foreach (AbilityConditionData acData in acDatas)
        {
            AbilityCondition abilityCondition = AbilityCondition.Factory(acData);
            // Condition data for which AbilityCondition.Factory returns null is skipped, so it
            // never blocks triggering.
            if (!(abilityCondition == null))
            {
                this.Conditions.Add(abilityCondition);
            }
        }
    }

    protected void PayAllCosts()
    {
        // Pays every cost in turn against the owner, with no affordability check of its own, so
        // callers check CanAffordAllCosts first.
        foreach (AbilitySpecialCostData abilitySpecialCostData in this.SpecialCosts)
        {
            abilitySpecialCostData.DoCost(this.Owner);
        }
    }

    protected abstract void DoTrigger(BaseAgent target = null);

    /// <summary>
    /// Starts at 0, so a new ability is cooled as long as the owner can cool down at its first
    /// Update.
    /// </summary>
    protected float _remainCD;

    protected XWeakRef<AbilityData> _data;
}
