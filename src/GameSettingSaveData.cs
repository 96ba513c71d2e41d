/*
 * Serializable containers for player settings and challenge records, saved as JSON data items.
 * Field initializers give a new settings object full volumes, a 1920 by 1080 resolution, most
 * display options enabled and empty, non-null lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class CommandBindData : JsonDataItem
{
    public int CommandEnumInt;
    /// <summary>
    /// A list, so one command can hold several bound key codes, stored as plain ints.
    /// </summary>
    public List<int> BindKeyCodes = new List<int>();
}


[Serializable]
public class GameStatData : JsonDataItem
{
    public int StatId;
    public float Amount;
    public EParamType StatType;
}


[Serializable]
public class GameSettingSaveData : JsonDataItem
{
    public bool ShowDamageFloatNumber;
    public bool ShowHealFloatNumber;
    public bool ShowSoulFloatNumber;

    public bool ShowPlayer = true;
    public bool ShowMobHUD = true;
    public bool ShowBossHUD = true;
    public bool EnableGamepadShake = true;
    public bool EnableCameraShake = true;

    public bool ShowBuffOptionMark = true;
    public bool ShowVideoMode = true;
    public bool isModeAVpro;
    public string ValidMLName = String.Empty;

    public List<CommandBindData> KeyboardMaps = new List<CommandBindData>();
    public List<CommandBindData> KeyXBoxMaping = new List<CommandBindData>();

    public float GameVolume = 1f;
    public float BgmVolume = 1f;
    public float SoundVolume = 1f;
    public float DialogVolume = 1f;
    public float VideoVolume = 1f;

    public bool IsClearExtendSave;

    public bool IsFristPlay = true;

    public int OptionResolutionX = 1920;
    public int OptionResolutionY = 1080;

    public List<int> ShowedItems = new List<int>();//The item has been showed in a scene before.
    public bool HasClearedLYC, HasClearedXHX;

    //时间挑战
    public List<TimeAttackRecord> LYC_LYCBossRecords = new List<TimeAttackRecord>();
    public List<TimeAttackRecord> LYC_XHXBossRecords = new List<TimeAttackRecord>();
    public List<TimeAttackRecord> LYC_AllBossRecords = new List<TimeAttackRecord>();

    public List<TimeAttackRecord> XHX_LYCBossRecords = new List<TimeAttackRecord>();
    public List<TimeAttackRecord> XHX_XHXBossRecords = new List<TimeAttackRecord>();
    public List<TimeAttackRecord> XHX_AllBossRecords = new List<TimeAttackRecord>();

    //steam同步修正
    public List<int> LYC_FinishedHardChallenges = new List<int>();
    public List<int> XHX_FinishedHardChallenges = new List<int>();

    //神器挑战
    public List<string> ArtifactTA_LYC = new List<string>();
    public List<string> ArtifactTA_XHX = new List<string>();

    public bool ValidVSync = false;
}    


[Serializable]
public class TimeAttackRecord : JsonDataItem
{
    public int KilledBossCount;
    public float UsedTime;

    //比较挑战时间
    public static int Comparison(TimeAttackRecord a, TimeAttackRecord b)
    {
        // Example: 3 kills with a time of 90 sorts before 2 kills with a time of 30.
        if (a.KilledBossCount > b.KilledBossCount)
            return -1;
        else if (a.KilledBossCount < b.KilledBossCount)
            return 1;

        // Equal counts fall through to here, so 3 kills with time 80 precede 3 kills with time 90.
        if (a.UsedTime < b.UsedTime)
            return -1;
        else if (a.UsedTime > b.UsedTime)
            return 1;

        return 0;
    }
}
