/*
 * Asset mapping int ids to MissionConfigure records. Select by id yields null for unknown ids, and
 * Select by name always yields null.
 */
using System;
using UnityEngine;

public class MissionConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class MissionConfigureDict : SerializableMap<int, MissionConfigure> { };
    public MissionConfigureDict ConfigDict = new MissionConfigureDict();

    public Configure Select(int id)
    {
        return (ConfigDict.ContainsKey(id)) ? ConfigDict[id] : null;
    }

    public Configure Select(string name)
    {
        return null;
    }
}
