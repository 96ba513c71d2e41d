/*
 * Serializable save records: a SaveData stamps its creation time and wraps one protagonist's
 * progress. ProtagSaveData holds progress, inventory, map and record lists with defaults for a new
 * game; choosing a protagonist also sets the starting page from release config, depending on
 * whether the currently loaded protagonist data is in multi-worlds mode. The small classes
 * underneath are list entries for those records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//存档不能留下任何UE对象的引用，否则会导致整个场景都无法被销毁。
[Serializable]
public class SaveData : JsonDataItem
{
    public ProtagSaveData CharaData;
    public String SaveTime = String.Empty; //2014/05/01 08:03:00
    public SaveData()
    {
        var now = DateTime.Now;
        // The invariant culture keeps the slash and colon in the pattern literal instead of using
        // the local date and time separators.
        SaveTime = now.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        CharaData = new ProtagSaveData();
    }
    public SaveData(EProtagnist eProtagnist)
    {
        var now = DateTime.Now;
        SaveTime = now.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        CharaData = new ProtagSaveData(eProtagnist);
    }

    /// <summary>
    /// Allows if (save) checks; with no overloaded equality on this class the comparison is a
    /// reference test against null.
    /// </summary>
    public static implicit operator bool(SaveData data)
    {
        return data != null;
    }
}

[Serializable]
public class ProtagSaveData : JsonDataItem
{
    public long SaveTime = Int64.MinValue;
    /// <summary>
    /// A new game defaults to difficulty 1, one world, facing right, level 1 and the first-exercise
    /// flag set.
    /// </summary>
    public Int32 Difficulty = 1;
    public Boolean Cleared;
    public Boolean HasBeenEasy;
    public Int32 PlayedTime;
    public Int32 ExSupplies;
    public Int32 HealedTimes;
    public EProtagnist CharacterEnum;
    public Boolean IsFirstExercise = true;
    public Int32 ChapterIndex;     //总共几章.最终boss打完算完.
    public Int32 Worlds = 1;        //最终boss打完之后会跳转到上个章节.
    /// <summary>
    /// Both page ids stay -1 unless SetProtagnistType picks a start page.
    /// </summary>
    public Int32 ShrinePageId = -1;
    public Int32 PageId = -1;      //登陆章节

    public Int32 PortId = -1;
    public Boolean FacingRight = true;
    public Single RemainHP = 999999f;
    public Int32 RemainPotion = 999;
    public Int32 Soul = 0;
    public Int32 Level = 1;
    //武器装备
    public List<string> ArtifactSlots = new List<string>(); //guid
    public Int32 ArtifactCurrentSlot = 0;
    //装备技能
    public List<int> StorySlots = new List<int>();

    //主线剧情等级
    public List<StoryLevelSaveData> StoryLevel = new List<StoryLevelSaveData>();

    //神器
    public List<ArtifactSaveData> SavedArtifactDatas = new List<ArtifactSaveData>();
    public String EquipedArtifactName = String.Empty;

    //物品
    public List<ItemSaveData> StoryItems = new List<ItemSaveData>();

    //场景可清除实例
    public List<StageInstance> ClearInstanceS = new List<StageInstance>();
    public List<int> HideInstances = new List<int>();

    //任务标记
    public List<Int32> MissionMarks = new List<int>();

    //map and teleport
    public List<Int32> ActivedShrinePages = new List<int>();
    public List<Int32> TeleportPages = new List<int>();
    public List<Int32> TraveledPages = new List<int>();

    //怪物图鉴
    public List<Int32> UnlockMonsterRecords = new List<int>();
    public List<MonsterRecord> DispelRecords = new List<MonsterRecord>();
    public List<MonsterRecord> DeathRecords = new List<MonsterRecord>();

    //NPC，剧情NPC跟随
    public List<String> FollowingNPCPrefabPathes = new List<string>();

    //主线事件，根据事件作出判断
    public List<String> EventNames = new List<string>();
    public List<Int32> EventValues = new List<int>();

    //Instance
    public List<int> InstanceUnlockId = new List<int>();
    public List<int> InstanceBestTime = new List<int>();

    //NewModules玩法已经通知玩家弹出页面，可选择取消
    public List<int> NewModules = new List<int>(); 
    public List<NewModuleInfo> ModuleIds = new List<NewModuleInfo>();
    //完成NewModules玩法
    public List<int> NewModules_Done = new List<int>();
    public List<NewModuleInfo> ModuleIds_Done = new List<NewModuleInfo>();


    public ProtagSaveData() { }
    /// <summary>
    /// Reads global singletons through SetProtagnistType, so the managers and the current
    /// protagonist data must exist when this runs.
    /// </summary>
    public ProtagSaveData(EProtagnist charEnum)
    {
        this.SetProtagnistType(charEnum);
    }

    /// <summary>
    /// The multi-worlds flag comes from the save data manager's current protagonist, not from this
    /// instance; each branch writes the same page to both ShrinePageId and PageId, while None and
    /// unknown values leave the page fields unchanged.
    /// </summary>
    public void SetProtagnistType(EProtagnist eProtagnist)
    {
        this.CharacterEnum = eProtagnist;
        switch (this.CharacterEnum)
        {
            case EProtagnist.None:
                break;
            case EProtagnist.LuYunChuan:
                if(Singleton<SaveDataManager>.Instance.CurrProtagData.IsInMultiWorlds)
                {
                    this.ShrinePageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.LYCFirstPageInMultiWorld;
                    this.PageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.LYCFirstPageInMultiWorld;           
                }else
                {
                    this.ShrinePageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.LYCFirstScenePage;
                    this.PageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.LYCFirstScenePage;
                    
                }
                break;
            case EProtagnist.XiaHouXue:
                if(Singleton<SaveDataManager>.Instance.CurrProtagData.IsInMultiWorlds)
                {
                    this.ShrinePageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.XHXFirstPageInMultiWorld;
                    this.PageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.XHXFirstPageInMultiWorld;
                }else
                {
                    this.ShrinePageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.XHXFirstScenePage;
                    this.PageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.XHXFirstScenePage;  
                   
                }
                break;
            default:
                break;
        }
    }

}

[Serializable]
public class NewModuleInfo : JsonDataItem
{
    /// <summary>
    /// Ids grouped as one entry, so modules can be stored as a list of id lists.
    /// </summary>
    public List<int> Ids = new List<int>();
}

[Serializable]
public class MonsterRecord : JsonDataItem
{
    public int RecordTimes;
    public int MonsterNameMLId = -1;
}


[Serializable]
public class EquipSaveData : JsonDataItem
{
    public int Id;
    public int Level;
}

[Serializable]
public class ItemSaveData : JsonDataItem
{
    public int Id;
    public int Count;
}

[Serializable]
public class ArtifactSaveData : JsonDataItem
{
    /// <summary>
    /// Each artifact entry carries its name, remaining mana, sealed flag and its own skill node
    /// states.
    /// </summary>
    public string UniqueName = string.Empty;
    public List<SkillNodeSaveData> SkillNodeSavedDatas = new List<SkillNodeSaveData>();
    public float RemainMana;
    public bool IsSealed = false;
}

[Serializable]
public class SkillNodeSaveData : JsonDataItem
{
    public String NodeName = String.Empty;
    /// <summary>
    /// New skill node entries default to unlocked and activated.
    /// </summary>
    public Boolean IsUnlocked = true;
    public Boolean IsActivated = true;
}

[Serializable]
public class StoryLevelSaveData : JsonDataItem
{
    public int StoryId;
    public int Level;
}
