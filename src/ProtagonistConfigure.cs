/*
 * Serializable record of one hero: identity and prefab; base hp and attack, each with linear and
 * power values; default skill; hit and defence effects; hurt effects and sound; and lists of
 * assets to preload.
 */
using System;
using UnityEngine;


[Serializable]
public class ProtagonistConfigure : Configure
{
    /// <summary>
    /// Empty concrete subclasses give each list field a non-generic serializable type. The list
    /// fields start empty, not null, on a new record.
    /// </summary>
    [Serializable]
    public class HurtFxIdsList : SerializableList<int> { }

    [Serializable]
    public class PreloadFxsList : SerializableList<int> { }

    [Serializable]
    public class PreloadSpriteFxsList : SerializableList<string> { }

    [Serializable]
    public class PreloadBulletsList : SerializableList<string> { }

    [Serializable]
    public class PreloadMonstersList : SerializableList<int> { }

    public int HeroId;
    public int Name;
    public string PrefabName = string.Empty;

    public int Hp;
    public float HpLinear;
    public float HpPower;
    public int Attack;
    public float AtkLinear;
    public float AtkPower;
    public int DefaultSkillId;
    public int HitFxId;
    public int DefenceFxId;

    public HurtFxIdsList HurtFxIds = new HurtFxIdsList();
    public string HurtSound = string.Empty;

    public PreloadFxsList PreloadFxs = new PreloadFxsList();

    public PreloadSpriteFxsList PreloadSpriteFxs = new PreloadSpriteFxsList();

    public PreloadBulletsList PreloadBullets = new PreloadBulletsList();

    public PreloadMonstersList PreloadMonsters = new PreloadMonstersList();

}
