/// <summary>
/// 角色参与战斗
/// </summary>
public class JoinBattleInfo : JsonDataItem
{
    /// <summary>
    /// Names the NPC that joins the battle.
    /// </summary>
    public string NPCName = string.Empty;
    /// <summary>
    /// 敌人Config Id
    /// </summary>
    public int MonsterConfigId = 0;
}
