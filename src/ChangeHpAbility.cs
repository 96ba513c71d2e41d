/*
 * Changes the HP of the agent chosen by Ability_Targeted in one of three modes: by amount, by
 * percent or set to a percent. Each mode uses the configured Amount scaled by the stack count.
 * When the protagonist's HP goes up, the protagonist HUD flashes the gain.
 */
using UnityEngine;

public class ChangeHpAbility : Ability_Targeted
{
    public ChangeHpAbility(AbilityCarrier carrior, AData_ChangeHp data) : base(carrior, data)
    {
    }

    public AData_ChangeHp SrcData
    {
        get
        {
            return (AData_ChangeHp)this._data.Target;
        }
    }

    public float Amount
    {
        get
        {
            return this.SrcData.Amount;
        }
    }

    public EPropChangeMode ChangeMode
    {
        get
        {
            return this.SrcData.ChangeMode;
        }
    }

    public bool ByPassFactor
    {
        get
        {
            return this.SrcData.ByPassFactor;
        }
    }

    public bool ShowFloatingNumber
    {
        get
        {
            return this.SrcData.ShowFloatingNumber;
        }
    }

    protected override void DoTrigger(BaseAgent target = null)
    {
        if (target)
        {
            // HP is read before the change so that the gain can be measured afterwards.
            float propValue = target.Properties.Hp.PropValue;
            // Every mode passes Amount times StackCount, so Amount 30 with a stack of 2 passes 60,
            // even for SetToPercent. A mode not listed changes nothing.
            switch (this.ChangeMode)
            {
                case EPropChangeMode.ByAmount:
                    target.ChangeHp(this.Amount * (float)this.StackCount, this.ByPassFactor, this.ShowFloatingNumber);
                    break;
                case EPropChangeMode.ByPercent:
                    target.ChangeHpByPercent(this.Amount * (float)this.StackCount, this.ByPassFactor, this.ShowFloatingNumber);
                    break;
                case EPropChangeMode.SetToPercent:
                    target.SetHpPercent(this.Amount * (float)this.StackCount, this.ByPassFactor, this.ShowFloatingNumber);
                    break;
            }
            // Only a rise triggers the flash. It needs the HUD to be found and the target to be a
            // ProtagnistAgent; HP going from 40 to 65 flashes 25.
            if (target.Properties.Hp.PropValue > propValue)
            {
                ProtagnistHUDCtrl ui = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
                if (ui && target is ProtagnistAgent)
                {
                    ui.RecoverFlash(ECharPropType.HP, target.Properties.Hp.PropValue - propValue);
                }
            }
        }
    }
}
