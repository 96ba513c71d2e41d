/// <summary>
/// Derives from Ability rather than Ability_Targeted, so it dispels the event target passed to
/// Trigger, never the owner. The null target that Periodicity firing passes does nothing.
/// </summary>
public class DispelAbility : Ability
{
    public DispelAbility(AbilityCarrier carrior, AData_Dispel data) : base(carrior, data)
    {
    }

    public AData_Dispel SrcData
    {
        get
        {
            return (AData_Dispel)this._data.Target;
        }
    }

    protected override void DoTrigger(BaseAgent target = null)
    {
        if (target)
        {
            target.BeDispel(this.Owner, false, null);
        }
    }
}
