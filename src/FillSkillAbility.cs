/// <summary>
/// Derives from Ability and ignores the target. With CarrierOnly it cools only its carrying skill
/// by FillAmount; SkillCarrier is set only when the carrier is a Skill, so for other carriers it
/// stays null and nothing happens. Without CarrierOnly it fills all of the owner's skills when an
/// owner exists. The stack count is not applied.
/// </summary>
public class FillSkillAbility : Ability
{
    public FillSkillAbility(AbilityCarrier carrior, AData_FillSkill data) : base(carrior, data)
    {
        if (carrior is Skill)
        {
            this.SkillCarrier = (Skill)carrior;
        }
    }

    public AData_FillSkill SrcData
    {
        get
        {
            return (AData_FillSkill)this._data.Target;
        }
    }

    public float FillAmount
    {
        get
        {
            return this.SrcData.FillAmount;
        }
    }

    public bool CarrierOnly
    {
        get
        {
            return this.SrcData.CarrierOnly;
        }
    }

    protected override void DoTrigger(BaseAgent target = null)
    {
        if (this.CarrierOnly)
        {
            if (this.SkillCarrier != null)
            {
                this.SkillCarrier.Cool(this.FillAmount);
            }
        }
        else if (Owner)
        {
            Owner.AbilityMgr.FillAllSkills(this.FillAmount);
        }
    }

    public Skill SkillCarrier;
}
