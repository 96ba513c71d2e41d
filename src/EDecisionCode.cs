/// <summary>
/// Decision outcomes numbered from None = 0 in declaration order. Attack, skill, block and dispel
/// are each followed by Up and Down variants.
/// </summary>
public enum EDecisionCode
{
    None,
    Dodge,
    //防御
    Defence,
    //冲刺追击近身
    MoveToTarget,
    //远距离
    MoveAwayFromTarget,
    //1.跳近
    JumpToTarget,
    //2.跳远
    JumpAwayFromTarget,
    Attack,
    UpAttack,
    DownAttack,
    Skill,
    UpSkill,
    DownSkill,
    //闪避-所有距离
    FlyAwayFromTarget,
    //远距离-突进
    MoveToTargetHori,
    //远距离
    MoveAwayFromTargetHori,
    FlyUp,
    FlyDown,
    Block,
    UpBlock,
    DownBlock,
    Dispel,
    UpDispel,
    DownDispel,
    MoveLeft,
    MoveRight
}
