/*
 * Keeps the equipment configs in a ScriptableObject asset, keyed by id, and hands them out through
 * the config object interface.
 */
using System;
using UnityEngine;

public class EquipmentConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class EquipmentConfigureDict : SerializableMap<int, EquipmentConfigure> {};
    public EquipmentConfigureDict ConfigDict = new EquipmentConfigureDict();

    public Configure Select(int id)
    {
        // An id with no entry gives null, so callers must test the result.
        return (ConfigDict.ContainsKey(id)) ? ConfigDict[id] : null;
    }

    public Configure Select(string name)
    {
        return null;
    }
}
