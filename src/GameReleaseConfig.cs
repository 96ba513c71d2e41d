/*
 * A single ScriptableObject asset holding release-wide game settings that are edited in the Unity
 * inspector; it has no logic of its own. Inspector headers group the fields. The small
 * [Serializable] classes at the end are the element types of its lists, which lets Unity store
 * those entries inside the asset. Field initializers only seed a newly created asset, and the
 * values saved in the asset take precedence after that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds a ScriptObject/GameReleaseConfig entry to the asset creation menu, which is how instances
/// of this asset are made.
/// </summary>
[CreateAssetMenu(menuName = "ScriptObject/GameReleaseConfig")]
public class GameReleaseConfig : ScriptableObject
{
    /// <summary>
    /// Unity stores these values by field name, so renaming any field here, including the
    /// SwitchInstacneToXHX spelling below, drops its saved value from existing assets.
    /// </summary>
    public List<int> SwitchInstanceToLYC;
    public List<int> SwitchInstacneToXHX;

    /// <summary>
    /// Header strings only label groups in the inspector and have no effect on serialization or
    /// runtime behaviour.
    /// </summary>
    [Header("神龛排序")]
    public int[] FaneSortPages;

    [Header("成就设定")]
    public string[] LYCAllSkills;
    public string[] XHXAllSkills;

    [Header("多语言版本")]
    public string DefaultLanguageName;
    public string[] MultipleLanguageName;

    [Header("天赋技能")]
    public string LYCArtifactMain;
    public string XHXArtifactMain;

    [Header("通关保留物品")]
    public List<int> SaveStoryClear;

    [Header("死亡循环tip")]
    public List<int> GameOverTips;
    public float BattleCameraFovMax;

    [Header("预加载法器界面")]
    public string[] PreloadArtifactWindow;

    [Header("装备槽解锁条件")]
    public List<UnlockItemWearSlot> UnlockItemSlots;
    public List<UnlockItemWearSlot_TA> TA_LYC_UnlockItemSlots;
    public List<UnlockItemWearSlot_TA> TA_XHX_UnlockItemSlots;
    public List<UnlockItemWearSlot_TA> TA_ALL_UnlockItemSlots;

    [Header("装备升级条件")]
    public List<UnlockItemWearLevel> UnlockItemLevel;
    public List<int> CombatCapBuffs;
    public List<ComCapSoulInfo> DropSoulSetting;
    public string UpgradeBarSound;

    [Header("消耗物")]
    public string IconName_CanPian;
    public string IconName_JieKuai;
    public string IconName_JieJing;

    [Header("练习关卡buff")]
    public int InstanceExeRevertBuff;
    public int InstanceExeDogesBuff;

    [Header("优化")]
    public bool Optimization;

    [Space(5f)]
    public List<int> PreloadFxIds;
    public List<string> PreloadPaths;

    [Header("预载并永驻内存 （缓存4个）")]
    public List<PreloadFxId> PreloadMLFxIds;
    public List<PreloadFxPath> PreloadMLPaths;
    public List<PreloadFxPath> PreloadMLSpriteFxs;

    [Header("永驻内存召唤物")]
    public List<int> DontDestoryMonsterId;

    [Header("章节切换时必然卸载的Bundle")]
    public List<string> BundlesToUnloadWhenChapterChange;

    [Header("玩法设定")]
    [Tooltip("陆云川的开局所在pageId")]
    public int LYCFirstScenePage = 1000;
    [Tooltip("陆云川多周目开局所在pageId")]
    public int LYCFirstPageInMultiWorld = 1000;
    [Space(5f)]
    [Tooltip("夏侯雪的开局所在pageId")]
    public int XHXFirstScenePage = 1000;
    [Tooltip("夏侯雪多周目开局所在pageId")]
    public int XHXFirstPageInMultiWorld = 1000;

    [Header("变身目标")]
    public int TransformAgenId = 1000;

    [Header("其他参数")]
    public float ShowFxBrokenShield = 80f;
    public float AVProInvisibleExpTime = 3f;
    public float AVProJumpExpLimit = 3f;

    [Header("BOSS战相机移动参数")]
    public Vector2 BattleCameraExtendMin = Vector2.zero;
    public Vector2 BattleCameraExtendMax = Vector2.zero;

    [Header("Buff标记效果")]
    public string BuffEffectOutline = "effect_outline";

    [Header("战斗力评价")]
    public int CombatAttackBuff = 511;
    public float CombatCapDuration = 6f;
    public int CombatCapLowLimit = 5;
    public int CombatCapMidLimit = 6;
    public int CombatCapHightLimit = 9;
    public string BigSoulName = string.Empty;
    public string MidSoulName = string.Empty;
    public string SmallSoulName = string.Empty;
    public float StartReduceTime = 4f;
    public float ReduceScoreSecond = 2f;
    public float FullProcessBarNeed = 10f;
    public float DelaySpawnDropSoul = 0.1f;
    public int CombatCapScoreMax = 25;
    public Vector2Int Resolution = new Vector2Int(1920, 1080);

    [Space(5f)]
    public float SpineTickMax = 0.016f;
    public float SpineLODDistanceNear = 2f;
    public float SpineLODDistanceMid = 4f;
    /// <summary>
    /// Each frame threshold, LowFrame50 and LowFrame40, is followed by its own near, mid and far
    /// Spine tick values.
    /// </summary>
    public int LowFrame50 = 50;
    public float SpineTickNear50 = 0.0333f;
    public float SpineTickMid50 = 0.04f;
    public float SpineTickFar50 = 0.05f;
    public int LowFrame40 = 40;
    public float SpineTickNear40 = 0.0333f;
    public float SpineTickMid40 = 0.04f;
    public float SpineTickFar40 = 0.05f;
    public int AudioStartFadeNum = 2;
    public int AudioNumMax = 5;

    [Header("预载并永驻内存")]
    public uint UITxtNumberCount = 12u;
    public uint UITxtMobCount = 12u;
    public uint UITxtArrowCount = 12u;

    [Header("不因章节切换而卸载的Stage Bundle")]
    public string LYC_ChallengeStageBundle = string.Empty;
    public string XHX_ChallengeStageBundle = string.Empty;
    public string TA_StageBundle = string.Empty;
    public string Practice_StageBundle = string.Empty;

    [Header("不同章节的剧情音频Bundle")]
    public string AudioBundle_LYC_Ch0 = string.Empty;
    public string AudioBundle_LYC_Ch1 = string.Empty;
    public string AudioBundle_LYC_Ch2 = string.Empty;
    public string AudioBundle_LYC_Ch3 = string.Empty;
    public string AudioBundle_XHX_Ch0 = string.Empty;
    public string AudioBundle_XHX_Ch1 = string.Empty;
    public string AudioBundle_XHX_Ch2 = string.Empty;
    public string AudioBundle_XHX_Ch3 = string.Empty;
}

/// <summary>
/// Element type for PreloadMLFxIds: an effect id paired with a capacity.
/// </summary>
[Serializable]
public class PreloadFxId
{
    public int fxid;
    public uint capacity;
}

/// <summary>
/// Element type for PreloadMLPaths and PreloadMLSpriteFxs: a path paired with a capacity.
/// </summary>
[Serializable]
public class PreloadFxPath
{
    public string fxPath;
    public uint capacity;
}

/// <summary>
/// Element type for DropSoulSetting: a RewardGreater value plus big, mid and small counts.
/// </summary>
[Serializable]
public class ComCapSoulInfo
{
    public int RewardGreater;
    public int BigCount;
    public int MidCount;
    public int SmallCount;
}

[Serializable]
public class UnlockItemWearSlot
{
    public int UnlockSlot;
    public int World;
    public int Chapter;
}

/// <summary>
/// Same shape as UnlockItemWearSlot but kept as a separate type, so entries from UnlockItemSlots
/// and UnlockItemLevel are not interchangeable.
/// </summary>
[Serializable]
public class UnlockItemWearLevel
{
    public int UnlockLevel;
    public int World;
    public int Chapter;
}

/// <summary>
/// Element type for the three TA unlock lists, keyed by Level and Tip instead of world and chapter.
/// </summary>
[Serializable]
public class UnlockItemWearSlot_TA
{
    public int UnlockSlot;
    public int Level;
    public int Tip;
}
