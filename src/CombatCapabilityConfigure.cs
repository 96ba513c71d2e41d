/*
 * Holds one combat-capability configuration row (ids, reward, buff and title conditions) and a
 * ScriptableObject that keeps such rows in a serializable map keyed by integer, read through
 * IConfigureObj. A lookup by an absent id returns null, and a lookup by name always returns null.
 */
using System;
using UnityEngine;

// 3.1 战斗能力配置相关

[Serializable]
public class CombatCapabilityConfigure: Configure
{
    public int Id;
    public int Title; //答题之前对应title,答题之后则直接解锁成就    
    public string Description=string.Empty;
    public int Reward_Score;
    public int Fx_buff;
    public int Level;
    public int Order;
    public int Con_NoDamage;
    public int Con_NeedBuffTypeCount;
    public Con_BuffsList Con_Buffs=new Con_BuffsList();
    public Con_NeedTitleList Con_NeedTitle = new Con_NeedTitleList();

    /// <summary>
    /// These empty subclasses give Unity a concrete, non-generic type to serialize for each int
    /// list.
    /// </summary>
    [Serializable]
    public class Con_BuffsList : SerializableList<int> { }
    [Serializable]
    public class Con_NeedTitleList : SerializableList<int> { }
}

public class CombatCapabilityConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class CombatCapabilityConfigureDict : SerializableMap<int, CombatCapabilityConfigure>
    {};

    public CombatCapabilityConfigureDict ConfigDict = new CombatCapabilityConfigureDict();

    public Configure Select( int id )
    {
        return ConfigDict.ContainsKey( id ) ? ConfigDict[id] : null;
    }

    public Configure Select( string name )
    {
        return null;
    }
}
