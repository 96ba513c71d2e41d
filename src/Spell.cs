/*
 * Attack shapes, attack types and cast directions for spells.
 */
using UnityEngine;




public enum EAttackShape
{
    FaceSide,
    TwoSide,
    Round,
}

public enum EAttackType
{
    NormalAtk = 0,
    FatalAtk = 1,
    DodgeAtk = 2,
    BlockAtk = 3,
    SpellAtk = 4,
    SlaughterAtk = 5,
    AirAttack = 6,
    FallAttack = 7,
    SpellAtk1 = 8,
    SpellAtk2 = 9,
    SpellAtk3 = 10,
    SpellAtk4 = 11,
    SpellAtk5 = 12,
    /// <summary>
    /// Numbering jumps from SpellAtk5 = 12 to 16, so 13 to 15 name no attack type.
    /// </summary>
    NiceDodgeAtk = 16,
    Mark = 17,
}

public enum ECastDirection
{
    SameAsCaster,
    SameAsTarget,
    FromCasterToTarget,
}
