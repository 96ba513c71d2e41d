/*
 * Ability that asks the battle manager to clear bullets within a radius of the owner's center. It
 * passes the owner's side code and the ClearEnemyBullets flag along.
 */
using UnityEngine;

public class ClearBulletAbility : Ability
{
	public ClearBulletAbility(AbilityCarrier carrier, AbilityData data) : base(carrier, data)
	{
	}

    public AData_ClearBullets SrcData { get { return (AData_ClearBullets)_data.Target; } }

    public float Radius { get { return SrcData.Radius; } }

    public bool ClearEnemyBullets { get { return SrcData.ClearEnemyBullets; } }

	protected override void DoTrigger(BaseAgent target = null)
    {
        if (Owner)
        {
            Singleton<BattleManager2D>.Instance.ClearBulletsInZoneByAbility(Owner.SideCode, Owner.CenterPos, Radius, ClearEnemyBullets);
        }
	}
}
