/*
 * Ability that starts or resets the dissolve effect on the target agent, depending on IsDisapear.
 */
using UnityEngine;

public class DisapearControlAbility : Ability
{
	public DisapearControlAbility(AbilityCarrier carrier, AbilityData data) : base(carrier, data)
	{
	}

    public AData_DisapearControl SrcData { get { return (AData_DisapearControl)_data.Target; } }

    public bool IsDisapear { get { return SrcData.IsDisapear; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
		if(IsDisapear)
		{
			target.StartDissolve();
		}
		else
		{
			target.ResetDissolve();
		}
	}
}
