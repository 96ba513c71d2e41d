/// <summary>
/// The character property a PropAdjust changes; the values key CharProperties' adjustable props.
/// </summary>
public enum EAdjustPropType
{
    StrengthAdd,
    ToughnessAdd,
    AttackFactor,
    TakeDamageFactor,
    LifeStealRate,
    SoulRewardFactor,
    MoveSpeedFactor,
    FatalAttackFactor,
    DodgeAttackFactor,
    BlockAttackFactor,
    AirAttackFactor,
    FallAttackFactor,
    TakeHealFactor,
    PotionFactor,
    SlaughtAttackFactor,
    HpCapFactor,
    HpCapAdd,
    HpRecoveryAdd,
    EpCapFactor,
    EpCapAdd,
    EpRecoveryAdd
}
