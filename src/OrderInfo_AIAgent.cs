/*
 * Carries the spawn settings for one AI agent: its effects, summon lifetime, facing direction and
 * hate priority. The constructor copies each argument into the field of the same name.
 */
using UnityEngine;

public class OrderInfo_AIAgent : OrderInfo
{
    public OrderInfo_AIAgent(int spawnFxId
        , bool isSummoned, int summonId, bool hasLifeLimit, float summonLifeLimit, int fxOnDisapear, Vector3 offsetOfDisapearFx
        , bool facingRight, EAIHatePriority hatePriority
        , float? inheritHP)
    {
        SpawnFxId = spawnFxId;
        IsSummoned = isSummoned;
        SummonId = summonId;
        HasLifeLimit = hasLifeLimit;
        SummonLifeLimit = summonLifeLimit;
        FxOnDisapear = fxOnDisapear;
        OffsetOfDisapearFx = offsetOfDisapearFx;
        FacingRight = facingRight;
        AIHatePriority = hatePriority;
        InheritHP = inheritHP;
    }

    public int SpawnFxId;
    public bool IsSummoned;   // 用这个来判断召唤信息是否生效
    public int SummonId;
    public bool HasLifeLimit;
    public float SummonLifeLimit;
    public int FxOnDisapear;
    public Vector3 OffsetOfDisapearFx;
    public bool FacingRight;
    public EAIHatePriority AIHatePriority;
    /// <summary>
    /// Nullable, so null means no HP value is passed on; the class itself does not use it.
    /// </summary>
    public float? InheritHP;
}
