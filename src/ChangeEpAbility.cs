/*
 * Targeted ability that changes the target's EP by a flat amount or a percent, or sets it to a
 * percent. When the EP rises on the protagonist, the HUD flashes the gain.
 */
using UnityEngine;

public class ChangeEpAbility : Ability_Targeted
{
	public ChangeEpAbility(AbilityCarrier carrior, AbilityData_Targeted data) : base(carrior, data)
	{
	}

	public AData_ChangeEp SrcData { get { return (AData_ChangeEp)_data.Target; } }

	public float Amount { get { return SrcData.Amount; } }

	public EPropChangeMode ChangeMode { get { return SrcData.ChangeMode; } }

    protected override void DoTrigger(BaseAgent target = null)
    {
        if(target)
        {
            // Snapshot of EP before the change, used to detect a gain afterwards.
            float oldValue = 0;
            CapacityProp epProp = target.Properties.GetCapacityProp(ECharPropType.EP);
            if (epProp != null)
            {
                oldValue = epProp.PropValue;
            }
						
            // ChangeMode decides whether Amount is a flat delta, a relative percent or a target
            // percent; any other mode changes nothing.
            switch (ChangeMode)
            {
                case EPropChangeMode.ByAmount:
                    target.ChangeEp(Amount);
                    break;
                case EPropChangeMode.ByPercent:
                    target.ChangeEpByPercent(Amount);
                    break;
                case EPropChangeMode.SetToPercent:
                    target.SetEpPercent(Amount);
                    break;
                default:
                    break;
            }

            // Only a rise flashes, and only for the protagonist; for example, EP raised from 40 to
            // 55 flashes 15.
            if (epProp != null && epProp.PropValue > oldValue)
            {
                ProtagnistHUDCtrl pHUD = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
                if(pHUD && target is ProtagnistAgent)
                {
                    pHUD.RecoverFlash(ECharPropType.EP, epProp.PropValue - oldValue);
                }
            }
            
        }
	}
}
