/*
 * Holds the string paths used to find prefabs, video and audio clips and other assets, plus icon
 * names and language-text ids for three item kinds. EUISound names the sounds played by the UI.
 */
using UnityEngine;

/// <summary>
/// Each directory constant ends in a slash, so appending a name gives a full path, e.g. CharDir +
/// "Hero" gives "Prefabs/Characters/Hero". The full object paths below spell out their directory
/// prefix as literal text, so renaming MiscDir or AudioPrefabDir leaves them unchanged.
/// </summary>
public static class ResourcePath
{
    public const string PrefabDir = "Prefabs/";
    public const string VideoDir = "Platform/VideoClips/";
    public const string UIDir = "Prefabs/UI/";
    public const string PlatformUIDir = "Prefabs/UI/Platform/";
    public const string ArtifactDir = "Prefabs/ArtifactSkill/";
    public const string TutorDir = "Prefabs/UI/Tutorials/";
    public const string StageDir = "Prefabs/Stages/";
    public const string CharDir = "Prefabs/Characters/";
    public const string FXDir = "Prefabs/FX/";
    public const string SpriteFxDir = "Prefabs/SpriteFxs/";
    public const string BulletDir = "Prefabs/Bullets/";
    public const string AudioPrefabDir = "Prefabs/Audio/";
    public const string AudioClipDir = "AudioClips/";
    public const string MapDir = "Prefabs/Map/";
    public const string MiscDir = "Prefabs/Misc/";
    public const string SimpleABOjb = "Prefabs/Utilities/SimpleABManager";
    public const string ManagerRootOjb = "Prefabs/Utilities/[ManagerRoot]";
    public const string SmallSoulPoint = "Prefabs/Misc/SoulPointUnit_Small";
    public const string BigSoulPoint = "Prefabs/Misc/SoulPointUnit_Big";
    public const string ExtraSoulPoint = "Prefabs/Misc/SoulPointUnit_Extra";
    public const string FeetShadowObj = "Prefabs/Misc/FeetShadow";
    public const string DefaultSkillIconName = "DefaultSkillIcon";
    public const string CanvasObjs = "Prefabs/UI/CanvasObjs";
    public const string SoulIconName = "Soul";
    /// <summary>
    /// Each description id is its name id plus one: 1050/1051 for souls, 1060/1061 for essence,
    /// 1070/1071 for potions.
    /// </summary>
    public const int SoulNameLangId = 1050;
    public const int SoulDescriptionLangId = 1051;
    public const string EssenceIconName = "Essence";
    public const int EssenceNameLangId = 1060;
    public const int EssenceDescriptionLangId = 1061;
    public const string PotionIconName = "Potion";
    public const int PotionNameLangId = 1070;
    public const int PotionDescriptionLangId = 1071;
    public const string AudioListner = "Prefabs/Audio/AudioListener";
    public const string AudioPlaying3D = "Prefabs/Audio/AudioPlaying3D";
    public const string AudioBgm = "Prefabs/Audio/AudioBgm";
    public const string AudioPlaying = "Prefabs/Audio/AudioPlaying";
    public const string AudioDialog = "Prefabs/Audio/AudioDialog";
}

/// <summary>
/// Values count up from Select = 0 in declaration order, so Confirm is 1 and UseStory is 27.
/// Inserting or reordering a member renumbers every member after it.
/// </summary>
public enum EUISound
{
    Select = 0,
    Confirm,
    Back,
    Nagetive,
    OutOfEp,
    TakePotion,
    EncounterEnemey,
    Block,
    WearEquip,
    TakeOffEquip,
    ShowChoice,
    ShowTutorial,
    ShowESC,
    ShowMap,
    HideMap,
    GetItem,
    GetSoul,
    NewInstance,
    ImproveEquip,
    LevelUp,
    NearDeath,
    FullOfMana,
    GetTask,
    CompleteTask,
    AddSkillPoint,
    GetArtifact,
    KillBoss,
    UseStory
}
