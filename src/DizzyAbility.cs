/// <summary>
/// Adds DizzyDuration seconds of dizzy time to the agent chosen by Ability_Targeted, unless it is
/// null or invincible. The stack count is not applied, and the value comes from the data's
/// DizzryDuration field.
/// </summary>
public class DizzyAbility : Ability_Targeted
{
    public DizzyAbility(AbilityCarrier carrior, AData_Dizzy data) : base(carrior, data)
    {
    }

    public AData_Dizzy SrcData
    {
        get
        {
            return (AData_Dizzy)this._data.Target;
        }
    }

    public float DizzyDuration
    {
        get
        {
            return this.SrcData.DizzryDuration;
        }
    }

    protected override void DoTrigger(BaseAgent target = null)
    {
        if (target && !target.IsInvicible)
        {
            target.AddDizzyTime(this.DizzyDuration);
        }
    }
}
