/*
 * Names the combat events, each member one above the one before it, from Periodicity = 0 up to
 * ActStagger = 47.
 */
using UnityEngine;
public enum ECombatEventType
{
    Periodicity,
    Attack,
    FatalAttack,
    Dispel,
    DispelSuccess,
    Dead,

    DodgeSuccess,
    BlockSuccess,


    AttackHit,
    FatalAttackHit,
    BeAttacked,

    CarrierTrigger,
    CarrierEvent,
    CarrierHit,

    NiceDodgeAttack,
    NiceDodgeAttackHit,

    BlockAttack,
    BlockAttackHit,

    SpellHit,
    PhysicsHit,

    SlaughterAttack,
    SlaughterAttackHit,

    AirAttack,
    AirAttackHit,

    FallAttack,
    FallAttackHit,

    UsePotion,

    //玩家施法
    PlayerCast,

    NormalDodge,

    SpellHit1,
    SpellHit2,
    SpellHit3,
    SpellHit4,
    SpellHit5,
    AnySpellHit,
    Defenced,

    OnBuffDisapear,
    NormalDodgeAttack,
    NormalDodgeAttackHit,

    AfterTeleportAbility,

    OnBuffAttached,

    OnShieldBreak,
    OnShieldFinishRebuild,

    MarkHit,
    HitByMark,

    BlockSpellSuccess,

    ActHit,
    ActStagger,

    /// <summary>
    /// Pinned to 100 so it stays clear of the counted range; the zero default is Periodicity, not
    /// None.
    /// </summary>
    None = 100
}
