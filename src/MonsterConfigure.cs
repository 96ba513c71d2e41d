/*
 * Serializable record of one monster's settings: identity and prefab, combat stats, shield
 * parameters, several int-valued options, and lists of skill ids, hurt effects, drop rewards and
 * assets to preload. It carries data only. Its list fields start as empty lists, so a newly
 * constructed record never has them null.
 */
using System;
using UnityEngine;


[Serializable]
public class MonsterConfigure : Configure
{
    /// <summary>
    /// Each list type is an empty concrete subclass of SerializableList. These nested types are
    /// distinct from ProtagonistConfigure's same-named ones, so lists of one type cannot be
    /// assigned to fields of the other.
    /// </summary>
    [Serializable]
    public class SkillIdsList : SerializableList<int> { }

    [Serializable]
    public class HurtFxIdsList : SerializableList<int> { }

    [Serializable]
    public class DropRewardPrefabList : SerializableList<string> { }

    [Serializable]
    public class DropRewardChanceList : SerializableList<float> { }

    [Serializable]
    public class PreloadFxsList : SerializableList<int> { }

    [Serializable]
    public class PreloadSpriteFxsList : SerializableList<string> { } 

    [Serializable]
    public class PreloadBulletsList : SerializableList<string> {}

    [Serializable]
    public class PreloadMonstersList : SerializableList<int> { }

    public int Id;
    /// <summary>
    /// Name is an int, not text.
    /// </summary>
    public int Name;
    public string PrefabName = string.Empty;

    public int AIType;
    public int RefLevel;
    public int ExpBonus;
    public int Hp;
    public int Attack;
    public int Toughness;
    public float RecoverCD;
    public float MoveSpeed;
    public int NoDispelToDie;
    public int NoRescycleOnDead;
    public int CanNotBeForceMove;
    public int DefenceFxId;
    public int CollapseFxId;
	public int Shield_Capacity;
	public int Shield_SkillId;
	public float Shield_BreakDuration;
	public float Shield_RebuildSpeed;
    public float Shield_RecoverDelay;
    public float Shield_Recovery;

    public int NoDispelHint;

	public string EditDescription = string.Empty;

	public string IconName = string.Empty;

	public SkillIdsList SkillIds = new SkillIdsList();

	public string SpawnSound = string.Empty;

    public HurtFxIdsList HurtFxIds = new HurtFxIdsList();
    public string HurtSound = string.Empty;

    /// <summary>
    /// DropRewardPrefab and DropRewardChance are separate lists, and this class does not tie their
    /// lengths together.
    /// </summary>
    public DropRewardPrefabList DropRewardPrefab = new DropRewardPrefabList();
    public DropRewardChanceList DropRewardChance = new DropRewardChanceList();

    public PreloadFxsList PreloadFxs = new PreloadFxsList();

    public PreloadSpriteFxsList PreloadSpriteFxs = new PreloadSpriteFxsList();

    public PreloadBulletsList PreloadBullets = new PreloadBulletsList();

    public PreloadMonstersList PreloadMonsters = new PreloadMonstersList();
}
