/*
 * Loads, caches and writes the game's settings and its six save slots, and routes story events
 * from gameplay into the current protagonist's data. Settings load lazily through GameSettings.
 * InitExecute clamps the stored resolution and then fills RuntimeDatas from disk via
 * ReadAllSaveFiles. One of the PlayWithSaveSlot methods then sets CurrSlotIndex and CurrGameData,
 * and every event, mission, shrine, teleport and travel helper reads or changes CurrProtagData
 * taken from that game data. Each write first moves the previous file into a parallel backup
 * folder, and each read falls back to that backup when the main file cannot be read.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 存档数据管理中心
/// 
/// <para>负责整个游戏的
/// 游戏设置（按键映射 + 系统参数）
/// 存档槽位的 配置 + 读写
/// </para>
/// 
/// <para>负责事件数据的收发、被主逻辑操作时的汇报</para>
/// </summary>

public class SaveDataManager : ManagerSingleton<SaveDataManager>
{
    /// <summary>
    /// Settings cache, filled on first access to GameSettings and reused afterwards; no code here
    /// resets it to null.
    /// </summary>
    private GameSettingRuntimeData _gameSettings;
    LinkedList<KeyValuePair<string, JsonDataItem>> _datasToSave
        = new LinkedList<KeyValuePair<string, JsonDataItem>>();

    /// <summary>
    /// Folder names, file prefix and extension combined by the path properties and the
    /// GetSaveFileName/GetBakedSaveFileName helpers.
    /// </summary>
    const string SaveFolderName = "saves";
    const string BakedSaveFolderName = "bakSaves";
    const string PrefixOfSaveFile = "slot";
    const string SaveExt = ".sav";
    /// <summary>
    /// Number of save slots: ReadAllSaveFiles reads slots 0 to 5, and the PlayWithSaveSlot methods
    /// accept only indexes below this value.
    /// </summary>
    const int SaveSlotCap = 6;

    /// <summary>
    /// Presizes the slot list so that ReadAllSaveFiles and PlayWithSaveSlot_New can assign slots by
    /// index instead of appending.
    /// </summary>
    public SaveDataManager()
    {
        RuntimeDatas = new List<GameRuntimeData>();
        // Called with 6 + 1 and null, so the list holds seven empty entries before any file is
        // read, one more than SaveSlotCap.
        RuntimeDatas.Resize(6 + 1, null);
    }
    // ----- 属性 -----
    public string SaveFolderPath
    {
        get
        {
            // Main saves sit in the saves folder under Unity's persistent data path, and
            // BakedSaveFolderPath is the matching bakSaves folder for the one-step backups.
            return Path.Combine(UnityEngine.Application.persistentDataPath,
                                SaveFolderName);
        }
    }
    public string BakedSaveFolderPath
    {
        get
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath,
                                BakedSaveFolderName);
        }
    }
    /// <summary>
    /// The settings file has the same name in both folders, so SaveGameSettings can rotate it the
    /// same way slot files are rotated.
    /// </summary>
    public string GameSettingPath
    {
        get
        {
            return Path.Combine(SaveFolderPath, "GameSetting.cfg");
        }
    }
    public string BakedGameSettingPath
    {
        get
        {
            return Path.Combine(BakedSaveFolderPath, "GameSetting.cfg");
        }
    }
    /// <summary>
    /// 0 to 5 for a real slot and -1 in TA mode; the value stays from the last PlayWithSaveSlot
    /// call and picks the files that SaveCurrentData and RemoveCurrSlotSaveData touch.
    /// </summary>
    public int CurrSlotIndex { get; private set; }
    /// <summary>
    /// One entry per slot, null when the slot has no readable save; PlayWithSaveSlot_New puts its
    /// new game data here as well as in CurrGameData.
    /// </summary>
    public List<GameRuntimeData> RuntimeDatas { get; private set; }
    /// <summary>
    /// Indexes at or past the end of the list return null instead of throwing, the same result as
    /// an empty slot.
    /// </summary>
    public GameRuntimeData GetGameData(int slotIndex)
    {
        if (RuntimeDatas.Count > slotIndex)
        {
            return RuntimeDatas[slotIndex];
        }
        else
        {
            return null;
        }
    }
    public GameSettingRuntimeData GameSettings
    {
        get
        {
            // Lazy load with three levels: the main settings file, then its backup, then default
            // settings. The first caller, InitExecute at startup, pays the file reads.
            if(_gameSettings == null)
            {
                bool readFailedSign = false;
                // Failure is signalled either by a null result or by the out flag, so both are
                // checked.
                var mainFileMemory = XUtil.ReadJDIFromFile<GameSettingSaveData>(GameSettingPath, out readFailedSign);
                if (mainFileMemory == null || readFailedSign)
                {
                    mainFileMemory = XUtil.ReadJDIFromFile<GameSettingSaveData>(BakedGameSettingPath, out readFailedSign);
                    if (mainFileMemory == null || readFailedSign)
                    {
                        // Both files missing or unreadable, for example on a first launch, gives
                        // default settings, which reach disk only when SaveGameSettings runs.
                        mainFileMemory = new GameSettingSaveData();
                    }
                }
                _gameSettings = new GameSettingRuntimeData(mainFileMemory);
            }
            return _gameSettings;
        }
    }
    /// <summary>
    /// Set only by the PlayWithSaveSlot methods. It stays null until one of them runs, so every
    /// CurrProtagData helper below does nothing or returns a default before that.
    /// </summary>
    public GameRuntimeData CurrGameData { get; private set; }
    /// <summary>
    /// Shortcut to the character data of the current game, null when no game is active; most
    /// helpers below test this before touching it.
    /// </summary>
    public ProtagRuntimeData CurrProtagData
    {
        get
        {
            if(CurrGameData != null)
            {
                return CurrGameData.CharaData;
            }
            else
            {
                return null;
            }
        }
    }
    public ProtagonistConfigure CurrProtagConfig
    {
        get
        {
            if(CurrProtagData != null)
            {
                // The protagonist enum's integer value is the key into the protagonist config
                // dictionary.
                return ConfigManager.ProtagConfigs.ConfigDict[(int)CurrProtagData.CharacterEnum];
            }
            else
            {
                return null;
            }
        }
    }

    // ----- 工作函数 -----
    protected override bool InitExecute()
    {
        // ----- 分辨率强制装载 -----
        Resolution maxVaildResolution = new Resolution();
        // Picks a largest screen mode: a candidate replaces the current pick when its width or its
        // height is bigger. Starting from 0x0, modes 1280x720 then 1920x1080 end on 1920x1080.
        foreach (var item in Screen.resolutions)
        {
            if (item.width > maxVaildResolution.width ||
                item.height > maxVaildResolution.height)
            {
                maxVaildResolution = item;
            }
        }
        // A stored resolution larger than the screen in either dimension is replaced on both axes,
        // so a saved 2560x1440 on a 1920x1080 screen becomes 1920x1080 and is applied with the
        // current full-screen flag.
        if(GameSettings.OptionResolutionX > maxVaildResolution.width ||
            GameSettings.OptionResolutionY > maxVaildResolution.height)
        {
            GameSettings.OptionResolutionX = maxVaildResolution.width;
            GameSettings.OptionResolutionY = maxVaildResolution.height;
            Screen.SetResolution(maxVaildResolution.width, maxVaildResolution.height,
                                 Screen.fullScreen);
        }
        // Slot loading runs after the settings are available, because ReadAllSaveFiles adds
        // finished hard challenges to the settings object.
        ReadAllSaveFiles();
        IsUpdating = true;
        return true;
    }
    public override void DoUpdate()
    {
        if (CurrProtagData != null)
        {
            // Advances the active protagonist's data each frame by the frame time; nothing happens
            // on menus with no game loaded.
            CurrProtagData.Update(Time.deltaTime);
        }
    }
    /// <summary>
    /// Rotates the settings file before writing: the old backup is deleted, the current main file
    /// becomes the backup, and the new data becomes the main file. A failed write therefore leaves
    /// the last good settings as the backup, which the GameSettings getter falls back to.
    /// </summary>
    public void SaveGameSettings()
    {
        var fileData = GameSettings.BuildSaveData();
        XUtil.MakeSureDirectory(BakedSaveFolderPath);
        // The old backup is deleted first so that the following move has a free target name.
        if (File.Exists(BakedGameSettingPath))
        {
            File.Delete(BakedGameSettingPath);
        }
        if (File.Exists(GameSettingPath))
        {
            File.Move(GameSettingPath, BakedGameSettingPath);
        }
        XUtil.SaveJDIToFile(GameSettingPath, fileData);
    }
    /// <summary>
    /// Rebuilds the slot list from disk, main file first and backup second, and also collects the
    /// hard challenges cleared in every slot into the shared settings before the two achievement
    /// checks at the end.
    /// </summary>
    public void ReadAllSaveFiles()
    {
        for (int slotIndex = 0; slotIndex < SaveSlotCap; slotIndex++)
        {
            SaveData mainFileMemory = null;
            string mainFilePath = GetSaveFilePath(slotIndex);

            bool readFailedSign = false;
            // Same fallback as for settings: a null result or the failure flag sends the read to
            // the backup file of the same slot.
            mainFileMemory = XUtil.ReadJDIFromFile<SaveData>(mainFilePath, out readFailedSign);
            if (mainFileMemory == null || readFailedSign)
            {
                string bakedFilePath = GetBakedSaveFilePath(slotIndex);
                mainFileMemory = XUtil.ReadJDIFromFile<SaveData>(bakedFilePath, out readFailedSign);
            }
            // A slot whose main and backup reads both give nothing is stored as null, so stale
            // data from an earlier call does not survive.
            if (mainFileMemory)
            {
                var runtimeGameData = new GameRuntimeData(mainFileMemory);
                RuntimeDatas[slotIndex] = runtimeGameData;
                foreach (var item in runtimeGameData.CharaData.ClearInstanceS)
                {
                    // Only clears at difficulty 2 or higher count as hard. Each counted instance
                    // id is added to the set for the slot's protagonist, so clears from all slots
                    // add up in the settings.
                    if(item.Value.Difficulty >= 2)
                    {
                        if (runtimeGameData.CharaData.CharacterEnum == EProtagnist.LuYunChuan)
                        {
                            GameSettings.LYC_FinishedHardChallenges.Add(item.Value.InstanceId);
                        }
                        else if (runtimeGameData.CharaData.CharacterEnum == EProtagnist.XiaHouXue)
                        {
                            GameSettings.XHX_FinishedHardChallenges.Add(item.Value.InstanceId);
                        }
                    }
                }
            }
            else
            {
                RuntimeDatas[slotIndex] = null;
            }
        }
        // Both checks run after all slots are read, so a challenge set that is spread over several
        // slots still counts as complete.
        CheckIfPlayerFinishedAllHardChallenges(EProtagnist.LuYunChuan);
        CheckIfPlayerFinishedAllHardChallenges(EProtagnist.XiaHouXue);
    }
    /// <summary>
    /// Grants the protagonist's all-hard-challenges achievement when every challenge page id in the
    /// global config appears in the settings' finished set. An empty id list leaves hasFinished
    /// true and grants it, and other protagonist values do nothing.
    /// </summary>
    public void CheckIfPlayerFinishedAllHardChallenges(EProtagnist protag)
    {
        if (protag == EProtagnist.LuYunChuan)
        {
            bool hasFinished = true;
            var gameGlobalCfg = XUtil.GetGGC();
            // Stops at the first missing id; one gap is enough to withhold the achievement.
            foreach (var item in gameGlobalCfg.LYC_All_ChallengePageIds)
            {
                if(!GameSettings.LYC_FinishedHardChallenges.Contains(item))
                {
                    hasFinished = false;
                    break;
                }
            }
            if(hasFinished)
            {
                Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.LYC_All_Hard_Challenges);
            }
        }
        else if (protag == EProtagnist.XiaHouXue)
        {
            bool hasFinished = true;
            var gameGlobalCfg = XUtil.GetGGC();
            foreach (var item in gameGlobalCfg.XHX_All_ChallengePageIds)
            {
                if (!GameSettings.XHX_FinishedHardChallenges.Contains(item))
                {
                    hasFinished = false;
                    break;
                }
            }
            if (hasFinished)
            {
                Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.XHX_All_Hard_Challenges);
            }
        }
    }
    /// <summary>
    /// Starts a TA run: a fresh game for the chosen protagonist gets the main artifact, every
    /// released skill, the player's preferred skill slots or a default set, and every item tagged
    /// for that protagonist. Slot index -1 marks the run, and no slot entry or file is touched
    /// here.
    /// </summary>
    public void PlayWithSaveSlot_TA(EProtagnist selectProtag)
    {
        // 赋值一个不可能成为存档槽序号的值，其它地方会直接拿这个值来判断是否为TA模式
        CurrSlotIndex = -1;
        // TA 其实就相当于一个自动填好了存档数据的【新建存档】
        CurrGameData = new GameRuntimeData(selectProtag);

        // 附加式修改
        if (selectProtag == EProtagnist.LuYunChuan)
        {
            // The else branch gives the XHX main artifact to any protagonist other than LYC.
            CurrGameData.CharaData.AddArtifact(XUtil.GetRealseCfg().LYCArtifactMain);
        }
        else
        {
            CurrGameData.CharaData.AddArtifact(XUtil.GetRealseCfg().XHXArtifactMain);
        }

        // 把现在发布时写好的所有技能全部丢进存档里，并且默认给到存档的共享技能位里
        if (selectProtag == EProtagnist.LuYunChuan)
        {
            string[] artifactNames = XUtil.GetRealseCfg().LYCAllSkills;
            foreach (var item in artifactNames)
            {
                CurrGameData.CharaData.AddArtifact(item);
            }
            // 优先选择玩家记录的偏好（从第0格到第3格）
            bool everHaveThis = false;
            // Saved preferences fill slots at their own index and skip empty entries, so a
            // preference array with names only at 0 and 2 leaves slots 1 and 3 as the new game
            // data left them.
            if (GameSettings.ArtifactTA_LYC != null && GameSettings.ArtifactTA_LYC.Length > 0)
            {
                string item = string.Empty;
                for (int i = 0; i < GameSettings.ArtifactTA_LYC.Length; i++)
                {
                    item = GameSettings.ArtifactTA_LYC[i];
                    if (!string.IsNullOrEmpty(item))
                    {
                        everHaveThis = true;
                        CurrGameData.CharaData.SetArtifactSlot(item, i);
                    }
                }
            }
            if(!everHaveThis)
            {
                // With no saved preference, the first skills go into slots in order, up to four:
                // six skills fill slots 0 to 3, and two skills fill slots 0 and 1.
                for (int i = 0; i < Mathf.Min(artifactNames.Length, 4); i++)
                {
                    CurrGameData.CharaData.SetArtifactSlot(artifactNames[i], i);
                }
            }
            // Slot 0 is selected and its artifact name copied into SavedEquipedArtifactName, so
            // the equipped artifact matches the selected slot.
            CurrGameData.CharaData.SelectArtifactSlot(0);
            CurrGameData.CharaData.SavedEquipedArtifactName = CurrGameData.CharaData.GetArtifactSlotName(0);
        }
        else if (selectProtag == EProtagnist.XiaHouXue)
        {
            string[] artifactNames = XUtil.GetRealseCfg().XHXAllSkills;
            foreach (var item in artifactNames)
            {
                CurrGameData.CharaData.AddArtifact(item);
            }
            // 优先选择玩家记录的偏好（从第0格到第3格）
            bool everHaveThis = false;
            if (GameSettings.ArtifactTA_XHX != null && GameSettings.ArtifactTA_XHX.Length > 0)
            {
                string item = string.Empty;
                for (int i = 0; i < GameSettings.ArtifactTA_XHX.Length; i++)
                {
                    item = GameSettings.ArtifactTA_XHX[i];
                    if (!string.IsNullOrEmpty(item))
                    {
                        everHaveThis = true;
                        CurrGameData.CharaData.SetArtifactSlot(item, i);
                    }
                }
            }
            if (!everHaveThis)
            {
                for (int i = 0; i < Mathf.Min(artifactNames.Length, 4); i++)
                {
                    CurrGameData.CharaData.SetArtifactSlot(artifactNames[i], i);
                }
            }
            CurrGameData.CharaData.SelectArtifactSlot(0);
            CurrGameData.CharaData.SavedEquipedArtifactName = CurrGameData.CharaData.GetArtifactSlotName(0);
        }

        // 把TA时可能会用到的物品全部丢进存档里
        if (selectProtag == EProtagnist.LuYunChuan)
        {
            foreach (var item in ConfigManager.ItemConfigs.ConfigDict)
            {
                // Item configs mark their owner with 1 for LYC and 2 for XHX; each matching item's
                // count is raised by one.
                if (item.Value.Protagnist == 1)
                {
                    CurrProtagData.ChangeStoryItemCount(item.Value.ItemId, 1);
                }
            }
        }
        else if (selectProtag == EProtagnist.XiaHouXue)
        {
            foreach (var item in ConfigManager.ItemConfigs.ConfigDict)
            {
                if (item.Value.Protagnist == 2)
                {
                    CurrProtagData.ChangeStoryItemCount(item.Value.ItemId, 1);
                }
            }
        }
    }
    /// <summary>
    /// Creates a fresh game for the protagonist in the given slot and makes it current, adding that
    /// protagonist's main artifact. Nothing is written to disk until SaveCurrentData runs. A
    /// negative index changes nothing and leaves the previous slot and game in place.
    /// </summary>
    public void PlayWithSaveSlot_New(int slotIndex, EProtagnist selectProtag)
    {
        if (slotIndex >= 0 && slotIndex < SaveSlotCap)
        {
            CurrSlotIndex = slotIndex;
            if (RuntimeDatas != null)
            {
                CurrGameData = new GameRuntimeData(selectProtag);
                RuntimeDatas[slotIndex] = CurrGameData;
                // 附加式修改
                if (selectProtag == EProtagnist.LuYunChuan)
                {
                    CurrGameData.CharaData.AddArtifact(XUtil.GetRealseCfg().LYCArtifactMain);
                }
                else
                {
                    CurrGameData.CharaData.AddArtifact(XUtil.GetRealseCfg().XHXArtifactMain);
                }
            }
        }
        else if(slotIndex >= SaveSlotCap)
        {
            // 超出槽位范围时，固定使用第3号档位
            CurrSlotIndex = 3;
            // An index at or above SaveSlotCap replaces whatever slot 3 held in memory.
            CurrGameData = new GameRuntimeData(selectProtag);
            RuntimeDatas[3] = CurrGameData;
            // 附加式修改
            if (selectProtag == EProtagnist.LuYunChuan)
            {
                CurrGameData.CharaData.AddArtifact(XUtil.GetRealseCfg().LYCArtifactMain);
            }
            else
            {
                CurrGameData.CharaData.AddArtifact(XUtil.GetRealseCfg().XHXArtifactMain);
            }
        }
    }
    /// <summary>
    /// Continues an existing slot. Callers pick a slot that already holds data, because CharaData
    /// is read from the result without a null check. Indexes outside 0 to 5 leave the current slot
    /// and game unchanged.
    /// </summary>
    public void PlayWithSaveSlot(int slotIndex)
    {
        if (slotIndex >= 0 && slotIndex < SaveSlotCap)
        {
            CurrSlotIndex = slotIndex;
            CurrGameData = GetGameData(slotIndex);

            // 附加式修改
            if (CurrGameData.CharaData.CharacterEnum == EProtagnist.LuYunChuan)
            {
                // The main artifact is added again each time a save is loaded, as an additive
                // change on top of the stored data.
                CurrGameData.CharaData.AddArtifact(XUtil.GetRealseCfg().LYCArtifactMain);
                // The other protagonist's switch instances are added only when this save's Worlds
                // value is above 1 and the settings record that the other protagonist has been
                // cleared.
                if(CurrGameData.CharaData.Worlds > 1)
                {
                    if(GameSettings.HasClearedXHX)
                    {
                        foreach (var item in XUtil.GetRealseCfg().SwitchInstanceToLYC)
                        {
                            AddNewInstance(item);
                        }
                    }
                }
            }
            else if(CurrGameData.CharaData.CharacterEnum == EProtagnist.XiaHouXue)
            {
                CurrGameData.CharaData.AddArtifact(XUtil.GetRealseCfg().XHXArtifactMain);
                if (CurrGameData.CharaData.Worlds > 1)
                {
                    if(GameSettings.HasClearedLYC)
                    {
                        foreach (var item in XUtil.GetRealseCfg().SwitchInstacneToXHX)
                        {
                            AddNewInstance(item);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 将数据保存到文件
    /// <para>保存逻辑是分为几个部分：</para>
    /// <para>具体数据的读写，透过主逻辑类完成填写；</para>
    /// 本类只处理文件交互
    /// </summary>
    public void SaveCurrentData()
    {
        // TA runs are never written to disk; the check uses GameInfo's TA flag rather than
        // CurrSlotIndex.
        if (CurrGameData != null && !Singleton<GameInfo>.Instance.IsTAMode)
        {
            // 保存动效
            SceneHUDCtrl hudCtrl = Singleton<UIManager>.Instance.GetUI<SceneHUDCtrl>(EMenuType.SceneHUD);
            if(hudCtrl)
            {
                hudCtrl.StartSaveEffect();
            }
            // The save data is built before any file is moved, so the current in-memory state is
            // what gets written.
            var saveData = CurrGameData.BuildSaveData();
            string mainFilePath = GetSaveFilePath(CurrSlotIndex);
            string bakedFilePath = GetBakedSaveFilePath(CurrSlotIndex);
            XUtil.MakeSureDirectory(BakedSaveFolderPath);
            // Same rotation as SaveGameSettings: drop the old backup, move the current main file
            // into the backup folder, then write the new main file. Only the backup folder's
            // existence is ensured before this.
            if (File.Exists(bakedFilePath))
            {
                File.Delete(bakedFilePath);
            }
            if (File.Exists(mainFilePath))
            {
                File.Move(mainFilePath, bakedFilePath);
            }
            // Gets the same path as mainFilePath, so the new save takes the place of the file that
            // was just moved away.
            XUtil.SaveJDIToFile(GetSaveFilePath(CurrSlotIndex), saveData);
        }
    }
    /// <summary>
    /// 请小心使用此函数
    /// </summary>
    public void RemoveCurrSlotSaveData()
    {
        RemoveSavedData(CurrSlotIndex);
    }
    /// <summary>
    /// Deletes both the main and backup files of a slot and empties its in-memory entry.
    /// CurrGameData is left as it is, so a game already in play keeps running.
    /// </summary>
    public void RemoveSavedData(int slotIndex)
    {
        // 确定文件路径
        string mainFilePath = GetSaveFilePath(slotIndex);
        // 确定是否存在存档数据，若有则删除文件
        if (File.Exists(mainFilePath))
        {
            File.Delete(mainFilePath);
        }
        // The in-memory entry is cleared only when the index falls inside the list.
        if(slotIndex < RuntimeDatas.Count)
        {
            RuntimeDatas[slotIndex] = null;
        }
        string bakedFilePath = GetBakedSaveFilePath(slotIndex);
        if(File.Exists(bakedFilePath))
        {
            File.Delete(bakedFilePath);
        }
    }

    public string GetSaveFileName(int slotIndex)
    {
        // PadLeft(2) pads with spaces, so slot 3 becomes "slot 3.sav" and slot 12 becomes
        // "slot12.sav".
        return PrefixOfSaveFile + slotIndex.ToString().PadLeft(2) + SaveExt;
    }
    public string GetBakedSaveFileName(int slotIndex)
    {
        return PrefixOfSaveFile + slotIndex.ToString().PadLeft(2) + "_bak.sav";
    }
    public string GetSaveFilePath(int slotIndex)
    {
        return Path.Combine(SaveFolderPath, GetSaveFileName(slotIndex));
    }
    public string GetBakedSaveFilePath(int slotIndex)
    {
        return Path.Combine(BakedSaveFolderPath, GetBakedSaveFileName(slotIndex));
    }

    /// <summary>
    /// 获取存档事件记录
    /// <para>没有记录时返回默认值 0</para>
    /// <para>eventName 为空时返回默认值</para>
    /// </summary>
    public int GetEventValue(string eventName)
    {
        // Returns 0 for an empty name, when no game is loaded, or when the name has no mark.
        int value = 0;
        if (eventName.Length > 0 && CurrProtagData != null)
        {
            CurrProtagData.EventMarks.TryGetValue(eventName, out value);
        }
        return value;
    }
    /// <summary>
    /// 设置存档事件记录
    /// <para>eventName 为空时也会执行后续的判断，会返回特殊事件的类型但是不会有逻辑处理</para>
    /// </summary>
    public ESpecialEvent SetEventValue(string eventName, int newValue, bool increase = false)
    {
        // Event names are first classified, and chapter events are renamed, so the mark may be
        // stored under a different name than the one passed in.
        string validEventName = string.Empty;
        ESpecialEvent type = PreProcessEventName(eventName, out validEventName);
        // Teleport pages are cleared before the chapter mark is written.
        if(type == ESpecialEvent.ChangeChapter)
        {
            BeforeChangeChapter();
        }
        else if(type == ESpecialEvent.GameClear)
        {
            OnGameClear();
        }
        else if(type == ESpecialEvent.InstanceLYC)
        {
            // For instance events the new value is treated as an instance id, and it is added only
            // when the event's protagonist matches the current game's protagonist; a game must be
            // loaded here.
            if (CurrGameData.CharaData.CharacterEnum == EProtagnist.LuYunChuan)
            {
                AddNewInstance(newValue);
            }
        }
        else if(type == ESpecialEvent.InstanceXHX)
        {
            if (CurrGameData.CharaData.CharacterEnum == EProtagnist.XiaHouXue)
            {
                AddNewInstance(newValue);
            }
        }
        // The mark is stored for every event type once the side effects above have run, unless the
        // name is empty or no game is loaded.
        if (validEventName.Length > 0 && CurrProtagData != null)
        {
            CurrProtagData.SetEventMark(validEventName, newValue, increase);
        }
        return type;
    }
    /// <summary>
    /// 添加实例记录
    /// </summary>
    void AddNewInstance(int instanceId)
    {
        CurrGameData.AddNewInstance(instanceId);
    }
    /// <summary>
    /// 记录实例信息
    /// </summary>
    public void RecordInstance(int instanceId, int sumSecond, int difficulty)
    {
        CurrProtagData.RecordInstance(instanceId, sumSecond, difficulty);
    }

    /// <summary>
    /// 预处理输入的事件名，确定它是否为特殊事件
    /// <para>非特殊事件时不执行任何处理，直接抛出原事件名</para>
    /// <para>特殊事件时返回校验后的事件名并返回类型</para>
    /// </summary>
    public ESpecialEvent PreProcessEventName(string eventName, out string validEventName)
    {
        // Uses substring tests in a fixed order: the chapter marker wins over the LYC instance
        // prefix, which wins over the XHX prefix. A name matching none passes through unchanged
        // with type None.
        validEventName = eventName;
        var protag = EProtagnist.None;
        if (CurrProtagData != null)
        {
            protag = CurrProtagData.CharacterEnum;
        }
        if (eventName.Contains(XUtil.EVENT_ChapterEventName))
        {
            // Every chapter event maps to the one chapter-index event name of the current
            // protagonist, or of None when no game is loaded.
            validEventName = XUtil.GetChapterIndexEventName(protag);
            return ESpecialEvent.ChangeChapter;
        }
        else if (eventName.Contains(XUtil.EVENT_LYC_InstancePrefix))
        {
            return ESpecialEvent.InstanceLYC;
        }
        else if (eventName.Contains(XUtil.EVENT_XHX_InstancePrefix))
        {
            return ESpecialEvent.InstanceXHX;
        }
        return ESpecialEvent.None;
    }

    /// <summary>
    /// 切章节前收尾
    /// </summary>
    void BeforeChangeChapter()
    {
        // 切换章节后清空 传送锚点 列表
        ClearTeleportPages();
    }
    /// <summary>
    /// 角色完美通关游戏时，进行的收尾工作
    /// </summary>
    public void OnGameClear()
    {
        // Sets the cleared flags and achievements for the current protagonist, resets its easy
        // flag, and then saves the settings followed by the game. Without a loaded game, only the
        // two saves run.
        var protag = EProtagnist.None;
        if (CurrProtagData != null)
        {
            protag = CurrProtagData.CharacterEnum;
            // 成就获取。通关游戏
            CurrProtagData.Cleared = true;
            switch (protag)
            {
                case EProtagnist.None:
                    break;
                case EProtagnist.LuYunChuan:
                    Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.Clear_LYC);
                    GameSettings.HasClearedLYC = true;
                    // The three extra achievements share one requirement: the run's difficulty is
                    // not 0 and it has never been on easy. They then need level 1, at most 60
                    // heals (60 qualifies, 61 does not), and zero ex supplies respectively.
                    if (CurrProtagData.Level == 1 &&
                        CurrGameData.CharaData.Difficulty != 0
                        && !CurrGameData.CharaData.HasBeenEasy)
                    {
                        Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.ClearWithoutUpgrade);
                    }
                    if (CurrProtagData.HealedTimes <= 60
                        && CurrGameData.CharaData.Difficulty != 0
                        && !CurrGameData.CharaData.HasBeenEasy)
                    {
                        Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.ClearWithLimitedHeal);
                    }
                    if (CurrProtagData.ExSupplies == 0
                        && CurrGameData.CharaData.Difficulty != 0
                        && !CurrGameData.CharaData.HasBeenEasy)
                    {
                        Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.ClearWithoutExSupply);
                    }
                    break;
                case EProtagnist.XiaHouXue:
                    Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.Clear_XHX);
                    GameSettings.HasClearedXHX = true;
                    if (CurrProtagData.Level == 1 &&
                        CurrGameData.CharaData.Difficulty != 0
                        && !CurrGameData.CharaData.HasBeenEasy)
                    {
                        Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.ClearWithoutUpgrade);
                    }
                    if (CurrProtagData.HealedTimes <= 60
                        && CurrGameData.CharaData.Difficulty != 0
                        && !CurrGameData.CharaData.HasBeenEasy)
                    {
                        Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.ClearWithLimitedHeal);
                    }
                    if (CurrProtagData.ExSupplies == 0
                        && CurrGameData.CharaData.Difficulty != 0
                        && !CurrGameData.CharaData.HasBeenEasy)
                    {
                        Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.ClearWithoutExSupply);
                    }
                    break;
                default:
                    break;
            }

            // Reset after the checks, so the easy flag still blocks achievements in this clear and
            // starts fresh afterwards.
            CurrProtagData.HasBeenEasy = false;
        }
        // Settings are saved too, so the HasCleared flag set above persists even though it is not
        // part of the slot file. The slot save is skipped in TA mode.
        SaveGameSettings();
        SaveCurrentData();
    }

    /// <summary>
    /// 获取当前章节
    /// </summary>
    public int GetCurrentChapterIndex()
    {
        // Requires a loaded game; unlike the other helpers, it has no null check.
        return CurrProtagData.ChapterIndex;
    }
    /// <summary>
    /// 设置当前章节
    /// </summary>
    public void SetCurrentChapterIndex(int index)
    {
        // The new index is stored before any bundles are unloaded, so the index is updated even if
        // an unload step fails.
        CurrProtagData.ChapterIndex = index;

        // 这部分的功能包含
        // 同角色的章节音频，只保留当前章的

        UnloadUnusedChapterAudios(CurrProtagData.CharacterEnum, index);
        UnloadBundlesOnChapterChange();
    }

    /// <summary>
    /// Each of the eight chapter audio bundles is unloaded unless it belongs to the given
    /// protagonist and chapter. For LYC chapter 2 only LYC_Ch2 stays and seven are unloaded; None
    /// or an index outside 0 to 3 unloads all eight.
    /// </summary>
    void UnloadUnusedChapterAudios(EProtagnist protagnist, int index)
    {
        // 当已经不是这个章节时，卸载这个章节的全部bundle
        if (protagnist != EProtagnist.LuYunChuan || index != 0)
        {
            Singleton<AudioClipPool>.Instance.UnloadBundleWhenCleared(Singleton<ManagerRoot>.Instance.ReleaseCfg.AudioBundle_LYC_Ch0);
        }
        if (protagnist != EProtagnist.LuYunChuan || index != 1)
        {
            Singleton<AudioClipPool>.Instance.UnloadBundleWhenCleared(Singleton<ManagerRoot>.Instance.ReleaseCfg.AudioBundle_LYC_Ch1);
        }
        if (protagnist != EProtagnist.LuYunChuan || index != 2)
        {
            Singleton<AudioClipPool>.Instance.UnloadBundleWhenCleared(Singleton<ManagerRoot>.Instance.ReleaseCfg.AudioBundle_LYC_Ch2);
        }
        if (protagnist != EProtagnist.LuYunChuan || index != 3)
        {
            Singleton<AudioClipPool>.Instance.UnloadBundleWhenCleared(Singleton<ManagerRoot>.Instance.ReleaseCfg.AudioBundle_LYC_Ch3);
        }
        if (protagnist != EProtagnist.XiaHouXue || index != 0)
        {
            Singleton<AudioClipPool>.Instance.UnloadBundleWhenCleared(Singleton<ManagerRoot>.Instance.ReleaseCfg.AudioBundle_XHX_Ch0);
        }
        if (protagnist != EProtagnist.XiaHouXue || index != 1)
        {
            Singleton<AudioClipPool>.Instance.UnloadBundleWhenCleared(Singleton<ManagerRoot>.Instance.ReleaseCfg.AudioBundle_XHX_Ch1);
        }
        if (protagnist != EProtagnist.XiaHouXue || index != 2)
        {
            Singleton<AudioClipPool>.Instance.UnloadBundleWhenCleared(Singleton<ManagerRoot>.Instance.ReleaseCfg.AudioBundle_XHX_Ch2);
        }
        if (protagnist != EProtagnist.XiaHouXue || index != 3)
        {
            Singleton<AudioClipPool>.Instance.UnloadBundleWhenCleared(Singleton<ManagerRoot>.Instance.ReleaseCfg.AudioBundle_XHX_Ch3);
        }
    }
    void UnloadBundlesOnChapterChange()
    {
        // Also unloads the general bundles listed in the release config on each chapter change,
        // passing true to UnloadAssetBundle.
        foreach (var bundlePath in Singleton<ManagerRoot>.Instance.ReleaseCfg.BundlesToUnloadWhenChapterChange)
        {
            SimpleABManager.Instance.UnloadAssetBundle(bundlePath, true);
        }
    }
    // 任务
    public void AddMissionMark(int missionId)
    {
        // The mission helpers act on the current protagonist's mission set and are no-ops, or
        // return false or null, when no game is loaded.
        if (CurrProtagData != null)
        {
            CurrProtagData.MissionMarks.Add(missionId);
        }
    }
    public void RemoveMissionMark(int missionId)
    {
        if (CurrProtagData != null)
        {
            CurrProtagData.MissionMarks.Remove(missionId);
        }
    }
    public bool HasMissionMark(int missionId)
    {
        return CurrProtagData != null ? CurrProtagData.MissionMarks.Contains(missionId) : false;
    }
    /// <summary>
    /// Returns the set reached through the protagonist data, or null when no game is loaded;
    /// callers must handle null.
    /// </summary>
    public HashSet<int> GetMissionMarks()
    {
        return CurrProtagData != null ? CurrProtagData.MissionMarks : null;
    }
    public void ClearMissionMarks()
    {
        if (CurrProtagData != null)
        {
            CurrProtagData.MissionMarks.Clear();
        }
    }

    // 神龛
    public void AddAcitvedShrinePage(int pageId)
    {
        // Shrine activation is recorded per page id in the protagonist data, and pages are never
        // activated with no game loaded.
        if(CurrProtagData != null)
        {
            CurrProtagData.ActivedShrinePages.Add(pageId);
        }
    }
    public bool IsPageShrineActived(int pagedId)
    {
        if(CurrProtagData != null)
        {
            return CurrProtagData.ActivedShrinePages.Contains(pagedId);
        }
        return false;
    }

    // 传送
    public void AddTeleportPage(int pageId)
    {
        // The teleport list is per protagonist, and SetEventValue also empties it through
        // ClearTeleportPages on every chapter event.
        if (CurrProtagData != null)
        {
            CurrProtagData.TeleportPages.Add(pageId);
        }
    }
    public void RemoveTeleportPage(int pageId)
    {
        if (CurrProtagData != null)
        {
            CurrProtagData.TeleportPages.Remove(pageId);
        }
    }
    public void ClearTeleportPages()
    {
        if (CurrProtagData != null)
        {
            CurrProtagData.TeleportPages.Clear();
        }
    }
    /// <summary>
    /// Null when no game is loaded, unlike the Is... checks, which return false.
    /// </summary>
    public HashSet<int> GetTeleportPages()
    {
        return CurrProtagData != null ? CurrProtagData.TeleportPages : null;
    }
    public bool IsPageInTeleprotList(int pageId)
    {
        return CurrProtagData != null ? CurrProtagData.TeleportPages.Contains(pageId) : false;
    }

    // 旅程记录
    public void AddTraveledPage(int pageId)
    {
        // Travel records are page ids kept in the protagonist data, so they reach disk with the
        // next SaveCurrentData.
        if (CurrProtagData != null)
        {
            CurrProtagData.TraveledPages.Add(pageId);
        }
    }
    public void RemoveTraveledPage(int pageId)
    {
        if (CurrProtagData != null)
        {
            CurrProtagData.TraveledPages.Remove(pageId);
        }
    }
    public HashSet<int> GetTraveledPages()
    {
        return CurrProtagData != null ? CurrProtagData.TraveledPages : null;
    }
    public bool IsPageBeenTraveled(int pageId)
    {
        return CurrProtagData != null ? CurrProtagData.TraveledPages.Contains(pageId) : false;
    }
    /// <summary>
    /// Applies the same membership test as IsPageInTeleprotList.
    /// </summary>
    public bool IsTeleportPage(int pageId)
    {
        return CurrProtagData != null ? CurrProtagData.TeleportPages.Contains(pageId) : false;
    }

    void MakeSureDirectory(string directoryPath)
    {
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
    }

    public void LogGameEventAndMissionInfomations()
    {
    }
}
