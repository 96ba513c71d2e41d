/*
 * Serializable record for one instance level: page, name and description ids, four int-to-string
 * reward maps, icon and background names, an order value, three timeouts and an OnlyOne int.
 */
using System;
using UnityEngine;

[Serializable]
public class InstanceLevelConfigure : Configure
{
    /// <summary>
    /// Each reward map is its own empty subclass, which gives the field a concrete, non-generic
    /// serializable type.
    /// </summary>
    [Serializable]
    public class RewardLevelList : SerializableMap<int, string> { }

    [Serializable]
    public class RewardTimeList : SerializableMap<int, string> { }
    [Serializable]
    public class RewardTimeSList : SerializableMap<int, string> { }
    [Serializable]
    public class RewardTimeTList : SerializableMap<int, string> { }

    public int PageId;
    public int NameId;
    public int DescriptionId;
    
    public RewardLevelList RewardLevel = new RewardLevelList();
    public RewardTimeList RewardTime = new RewardTimeList();
    public RewardTimeSList RewardTimeS = new RewardTimeSList();
    public RewardTimeTList RewardTimeT = new RewardTimeTList();   

    public string IconName = string.Empty;

    public string BgName = string.Empty;

    public int Order;
    public int TimeOut;
    public int TimeOutS;
    public int TimeOutT;
    public int OnlyOne = 0;
}
