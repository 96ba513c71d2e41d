using System;
using UnityEngine;

public class EffectConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class EffectConfigureDict : SerializableMap<int, EffectConfigure> {};
    public EffectConfigureDict ConfigDict = new EffectConfigureDict();

    public Configure Select(int id)
    {
        return (ConfigDict.ContainsKey(id)) ? ConfigDict[id] : null;
    }

    /// <summary>
    /// Finds the effect by its prefab name; null when none has it.
    /// </summary>
    public Configure Select(string name)
    {
        foreach (var kvp in ConfigDict)
        {
            if (kvp.Value.PrefabName == name)
            {
                return kvp.Value;
            }
        }
        return null;
    }
}
