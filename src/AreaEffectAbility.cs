/*
 * Area ability that finds every enemy or ally within a radius of the owner's feet and passes each
 * one back into its own carrier as a combat event. That way the carrier's abilities keyed to that
 * event run once per target.
 */
using UnityEngine;

public class AreaEffectAbility : Ability
{
	public AreaEffectAbility(AbilityCarrier carrior, AbilityData data) : base(carrior, data)
	{
	}

	public AData_AreaEffect SrcData { get { return (AData_AreaEffect)_data.Target; } }

	public float Radius { get { return SrcData.Radius; } }

	public bool IsEffectedOnEnemy { get { return SrcData.IsEffectOnEnemy; } }

    public bool AsCarriorEvent { get { return SrcData.AsCarriorEvent; } }

    public bool IgnoreInvisibleTarget { get { return SrcData.IgnoreInvisibleTarget; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
		// A zero or negative radius disables the effect.
		if(Owner && !Owner.IsDead && Radius > 0 && Carrier != null)
		{
            var targets = IsEffectedOnEnemy ? Singleton<BattleManager2D>.Instance.GetAllEnemiesAt(Owner.FeetPos, Radius, Owner.SideCode, true, IgnoreInvisibleTarget)
                                   : Singleton<BattleManager2D>.Instance.GetAllAlliesAt(Owner.FeetPos, Radius, Owner.SideCode, true, IgnoreInvisibleTarget);
            foreach (var tar in targets)
            {
                // AsCarriorEvent selects CarrierEvent over CarrierHit, which chooses the group of
                // the carrier's abilities that responds.
                Carrier.OnCombatEvent(AsCarriorEvent ? ECombatEventType.CarrierEvent : ECombatEventType.CarrierHit, tar);
            }
            
		}
	}
}
