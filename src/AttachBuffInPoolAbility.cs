/// <summary>
/// The constructor loads every pool entry from the data into a weighted pool, using each entry's
/// Weight. Each firing draws one entry at random and adds that entry's buff to the chosen agent. An
/// empty pool or null target does nothing, and the pool is never rebuilt from _data.
/// </summary>
public class AttachBuffInPoolAbility : Ability_Targeted
{
    public AttachBuffInPoolAbility(AbilityCarrier carrior, AData_AttachBuffInPool data) : base(carrior, data)
    {
        foreach (BuffPoolItemData data2 in data.BuffPool)
        {
            this.BuffPool.AddWeight(data2, data2.Weight);
        }
    }

    public AData_AttachBuffInPool SrcData
    {
        get
        {
            return (AData_AttachBuffInPool)this._data.Target;
        }
    }

    protected override void DoTrigger(BaseAgent target = null)
    {
        if (target && this.BuffPool.Count > 0)
        {
            BuffPoolItemData randomElement = this.BuffPool.GetRandomElement();
            target.AbilityMgr.AddPreBuff(randomElement.BuffId, randomElement.Duration, randomElement.BuffCount, false);
        }
    }

    public WeightPool<BuffPoolItemData> BuffPool = new WeightPool<BuffPoolItemData>();
}
