/*
 * Carries the parameters for spawning a bullet: position and offset, direction, shooter and side,
 * attack values, penetration, an optional explosion, and an ability carrier with its trigger. The
 * constructor copies each argument into its field and wraps the shooter and carrier in weak
 * references. Only position, offset, direction, shooter and side have no defaults.
 */
using UnityEngine;

public class OrderInfo_Bullet : OrderInfo {
	/// <summary>
	/// This initial value matches the constructor's atkType default, so the field reads SpellAtk
	/// unless a caller passes another type.
	/// </summary>
	public EAttackType AttackType = EAttackType.SpellAtk;
	public Vector3 SpawnPos;
	public Vector3 Offset;
	public Vector3 ShootDirection;
	public XWeakRef<BaseAgent> Shooter;
	public ESideCode SideCode;
	public bool AutoAim;
	public float Attack;
	public float Strength;
	public bool SpecifyDistance;
	public float HitMoveDistance;
	public int PenetrateLevel = 0;
	public bool AttackDispel;
	public float ExplodeRadius;
	public float ExplodeAttack;
	public float ExplodeStrength;
	public bool ExplodeDispel;
	public XWeakRef<AbilityCarrier> Carrior;
	public EBulletCarriorTrigger BCT;
	public OrderInfo_Bullet(Vector3 spawnPos, Vector3 offset, Vector3 shootDirection, BaseAgent shooter, ESideCode sideCode, bool autoAim = false, EAttackType atkType = EAttackType.SpellAtk, float atk = 0f, float str = 0f, bool specifyDistance =false, float hitMoveDistance = 0f, int peneLv = 0, bool atkDispel = false, float explodeRadius = 0f, float explodeAtk = 0f, float explodeStr = 0f, bool explodeDispel = false, AbilityCarrier carrior =null, EBulletCarriorTrigger bulletCarriorTrigger = EBulletCarriorTrigger.None) {
		SpawnPos              = spawnPos;
		Offset                = offset;
		ShootDirection        = shootDirection;
		// A new XWeakRef is built for every bullet, so Shooter itself is never null after
		// construction.
		Shooter               = new XWeakRef<BaseAgent>(shooter);
		SideCode              = sideCode;
		AutoAim               = autoAim;
		AttackType            = atkType;
		Attack                = atk;
		Strength              = str;
		SpecifyDistance       = specifyDistance;
		HitMoveDistance       = hitMoveDistance;
		PenetrateLevel        = peneLv;
		AttackDispel          = atkDispel;
		ExplodeRadius         = explodeRadius;
		ExplodeAttack         = explodeAtk;
		ExplodeStrength       = explodeStr;
		ExplodeDispel         = explodeDispel;
		// Carrior is wrapped even when carrior is null, which is the default, so the field is
		// always set, possibly around a null target.
		Carrior               = new XWeakRef<AbilityCarrier>(carrior);
		BCT                   = bulletCarriorTrigger;
	}
}
