/*
 * Holds the game-wide settings and progress flags at runtime and converts them to and from
 * GameSettingSaveData, which is the form that gets persisted. The GameSettingSaveData constructor
 * copies the saved values in, and BuildSaveData copies them back out. Time-attack records are
 * rebuilt and sorted when loaded, grown and ranked by AddNewRecord, and written back per
 * protagonist and mode. The three floating-number flags live on the UIBattle singleton rather than
 * here, and camera shake is also pushed to the live camera controller. GameRuntimeData, at the
 * end, is a thin wrapper that builds a ProtagRuntimeData from a SaveData or a protagonist and
 * forwards saving and instance tracking to it.
 */
#region Using Declarations
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired;
#endregion

// === Runtime游戏设置
public class GameSettingRuntimeData 
{
    #region Data Fields

    /// <summary>
    /// Keys are command enum values stored as ints, and each value is the list of key codes bound
    /// to that command. The same key layout is used by KeyXBoxMaping below.
    /// </summary>
    public Dictionary<int, List<int>> KeyboardMaps = new Dictionary<int, List<int>>();     //键位映射表
    public Dictionary<int, List<int>> KeyXBoxMaping = new Dictionary<int, List<int>>();    //键位映射表

    public List<int> ShowedItems = new List<int>();               // 已显示/记录 过的物品
    public bool HasClearedLYC = false;                             // *存储数据* 吕云川是否已通关
    public bool HasClearedXHX = false;                             // *存储数据* 夏侯雪是否已通关
    public bool isModeAVpro = false;
    public bool IsClearExtendSave = false;

    public string      ValidMLName     = string.Empty;          // 当前有效的键位配置的名字
    public float       GameVolume      = 1f;          // 游戏的音量
    public float       BgmVolume       = 1f;          // Bgm音量
    public float       SoundVolume     = 1f;          // 音效的音量
    public float       DialogVolume    = 1f;          // 对话语音的音量
    public float       VideoVolume     = 1f;          // 片头片尾的音量
    public int         OptionResolutionX = 1920;         // 持久化存储的配置的分辨率X
    public int         OptionResolutionY = 1080;         // 持久化存储的配置的分辨率Y
    public bool          IsFirstPlay   = true;   // 是否是第一次玩当前存档
    public bool           ShowPlayer;     // 是否展示Player对象
    public bool          EnableGamepadShake;     // 持久化存储的设置： 是否启动手柄震动
    public HashSet<int> LYC_FinishedHardChallenges = new HashSet<int>();            // 已完成的困难挑战Id
    public HashSet<int> XHX_FinishedHardChallenges = new HashSet<int>();            // 已完成的困难挑战Id
    /// <summary>
    /// Always four slots here. The load and save paths below keep that length fixed and use
    /// string.Empty for an unused slot.
    /// </summary>
    public string[] ArtifactTA_LYC = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
    public string[] ArtifactTA_XHX = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
    public bool ValidVSync;

    /// <summary>
    /// Keys come from XUtil.GetTimeAttackModeCodeBySetting(protagonist, mode). Each list is kept
    /// sorted by TimeAttackRecord.Comparison, so index 0 is rank 1.
    /// </summary>
    public Dictionary< int , List< TimeAttackRecord > > TimeAttackRecords = new Dictionary<int, List<TimeAttackRecord>>();

    /// <summary>
    /// No backing field: the value is read from and written to Singleton&lt;UIBattle&gt;.Instance.
    /// Any get or set, including the one in the loading constructor, needs that instance to be
    /// available.
    /// </summary>
    public bool ShowDamageFloatNumber                   // 迁移到UI的逻辑，减少对Player的依赖
    {
        get { return Singleton<UIBattle>.Instance.ShowDamageFloatNumber; }
        set { Singleton<UIBattle>.Instance.ShowDamageFloatNumber = value; }
    }

    public bool ShowHealFloatNumber
    {
        get { return Singleton<UIBattle>.Instance.ShowHealFloatNumber; }
        set { Singleton<UIBattle>.Instance.ShowHealFloatNumber = value; }
    }

    public bool ShowSoulFloatNumber
    {
        get { return Singleton<UIBattle>.Instance.ShowSoulFloatNumber; }
        set { Singleton<UIBattle>.Instance.ShowSoulFloatNumber = value; }
    }

    /// <summary>
    /// Unlike the three properties above, these two are stored on this object.
    /// </summary>
    public bool ShowMobHUD { get; set; }
    public bool ShowBossHUD { get; set; }

    public bool ShowBuffOptionMark = true;
    public bool ShowVideoMode = true;

    private bool _enableCameraShake = true;
    /// <summary>
    /// Besides storing the flag, the setter forwards it to the current camera controller's target,
    /// so a change in the options takes effect at once.
    /// </summary>
    public bool EnableCameraShake
    {
        get { return _enableCameraShake; }
        set
        {
            // The flag is pushed only when it actually changes. Loading a saved true over the
            // default true therefore sends nothing to the camera.
            if (_enableCameraShake != value)
            {
                _enableCameraShake = value;
                // The push is skipped when CameraCtrl tests false, and the stored flag is updated
                // either way.
                if (Singleton<ManagerRoot>.Instance.CameraCtrl)
                    Singleton<ManagerRoot>.Instance.CameraCtrl.Target.EnableCameraShake = _enableCameraShake;
            }
        }
    }

    public bool IsAnyCharacterClearedGame
    {
        get
        {
            return HasClearedLYC || HasClearedXHX;
        }
    }

    #endregion

    #region Build Method

    /// <summary>
    /// Starts from the field defaults: full volumes, 1920x1080, first play, and four empty artifact
    /// slots. It does not touch the UIBattle singleton.
    /// </summary>
    public GameSettingRuntimeData()
    {
        RebuildStatList();
    }

    /// <summary>
    /// Writes the three floating-number flags through to UIBattle and may update the camera
    /// controller, so this constructor has side effects beyond this object.
    /// </summary>
    public GameSettingRuntimeData(GameSettingSaveData data)
    {
        RebuildStatList();

        // With null data, ArtifactTA_LYC and ArtifactTA_XHX keep their four empty default slots.
        if (data == null)
            return;
        ValidMLName = data.ValidMLName;

        // Both dictionaries are filled only when the saved keyboard list is non-empty; an empty
        // keyboard list leaves the Xbox map empty as well. Dictionary.Add throws if a command
        // value appears twice in a list.
        if( data.KeyboardMaps.Count != 0 )
        {
            foreach( CommandBindData cBindData in data.KeyboardMaps )
            {
                // The saved BindKeyCodes list object itself goes into the dictionary, not a copy.
                KeyboardMaps.Add( (int)cBindData.CommandEnumInt, cBindData.BindKeyCodes );
            };
            foreach (CommandBindData cXBoxMap in data.KeyXBoxMaping)
            {
                KeyXBoxMaping.Add((int)cXBoxMap.CommandEnumInt, cXBoxMap.BindKeyCodes);
            };
        }

        ShowDamageFloatNumber = data.ShowDamageFloatNumber;
        ShowHealFloatNumber = data.ShowHealFloatNumber;
        ShowSoulFloatNumber = data.ShowSoulFloatNumber;
        ShowPlayer = data.ShowPlayer;
        ShowMobHUD = data.ShowMobHUD;
        ShowBossHUD = data.ShowBossHUD;
        ShowBuffOptionMark = data.ShowBuffOptionMark;
        ShowVideoMode = data.ShowVideoMode;

        EnableCameraShake = data.EnableCameraShake;
        EnableGamepadShake = data.EnableGamepadShake;
        isModeAVpro = data.isModeAVpro;
        IsClearExtendSave = data.IsClearExtendSave;

        GameVolume = data.GameVolume;
        BgmVolume = data.BgmVolume;
        SoundVolume = data.SoundVolume;
        DialogVolume = data.DialogVolume;
        VideoVolume = data.VideoVolume;
        OptionResolutionX = data.OptionResolutionX;
        OptionResolutionY = data.OptionResolutionY;

        HasClearedLYC = data.HasClearedLYC;
        HasClearedXHX = data.HasClearedXHX;
        IsFirstPlay = data.IsFristPlay;

        ValidVSync = data.ValidVSync;

        ShowedItems.AddRange( data.ShowedItems );

        foreach( int huTaId in data.LYC_FinishedHardChallenges) 
        {
            LYC_FinishedHardChallenges.Add( huTaId );
        }

        foreach( int huTaId in data.XHX_FinishedHardChallenges )
        {
            XHX_FinishedHardChallenges.Add( huTaId );
        }

        // Normalises to exactly four slots. For example, a saved list of two ids ["a","b"] becomes
        // ["a","b","",""], and entries past the fourth are dropped.
        ArtifactTA_LYC = new string[4];
        List< string > lycAT_ids = data.ArtifactTA_LYC;
        for( int i = 0; i < ArtifactTA_LYC.Length; i++ )
        {
            if( i < lycAT_ids.Count )
            {
                ArtifactTA_LYC[ i ] = lycAT_ids[ i ];
            }
            else
            {
                ArtifactTA_LYC[ i ] = string.Empty;
            }
        }

        ArtifactTA_XHX = new string[ 4 ];
        List<string> xhxAT_ids = data.ArtifactTA_XHX;
        for( int i = 0; i < ArtifactTA_XHX.Length; i++ )
        {
            if( i < xhxAT_ids.Count )
            {
                ArtifactTA_XHX[ i ] = xhxAT_ids[ i ];
            }
            else
            {
                ArtifactTA_XHX[ i ] = string.Empty;
            }
        }

        // Runs last and clears TimeAttackRecords before refilling it from the six saved lists.
        ReadTimeAttackRecordsFromSaveData( data );

    }

    /// <summary>
    /// Builds a fresh GameSettingSaveData. The key-binding lists and time-attack lists are handed
    /// over by reference, so changing them afterwards also changes the returned object.
    /// </summary>
    public GameSettingSaveData BuildSaveData()
    {
        GameSettingSaveData data = new GameSettingSaveData();

        // === 键位映射
        data.ValidMLName = ValidMLName;
        // Each dictionary entry becomes one CommandBindData, with the command int and the same
        // key-code list instance.
        foreach( KeyValuePair<int, List<int>> pair in KeyboardMaps )
    {
            CommandBindData cBindData = new CommandBindData()
            {
                CommandEnumInt = pair.Key,
                BindKeyCodes = pair.Value,
            };
            data.KeyboardMaps.Add( cBindData );
        }
        foreach(KeyValuePair<int, List<int>> xbox in KeyXBoxMaping)
        {
            CommandBindData cBindData = new CommandBindData()
            {
                CommandEnumInt = xbox.Key,
                BindKeyCodes = xbox.Value,
            };
            data.KeyXBoxMaping.Add(cBindData);
        }

        // === 字段赋值
        data.ShowDamageFloatNumber = ShowDamageFloatNumber;
        data.ShowHealFloatNumber   = ShowHealFloatNumber;
        data.ShowSoulFloatNumber   = ShowSoulFloatNumber;
        data.EnableCameraShake     = EnableCameraShake;
        data.EnableGamepadShake = EnableGamepadShake;
        data.ShowPlayer         = ShowPlayer;
        data.ShowMobHUD         = ShowMobHUD;
        data.ShowBossHUD        = ShowBossHUD;
        data.ShowBuffOptionMark = ShowBuffOptionMark;
        data.ShowVideoMode      = ShowVideoMode;

        data.GameVolume    = GameVolume;
        data.BgmVolume     = BgmVolume;
        data.SoundVolume   = SoundVolume;
        data.DialogVolume  = DialogVolume;
        data.VideoVolume   = VideoVolume;
        data.OptionResolutionX = OptionResolutionX;
        data.OptionResolutionY = OptionResolutionY;

        data.HasClearedLYC = HasClearedLYC;
        data.HasClearedXHX = HasClearedXHX;
        data.IsFristPlay   = IsFirstPlay;
        data.isModeAVpro = isModeAVpro;

        data.ValidVSync    = ValidVSync;
        data.IsClearExtendSave = IsClearExtendSave;

        data.ShowedItems.AddRange( ShowedItems );

        foreach ( int huTaId in LYC_FinishedHardChallenges)
        {
            data.LYC_FinishedHardChallenges.Add( huTaId );
        }

        foreach( int huTaId in XHX_FinishedHardChallenges )
        {
            data.XHX_FinishedHardChallenges.Add( huTaId );
        }

        // Always writes all four slots, empty strings included, so the next load restores the same
        // positions.
        for( int i = 0; i < ArtifactTA_LYC.Length; i++ )
        {
            data.ArtifactTA_LYC.Add( ArtifactTA_LYC[ i ] );
        }

        for (int i = 0; i < ArtifactTA_XHX.Length; i++)
        {
            data.ArtifactTA_XHX.Add(ArtifactTA_XHX[ i ]);
        }

        BuildTimeAttackRecordsIntoSave( data );

        BuildGameStatIntoSave( data );

        return data;
    }

    #endregion

    #region Stat Logic 数值逻辑

    protected void RebuildStatList()
    {

    }

    private void CreateNewStat( EStat stat, EParamType type )
    {
    }

    private void ReadGameStatFromSave( List< GameStatData > statDatas )
    {
    }

    private void BuildGameStatIntoSave( GameSettingSaveData gameSetting )
    {
    }

    private XParam TryGetStatParam( EStat stat, EParamType type )
    {
        XParam result = null;
        return result;
    }

    public bool SetStat( EStat stat, int iValue )
    {
        return false;
    }

    public bool GetStat( EStat stat, out int iValue )
    {
        iValue = 0;
        return false;
    }

    public bool IncreaseStat( EStat stat, int iAmount )
    {
        return false;
    }

    public bool SetStat( EStat stat, float fValue )
    {
        return false;
    }

    public bool GetStat( EStat stat, out float fValue )
    {
        fValue = 0f;
        return false;
    }

    public bool IncreaseStat( EStat stat, float fAmount )
    {
        return false;
    }

    public bool ResetAllGameStats()
    {

        return true;
    }

    #endregion

    #region TimeAttackRecords

    /// <summary>
    /// The six calls cover every pairing of the two protagonists with the three modes. Because the
    /// dictionary was just cleared, Add in ReadRecords succeeds only if these six codes are
    /// distinct.
    /// </summary>
    public void ReadTimeAttackRecordsFromSaveData( GameSettingSaveData data )
    {
        TimeAttackRecords.Clear();

        ReadRecords( EProtagnist.LuYunChuan, ETimeAttackMode.LYCBoss, data.LYC_LYCBossRecords );
        ReadRecords( EProtagnist.LuYunChuan, ETimeAttackMode.XHXBoss, data.LYC_XHXBossRecords );
        ReadRecords( EProtagnist.LuYunChuan, ETimeAttackMode.AllBoss, data.LYC_AllBossRecords );

        ReadRecords( EProtagnist.XiaHouXue, ETimeAttackMode.LYCBoss, data.XHX_LYCBossRecords );
        ReadRecords( EProtagnist.XiaHouXue, ETimeAttackMode.XHXBoss, data.XHX_XHXBossRecords );
        ReadRecords( EProtagnist.XiaHouXue, ETimeAttackMode.AllBoss, data.XHX_AllBossRecords );

    }

    /// <summary>
    /// Copies the saved entries into a new list before sorting, so the save object's list order is
    /// left as it was. The sorted copy is stored under the combined protagonist/mode code.
    /// </summary>
    private void ReadRecords( EProtagnist protag, ETimeAttackMode taMode, List< TimeAttackRecord > records )
    {
        int code = XUtil.GetTimeAttackModeCodeBySetting( protag, taMode );
        List<TimeAttackRecord> dst = new List<TimeAttackRecord>();
        foreach (TimeAttackRecord record in records)
        {
            dst.Add( record );
        }

        // === 加载之后再排序
        dst.Sort( TimeAttackRecord.Comparison );

        TimeAttackRecords.Add( code, dst );
    }

    /// <summary>
    /// 添加TimeAttack记录，返回本次记录的排名,排名从1开始数
    /// </summary>
    public int AddNewRecord( EProtagnist protag, ETimeAttackMode taMode, int killedBossCount, float usedTime )
    {

        // A new record gets only the boss count and time, and its place is decided by
        // TimeAttackRecord.Comparison after sorting.
        TimeAttackRecord record = new TimeAttackRecord()
        {
            KilledBossCount = killedBossCount,
            UsedTime = usedTime,
        };

        int code = XUtil.GetTimeAttackModeCodeBySetting( protag, taMode );

        // === 在TimeAttackRecord不存在一个新的，返回new
        List<TimeAttackRecord> list;
        // The first record for a protagonist/mode pair creates its list, so ranking works even
        // when nothing was loaded for that code.
        if( !TimeAttackRecords.TryGetValue( code, out list ) )
        {
            list = new List<TimeAttackRecord>();
            TimeAttackRecords.Add( code, list );
        }
        list.Add( record );
        // The list is sorted again after each addition, which keeps the rank-by-index rule true.
        list.Sort( TimeAttackRecord.Comparison );

        // The rank is 1-based and is read before the list is cut to TA_SaveRecordCount. With a cap
        // of 10, a record that sorts into 11th place still returns 11.
        int showRank = list.IndexOf( record ) + 1;

        // === 如果大于MAXCount，取掉额外的记录
        if( list.Count > XUtil.GetGGC().TA_SaveRecordCount )
        {
            list.Resize( XUtil.GetGGC().TA_SaveRecordCount );
        }

        return showRank;
    }

    private void BuildTimeAttackRecordsIntoSave( GameSettingSaveData data )
    {
        foreach( KeyValuePair<int,List<TimeAttackRecord>> kvPair in TimeAttackRecords )
        {
            EProtagnist protag = EProtagnist.None;
            ETimeAttackMode taMode = ETimeAttackMode.None;

            // Turns the stored code back into its protagonist and mode. Codes that resolve to any
            // other pairing, such as None, match no branch and are not written.
            XUtil.PickProtagCodeAndTAMode_By_TimeAttackModeCode( kvPair.Key, out protag, out taMode );

            if ( protag == EProtagnist.LuYunChuan )
            {
                if( taMode == ETimeAttackMode.LYCBoss )
                {
                    // Assigns the live list, so the save object and this instance share one list.
                    data.LYC_LYCBossRecords = kvPair.Value;
                }
                else if ( taMode == ETimeAttackMode.XHXBoss)
                {
                    data.LYC_XHXBossRecords = kvPair.Value;
                }
                else if( taMode == ETimeAttackMode.AllBoss )
                {
                    data.LYC_AllBossRecords = kvPair.Value;
                }
            }
            else if( protag == EProtagnist.XiaHouXue )
            {
                if( taMode == ETimeAttackMode.LYCBoss )
                {
                    data.XHX_LYCBossRecords = kvPair.Value;
                }
                else if ( taMode == ETimeAttackMode.XHXBoss )
                {
                    data.XHX_XHXBossRecords = kvPair.Value;
                }
                else if( taMode == ETimeAttackMode.AllBoss )
                {
                    data.XHX_AllBossRecords = kvPair.Value;
                }
            }
        }

        
    }

    /// <summary>
    /// 根据 protagist 和 TimeAttack模式获取 TimeAttack记录
    /// </summary>
    public List<TimeAttackRecord> GetTimeAttackRecords( EProtagnist protag, ETimeAttackMode taMode )
    {
        // Returns the internal list itself, so callers see later additions. If the pairing has no
        // entry, TryGetValue leaves the result null and null is returned.
        List<TimeAttackRecord> result;
        int code = XUtil.GetTimeAttackModeCodeBySetting( protag, taMode );
        TimeAttackRecords.TryGetValue( code, out result );
        return result;
    }

    #endregion
}

/// <summary>
/// 运行时游戏存档数据
/// </summary>
public class GameRuntimeData 
{
    /// <summary>
    /// All per-character progress lives in this object. PlayedTime and the instance helpers below
    /// only forward to it.
    /// </summary>
    public ProtagRuntimeData CharaData;
    public string            SaveTime = string.Empty;

    public GameRuntimeData( EProtagnist eProtagnist )
    {
        CharaData = new ProtagRuntimeData( eProtagnist );
    }

    /// <summary>
    /// Used when loading: keeps the stored SaveTime and rebuilds the character data from
    /// data.CharaData.
    /// </summary>
    public GameRuntimeData( SaveData data )
    {
        SaveTime  = data.SaveTime;
        CharaData = new ProtagRuntimeData( data.CharaData );
    }

    public float PlayedTime { get { return CharaData.PlayedTime; } }

    /// <summary>
    /// Starts from a new SaveData and lets ProtagRuntimeData fill its CharaData. Only character
    /// data is written by this method.
    /// </summary>
    public SaveData BuildSaveData()
    {
        SaveData data = new SaveData();

        CharaData.FillSavaData( data.CharaData );

        return data;
    }

    public void AddNewInstance( int instanceId )
    {
        CharaData.AddInstance( instanceId );
    }

    /// <summary>
    /// Returns a new list holding the InstanceId of each entry in CharaData.ClearInstanceS.Values.
    /// An empty collection gives an empty list.
    /// </summary>
    public List<int> GetInstancePages()
    {
        List<int> pages = new List<int>();
        foreach( StageInstance instance in CharaData.ClearInstanceS.Values )
        {
            pages.Add( instance.InstanceId );
        }
        return pages;
    }
}
