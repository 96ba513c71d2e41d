/*
 * Runtime condition models that decide whether an ability may fire. Factory maps each
 * condition-data class to its matching AbilityCondition subclass by type test, and returns null
 * for any type it does not know. Skill skips those nulls when building its list. Each model keeps
 * only a weak reference to its data and reads every setting through SrcData on each access, so
 * later changes to the data object show up in later checks. Check receives the owning agent, but
 * several checks ignore it and read global state from save data, the battle manager or the scene
 * instead.
 */
using UnityEngine;

/// <summary>
/// 效果生效的条件定义
/// <summary>
public abstract class AbilityCondition
{
    /// <summary>
    /// SrcData casts Target back to the concrete data type on every read, so the getters only work
    /// while the data object is still reachable.
    /// </summary>
    protected XWeakRef<AbilityConditionData> _data;
    public abstract bool Check(BaseAgent owner);

    public AbilityCondition(AbilityConditionData data)
    {
        _data = new XWeakRef<AbilityConditionData>(data);
    }

    /// <summary>
    /// 工厂方法，生产条件数据的模型
    /// </summary>
    public static AbilityCondition Factory(AbilityConditionData data)
    {
        // The type tests run in order and the first match wins. Every shown data class derives
        // directly from AbilityConditionData, so no two branches can match the same object.
        if (data is ACData_RemainLifePercent)
        {
            return new AC_RemainLifePercent((ACData_RemainLifePercent)data);
        }
        if (data is ACData_RemainEPPercent)
        {
            return new AC_RemainEPPercent((ACData_RemainEPPercent)data);
        }
        if (data is ACData_ChanceRate)
        {
            return new AC_ChanceRate((ACData_ChanceRate)data);
        }
        if (data is ACData_BattleStateRestrict)
        {
            return new AC_BattleStateRestrict((ACData_BattleStateRestrict)data);
        }
        if (data is ACData_CurrentArtifactRemainMana)
        {
            return new AC_CurrentArtifactRemainMana((ACData_CurrentArtifactRemainMana)data);
        }
        if (data is ACData_HasEnemyInRange)
        {
            return new AC_HasEnmeyInRange((ACData_HasEnemyInRange)data);
        }
        if (data is ACData_CheckAbilityMark)
        {
            return new AC_CheckAbilityMark((ACData_CheckAbilityMark)data);
        }
        if (data is ACData_CheckEventMark)
        {
            return new AC_CheckEventMark((ACData_CheckEventMark)data);
        }
        if (data is ACData_CheckBuffStackCount)
        {
            return new AC_CheckBuffStackCount((ACData_CheckBuffStackCount)data);
        }
        if (data is ACData_CheckIsNearDeath)
        {
            return new AC_CheckIsNearDeath((ACData_CheckIsNearDeath)data);
        }
        if (data is ACData_CheckIfObjectExist)
        {
            return new AC_CheckIfObjectExist((ACData_CheckIfObjectExist)data);
        }
        if (data is ACData_CheckShieldValidation)
        {
            return new AC_CheckShieldState((ACData_CheckShieldValidation)data);
        }
        if (data is ACData_CheckGameDifficulty)
        {
            return new AC_CheckGameDifficulty((ACData_CheckGameDifficulty)data);
        }
        if (data is ACData_CheckOwnerFaceDirection)
        {
            return new AC_CheckOwnerFaceDirection((ACData_CheckOwnerFaceDirection)data);
        }
        if (data is ACData_CheckIsRecovered)
        {
            return new AC_CheckIsRecovered((ACData_CheckIsRecovered)data); 
        }
        if (data is ACData_CheckStoryLevel)
        {
            return new AC_CheckStoryLevel((ACData_CheckStoryLevel)data); 
        }
        if (data is ACData_CheckSkillCooldown)
        {
            return new AC_CheckSkillCooldown((ACData_CheckSkillCooldown)data);
        }

        // Unknown or null data falls through to null. Callers must skip it, as
        // Skill.BuildUpConditions does.
        return null;
    }
}

public class AC_CheckStoryLevel : AbilityCondition
{
    public AC_CheckStoryLevel(ACData_CheckStoryLevel data)
        : base(data)
    {
    }

    public ACData_CheckStoryLevel SrcData
    {
        get { return (ACData_CheckStoryLevel)_data.Target; }
    }

    public int StoryId
    {
        get { return SrcData.StoryId; }
    }
    public int StoryLevel
    {
        get { return SrcData.StoryLevel; }
    }
    public ECompMode CompMode
    {
        get { return SrcData.CompMode; }
    }


    public override bool Check(BaseAgent owner)
    {
        // Reads the current protagonist's progress on StoryId from save data. Owner is not used,
        // so the result is the same for every agent.
        int dataValue = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryLevel(StoryId);
        return XMath.CompareValues(dataValue, StoryLevel, CompMode);
    }
}

public class AC_RemainLifePercent : AbilityCondition
{
    public AC_RemainLifePercent(ACData_RemainLifePercent data)
        : base(data)
    {
    }

    public ACData_RemainLifePercent SrcData
    {
        get { return (ACData_RemainLifePercent)_data.Target; }
    }
    public float Threshold
    {
        get { return SrcData.Threshold; }
    }
    public ECompMode CompMode
    {
        get { return SrcData.CompMode; }
    }

    public override bool Check(BaseAgent owner)
    {
        // A null owner short-circuits to false. Otherwise the HP percentage is compared with
        // Threshold using CompMode.
        return owner && XMath.CompareValues(owner.Properties.Hp.PropPercent, Threshold, CompMode);
    }
}

public class AC_RemainEPPercent : AbilityCondition
{
    public AC_RemainEPPercent(ACData_RemainEPPercent data)
        : base(data)
    {
    }

    public ACData_RemainEPPercent SrcData
    {
        get { return (ACData_RemainEPPercent)_data.Target; }
    }

    public float Threshold
    {
        get { return SrcData.Threshold; }
    }

    public ECompMode CompMode
    {
        get { return SrcData.CompMode; }
    }

    public override bool Check(BaseAgent owner)
    {
        // The check fails when there is no owner or the owner has no EP capacity property, so an
        // agent without EP never passes, whatever CompMode is.
        if (owner)
        {
            CapacityProp ep = owner.Properties.GetCapacityProp(ECharPropType.EP);
            if (ep != null)
            {
                return XMath.CompareValues(ep.PropPercent, Threshold, CompMode);
            }
        }
        return false;
    }
}

public class AC_ChanceRate : AbilityCondition
{
    public AC_ChanceRate(ACData_ChanceRate data)
        : base(data)
    {
    }

    public ACData_ChanceRate SrcData
    {
        get { return (ACData_ChanceRate)_data.Target; }
    }
    public float Chance
    {
        get { return SrcData.Chance; }
    }

    public override bool Check(BaseAgent owner)
    {
        // Rolls again on every call, so the result is not stable between calls. In
        // Skill.AreAllConditionsPassed, an earlier failing condition skips this roll entirely.
        return XMath.ChanceCheck(Chance);
    }
}

public class AC_BattleStateRestrict : AbilityCondition
{
    public AC_BattleStateRestrict(ACData_BattleStateRestrict data)
        : base(data)
    {
    }

    public ACData_BattleStateRestrict SrcData
    {
        get { return (ACData_BattleStateRestrict)_data.Target; }
    }
    public bool InBattle
    {
        get { return SrcData.InBattle; }
    }

    public override bool Check(BaseAgent owner)
    {
        // Compares the global battle flag with InBattle: true passes only during battle, and false
        // passes only outside it. Owner is ignored.
        return Singleton<BattleManager2D>.Instance.IsInBattle == InBattle;
    }
}

public class AC_CurrentArtifactRemainMana : AbilityCondition
{
    public AC_CurrentArtifactRemainMana(ACData_CurrentArtifactRemainMana data)
        : base(data)
    {
    }

    public ACData_CurrentArtifactRemainMana SrcData
    {
        get { return (ACData_CurrentArtifactRemainMana)_data.Target; }
    }
    public bool PercentMode
    {
        get { return SrcData.PercentMode; }
    }
    public float ManaAmount
    {
        get { return SrcData.ManaAmount; }
    }
    public ECompMode CompMode
    {
        get { return SrcData.CompMode; }
    }

    public override bool Check(BaseAgent owner)
    {
        // Weak reference is not neccessry, artifact is held by global save data and
        // will always be alive during game play.
        Artifact.Artifact artifact = Singleton<SaveDataManager>.Instance.CurrProtagData.EquipedArtifact;
        if (artifact != null)
        {
            if (PercentMode)
            {
                return XMath.CompareValues(artifact.RemainManaPercent, ManaAmount, CompMode);
            }
            else
            {
                return XMath.CompareValues(artifact.RemainMana, ManaAmount, CompMode);
            }
        }

        return false;
    }
}

public class AC_HasEnmeyInRange : AbilityCondition
{
    public AC_HasEnmeyInRange(ACData_HasEnemyInRange data)
        : base(data)
    {
    }

    public ACData_HasEnemyInRange SrcData
    {
        get { return (ACData_HasEnemyInRange)_data.Target; }
    }
    public float CheckRadius
    {
        get { return SrcData.CheckRadius; }
    }

    public override bool Check(BaseAgent owner)
    {
        // The owner's centre and side code are passed to both searches.
        if (owner)
        {
            // When deciding skill or artifact response, owner passed by may be killed(in the middle of casting)
            // and then its center position will be (Pos3D.INVALID_POS) and will blow up the program if user choose
            // to start fighting. I don't know why. Temporarily just add a if check to avoid the situation.
            var enemy = Singleton<BattleManager2D>.Instance.GetClosestEnemy(owner.CenterPos, CheckRadius, owner.SideCode);
            // A close enemy agent is tried first. Only when none is found does it fall back to the
            // closest enemy body part within the same radius.
            if (enemy)
            {
                return true;
            }
            var bodyPart = Singleton<BattleManager2D>.Instance.GetClosestEnemyBodyPart(owner.CenterPos, CheckRadius, owner.SideCode);
            if (bodyPart)
            {
                return true;
            }
        }
        return false;
    }
}

public class AC_CheckAbilityMark : AbilityCondition
{
    public AC_CheckAbilityMark(ACData_CheckAbilityMark data)
        : base(data)
    {
    }

    public ACData_CheckAbilityMark SrcData
    {
        get { return (ACData_CheckAbilityMark)_data.Target; }
    }
    public string MarkName
    {
        get { return SrcData.MarkName; }
    }
    public bool IfHasMark
    {
        get { return SrcData.IfHasMark; }
    }

    public bool CheckPlayer
    {
        get { return SrcData.CheckPlayer; }
    }

    public override bool Check(BaseAgent owner)
    {
        // With CheckPlayer set, the player's current agent is inspected instead of owner, so the
        // result does not depend on which agent owns the ability.
        BaseAgent checkAgent = CheckPlayer ? Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent : owner;
        if (checkAgent)
        {
            // IfHasMark false uses the separate does-not-have query rather than negating
            // HasAbilityMark. A missing agent fails in both modes.
            if (IfHasMark)
            {
                return checkAgent.AbilityMgr.HasAbilityMark(MarkName);
            }
            else
            {
                return checkAgent.AbilityMgr.DoseNotHaveAbilityMark(MarkName);
            }
        }
        return false;
    }
}

public class AC_CheckEventMark : AbilityCondition
{
    public AC_CheckEventMark(ACData_CheckEventMark data)
        : base(data)
    {
    }

    public ACData_CheckEventMark SrcData
    {
        get { return (ACData_CheckEventMark)_data.Target; }
    }

    public string EventName
    {
        get { return SrcData.EventMarkName; }
    }

    public int Threshold
    {
        get { return SrcData.Threshold; }
    }

    public ECompMode CompMode
    {
        get { return SrcData.CompMode; }
    }

    public override bool Check(BaseAgent owner)
    {
        // The event value is looked up by name in save data and compared with Threshold. With the
        // data defaults (Threshold 1, Equal) it passes when the value is 1.
        int dataValue = Singleton<SaveDataManager>.Instance.GetEventValue(EventName);
        return XMath.CompareValues(dataValue, Threshold, CompMode);
    }
}

public class AC_CheckBuffStackCount : AbilityCondition
{
    public AC_CheckBuffStackCount(ACData_CheckBuffStackCount data)
        : base(data)
    {
    }

    public ACData_CheckBuffStackCount SrcData
    {
        get { return (ACData_CheckBuffStackCount)_data.Target; }
    }
    public int BuffId
    {
        get { return SrcData.BuffId; }
    }
    public int Threshold
    {
        get { return SrcData.Threshold; }
    }
    public ECompMode CompMode
    {
        get { return SrcData.CompMode; }
    }

    public override bool Check(BaseAgent owner)
    {
        if (owner)
        {
            // Compares the owner's current stack count of BuffId with Threshold through CompMode.
            // Without an owner the check fails.
            return XMath.CompareValues(owner.AbilityMgr.GetBuffStackCount(BuffId), Threshold, CompMode);
        }

        return false;
    }
}

public class AC_CheckIsNearDeath : AbilityCondition
{
    public AC_CheckIsNearDeath(ACData_CheckIsNearDeath data)
        : base(data)
    {
    }

    public ACData_CheckIsNearDeath SrcData
    {
        get { return (ACData_CheckIsNearDeath)_data.Target; }
    }
    public bool IsNearDeath
    {
        get { return SrcData.IsNearDeath; }
    }

    public override bool Check(BaseAgent owner)
    {
        if (owner)
        {
            // Matches the owner's near-death flag against the wanted value, so IsNearDeath false
            // passes only for agents that are not near death.
            return owner.Properties.IsNearDeath == IsNearDeath;
        }

        return false;
    }
}

public class AC_CheckIfObjectExist : AbilityCondition
{
    private string ObjCloneName = string.Empty;

    public AC_CheckIfObjectExist(ACData_CheckIfObjectExist data)
        : base(data)
    {
        // Built once here from the name at construction time and not rebuilt later. Unity names
        // instantiated copies with a (Clone) suffix, so a spawned copy can match as well as an
        // object with the plain name.
        ObjCloneName = ObjectName + "(Clone)";
    }

    public ACData_CheckIfObjectExist SrcData
    {
        get { return (ACData_CheckIfObjectExist)_data.Target; }
    }

    public string ObjectTag
    {
        get { return SrcData.ObjectTag; }
    }

    public string ObjectName
    {
        get { return SrcData.ObjectName; }
    }

    public override bool Check(BaseAgent owner)
    {
        // Scans the active objects with the tag on every call and passes on the first whose name
        // matches either form. If none matches, the check fails.
        GameObject[] g = GameObject.FindGameObjectsWithTag(ObjectTag);
        foreach (var go in g)
        {
            if (go.name == ObjCloneName || go.name == ObjectName)
            {
                return true;
            }
        }
        return false;
    }
}

public class AC_CheckShieldState : AbilityCondition
{
    public AC_CheckShieldState(ACData_CheckShieldValidation data)
        : base(data)
    {
    }

    public ACData_CheckShieldValidation SrcData
    {
        get { return (ACData_CheckShieldValidation)_data.Target; }
    }
    public ACData_CheckShieldValidation.EShieldValidation RequestShieldValidation
    {
        get { return SrcData.RequestShieldValidation; }
    }

    public override bool Check(BaseAgent owner)
    {
        if (owner)
        {
            // Agents with a shield can only yield Valid or Breaked. Agents without one can only
            // match a request for None.
            if (owner.Properties.HasShield)
            {
                // Any shield state other than Normal counts as Breaked.
                ACData_CheckShieldValidation.EShieldValidation shieldVal = owner.Properties.Shield.CurrState == ShieldProperty.EState.Normal ?
                    ACData_CheckShieldValidation.EShieldValidation.Valid : ACData_CheckShieldValidation.EShieldValidation.Breaked;
                return RequestShieldValidation == shieldVal;
            }
            else
            {
                return RequestShieldValidation == ACData_CheckShieldValidation.EShieldValidation.None;
            }
        }
        return false;
    }
}

public class AC_CheckGameDifficulty : AbilityCondition
{
    public AC_CheckGameDifficulty(ACData_CheckGameDifficulty data)
        : base(data)
    {
    }

    public ACData_CheckGameDifficulty SrcData
    {
        get { return (ACData_CheckGameDifficulty)_data.Target; }
    }
    public int DifficultyThreshold
    {
        get { return SrcData.DifficultyThreshold; }
    }
    public ECompMode CompMode
    {
        get { return SrcData.CompMode; }
    }

    public override bool Check(BaseAgent owner)
    {
        // Owner only has to be present; the compared value is the protagonist's difficulty from
        // save data, not anything on the agent.
        if (owner)
        {
            return XMath.CompareValues(Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty, DifficultyThreshold, CompMode);
        }
        return false;
    }
}

public class AC_CheckOwnerFaceDirection : AbilityCondition
{
    public AC_CheckOwnerFaceDirection(ACData_CheckOwnerFaceDirection data)
        : base(data)
    {
    }

    public ACData_CheckOwnerFaceDirection SrcData
    {
        get { return (ACData_CheckOwnerFaceDirection)_data.Target; }
    }
    public bool OnlyWhenFacingDirection
    {
        get { return SrcData.OnlyWhenFacingRight; }
    }

    public override bool Check(BaseAgent owner)
    {
        if (owner)
        {
            // True passes only while the owner faces right, and false only while it does not.
            return owner.IsFacingRight == OnlyWhenFacingDirection;
        }
        return false;
    }
}

public class AC_CheckIsRecovered : AbilityCondition
{
    public AC_CheckIsRecovered(ACData_CheckIsRecovered data)
        : base(data)
    {
    }

    public ACData_CheckIsRecovered SrcData
    {
        get { return (ACData_CheckIsRecovered)_data.Target; }
    }
    public bool RecoverThreshold
    {
        get { return SrcData.RecoverThreshold; }
    }

    public override bool Check(BaseAgent owner)
    {
        if (owner)
        {
            // Only mob agents can pass. Any other agent type fails, even when RecoverThreshold is
            // false.
            var mob = owner as MobAgent;
            if (mob)
            {
                // Passes when "recovered at least once" equals RecoverThreshold. For example,
                // RecoverCount 0 with threshold false passes.
                return (mob.MonsterProp.RecoverCount > 0) == RecoverThreshold;
            }
        }
        return false;
    }
}

public class AC_CheckSkillCooldown : AbilityCondition
{
    public AC_CheckSkillCooldown(ACData_CheckSkillCooldown data)
        : base(data)
    {
    }

    public ACData_CheckSkillCooldown SrcData
    {
        get { return (ACData_CheckSkillCooldown)_data.Target; }
    }
    public int SkillId
    {
        get { return SrcData.SkillId; }
    }
    public bool IsCooledThreshold
    {
        get { return SrcData.IsCooledThreshold; }
    }

    public override bool Check(BaseAgent owner)
    {
        // SkillId -1 is the data default, and it passes before the owner is even checked.
        if (SkillId == -1)
            return true;
        if (!owner)
            return false;
        // Passes when the named skill's cooled state equals IsCooledThreshold, so false requires
        // the skill to still be cooling down.
        return owner.AbilityMgr.IsKillCooled(SkillId) == IsCooledThreshold;
    }
}
