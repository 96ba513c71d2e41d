/// <summary>
/// Adds target selection to Ability: Trigger stores the event target in OpponentAgent while the
/// effect runs and resets it to null afterwards, so subclasses can read the opponent only inside
/// DoTrigger. EffectOnTarget picks the event target, otherwise the owner, as the agent DoTrigger
/// acts on. Nothing fires when that agent is null, or weak without IncludeWeakTarget, and no
/// DispelSuccess exception applies. Costs, the 100-round loop cap, cooldown restart and skill
/// cooldown follow Ability.
/// </summary>
public abstract class Ability_Targeted : Ability
{
    public Ability_Targeted(AbilityCarrier carrior, AbilityData_Targeted data) : base(carrior, data)
    {
        this.OpponentAgent = new XWeakRef<BaseAgent>(null);
    }

    public bool EffectOnTarget
    {
        get
        {
            return ((AbilityData_Targeted)this._data.Target).EffectOnTarget;
        }
    }

    public XWeakRef<BaseAgent> OpponentAgent { get; private set; }

    public override void Trigger(BaseAgent target = null)
    {
        if (this.IsReadyToTrigger)
        {
            this.OpponentAgent.SetNewTarget(target);
            BaseAgent baseAgent = this.EffectOnTarget ? target : this.Owner;
            if (baseAgent != null)
            {
                if (!baseAgent.IsWeak || this.IncludeWeakTarget)
                {
                    if (this.LoopTrigger && this.HasSpecialCost)
                    {
                        int num = 0;
                        while (this.CanAffordAllCosts && num < 100)
                        {
                            this.PayAllCosts();
                            this.DoTrigger(baseAgent);
                            num++;
                        }
                    }
                    else
                    {
                        this.PayAllCosts();
                        this.DoTrigger(baseAgent);
                    }
                    this._remainCD = this.Cooldown;
                    if (this.CauseSkillCooldown != -1)
                    {
                        Owner.AbilityMgr.ForceSkillStartCooldown(this.CauseSkillCooldown);
                    }
                }
            }
            this.OpponentAgent.SetNewTarget(null);
        }
    }
}
