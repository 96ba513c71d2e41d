/// <summary>
/// Adds a pre-buff to the agent chosen by Ability_Targeted, using the configured buff id, duration
/// and count, through the target's AbilityMgr.AddPreBuff. A null target does nothing, and the stack
/// count is not applied.
/// </summary>
public class AttachBuffAbility : Ability_Targeted
{
    public AttachBuffAbility(AbilityCarrier carrior, AData_AttachBuff data) : base(carrior, data)
    {
    }

    public AData_AttachBuff SrcData
    {
        get
        {
            return (AData_AttachBuff)this._data.Target;
        }
    }

    public int BuffId
    {
        get
        {
            return this.SrcData.BuffId;
        }
    }

    public float Duration
    {
        get
        {
            return this.SrcData.Duration;
        }
    }

    public int BuffCount
    {
        get
        {
            return this.SrcData.BuffCount;
        }
    }

    protected override void DoTrigger(BaseAgent target = null)
    {
        if (target)
        {
            target.AbilityMgr.AddPreBuff(this.BuffId, this.Duration, this.BuffCount, false);
        }
    }
}
