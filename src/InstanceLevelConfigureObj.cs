/*
 * Asset mapping int ids to InstanceLevelConfigure records. Select by id returns null for unknown
 * ids, and Select by name always returns null.
 */
using System;
using UnityEngine;

public class InstanceLevelConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class InstanceLevelConfigureDict : SerializableMap<int, InstanceLevelConfigure> {};
    public InstanceLevelConfigureDict ConfigDict = new InstanceLevelConfigureDict();

    public Configure Select(int id)
    {
        return (ConfigDict.ContainsKey(id)) ? ConfigDict[id] : null;
    }

    public Configure Select(string name)
    {
        return null;
    }
}
