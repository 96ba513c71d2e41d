/*
 * Targeted ability that consumes a fixed amount of the target's shield.
 */
using UnityEngine;

public class AttackShieldAbility : Ability_Targeted
{
	public AttackShieldAbility(AbilityCarrier carrier, AbilityData_Targeted data) : base(carrier, data)
	{
	}

	public AData_AttackShield SrcData { get { return (AData_AttackShield)_data.Target; } }

	public int Amount { get { return SrcData.Amount; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
		// Runs only when a target is given and its shield is valid.
		if(target && target.IsShieldValid)
		{
            target.Properties.Shield.Consume(Amount);
		}
	}
}
