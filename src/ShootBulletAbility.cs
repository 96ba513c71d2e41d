/*
 * Fires a bullet from this ability's owner. When triggered, it jitters the configured spawn offset
 * and shooting angle, mirrors the direction to the owner's facing, and scales attack and strength
 * by the owner's properties. It then passes the result to the battle manager to spawn the named
 * bullet. Every tuning value is read through from the ability data's target, cast to the
 * shoot-bullet data type.
 */
using UnityEngine;

public class ShootBulletAbility : Ability
{
    public ShootBulletAbility(AbilityCarrier carrior, AbilityData data)
        : base(carrior, data) { }

    /// <summary>
    /// The cast fails if the data target is another type, and each property below repeats it on
    /// every access.
    /// </summary>
    public AData_ShootBullet SrcData => (AData_ShootBullet)_data.Target;

    public string BulletName => SrcData.BulletName;
    public Vector2 Offset => SrcData.Offset;
    public Vector3 OffsetRandom => SrcData.OffsetRandom;
    public float ShootAngle => SrcData.ShootAngle;
    public float AngleSpread => SrcData.AngleSpread;
    public bool AutoAim => SrcData.AutoAim;
    public EAttackType AttackType => SrcData.AttackType;
    public float BaseAttack => SrcData.BaseAttack;
    public float AttackFactor => SrcData.AttackFactor;
    public float BaseStrength => SrcData.BaseStrength;
    public float StrengthFactor => SrcData.StrengthFactor;
    public bool SpecifyDistance => SrcData.SpecifyDistance;
    public float HitMoveDistance => SrcData.HitMoveDistance;
    public int PenetrateLevel => SrcData.PenetrateLevel;
    public bool AttackDispel => SrcData.AttackDispel;
    public float ExplodeRadius => SrcData.ExplodeRadius;
    public float BaseExplodeAttack => SrcData.BaseExplodeAttack;
    public float ExplodeAttackFactor => SrcData.ExplodeAttackFactor;
    public float BaseExplodeStrength => SrcData.BaseExplodeStrength;
    public float ExplodeStrengthFactor => SrcData.ExplodeStrengthFactor;
    public bool ExplodeDispel => SrcData.ExplodeDispel;
    public EBulletCarriorTrigger CarriorTrigger => SrcData.CarriorTrigger;

    protected override void DoTrigger(BaseAgent target = null)
    {
        // Nothing is fired without a living owner.
        if (Owner && !Owner.IsDead)
        {
            // Each axis gets a jitter centred on zero spanning the full OffsetRandom width, so an
            // x width of 0.4 gives -0.2 to 0.2.
            Vector3 offset_pos = (Vector3)Offset + new Vector3(
                Random.Range(-OffsetRandom.x * 0.5f, OffsetRandom.x * 0.5f),
                Random.Range(-OffsetRandom.y * 0.5f, OffsetRandom.y * 0.5f),
                Random.Range(-OffsetRandom.z * 0.5f, OffsetRandom.z * 0.5f));
            // With ShootAngle 30 and AngleSpread 10, the angle falls between 25 and 35 degrees.
            float radians = ShootAngle * Mathf.Deg2Rad + Random.Range(-AngleSpread * 0.5f, +AngleSpread * 0.5f) * Mathf.Deg2Rad;
            // Facing left negates only the horizontal part, so 0 degrees points behind the owner.
            Vector2 dir = new Vector2(Mathf.Cos(radians) * (Owner.IsFacingRight ? 1 : -1), Mathf.Sin(radians));
            Vector3 pos = (Vector3)Owner.FeetPos + XMath.MultiplyVec3(offset_pos, Owner.transform.localScale);
            // With base 5, owner attack 20 and factor 0.5, attack is 15; the explosion values
            // follow the same rule.
            float attack = BaseAttack + Owner.Properties.Attack * AttackFactor;
            float strength = BaseStrength + Owner.Properties.Strength * StrengthFactor;
            float attack1 = BaseExplodeAttack + Owner.Properties.Attack * ExplodeAttackFactor;
            float strength1 = BaseExplodeStrength + Owner.Properties.Strength * ExplodeStrengthFactor;
            OrderInfo_Bullet info = new OrderInfo_Bullet(pos, offset_pos, dir, Owner, Owner.SideCode,
                AutoAim, AttackType, attack, strength, SpecifyDistance, HitMoveDistance,
                PenetrateLevel, AttackDispel,
                ExplodeRadius, attack1, strength1, ExplodeDispel,
                Carrier, CarriorTrigger);
            BattleManager2D.Instance.SpawnBullet(BulletName, info);
        }
    }
}
