/*
 * Serializable ability configuration records, plus the one piece of logic here: checking and
 * paying an ability's special costs. AbilitySpecialCostData draws on one of three resources: the
 * current save's equipped-artifact mana, the owner's buff stacks, or a story item count. Check
 * only reads the resource, and DoCost deducts it. AbilityData holds what every ability shares:
 * conditions, special costs, the combat event it responds to, and cooldown settings. Each AData_
 * subclass adds the parameters for one kind of effect, and those deriving from
 * AbilityData_Targeted also carry the EffectOnTarget flag.
 */
using System.Collections.Generic;
using UnityEngine;

// counsume restriction for using ability
[System.Serializable]
public class AbilitySpecialCostData: JsonDataItem
{
    /// <summary>
    /// Selects which resource Check and DoCost use; any value not listed in the switches passes
    /// Check and costs nothing.
    /// </summary>
    public EAbilityCostType CostType;
    /// <summary>
    /// Buff id for Buff costs and story item id for Item costs; Mana costs ignore it.
    /// </summary>
    public int Id;
    public bool CostManaByPercent;
	/// <summary>
	/// Threshold for Check and payment for DoCost; Buff and Item payments truncate it to int, so
	/// 2.7 is checked as 2.7 but only 2 is paid.
	/// </summary>
	public float Amount;

    public AbilitySpecialCostData() : base() { }

    /// <summary>
    /// Read-only affordability test: compares the selected resource against Amount and changes
    /// nothing.
    /// </summary>
    public bool Check(BaseAgent owner)
    {
        switch (CostType)
        {
            case EAbilityCostType.Mana:
                // Mana is read from the equipped artifact of the current save, not from the owner,
                // so the owner is ignored here. In percent mode the remaining fraction is compared.
                return (CostManaByPercent ? Singleton<SaveDataManager>.Instance.CurrProtagData.GetEquipedArtifactManaPercent() : Singleton<SaveDataManager>.Instance.CurrProtagData.GetEquipedArtifactMana()) >= Amount;
            case EAbilityCostType.Buff:
                // A missing owner fails a buff cost, but an owner without an AbilityManager passes
                // it.
                if (owner)    
                {
                    // Example: Amount 3 with two stacks of buff Id gives 2 >= 3, so false.
                    return owner.AbilityMgr != null ? owner.AbilityMgr.GetBuffStackCount(Id) >= Amount : true;
                }
                else
                {
                    return false;
                }
            case EAbilityCostType.Item:
                // Compares the story item count held in the save data, not anything on the owner.
                return Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(Id) >= Amount;
            default:
                return true;
        }
    }

    /// <summary>
    /// Deducts the cost with no affordability test of its own, so Check is the only guard against
    /// paying what is not there.
    /// </summary>
    public void DoCost(BaseAgent owner)
    {
        switch (CostType)
        {
            case EAbilityCostType.Mana:
                 if (CostManaByPercent)
                 {
                     // In percent mode Amount is a fraction of the artifact's mana capacity, for
                     // example 0.25 takes off a quarter.
                     Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeEquipedArtifactManaByPercent(-Amount);
                 }
                 else
                 {
                    // The cast truncates toward zero, so Amount 2.7 takes off 2 mana.
                    Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeEquipedArtifactMana((int)-Amount);
                 }
                break;
            case EAbilityCostType.Buff:
                // Takes Amount stacks off buff Id; AbilityManager.RemoveBuff retires the buff once
                // its stack count reaches zero.
                if (owner.AbilityMgr != null)
                {
                    owner.AbilityMgr.RemoveBuff(Id, (int)Amount);
                }
                break;
            case EAbilityCostType.Item:
                // Passes a negative change, so Amount 2 lowers item Id's count by 2.
                Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(Id, -(int)Amount);
                break;
            default:
                break;
        }
    }
}

[System.Serializable]
public abstract class AbilityData: JsonDataItem
{
    [SerializeField]
    public List<AbilityConditionData> ConditionDatas = new List<AbilityConditionData>();
    /// <summary>
    /// Each entry is checked and paid on its own through AbilitySpecialCostData.Check and DoCost.
    /// </summary>
    public List<AbilitySpecialCostData> SpecialCostDatas = new List<AbilitySpecialCostData>();
    public bool IsCollapsedInEditor = false;
    public string DescriptionInEditor = string.Empty;
	public ECombatEventType ResponseType;
	public bool IncludeWeakTarget;
	public float Cooldown;
    public int CauseSkillCooldown = -1;
	public bool LoopTrigger;

    protected AbilityData() : base() { }
}

[System.Serializable]
public abstract class AbilityData_Targeted: AbilityData
{
    public bool EffectOnTarget;
    protected AbilityData_Targeted() : base() { }
}

[System.Serializable]
public class AData_CauseDamage : AbilityData_Targeted
{
    public int BaseDamage;
    public float DamageFactor = 1.0f;
    public int HitFx = -1;
    public Vector2 FxOffset = default(Vector2);
    public CauseDamageAbility.EAttackSource AttackSource;
    public int AttackStrength;
    public bool FollowTarget;
    public bool WithDispel;
    /// <summary>
    /// MoveDistance only matters when SpecifyMoveDistance is set.
    /// </summary>
    public bool SpecifyMoveDistance;
    public float MoveDistance;
    public AData_CauseDamage() :base()
    {
    }
}


[System.Serializable]
public class AData_ChangeHp : AbilityData_Targeted
{
    /// <summary>
    /// How Amount is applied depends on ChangeMode.
    /// </summary>
    public float Amount;
    public EPropChangeMode ChangeMode;
    public bool ByPassFactor;
    public bool ShowFloatingNumber = true;

    public AData_ChangeHp() :base()
    {
    }
}

[System.Serializable]
public class AData_FillSkill : AbilityData
{
    public float FillAmount = 1.0f;
    public bool CarrierOnly = true;

    public AData_FillSkill() : base()
    {
    }
}

[System.Serializable]
public class AData_AttachBuff : AbilityData_Targeted
{
    public int BuffId;
    public float Duration;
    public int BuffCount = 1;
    public AData_AttachBuff() : base()
    { }
}

[System.Serializable]
public class BuffPoolItemData : JsonDataItem
{
    public int BuffId;
    public float Duration = 1f;
    public int BuffCount = 1;
    public float Weight = 0.001f;
    public BuffPoolItemData() : base() { }
}

[System.Serializable]
public class AData_AttachBuffInPool : AbilityData_Targeted
{
    /// <summary>
    /// Starts empty; entries are BuffPoolItemData records with their own weights.
    /// </summary>
    public List<BuffPoolItemData> BuffPool = new List<BuffPoolItemData>();
    public AData_AttachBuffInPool() : base() { }
}

[System.Serializable]
public class AData_SummonObject : AbilityData
{
    public string PrefabPath = string.Empty;
    public Vector2 Offset;
    public Vector2 OffsetRandom;
    public float Duration;
    public bool InheritFaceDiretion = true;

    public AData_SummonObject() : base()
    { }
}

[System.Serializable]
public class AData_Dispel : AbilityData
{
    public AData_Dispel() : base() { }
}

[System.Serializable]
public class AData_EraseState : AbilityData_Targeted
{
    public EBuffState EraseState;

    public AData_EraseState() : base() { }
}


[System.Serializable]
public class AData_Dizzy : AbilityData_Targeted
{
    public float DizzryDuration;

    public AData_Dizzy() : base() { }
}

[System.Serializable]
public class AData_ShootBullet : AbilityData
{
    public string BulletName = string.Empty;
    public EAttackType AttackType = EAttackType.SpellAtk;
    public Vector2 Offset;
    /// <summary>
    /// Declared as Vector3, unlike Offset, which is a Vector2.
    /// </summary>
    public Vector3 OffsetRandom;
    public float ShootAngle;
    public float AngleSpread;
    public bool AutoAim;
    public float BaseAttack;
    public float AttackFactor;
    public float BaseStrength;
    public float StrengthFactor;
    public bool SpecifyDistance;
    public float HitMoveDistance;
    public int PenetrateLevel;
    public bool AttackDispel;
    public float ExplodeRadius;
    public float BaseExplodeAttack;
    public float ExplodeAttackFactor;
    public float BaseExplodeStrength;
    public float ExplodeStrengthFactor;
    public bool ExplodeDispel;
    public EBulletCarriorTrigger CarriorTrigger;

    public AData_ShootBullet() : base() { }
}

[System.Serializable]
public class AData_AreaEffect : AbilityData
{
    public float Radius;
    public bool IsEffectOnEnemy = true;
    public bool AsCarriorEvent;
    public bool IgnoreInvisibleTarget;

    public AData_AreaEffect() : base()
    { }
}

[System.Serializable]
public class AData_BeatBack : AbilityData_Targeted
{
    public bool UseCasterDirection;
    public float MoveDistance = 1f;
    public float MoveDuration = 0.25f;
    public bool FallOff = true;

    public AData_BeatBack() : base() { }
}

[System.Serializable]
public class AData_ChangeEp : AbilityData_Targeted
{
    public float Amount;
    public EPropChangeMode ChangeMode;

    public AData_ChangeEp() : base() { }
}

[System.Serializable]
public class AData_PlayFx : AbilityData_Targeted
{
    public bool IsSpriteFx;
    public string SpriteFxName = string.Empty;
    public int ParcicleFxId;
    public Vector2 Offset;
    public ECastDirection PlayDirecion;
    public bool FollowTarget;
    public bool FollowFlip;
    public bool StopByAnim;

    public AData_PlayFx() :base() { }
}

[System.Serializable]
public class AData_DragToSelf: AbilityData_Targeted
{
    public Vector2 OffSet;
    public Vector2 OffsetRandomly;
    public float DistanceLimit;
    public bool RelativeFaceDirection = true;
    public float Duration = 0.25f;
	public AData_DragToSelf	() : base() { }
}

[System.Serializable]
public class AData_ShakeCamera : AbilityData
{
    public float Amount = 2f;
    public float Frequence = 5f;
    public float Duration = 0.3f;
    public bool FallOff = true;
    public AData_ShakeCamera() : base() { }
}

[System.Serializable]
public class AData_ChangeEquipedArtifactMana : AbilityData
{
    /// <summary>
    /// Starts in percent mode with Amount 1.
    /// </summary>
    public bool PercentMode = true;
    public float Amount = 1f;
    public AData_ChangeEquipedArtifactMana() : base() { }
}

[System.Serializable]
public class AData_PlayTutorialHUD : AbilityData
{
    public int TType;
    public int TitleId;
    public int ContentId;
    public float Duration;
    public bool UseEventMark = true;
    public string EventMarkName = string.Empty;
    public AData_PlayTutorialHUD() : base() { }
}

[System.Serializable]
public class AData_TeleportToObjectWithTag : AbilityData
{
    public string TagName = string.Empty;
    public bool TargetIsBullet;
    public string ObjectName = string.Empty;
    public bool RecycleTarget = true;
    public AData_TeleportToObjectWithTag() : base() { }
}

[System.Serializable]
public class AData_SummonAgent : AbilityData
{
    public int MonsterId;
    public int SummonId;
    public Vector2 SummonOffset;
    public Vector2 SummonOffsetRandom;
    public bool InheritHP;
    public bool RecycleMaster;
    public bool HasLifeLimit = true;
    /// <summary>
    /// The 30-second LifeLimit starts enabled through HasLifeLimit.
    /// </summary>
    public float LifeLimit = 30f;
    public EAIHatePriority AIHatePriority = EAIHatePriority.Normal;
    public int FxOnDisapear = -1;
    /// <summary>
    /// Converts a zero Vector3 to Vector2, so the offset starts at zero.
    /// </summary>
    public Vector2 OffsetOfDisapearFx = (Vector2)default(Vector3);
    public bool InheritFaceDirection = true;
    public AData_SummonAgent() : base() { }
}

[System.Serializable]
public class AData_FinishSummonAgent : AbilityData
{
    public int SummonId;
    public AData_FinishSummonAgent() : base() { }
}

[System.Serializable]
public class AData_AttackShield : AbilityData_Targeted
{
    public int Amount;
    public AData_AttackShield() : base() { }
}

[System.Serializable]
public class AData_ActAnimation : AbilityData_Targeted
{
    public string ParamName = string.Empty;
    public EParamType ParamType = EParamType.Integer;
    public float Value;
    public float Duration;
    public AData_ActAnimation() : base() { }
}

[System.Serializable]
public class AData_Vibration: AbilityData
{
	public float LeftMotor = 0.5f;
	public float RightMotor = 0.5f;
	public float Duration = 0.25f;
	public AData_Vibration() : base() { }
}

[System.Serializable]
public class AData_DisapearControl: AbilityData
{
    public bool IsDisapear = true;
    public AData_DisapearControl() : base() { }
}

public class AData_ClearBullets : AbilityData
{
    public float Radius = 1.0f;
    public bool ClearEnemyBullets = true;
    public AData_ClearBullets() : base() { }
}

public class AData_DropReward : AbilityData
{
    public string RewardPrefabName = string.Empty;
    public AData_DropReward() : base() { }
}
