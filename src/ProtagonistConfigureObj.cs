/*
 * Asset mapping int ids to ProtagonistConfigure records. Select by id returns null for unknown
 * ids, and Select by name always returns null.
 */
using System;
using UnityEngine;

public class ProtagonistConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class ProtagonistConfigureDict : SerializableMap<int, ProtagonistConfigure> {};
    public ProtagonistConfigureDict ConfigDict = new ProtagonistConfigureDict();

    public Configure Select(int id)
    {
        return (ConfigDict.ContainsKey(id)) ? ConfigDict[id] : null;
    }

    public Configure Select(string name)
    {
        return null;
    }
}
