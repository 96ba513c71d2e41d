/*
 * Holds one protagonist's changing play state: level, soul, story items, artifacts, map progress,
 * monster tallies and event marks. It converts that state to and from ProtagSaveData. A fresh run
 * is built from an EProtagnist and a loaded run from a ProtagSaveData, and FillSavaData writes the
 * state back by appending into the lists of the data object it is handed. While an agent is linked
 * through LinkAgent, changes to level, equipped artifact and story slots are pushed onto that
 * agent's properties and ability manager and onto HUD controllers fetched from UIManager. Potions
 * and essence are kept as StoryItem counts keyed by ids from global config. Two dictionaries of
 * module ids track which entries are still flagged new and which were already seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProtagRuntimeData
{
    /// <summary>
    /// Backing value for Difficulty. It starts at 1 for a new run and is written only through the
    /// Difficulty setter, so the HasBeenEasy latch is applied on every change.
    /// </summary>
    [SerializeField]
    private int _difficulty = 1;

    /// <summary>
    ///     通关过一次简单难度
    /// </summary>
    public bool HasBeenEasy;

    /// <summary>
    /// A fresh run starts at long.MinValue. FillSavaData stamps the save object with
    /// DateTime.Now.ToFileTime() only while an agent is linked; otherwise the save object keeps
    /// whatever SaveTime it already had.
    /// </summary>
    public long SaveTime;

    /// <summary>
    /// Number of playthroughs, starting at 1. RestartNewWorld increments it, and IsInMultiWorlds
    /// turns true once it passes 1.
    /// </summary>
    public int Worlds = 1;

    /// <summary>
    /// Backing value for Level. The Level setter keeps it within 1 and GlobalCfg.LevelCapacity.
    /// </summary>
    [SerializeField] private int _level = 1;
    /// <summary>
    /// Starts with a null target. LinkAgent sets or clears it, and every member that touches the
    /// agent through it first tests it as a bool, except TakeOnArtifactMain, which relies on its
    /// caller.
    /// </summary>
    private XWeakRef<ProtagnistAgent> _linkedAgent = new XWeakRef<ProtagnistAgent>(null);

    /// <summary>
    /// For each module, the ids currently flagged as new. AddNewModule appends to this list, and
    /// RemoveModule takes ids out and records them in _dictNewIds_module_Done.
    /// </summary>
    private readonly Dictionary<ENewModule, List<int>> _dictNewIds_module = new Dictionary<ENewModule, List<int>>();
    /// <summary>
    /// For each module, the ids already seen. AddNewModule refuses any non-negative id listed here,
    /// and the id-specific CheckValidModule reports it as not new.
    /// </summary>
    private readonly Dictionary<ENewModule, List<int>> _dictNewIds_module_Done = new Dictionary<ENewModule, List<int>>();

    /// <summary>
    /// Backing value for Soul. The Soul setter floors it at 0.
    /// </summary>
    [SerializeField]
    private int _soul = 0;
    /// <summary>
    /// The load constructor sets this directly from the saved name without equipping any skills.
    /// Skills and the mana listener are attached only when TakeOnArtifact or
    /// TakeOnArtifact_Simulate runs while an agent is linked.
    /// </summary>
    [SerializeField]
    private Artifact.Artifact _equipedArtifact;

    /// <summary>
    /// Single potion listener, replaced by SetPotionChangeListoner. It receives the potion count
    /// after a change.
    /// </summary>
    private Action<int> _onPotionChange;

    /// <summary>
    /// Single mana listener with arguments (remaining mana, capacity, follow flag), replaced by
    /// SetArtifactManaChangeListoner.
    /// </summary>
    private Action<int, int, bool> _onCurrentManaChange;

    /// <summary>
    /// Builds a fresh run. Field initialisers run first, so _potionCDTimer already equals PotionCD
    /// and the first potion is not held back by cooldown.
    /// </summary>
    public ProtagRuntimeData(EProtagnist characterEnum)
    {
        // Sets CharacterEnum and, for LuYunChuan or XiaHouXue, copies that character's first scene
        // page from ReleaseCfg into both RevivePageId and PageId; the next line assigns the same
        // CharacterEnum again.
        SetProtagnistEnum(characterEnum);

        CharacterEnum = characterEnum;

        SaveTime = long.MinValue;

        Cleared = false;

        PlayedTime = 0;

        ExSupplies = 0;

        HealedTimes = 0;

        ChapterIndex = 0;

        PortId = 0;

        FacingRight = true;

        // This HP number is copied onto the agent's Hp value and follow value in LinkAgent.
        // RestartNewWorld resets it to the same number.
        RemainHP = 999999;

        Level = 1;

        Soul = 0;

        Artifacts = new Dictionary<string, Artifact.Artifact>();

        StoryItems = new Dictionary<int, StoryItem>();

        ClearInstanceS = new Dictionary<int, StageInstance>();

        MissionMarks = new HashSet<int>();

        ActivedShrinePages = new HashSet<int>();

        TeleportPages = new HashSet<int>();

        TraveledPages = new HashSet<int>();

        UnlockMonsterRecords = new HashSet<int>();

        DispelRecords = new Dictionary<int, int>();

        DeathRecords = new Dictionary<int, int>();

        FollowingNPCPrefabPath = new HashSet<string>();

        // Four artifact slots, where an empty string means an empty slot. Six story slots, where 0
        // means an empty slot, because TakeOffStory ignores ids that are 0 or below.
        ArtifactSlots = new[] { string.Empty, string.Empty, string.Empty, string.Empty };
        StorySlots = new int[6];

        StoryId_Level = new Dictionary<int, int>();

        ArtifactCurrentSlot = 0;

        HideInstances = new List<int>();

        SavedEquipedArtifactName = string.Empty;

        EventMarks = new Dictionary<string, int>();

        // This must come after StoryItems is created. It fills potions to PotionCapacity through
        // ChangeStoryItemCount, which also flags the potion id as a new Story entry and notifies
        // the story HUDs when they exist.
        ChangeStoryItemCount(XUtil.GetGGC().PotionItemId, Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCapacity);
    }

    /// <summary>
    /// Restores a run from save data. Keyed collections skip a repeated key, so the first saved
    /// entry wins. StoryId_Level and the two module dictionaries use Add with no check, so each of
    /// their keys must appear at most once in the save.
    /// </summary>
    public ProtagRuntimeData(ProtagSaveData data)
    {
        IsFirstExercise = data.IsFirstExercise;
		SaveTime = data.SaveTime;
        Worlds = data.Worlds;
        CharacterEnum = data.CharacterEnum;
        Cleared = data.Cleared;
        // This goes through the setter, so a saved Difficulty of 0 sets HasBeenEasy. The next line
        // then overwrites HasBeenEasy with the saved flag, so the stored flag is what remains.
        Difficulty = data.Difficulty;
        HasBeenEasy = data.HasBeenEasy;
        PlayedTime = data.PlayedTime;
        ExSupplies = data.ExSupplies;
        HealedTimes = data.HealedTimes;
        ChapterIndex = data.ChapterIndex;
        RevivePageId = data.ShrinePageId;
        PageId = data.PageId;
        PortId = data.PortId;
        FacingRight = data.FacingRight;
        RemainHP = data.RemainHP;
        // Level and Soul go through their setters. Level is clamped to LevelCapacity and Soul is
        // floored at 0; no agent is linked yet, so no properties are refreshed.
        Level = data.Level;
        Soul = data.Soul;
        Artifacts = new Dictionary<string, Artifact.Artifact>();
        var read_Artifacts = data.SavedArtifactDatas;
        foreach (var artifactSaveData in read_Artifacts)
        {
            if (Artifacts.ContainsKey(artifactSaveData.UniqueName))
            {
                continue;
            }

            // A saved artifact whose UniqueName has no entry in ArtifactConfigs is dropped. The
            // Artifacts dictionary is keyed by the config's UniqueName.
            Artifact.ArtifactData config = ConfigManager.ArtifactConfigs.Select(artifactSaveData.UniqueName) as Artifact.ArtifactData;
            if (config != null)
            {
                var artifact = new Artifact.Artifact(config, artifactSaveData);
                // The skill-node listener lets OnArtifactSkillNodeActivationChanged mirror later
                // node changes onto the linked agent.
                artifact.SetSkillNodeActivationChangeListoner(OnArtifactSkillNodeActivationChanged);
                Artifacts.Add(config.UniqueName, artifact);
            }
        }


        SavedEquipedArtifactName = data.EquipedArtifactName;
        // If the saved name is not an owned artifact, TryGetValue leaves _equipedArtifact null.
        // LinkAgent later equips by SavedEquipedArtifactName, not by this field.
        Artifacts.TryGetValue(SavedEquipedArtifactName, out _equipedArtifact);
        StoryItems = new Dictionary<int, StoryItem>();
        var read_StoryItems = data.StoryItems;
        foreach (var storyItemSaveData in read_StoryItems)
        {
            if (StoryItems.ContainsKey(storyItemSaveData.Id))
            {
                continue;
            }

            // Each saved item becomes a StoryItem built from its save entry. Potions and essence
            // are restored this way, since both are story items.
            StoryItems.Add(storyItemSaveData.Id, new StoryItem(storyItemSaveData));
        }

        ClearInstanceS = new Dictionary<int, StageInstance>();
        var read_ClearInstanceS = data.ClearInstanceS;
        foreach (var stageInstance in read_ClearInstanceS)
        {
            if (ClearInstanceS.ContainsKey(stageInstance.InstanceId))
            {
                continue;
            }

            // The saved StageInstance objects are stored directly, whereas FillSavaData writes new
            // copies into the save.
            ClearInstanceS.Add(stageInstance.InstanceId, stageInstance);
        }

        _dictNewIds_module.Clear();
        // NewModules and ModuleIds are parallel lists read by the same index, so ModuleIds must be
        // at least as long as NewModules. For example, NewModules [2] with ModuleIds [{Ids [5,
        // 7]}] gives module 2 the pending ids [5, 7].
        for (int i = 0; i < data.NewModules.Count; i++)
        {
            var type = data.NewModules[i];
            var infos = data.ModuleIds[i];
            var list = new List<int>();
            list.AddRange(infos.Ids);
            _dictNewIds_module.Add((ENewModule)type, list);
        }

        _dictNewIds_module_Done.Clear();
        // The seen-ids dictionary is rebuilt the same way from the parallel lists NewModules_Done
        // and ModuleIds_Done.
        for (int i = 0; i < data.NewModules_Done.Count; i++)
        {
            var type = data.NewModules_Done[i];
            var infos = data.ModuleIds_Done[i];
            var list = new List<int>();
            list.AddRange(infos.Ids);
            _dictNewIds_module_Done.Add((ENewModule)type, list);
        }

        MissionMarks = new HashSet<int>();
        var read_MissionMarks = data.MissionMarks;
        foreach (var missionMark in read_MissionMarks)
        {
            MissionMarks.Add(missionMark);
        }

        ActivedShrinePages = new HashSet<int>();
        var read_ActivedShrinePages = data.ActivedShrinePages;
        foreach (var shrinePage in read_ActivedShrinePages)
        {
            ActivedShrinePages.Add(shrinePage);
        }

        TeleportPages = new HashSet<int>();
        var read_TeleportPages = data.TeleportPages;
        foreach (var teleportPage in read_TeleportPages)
        {
            TeleportPages.Add(teleportPage);
        }

        TraveledPages = new HashSet<int>();
        var read_TraveledPages = data.TraveledPages;
        foreach (var traveledPage in read_TraveledPages)
        {
            TraveledPages.Add(traveledPage);
        }

        UnlockMonsterRecords = new HashSet<int>();
        var read_UnlockMonsterRecords = data.UnlockMonsterRecords;
        foreach (var monsterId in read_UnlockMonsterRecords)
        {
            UnlockMonsterRecords.Add(monsterId);
        }

        DispelRecords = new Dictionary<int, int>();
        var read_DispelRecords = data.DispelRecords;
        foreach (var dispelRecord in read_DispelRecords)
        {
            if (DispelRecords.ContainsKey(dispelRecord.MonsterNameMLId))
            {
                continue;
            }

            DispelRecords.Add(dispelRecord.MonsterNameMLId, dispelRecord.RecordTimes);
        }

        DeathRecords = new Dictionary<int, int>();
        var read_DeathRecords = data.DeathRecords;
        foreach (var deathRecord in read_DeathRecords)
        {
            if (DeathRecords.ContainsKey(deathRecord.MonsterNameMLId))
            {
                continue;
            }

            DeathRecords.Add(deathRecord.MonsterNameMLId, deathRecord.RecordTimes);
        }

        FollowingNPCPrefabPath = new HashSet<string>();
        var read_FollowingNPCPrefabPath = data.FollowingNPCPrefabPathes;
        foreach (var prefabPath in read_FollowingNPCPrefabPath)
        {
            FollowingNPCPrefabPath.Add(prefabPath);
        }

        // Always ends with exactly four slots. A save holding ["a", "b"] becomes ["a", "b", "",
        // ""], and a save holding six names keeps only the first four.
        ArtifactSlots = new string[4];
        List<string> arti_Slots = data.ArtifactSlots;
        for (int i = 0; i < ArtifactSlots.Length; i++)
        {
            if (i < arti_Slots.Count)
            {
                ArtifactSlots[i] = arti_Slots[i];
            }
            else
            {
                ArtifactSlots[i] = string.Empty;
            }
        }

        ArtifactCurrentSlot = data.ArtifactCurrentSlot;

        // Always ends with exactly six slots. Missing entries are filled with 0, which means
        // empty.
        StorySlots = new int[6];
        List<int> storySlots = data.StorySlots;
        for (int i = 0; i < StorySlots.Length; i++)
        {
            if (i < storySlots.Count)
            {
                StorySlots[i] = storySlots[i];
            }
            else
            {
                StorySlots[i] = 0;
            }
        }

        // The save lists each story's level. Stories without an entry get level 1 the first time
        // GetStoryLevel asks for them.
        StoryId_Level = new Dictionary<int, int>();
        List<StoryLevelSaveData> storyLevels = data.StoryLevel;
        foreach (var storyLevel in storyLevels)
        {
            StoryId_Level.Add(storyLevel.StoryId, storyLevel.Level);
        }

        HideInstances = new List<int>();
        HideInstances.AddRange(data.HideInstances);

        EventMarks = new Dictionary<string, int>();
        // EventNames and EventValues are paired by index, and entries past the shorter list are
        // ignored. Three names with two values give two marks.
        int min = Math.Min(data.EventNames.Count, data.EventValues.Count);
        for (int i = 0; i < min; i++)
        {
            if (EventMarks.ContainsKey(data.EventNames[i]))
            {
                continue;
            }

            EventMarks.Add(data.EventNames[i], data.EventValues[i]);
        }
    }

    public EProtagnist CharacterEnum { get; set; }

    public int Difficulty
    {
        get { return _difficulty; }
        // Setting 0 latches HasBeenEasy to true. Setting another value later never clears the
        // latch.
        set
        {
            _difficulty = value;
            if (_difficulty == 0)
            {
                HasBeenEasy = true;
            }
        }
    }

    // 是否进行了不止一轮的游戏
    public bool IsInMultiWorlds
    {
        get { return Worlds > 1; }
    }

    /// <summary>
    ///     是否通关
    /// </summary>
    public bool Cleared { get; set; }

    //总游戏时间
    public float PlayedTime { get; set; }

    public int ExSupplies { get; set; }

    public int HealedTimes { get; set; }

    /// <summary>
    ///     通关的有多少章
    /// </summary>
    public int ChapterIndex { get; set; }

    /// <summary>
    ///     复活点
    /// </summary>
    public int RevivePageId { get; set; }

    /// <summary>
    ///     专用来做红石刷新所所用
    /// </summary>
    /// <value>The page identifier.</value>
    public int PageId { get; set; }

    /// <summary>
    ///     角色的出生点
    /// </summary>
    /// <value>The port identifier.</value>
    public int PortId { get; set; }

    /// <summary>
    ///     是否朝向右方
    /// </summary>
    /// <value><c>true</c> if facing right; otherwise, <c>false</c>.</value>
    public bool FacingRight { get; set; }


    /// <summary>
    ///     玩家的HP属性
    /// </summary>
    public float RemainHP { get; private set; }

    /// <summary>
    ///     玩家的等级属性
    /// </summary>
    /// <value>The level.</value>
    public int Level
    {
        get { return _level; }
        set
        {
            // Clamps to 1 and LevelCapacity. With a capacity of 30, setting 45 stores 30 and
            // setting 0 stores 1.
            _level = Mathf.Clamp(value, 1, Singleton<ManagerRoot>.Instance.GlobalCfg.LevelCapacity);
            // Properties and achievements are updated only while an agent with PlayerProp is
            // linked. LinkAgent refreshes properties without going through this setter, so the
            // level-30 achievement is checked only when Level is assigned while linked.
            if (_linkedAgent && _linkedAgent.Target.PlayerProp != null)
            {
                _linkedAgent.Target.PlayerProp.RereshPropertiesToLevel(_level);
                if (_level >= 30)
                {
                    if (CharacterEnum == EProtagnist.LuYunChuan)
                        Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.TopLevel_LYC);
                    else if (CharacterEnum == EProtagnist.XiaHouXue)
                        Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.TopLevel_XHX);
                }
            }
        }
    }

    public int Soul
    {
        get { return _soul; }
        // Floors at zero. A Soul of 10 changed by -25 becomes 0.
        private set { _soul = Mathf.Max(0, value); }
    }

    public int Essence
    {
        get { return GetStoryItemCount(XUtil.GetGGC().EssenceItemId); }
        // Essence is the count of the EssenceItemId story item. Writing goes through
        // SetStoryItemCount, so there are no new-module flags or HUD updates, and a value of 0 or
        // below removes the item. For example, 5 plus -8 removes it and Essence then reads 0.
        set { SetStoryItemCount(XUtil.GetGGC().EssenceItemId, value); }
    }

    /// <summary>
    ///     玩家当前拥有的所有魔剑
    /// </summary>
    /// <value>The weapons.</value>
    public Dictionary<string, Artifact.Artifact> Artifacts { get; set; }

    /// <summary>
    /// Filled only by the load constructor, and used by LinkAgent to choose which artifact to
    /// equip. FillSavaData saves the name of EquipedArtifact instead.
    /// </summary>
    public string SavedEquipedArtifactName { get; set; }

    /// <summary>
    /// The setter is private. Equipping and unequipping go through TakeOnArtifact,
    /// TakeOnArtifact_Simulate and TakeOffArtifact, which also move skills and the mana listener.
    /// </summary>
    public Artifact.Artifact EquipedArtifact
    {
        get { return _equipedArtifact; }
        private set { _equipedArtifact = value; }
    }

    /// <summary>
    /// Artifact names by slot index, with the length fixed at four by both constructors.
    /// GetArtifactSlotIndex looks names up here.
    /// </summary>
    public string[] ArtifactSlots { get; private set; }

    /// <summary>
    /// Story ids by slot index, with the length fixed at six. 0 means an empty slot.
    /// </summary>
    public int[] StorySlots { get; private set; }

    public Dictionary<int, int> StoryId_Level { get; private set; }

    /// <summary>
    /// Index of the selected artifact slot. It is set by SelectArtifactSlot and compared in
    /// SetArtifactSlot.
    /// </summary>
    public int ArtifactCurrentSlot { get; private set; }

    /// <summary>
    ///     玩家当前拥有的所有道具
    /// </summary>
    /// <value>The items.</value>
    public Dictionary<int, StoryItem> StoryItems { get; set; }

    /// <summary>
    ///     通过的关卡
    /// </summary>
    /// <value>The clear instance S.</value>
    public Dictionary<int, StageInstance> ClearInstanceS { get; set; }

    /// <summary>
    ///     已经进入过/发现过的关卡的列表(没有通关)
    /// </summary>
    /// <value>The list of instance unlock.</value>
    public List<int> HideInstances { get; set; }

    /// <summary>
    ///     [邪] 任务标记，如果邪的Story里面需要做出特殊的交互，就需要任务标记，任务标记可以来自“水滴”，“关卡状态”，“章节”等
    /// </summary>
    /// <value>The mission marks.</value>
    public HashSet<int> MissionMarks { get; set; }

    /// <summary>
    ///     激活的庙的列表
    /// </summary>
    /// <value>The shrine pages.</value>
    public HashSet<int> ActivedShrinePages { get; set; }

    /// <summary>
    ///     解锁的跳转点
    /// </summary>
    /// <value>The teleport pages.</value>
    public HashSet<int> TeleportPages { get; set; }
    
    /// <summary>
    ///     已经去过的地点
    /// </summary>
    /// <value>The teleport pages.</value>
    public HashSet<int> TraveledPages { get; set; }

    /// <summary>
    ///     解锁的怪物记录（因为某些怪物会有很吓人的造型，所以不会在游戏开始时就全部解锁）
    /// </summary>
    /// <value>The unlock monster records.</value>
    public HashSet<int> UnlockMonsterRecords { get; set; }

    /// <summary>
    ///     怪物解除种类-次数记录
    /// </summary>
    /// <value>The dispel records.</value>
    public Dictionary<int, int> DispelRecords { get; set; }

    /// <summary>
    ///     怪物被玩家杀掉的种类-次数记录
    /// </summary>
    /// <value>The dispel records.</value>
    public Dictionary<int, int> DeathRecords { get; set; }

    /// <summary>
    ///     玩家曾经带过的NPC的prefab地址
    /// </summary>
    /// <value>The prefab path.</value>
    public HashSet<string> FollowingNPCPrefabPath { get; set; }

    /// <summary>
    ///     事件标记，可用于水滴
    /// </summary>
    public Dictionary<string, int> EventMarks { get; set; }

    /// <summary>
    /// True by default for a fresh run, and copied to and from the save unchanged by this class.
    /// </summary>
    public bool IsFirstExercise = true;

    /// <summary>
    /// Reads the potion count from SaveDataManager's CurrProtagData, not from this instance's
    /// StoryItems. The two match only while this object is the current one.
    /// </summary>
    public int PotionCount
    {
        get
        {
            int count = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(XUtil.GetGGC().PotionItemId);
            return count;
        }
    }

    /// <summary>
    /// Starts at PotionCD so a potion is usable at once. Reading GlobalCfg here means ManagerRoot
    /// must already exist whenever an instance is created.
    /// </summary>
    [SerializeField]
    private float _potionCDTimer = Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCD;
    private bool _potionReady
    {
        // A potion is usable only when at least one is held and the timer has reached PotionCD.
        // Update raises the timer and UsePotion resets it to 0.
        get { return PotionCount > 0 && _potionCDTimer >= Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCD; }
    }

    public void SetProtagnistEnum(EProtagnist eProtagnist)
    {
        CharacterEnum = eProtagnist;
        // Only the two named protagonists get starting pages. None and any other value leave
        // RevivePageId and PageId unchanged.
        switch (CharacterEnum)
        {
            case EProtagnist.None:
                break;
            case EProtagnist.LuYunChuan:
                RevivePageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.LYCFirstScenePage;
                PageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.LYCFirstScenePage;
                break;
            case EProtagnist.XiaHouXue:
                RevivePageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.XHXFirstScenePage;
                PageId = Singleton<ManagerRoot>.Instance.ReleaseCfg.XHXFirstScenePage;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Appends into data's lists instead of replacing them. The artifact, story item, stage,
    /// dispel, death and event-name entries skip any key already present in data, so an existing
    /// entry there wins. The module lists and HideInstances are cleared and rewritten. The
    /// remaining lists are added to with no check, so a fresh data object should be passed each
    /// time.
    /// </summary>
    public void FillSavaData(ProtagSaveData data)
    {
        if (_linkedAgent)
        {
            data.SaveTime = System.DateTime.Now.ToFileTime();
        }

        data.Difficulty = Difficulty;
        data.HasBeenEasy = HasBeenEasy;
        data.Worlds = Worlds;
        data.Cleared = Cleared;
        // Stored rounded up to whole units: 12.1 is written as 13.
        data.PlayedTime = Mathf.CeilToInt(PlayedTime);
        data.ExSupplies = ExSupplies;
        data.HealedTimes = HealedTimes;

        data.CharacterEnum = CharacterEnum;
        data.ChapterIndex = ChapterIndex;
        data.ShrinePageId = RevivePageId;
        data.PageId = PageId;
        data.PortId = PortId;
        // Facing and HP come from the live agent when one is linked. Otherwise they fall back to
        // true and 100000000f; this instance's FacingRight and RemainHP are not read or updated
        // here.
        data.FacingRight = _linkedAgent ? _linkedAgent.Target.IsFacingRight : true;
        data.RemainHP = _linkedAgent ? _linkedAgent.Target.Properties.Hp.PropValue : 100000000f;
        data.RemainPotion = PotionCount;
        data.Level = Level;
        data.Soul = Soul;

        data.IsFirstExercise = IsFirstExercise;

        // Each owned artifact produces its own save record, which is added unless data already
        // contains an equal one.
        var artifacts = Artifacts;
        foreach (KeyValuePair<string, Artifact.Artifact> kvp in artifacts)
        {
            ArtifactSaveData artifactSaveData = kvp.Value.GenerateSaveData();
            if (!data.SavedArtifactDatas.Contains(artifactSaveData))
            {
                data.SavedArtifactDatas.Add(artifactSaveData);
            }
        }

        data.EquipedArtifactName = EquipedArtifact != null ? EquipedArtifact.UniqueName : string.Empty;

        var storyItems = StoryItems;
        foreach (KeyValuePair<int, StoryItem> kvp in storyItems)
        {
            // Linear scan of data's items for a matching id, so an item already present in data is
            // not written twice.
            bool isContains = false;
            foreach (var itemSaveData in data.StoryItems)
            {
                if (itemSaveData.Id == kvp.Key)
                {
                    isContains = true;
                    break;
                }
            }

            if (!isContains)
            {
                data.StoryItems.Add(new ItemSaveData { Id = kvp.Key, Count = kvp.Value.Count });
            }
        }

        var clearInstanceS = ClearInstanceS;
        foreach (KeyValuePair<int, StageInstance> kvp in clearInstanceS)
        {
            bool isContains = false;
            foreach (var stageInstance in data.ClearInstanceS)
            {
                if (stageInstance.InstanceId == kvp.Value.InstanceId)
                {
                    isContains = true;
                    break;
                }
            }

            if (!isContains)
            {
                // Writes a new StageInstance with the listed fields copied, so the save list holds
                // separate objects from ClearInstanceS.
                data.ClearInstanceS.Add(new StageInstance
                {
                    InstanceId = kvp.Value.InstanceId,
                    Difficulty = kvp.Value.Difficulty,
                    Cleared = kvp.Value.Cleared,
                    CurrentClearSecond = kvp.Value.CurrentClearSecond,
                    FastestClearSecond = kvp.Value.FastestClearSecond,
                    HasFirstReward = kvp.Value.HasFirstReward,
                    HasClearRewardO = kvp.Value.HasClearRewardO,
                    HasClearRewardS = kvp.Value.HasClearRewardS,
                    HasClearRewardT = kvp.Value.HasClearRewardT
                });
            }
        }

        // Both pairs of parallel lists are cleared and refilled together, so each index in
        // NewModules still lines up with the same index in ModuleIds, as the loader expects.
        data.NewModules.Clear();
        data.ModuleIds.Clear();
        foreach (var pair in _dictNewIds_module)
        {
            data.NewModules.Add((int)pair.Key);
            NewModuleInfo infos = new NewModuleInfo();
            infos.Ids.AddRange(pair.Value);
            data.ModuleIds.Add(infos);
        }

        data.NewModules_Done.Clear();
        data.ModuleIds_Done.Clear();
        foreach (var pair in _dictNewIds_module_Done)
        {
            data.NewModules_Done.Add((int)pair.Key);
            NewModuleInfo infos = new NewModuleInfo();
            infos.Ids.AddRange(pair.Value);
            data.ModuleIds_Done.Add(infos);
        }

        var missionMarks = MissionMarks;
        foreach (int key in missionMarks)
        {
            data.MissionMarks.Add(key);
        }

        var actived = ActivedShrinePages;
        foreach (int key in actived)
        {
            data.ActivedShrinePages.Add(key);
        }

        var teleportPages = TeleportPages;
        foreach (int key in teleportPages)
        {
            data.TeleportPages.Add(key);
        }
        
        var traveledPages = TraveledPages;
        foreach (int key in traveledPages)
        {
            data.TraveledPages.Add(key);
        }

        var Unlock = UnlockMonsterRecords;
        foreach (int key in Unlock)
        {
            data.UnlockMonsterRecords.Add(key);
        }

        var record = DispelRecords;
        foreach (KeyValuePair<int, int> kvp in record)
        {
            bool isContains = false;
            foreach (var monsterRecord in data.DispelRecords)
            {
                if (monsterRecord.MonsterNameMLId == kvp.Key)
                {
                    isContains = true;
                    break;
                }
            }

            if (!isContains)
            {
                data.DispelRecords.Add(new MonsterRecord { MonsterNameMLId = kvp.Key, RecordTimes = kvp.Value });
            }
        }

        var death = DeathRecords;
        foreach (KeyValuePair<int, int> kvp in death)
        {
            bool isContains = false;
            foreach (var monsterRecord in data.DeathRecords)
            {
                if (monsterRecord.MonsterNameMLId == kvp.Key)
                {
                    isContains = true;
                    break;
                }
            }

            if (!isContains)
            {
                data.DeathRecords.Add(new MonsterRecord { MonsterNameMLId = kvp.Key, RecordTimes = kvp.Value });
            }
        }

        // Replaces this object's follower paths with those of the followers StageManager currently
        // holds before saving. Paths loaded earlier that are not following now are dropped from
        // both this object and the save.
        FollowingNPCPrefabPath.Clear();
        foreach (FollowerNPC follower in Singleton<StageManager>.Instance.Follwers)
        {
            FollowingNPCPrefabPath.Add(follower.PrefabPath);
        }

        var follwings = FollowingNPCPrefabPath;
        foreach (var path in follwings)
        {
            data.FollowingNPCPrefabPathes.Add(path);

        }

        // All four slots are written, empty strings included, so the loader reads back exactly
        // four.
        for (int i = 0; i < ArtifactSlots.Length; i++)
        {
            data.ArtifactSlots.Add(ArtifactSlots[i]);
        }

        data.ArtifactCurrentSlot = ArtifactCurrentSlot;

        for (int i = 0; i < StorySlots.Length; i++)
        {
            data.StorySlots.Add(StorySlots[i]);
        }

        foreach (var pair in StoryId_Level)
        {
            StoryLevelSaveData levelSaveData = new StoryLevelSaveData();
            levelSaveData.StoryId = pair.Key;
            levelSaveData.Level = pair.Value;
            data.StoryLevel.Add(levelSaveData);
        }

        // HideInstances is cleared and rewritten in full, unlike the merge-style lists above.
        data.HideInstances.Clear();
        data.HideInstances.AddRange(HideInstances);

        // Names and values are appended as a pair, keeping the two lists aligned by index for the
        // loader.
        foreach (KeyValuePair<string, int> markKvp in EventMarks)
        {
            bool isContains = false;
            foreach (var markName in data.EventNames)
            {
                if (markName == markKvp.Key)
                {
                    isContains = true;
                    break;
                }
            }

            if (!isContains)
            {
                data.EventNames.Add(markKvp.Key);
                data.EventValues.Add(markKvp.Value);
            }
        }
    }

    public void Update(float deltaTime)
    {
        // The timer keeps growing past PotionCD with no cap. Only the HUD value below is clamped.
        _potionCDTimer += deltaTime;
        ProtagnistHUDCtrl ctrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
        if (ctrl)
        {
            // Shows cooldown progress from 0 to 1. With a PotionCD of 10, a timer of 4 shows 0.4
            // and a timer of 25 shows 1.
            ctrl.SetPotionCDPercent(Mathf.Clamp01(_potionCDTimer / Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCD));
        }
    }

    public void LinkAgent(ProtagnistAgent agent)
    {
        // An agent that tests false takes the unlink branch below.
        if (agent)
        {
            _linkedAgent.SetNewTarget(agent);
            if (_linkedAgent)
            {
                _linkedAgent.Target.AbilityMgr.SetDefaultSkill(agent.PlayerProp.ConfigData.DefaultSkillId);
                // Properties are first refreshed to the stored Level, then HP and facing are
                // copied onto the agent, and after that the skills are equipped.
                _linkedAgent.Target.PlayerProp.RereshPropertiesToLevel(Level);
                _linkedAgent.Target.PlayerProp.Hp.PropValue = RemainHP;
                _linkedAgent.Target.PlayerProp.Hp.PropFollow = RemainHP;
                _linkedAgent.Target.SetFaceToRight(FacingRight);

                SoulPointHUDCtrl soulCtrl = Singleton<UIManager>.Instance.GetUI<SoulPointHUDCtrl>(EMenuType.SoulPointHUD);
                if (soulCtrl)
                {
                    soulCtrl.RefreshSoulNumber(Soul);
                }

                // Equips the saved artifact through TakeOnArtifact, which first takes off whatever
                // EquipedArtifact already holds. It then adds the active skills of the character's
                // main artifact.
                TakeOnArtifact(SavedEquipedArtifactName);
                TakeOnArtifactMain();

                // Story skills are applied through BattleManager2D's current player agent, not
                // through _linkedAgent.
                TakeOnAllStory();
            }
        }
        else
        {
            // Runs before the target is cleared, because TakeOffArtifact removes skills only while
            // an agent is still linked. Story skills are not taken off in this branch.
            TakeOffArtifact();
            _linkedAgent.SetNewTarget(agent);
            var soulCtrl = Singleton<UIManager>.Instance.GetUI<SoulPointHUDCtrl>(EMenuType.SoulPointHUD);
            if (soulCtrl)
            {
                soulCtrl.RefreshSoulNumber(Soul);
            }

            var ctrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
            if (ctrl)
            {
                ctrl.ClearSkillIcon();
            }
        }
    }

    public void ModifyLevel(int level, bool increase = false)
    {
        // With increase true the amount is added; otherwise it replaces the level. Both cases go
        // through the Level setter's clamp: Level 5 with (3, true) becomes 8, and with (3) it
        // becomes 3.
        Level = increase ? Level + level : level;
    }

    public void ModifySoul(int amount)
    {
        // A zero amount returns at once, without any stat or HUD update.
        if (amount == 0)
        {
            return;
        }

        // Only gains count toward the NumTotalSouls platform stat. Losses lower Soul but add
        // nothing to the stat.
        if (amount > 0)
        {
            Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumTotalSouls, amount);
        }

        // The HUD receives the requested change and the floored total. From 10, a change of -25
        // sends (-25, 0).
        Soul += amount;
        SoulPointHUDCtrl ctrl = Singleton<UIManager>.Instance.GetUI<SoulPointHUDCtrl>(EMenuType.SoulPointHUD);
        if (ctrl)
        {
            ctrl.AddSoul(amount, Soul);
        }
    }

    public void ModifyEssence(int amount)
    {
        Essence += amount;
    }

    public void UsePotion()
    {
        // A potion is used only when it is ready, an agent is linked and alive, and HP is below
        // full. Any failure plays the negative UI sound and changes nothing.
        if (_potionReady && _linkedAgent && !_linkedAgent.Target.IsDead && _linkedAgent.Target.Properties.Hp.PropPercent < 1)
        {
            Singleton<AudioManager>.Instance.PlayUISound(EUISound.TakePotion);

            // The heal is measured as HP after minus HP before, so the flash and stats show what
            // was actually restored. The requested fraction is PotionHealFactor times the agent's
            // PotionFactor.
            float hpBefore = _linkedAgent.Target.Properties.Hp.PropValue;
            _linkedAgent.Target.ChangeHpByPercent(Singleton<ManagerRoot>.Instance.GlobalCfg.PotionHealFactor * _linkedAgent.Target.Properties.PotionFactor);
            float hpAfter = _linkedAgent.Target.Properties.Hp.PropValue;

            _linkedAgent.Target.AbilityMgr.ResponseCombatEvent(ECombatEventType.UsePotion);

            ProtagnistHUDCtrl ctrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
            if (ctrl)
            {
                ctrl.RecoverFlash(ECharPropType.HP, hpAfter - hpBefore);
                ctrl.UsePotion();
            }

            _potionCDTimer = 0;
            ++HealedTimes;

            Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumHealCount, 1);

            float healedHp = hpAfter - hpBefore;
            // Truncated to an int for the stat, so a heal of 30.7 adds 30.
            Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumHealAmount, (int)healedHp);

            // Spending the potion comes last, and AddPotion notifies the potion listener with the
            // reduced count.
            AddPotion(-1);
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayUISound(EUISound.Nagetive);
        }
    }

    public void AddPotion(int count)
    {
        // The change is trimmed so the result stays within 0 and PotionCapacity. With 2 potions
        // and a capacity of 3, +5 becomes +1 and -4 becomes -2. A resulting count of 0 removes the
        // potion item through ChangeStoryItemCount.
        int addCount = Mathf.Clamp(PotionCount + count, 0, Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCapacity) - PotionCount;
        ChangeStoryItemCount(XUtil.GetGGC().PotionItemId, addCount);

        if (_onPotionChange != null)
            _onPotionChange(PotionCount);
    }

    public void SetPotionCount(int count)
    {
        // Only raises the count, never lowers it. From 1 toward a target of 3 with a capacity of 3
        // it adds 2; from 3 toward 1 the offset is 0 and neither the item nor the listener is
        // touched.
        int offset = Mathf.Max(0, Mathf.Min(count, Singleton<ManagerRoot>.Instance.GlobalCfg.PotionCapacity) - PotionCount);
        if (offset > 0)
        {
            ChangeStoryItemCount(XUtil.GetGGC().PotionItemId, offset);

            if (_onPotionChange != null)
                _onPotionChange(PotionCount);
        }
    }

    public void SetPotionChangeListoner(Action<int> act)
    {
        _onPotionChange = act;
        if (act != null)
        {
            // The new listener is called once at once with the current count, so it starts in
            // sync.
            act(PotionCount);
        }
    }

    public void AddDispelRecord(int monsterId, int count = 1)
    {
        int curCount;
        if (DispelRecords.TryGetValue(monsterId, out curCount))
        {
            DispelRecords[monsterId] = curCount + count;
        }
        else
        {
            DispelRecords.Add(monsterId, count);
        }
    }

    public int GetDispelRecord(int monsterId)
    {
        int curCount;
        // A monster with no record leaves curCount at 0, so the result is 0.
        DispelRecords.TryGetValue(monsterId, out curCount);
        return curCount;
    }

    public void AddUnLockMonster(int monsterId)
    {
        if (!UnlockMonsterRecords.Contains(monsterId))
        {
            UnlockMonsterRecords.Add(monsterId);
            // Only on first unlock. If the monster has a config with a positive Name, that Name
            // id, not the monster id, is flagged new under MonsterGuide.
            if (ConfigManager.MonsterConfigs.ConfigDict.Contains(monsterId))
            {
                var config = ConfigManager.MonsterConfigs.ConfigDict[monsterId];
                if (config.Name > 0)
                {
                    AddNewModule(ENewModule.MonsterGuide, config.Name);
                }
            }
        }
    }

    public void AddDeathRecord(int monsterId)
    {
        int curCount;
        if (DeathRecords.TryGetValue(monsterId, out curCount))
        {
            DeathRecords[monsterId] = curCount + 1;
        }
        else
        {
            DeathRecords.Add(monsterId, 1);
        }
    }

    public int GetDeathRecord(int monsterId)
    {
        int curCount;
        DeathRecords.TryGetValue(monsterId, out curCount);
        return curCount;
    }

    public int GetTotalDeath()
    {
        int count = 0;
        // Totals every death count across all monsters; with no records the result is 0.
        foreach (var pair in DeathRecords)
        {
            count += pair.Value;
        }
        return count;
    }

    public bool CheckValidModule(ENewModule module)
    {
        // True when the module has at least one pending id, which can include -1.
        List<int> ls = null;
        if (_dictNewIds_module.TryGetValue(module, out ls))
        {
            return ls.Count > 0;
        }
        return false;
    }

    public bool CheckValidModule(ENewModule module, int id)
    {
        List<int> ls_done = null;
        // A seen id wins: if the id is in the Done list, the result is false even when it is also
        // pending.
        if (_dictNewIds_module_Done.TryGetValue(module, out ls_done))
        {
            if (ls_done.Contains(id))
            {
                return false;
            }
        }

        List<int> ls = null;
        if (_dictNewIds_module.TryGetValue(module, out ls))
        {
            return ls.Contains(id);
        }
        return false;
    }

    public void AddNewModule(ENewModule module, int id = -1)
    {
        // Only non-negative ids are checked against the seen list. -1 can always be flagged again,
        // while an id such as 4 that was removed before is ignored.
        if (id >= 0)
        {
            List<int> ls_done = null;
            if (_dictNewIds_module_Done.TryGetValue(module, out ls_done))
            {
                if (ls_done.Contains(id))
                {
                    return;
                }
            }
        }

        List<int> ls = null;
        if (!_dictNewIds_module.TryGetValue(module, out ls))
        {
            ls = new List<int>();
            _dictNewIds_module.Add(module, ls);
        }

        // An id is never listed twice for one module.
        if (!ls.Contains(id))
        {
            ls.Add(id);
        }
    }

    public void RemoveModule(ENewModule module, int id = -1)
    {
        if (!_dictNewIds_module.ContainsKey(module))
            return;

        // With id -1 the module's whole pending list is dropped. Otherwise only that id is
        // removed. Either way the id is then recorded as seen. Pending Story [4, 9] with
        // RemoveModule(Story, 4) leaves pending [9] and seen [4].
        if (id == -1)
        {
            _dictNewIds_module.Remove(module);
        }
        else
        {
            List<int> ls = null;
            if (_dictNewIds_module.TryGetValue(module, out ls))
            {
                ls.Remove(id);
            }
        }

        // Nothing reaches this point unless the module had a pending list, because of the early
        // return above.
        List<int> ls_done = null;
        if (!_dictNewIds_module_Done.TryGetValue(module, out ls_done))
        {
            ls_done = new List<int>();
            _dictNewIds_module_Done.Add(module, ls_done);
        }

        if (!ls_done.Contains(id))
        {
            ls_done.Add(id);
        }
    }

    private void OnArtifactSkillNodeActivationChanged(Artifact.Artifact arti, int skillId, bool activate)
    {
        // Both characters' main artifact names are matched whichever character is playing. Node
        // changes on those artifacts, or on the equipped artifact, go to the linked agent.
        bool isMainArti = 
            string.Equals(arti.UniqueName, XUtil.GetRealseCfg().LYCArtifactMain)
            || string.Equals(arti.UniqueName, XUtil.GetRealseCfg().XHXArtifactMain);
        // Changes on any other owned artifact only update the artifact itself. Those skills reach
        // the agent later, when that artifact is equipped.
        if (isMainArti || arti == EquipedArtifact)
        {
            if (_linkedAgent)
            {
                if (activate)
                {
                    _linkedAgent.Target.AbilityMgr.EquipSkill(skillId);
                }
                else
                {
                    _linkedAgent.Target.AbilityMgr.TakeOffSkill(skillId);
                }
            }
        }
    }

    public void SetArtifactManaChangeListoner(Action<int, int, bool> act)
    {
        _onCurrentManaChange = act;
        if (act != null)
        {
            if (EquipedArtifact != null)
            {
                // The new listener is synced at once. With nothing equipped it receives (0, 0,
                // false).
                act((int)EquipedArtifact.RemainMana, EquipedArtifact.ManaCapacity, true);
            }
            else
            {
                act(0, 0, false);
            }
        }
    }

    private void OnEquipedArtifactManaChanged(int remainMana, int manaCapacity, bool follow)
    {
        // Registered on the equipped artifact by TakeOnArtifact, and cleared by TakeOffArtifact,
        // so only the equipped artifact's mana reaches the listener.
        if (_onCurrentManaChange != null)
            _onCurrentManaChange(remainMana, manaCapacity, follow);
    }

    public void ChangeEquipedArtifactMana(int amount)
    {
        if (EquipedArtifact != null)
        {
            // The sound check runs before the mana changes, because it compares the old mana
            // against the change.
            PlayManaFullAudio(amount);
            EquipedArtifact.RemainMana += amount;
        }
    }

    public void ChangeEquipedArtifactManaByPercent(float percent)
    {
        if(EquipedArtifact != null)
        {
            // The change is percent times capacity, truncated: 0.25 of 90 is 22.5, so 22 is passed
            // to the sound check and 22 is added.
            PlayManaFullAudio((int)(percent * EquipedArtifact.ManaCapacity));
            EquipedArtifact.RemainMana += (int)(percent * EquipedArtifact.ManaCapacity);
        }
    }

    private void PlayManaFullAudio(int deltaAmount)
    {
        // Plays the full sound only when mana goes from not full to full. With a capacity of 100,
        // mana 80 plus 25 plays it, while a gain at 100 does not, since the percent is already
        // 0.999 or more. Callers must have checked that an artifact is equipped.
        if (EquipedArtifact.RemainManaPercent < 0.999f && EquipedArtifact.RemainMana + deltaAmount >= EquipedArtifact.ManaCapacity)
            Singleton<AudioManager>.Instance.PlaySoundClip(
                   Singleton<ManagerRoot>.Instance.GlobalCfg.ManaFullSound,
                   XUtil.GetBaseAudioABName()
            );
    }

    public float GetEquipedArtifactMana()
    {
        // Reads 0 when no artifact is equipped.
        return EquipedArtifact != null ? EquipedArtifact.RemainMana : 0;
    }

    public float GetEquipedArtifactManaPercent()
    {
        return EquipedArtifact != null ? EquipedArtifact.RemainManaPercent : 0;
    }

    public bool IsTakeOnStory(int storyId)
    {
        bool hasTaken = false;
        // Scans all six slots. Asking for id 0 returns true whenever any slot is empty.
        for (int i = 0; i < StorySlots.Length; i++)
        {
            if (StorySlots[i] == storyId)
            {
                hasTaken = true;
                break;
            }
        }
        return hasTaken;
    }

    public void TakeOnAllStory()
    {
        if (StorySlots != null)
        {
            // Re-applies each slot in place. TakeOnStory first takes the slot's story off, which
            // clears it, then writes the same id back and equips its skills again at the current
            // level.
            for (int i = 0; i < StorySlots.Length; i++)
            {
                TakeOnStory(StorySlots[i], i);
            }
        }
    }

    public void TakeOffAllStory()
    {
        if (StorySlots != null)
        {
            // Each call clears the first slot holding that id and removes its skills when the
            // player agent is valid, so every slot with a positive id ends empty.
            for (int i = 0; i < StorySlots.Length; i++)
            {
                TakeOffStory(StorySlots[i]);
            }
        }
    }

    public void UpgradeStoryLevel(int storyId)
    {
        // The first upgrade of an unknown story stores 1 through GetStoryLevel and then 2. The new
        // level is pushed onto that story's skills on BattleManager2D's current agent, whether or
        // not the story is in a slot.
        int curLevel = GetStoryLevel(storyId);
        StoryId_Level[storyId] = ++curLevel;
        StoryItem nextLevel = GetStoryItem(storyId);
        if (nextLevel != null)
        {
            StoryItemConfigure.AddSkillList skillList = nextLevel.ConfigData.AddSkill;
            if (skillList.Count > 0)
            {
                int skillId = 0;
                for (int j = 0; j < skillList.Count; j++)
                {
                    skillId = skillList[j];
                    if (skillId > 0)
                    {
                        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.SetSkillLevel(skillId, GetStoryLevel(storyId));
                    }
                }
            }
        }
    }

    public int GetStoryLevel(int storyId)
    {
        int level;
        // Reading has a side effect: an unknown story gets level 1 stored, and FillSavaData will
        // then save it.
        if (!StoryId_Level.TryGetValue(storyId, out level))
        {
            level = 1;
            StoryId_Level.Add(storyId, level);
        }

        return level;
    }

    public int GetStoryIdBySlot(int slot)
    {
        // A slot at or past the end reads as 0, meaning empty.
        if(slot < StorySlots.Length)
        {
            return StorySlots[slot];
        }

        return 0;
    }

    public void TakeOnStory(int storyId, int slot)
    {
        // Inside the range, the story currently in that slot is taken off first. TakeOffStory
        // clears the first slot holding that id, which is this slot unless the id also sits in an
        // earlier one.
        if (slot < StorySlots.Length)
        {
            TakeOffStory(StorySlots[slot]);
            StorySlots[slot] = storyId;
        }

        // The item's skills are equipped whenever the story is owned, even when the slot was out
        // of range and nothing was recorded. Each positive skill id is equipped and then set to
        // the story's level.
        StoryItem item = GetStoryItem(storyId);
        if (item != null)
        {
            StoryItemConfigure.AddSkillList skillList = item.ConfigData.AddSkill;
            if (skillList.Count > 0)
            {
                int skillId = 0;
                for (int j = 0; j < skillList.Count; j++)
                {
                    skillId = skillList[j];
                    if (skillId > 0)
                    {
                        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.EquipSkill(skillId);
                        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.SetSkillLevel(skillId, GetStoryLevel(storyId));
                    }
                }
            }
        }
    }

    public void TakeOffStory_Simulate(int storyId)
    {
        // Removes the skills of a slotted story from BattleManager2D's current agent but leaves
        // the slot itself unchanged. Non-positive ids, unslotted stories and an invalid player
        // agent make it do nothing.
        if (storyId > 0)
        {
            for (int i = 0; i < StorySlots.Length; i++)
            {
                if (StorySlots[i] == storyId)
                {       
                    if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
                    {
                        StoryItem item = GetStoryItem(storyId);
                        if (item != null)
                        {
                            StoryItemConfigure.AddSkillList skillList = item.ConfigData.AddSkill;
                            if (skillList.Count > 0)
                            {
                                int skillId = 0;
                                for (int j = 0; j < skillList.Count; j++)
                                {
                                    skillId = skillList[j];
                                    if (skillId > 0)
                                    {
                                        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.TakeOffSkill(skillId);
                                    }
                                }
                            }
                        }
                    }

                    break;
                }
            }
        }
    }

    public void TakeOffStory(int storyId)
    {
        // The slot is cleared whether or not the player agent is valid. Skills are removed only
        // when it is valid. Only the first slot holding the id is affected.
        if (storyId > 0)
        {
            for (int i = 0; i < StorySlots.Length; i++)
            {
                if (StorySlots[i] == storyId)
                {
                    StorySlots[i] = 0;

                    if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
                    {
                        StoryItem item = GetStoryItem(storyId);
                        if(item != null)
                        {
                            StoryItemConfigure.AddSkillList skillList = item.ConfigData.AddSkill;
                            if (skillList.Count > 0)
                            {
                                int skillId = 0;
                                for (int j = 0; j < skillList.Count; j++)
                                {
                                    skillId = skillList[j];
                                    if (skillId > 0)
                                    {
                                        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.TakeOffSkill(skillId);
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }
    }

    public Artifact.Artifact AddArtifact(string name)
    {
        // An owned name returns the existing artifact unchanged. A name with no config returns
        // null and adds nothing.
        Artifact.Artifact artifact = GetOwnedArtifact(name);
        if (artifact == null)
        {
            Artifact.ArtifactData config = ConfigManager.ArtifactConfigs.Select(name) as Artifact.ArtifactData;
            // A new artifact starts from its config alone and gets the skill-node listener, but it
            // is neither slotted nor equipped here.
            if (config)
            {
                artifact = new Artifact.Artifact(config);
                artifact.SetSkillNodeActivationChangeListoner(OnArtifactSkillNodeActivationChanged);
                Artifacts.Add(name, artifact);
                ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
                if (data != null)
                {
                    string[] references = null;
                    if (data.CharacterEnum == EProtagnist.LuYunChuan)
                    {
                        references = XUtil.GetRealseCfg().LYCAllSkills;
                    }
                    else if (data.CharacterEnum == EProtagnist.XiaHouXue)
                    {
                        references = XUtil.GetRealseCfg().XHXAllSkills;
                    }
                }
            }
        }

        return artifact;
    }

    public Artifact.Artifact GetOwnedArtifact(string name)
    {
        Artifact.Artifact artifact = null;
        Artifacts.TryGetValue(name, out artifact);
        return artifact;
    }

    public int GetArtifactSlotIndex(string name)
    {
        // Returns the first slot with exactly that name, or -1 if none. Passing an empty string
        // finds the first empty slot.
        for (int i = 0; i < ArtifactSlots.Length; i++)
        {
            if (string.Equals(ArtifactSlots[i], name))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    ///     获取选中的魔剑名字
    /// </summary>
    /// <param name="slot"></param>
    /// <returns></returns>
    public string GetArtifactSlotName(int slot)
    {
        // Negative slots and slots past the end both read as an empty string.
        if (slot < 0)
        {
            return string.Empty;
        }

        if (ArtifactSlots.Length > slot)
        {
            return ArtifactSlots[slot];
        }

        return string.Empty;
    }

    public void SelectArtifactSlot(int slot)
    {
        if (slot < 0)
        {
            return;
        }

        // The slot is recorded even when it is past the end. Its name then reads as empty, so
        // TakeOnArtifact takes off the current artifact and equips nothing, and only while an
        // agent is linked.
        ArtifactCurrentSlot = slot;
        string name = GetArtifactSlotName(slot);
        TakeOnArtifact(name);
    }

    public void SetArtifactSlot(string name, int slot)
    {
        int s = Mathf.Clamp(slot, 0, 3);
        // The slot index is clamped to 0 through 3, so slot 7 writes index 3 and slot -2 writes
        // index 0.
        ArtifactSlots[s] = name;

        // In IsTAMode the same name is also written into the GameSettings array kept for the
        // current character, if that array has the index.
        if (Singleton<GameInfo>.Instance.IsTAMode)
        {
            string[] taSlots = null;
            ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
            if (data != null)
            {
                if (data.CharacterEnum == EProtagnist.LuYunChuan)
                {
                    taSlots = Singleton<SaveDataManager>.Instance.GameSettings.ArtifactTA_LYC;
                }
                else if (data.CharacterEnum == EProtagnist.XiaHouXue)
                {
                    taSlots = Singleton<SaveDataManager>.Instance.GameSettings.ArtifactTA_XHX;
                }
            }
            if (taSlots != null && s < taSlots.Length)
            {
                taSlots[s] = name;
            }
        }

        // When the edited slot is the selected one, the new name is equipped at once.
        if (ArtifactCurrentSlot == slot)
        {
            TakeOnArtifact(name);
        }
    }

    private void TakeOnArtifactMain()
    {
        // Equips only the active skills of the character's main artifact, not its base skill. It
        // reads _linkedAgent.Target without a check, so it must run while an agent is linked, as
        // it does in LinkAgent.
        if (CharacterEnum == EProtagnist.LuYunChuan)
        {
            Artifact.Artifact arti = GetOwnedArtifact(XUtil.GetRealseCfg().LYCArtifactMain);
            if (arti != null)
            {
                foreach (var skillId in arti.ActivedSkillIds)
                    _linkedAgent.Target.AbilityMgr.EquipSkill(skillId);
            }
        }
        else if(CharacterEnum == EProtagnist.XiaHouXue)
        {
            Artifact.Artifact arti = GetOwnedArtifact(XUtil.GetRealseCfg().XHXArtifactMain);
            if (arti != null)
            {
                foreach (var skillId in arti.ActivedSkillIds)
                    _linkedAgent.Target.AbilityMgr.EquipSkill(skillId);
            }
        }
    }

    public void TakeOnArtifact_Simulate(Artifact.Artifact artifact)
    {
        // Does nothing without a linked agent. With one, the current artifact is taken off, and a
        // null argument leaves nothing equipped.
        if (_linkedAgent)
        {
            TakeOffArtifact();

            if(artifact != null)
            {
                // The artifact passed in need not be in Artifacts. It gets the skill-node
                // listener, becomes EquipedArtifact with its base and active skills equipped, and
                // the slot fields are left unchanged.
                artifact.SetSkillNodeActivationChangeListoner(OnArtifactSkillNodeActivationChanged);
                EquipedArtifact = artifact;
                ProtagnistHUDCtrl ctrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
                if (ctrl)
                {
                    ctrl.SetArtifactIcon(EquipedArtifact);
                }

                EquipedArtifact.SetManaChangeListoner(OnEquipedArtifactManaChanged);
                _linkedAgent.Target.AbilityMgr.EquipSkill(EquipedArtifact.BaseSkillId);
                foreach (var skillId in EquipedArtifact.ActivedSkillIds)
                {
                    _linkedAgent.Target.AbilityMgr.EquipSkill(skillId);
                }
            }
        }
    }

    private bool TakeOnArtifact(string name)
    {
        if (_linkedAgent)
        {
            // The previous artifact is taken off first, so its skills and mana listener are
            // removed before the new ones are added. An unowned name therefore leaves nothing
            // equipped and returns false.
            TakeOffArtifact();

            Artifact.Artifact artifact = GetOwnedArtifact(name);
            if (artifact != null)
            {
                EquipedArtifact = artifact;
                ProtagnistHUDCtrl ctrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
                if (ctrl)
                {
                    ctrl.SetArtifactIcon(EquipedArtifact);
                }

                EquipedArtifact.SetManaChangeListoner(OnEquipedArtifactManaChanged);
                _linkedAgent.Target.AbilityMgr.EquipSkill(EquipedArtifact.BaseSkillId);
                foreach (var skillId in EquipedArtifact.ActivedSkillIds)
                {
                    _linkedAgent.Target.AbilityMgr.EquipSkill(skillId);
                }
                

                return true;
            }
        }

        return false;
    }

    public void TakeOffArtifact()
    {
        // The artifact HUD is reset even when no agent is linked.
        ProtagnistHUDCtrl ctrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
        if (ctrl)
        {
            ctrl.ResetArtifact();
        }

        // Skills are removed and EquipedArtifact cleared only while an agent is linked. Unlinked,
        // EquipedArtifact keeps its value.
        if (_linkedAgent && EquipedArtifact != null)
        {
            EquipedArtifact.SetManaChangeListoner(null);
            _linkedAgent.Target.AbilityMgr.TakeOffSkill(EquipedArtifact.BaseSkillId);
            foreach (var skillId in EquipedArtifact.ActivedSkillIds)
            {
                _linkedAgent.Target.AbilityMgr.TakeOffSkill(skillId);
            }
            
            EquipedArtifact = null;
        }
    }

    public int GetSlotIndexOfNullEquip()
    {
        return -1;
    }

    public void WearEquipment(int slotIndex, int equipId)
    {
        return;
    }

    public void TakeOffEquipment(int slotIndex)
    {
        return;
    }

    public void ReEquipSkill(int slotIndex, Action _betweenRequip = null)
    {
        return;
    }

    public bool HasSingleItem(int itemId)
    {
        bool single = false;
        StoryItemConfigure config;
        // True only when the item's config marks it Single and at least one is held. An id with no
        // config is never single.
        if (ConfigManager.ItemConfigs.ConfigDict.TryGetValue(itemId, out config))
        {
            single = config.Single == 1;
        }

        int count = GetStoryItemCount(itemId);

        return count > 0 && single;
    }

    public StoryItem ChangeStoryItemCount(int itemId, int amount = 1)
    {
        // A single item that is already owned is returned unchanged: no count change, no module
        // flag and no HUD notice.
        if (HasSingleItem(itemId))
        {
            return GetStoryItem(itemId);
        }

        StoryItem item = GetStoryItem(itemId);
        if (item != null)
        {
            item.Count += amount;
        }
        else
        {
            StoryItemConfigure config;
            // A new item is created only for a known id and a positive amount, and is then flagged
            // new under Story. An unknown id logs an error and returns null.
            if (ConfigManager.ItemConfigs.ConfigDict.TryGetValue(itemId, out config))
            {
                item = new StoryItem(config);
                if (amount > 0)
                {
                    item.Count = amount;
                    StoryItems.Add(itemId, item);
                    AddNewModule(ENewModule.Story, item.Id);
                }
            }
            else
            {
                Debug.LogErrorFormat("不存在id为 {0} 的StoryItem", itemId);

                return item;
            }
        }

        // A count of 0 or below removes the item and moves its id to the seen list, so adding it
        // again later does not flag it as new. For example, a potion count of 1 changed by -1
        // removes the potion item.
        if (item.Count <= 0)
        {
            StoryItems.Remove(itemId);
            RemoveModule(ENewModule.Story, item.Id);
        }

        // Story HUDs are told about every non-zero change, including losses and removals, with the
        // signed amount.
        if (item != null && amount != 0)
        {
            StoryListHUD storyListCtrl = Singleton<UIManager>.Instance.GetUI<StoryListHUD>(EMenuType.StoryListHUD);
            if (storyListCtrl)
            {
                storyListCtrl.AddStoryItem(item, amount);
            }

            StoryScrollCtrl storyScrollCtrl = Singleton<UIManager>.Instance.GetUI<StoryScrollCtrl>(EMenuType.StoryScrollHUD);
            if (storyScrollCtrl)
            {
                storyScrollCtrl.ShowStory(item, amount);
            }
        }

        return item;
    }

    public void SetStoryItemCount(int itemId, int count = 1)
    {
        // Sets the count directly. Unlike ChangeStoryItemCount it ignores the Single flag, flags
        // no modules and updates no HUD. A count of 0 or below removes the item.
        if (count <= 0)
        {
            StoryItems.Remove(itemId);
        }
        else
        {
            StoryItem item = GetStoryItem(itemId);
            if (item != null)
            {
                item.Count = count;
            }
            else
            {
                StoryItemConfigure config;
                if (ConfigManager.ItemConfigs.ConfigDict.TryGetValue(itemId, out config))
                {
                    item = new StoryItem(config);
                    item.Count = count;
                    StoryItems.Add(itemId, item);
                }
                else
                {
                    Debug.LogWarningFormat("不存在id为 {0} 的StoryItem", itemId);
                }
            }
        }
    }

    public StoryItem GetStoryItem(int itemId)
    {
        StoryItem item = null;
        StoryItems.TryGetValue(itemId, out item);
        return item;
    }

    public int GetStoryItemCount(int itemId)
    {
        StoryItem item = GetStoryItem(itemId);
        return item != null ? item.Count : 0;
    }

    public bool IsCleared(EProtagnist protagnist)
    {
        int clearCount = 0;
        // A missing mark reads as 0, meaning not cleared. This is separate from the Cleared
        // property, and RestartNewWorld resets it by clearing EventMarks.
        EventMarks.TryGetValue(XUtil.GetClearEventName(protagnist), out clearCount);
        return clearCount != 0;
    }

    public void SetCleared(EProtagnist protagnist, bool cleared)
    {
        // Overwrites the mark with 1 or 0 rather than adding to it.
        SetEventMark(XUtil.GetClearEventName(protagnist), cleared ? 1 : 0, false);
    }

    public void SetDifficulty(int difficulty)
    {
        Difficulty = difficulty;
    }

    public void HideInstance(int instanceId)
    {
        // Each instance id is listed at most once.
        if (!HideInstances.Contains(instanceId))
            HideInstances.Add(instanceId);
    }

    public void AddInstance(int instanceId)
    {
        StageInstance instance = null;
        // An existing record is kept as it is. Only missing ids get a default StageInstance.
        if (!ClearInstanceS.TryGetValue(instanceId, out instance))
        {
            instance = new StageInstance { InstanceId = instanceId };
            ClearInstanceS.Add(instanceId, instance);
        }
    }

    public StageInstance GetInstance(int instanceId)
    {
        StageInstance instance = null;
        ClearInstanceS.TryGetValue(instanceId, out instance);
        return instance;
    }

    public void RecordInstance(int instanceId, int sumSecond, int difficulty)
    {
        StageInstance instance = GetInstance(instanceId);
        // Ids never added through AddInstance are ignored.
        if (instance == null)
            return;

        instance.CurrentClearSecond = Mathf.Max(0, sumSecond);
        // A FastestClearSecond of 0 counts as unset. From 0, a run of 95 stores 95, a later 120
        // keeps 95, and 80 replaces it. Difficulty keeps the highest value recorded.
        if (instance.FastestClearSecond == 0 || sumSecond < instance.FastestClearSecond)
        {
            instance.FastestClearSecond = sumSecond;
        }

        if (difficulty > instance.Difficulty)
        {
            instance.Difficulty = difficulty;
        }
    }

    public void RestartNewWorld()
    {
        // Worlds is raised first, so IsInMultiWorlds is already true below and the
        // FirstPageInMultiWorld pages are chosen.
        Worlds++;
        EventMarks.Clear();
        Cleared = false;
        ChapterIndex = 0;

        // Only the two named protagonists get a new page. For other values, PageId and so
        // RevivePageId keep their old value.
        if (CharacterEnum == EProtagnist.LuYunChuan)
            PageId = IsInMultiWorlds ? XUtil.GetRealseCfg().LYCFirstPageInMultiWorld : XUtil.GetRealseCfg().LYCFirstScenePage;
        else if (CharacterEnum == EProtagnist.XiaHouXue)
            PageId = IsInMultiWorlds ? XUtil.GetRealseCfg().XHXFirstPageInMultiWorld : XUtil.GetRealseCfg().XHXFirstScenePage;

        RevivePageId = PageId;
        PortId = 0;
        FacingRight = true;
        RemainHP = 999999;
        HealedTimes = 0;

        // Only story items whose config has saveNewWorld equal to 1 carry over. Level, Soul,
        // Artifacts, slots, story levels, monster records, HideInstances and the module
        // dictionaries are left unchanged.
        var savedItem = new List<StoryItem>();
        foreach (var item in StoryItems)
        {
            if (item.Value.ConfigData.saveNewWorld == 1)
            {
                savedItem.Add(item.Value);
            }
        }
        StoryItems.Clear();
        foreach (StoryItem item in savedItem)
        {
            StoryItems.Add(item.Id, item);
        }
        // Potions are refilled toward capacity. SetPotionCount only adds, so it restores potions
        // dropped above without lowering any count.
        SetPotionCount(XUtil.GetGGC().PotionCapacity);
        MissionMarks.Clear();
        ActivedShrinePages.Clear();
        TeleportPages.Clear();
        TraveledPages.Clear();
        FollowingNPCPrefabPath.Clear();

        // Clear times and difficulty stay, but every reward flag is reset to 0 so rewards can be
        // earned again.
        StageInstance instance = null;
        foreach (KeyValuePair<int, StageInstance> kvp in ClearInstanceS)
        {
            instance = kvp.Value;
            if (instance)
            {
                instance.HasFirstReward = 0;
                instance.HasClearRewardO = 0;
                instance.HasClearRewardS = 0;
                instance.HasClearRewardT = 0;
            }
        }

        // Every owned artifact has its seal state set to false.
        foreach (var arti in Artifacts)
        {
            if (arti.Value != null)
                arti.Value.SetSealState(false);
        }
    }

    public void SetEventMark(string markName, int markValue, bool increase)
    {
        // With increase set, an existing value is added to; otherwise the value is written. "A" at
        // 2 with (A, 3, true) becomes 5, a missing "B" with (B, 3, true) becomes 3, and (A, 1,
        // false) sets 1.
        if (increase && EventMarks.ContainsKey(markName))
        {
            int cur = EventMarks[markName];
            EventMarks[markName] = cur + markValue;
        }
        else
        {
            EventMarks[markName] = markValue;
        }
    }
}
