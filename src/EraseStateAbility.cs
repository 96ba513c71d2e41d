/// <summary>
/// Removes one buff state type from the agent chosen by Ability_Targeted through
/// AbilityMgr.EraseState. The state is read from the data on each firing, and a null target does
/// nothing.
/// </summary>
public class EraseStateAbility : Ability_Targeted
{
    public EraseStateAbility(AbilityCarrier carrior, AData_EraseState data) : base(carrior, data)
    {
    }

    public AData_EraseState SrcData
    {
        get
        {
            return (AData_EraseState)this._data.Target;
        }
    }

    public EBuffState EraseState
    {
        get
        {
            return this.SrcData.EraseState;
        }
    }

    protected override void DoTrigger(BaseAgent target = null)
    {
        if (target)
        {
            target.AbilityMgr.EraseState(this.EraseState);
        }
    }
}
