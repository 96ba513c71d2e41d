using System;
using UnityEngine;

public class MonsterConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class MonsterConfigureDict : SerializableMap<int, MonsterConfigure> {};
    public MonsterConfigureDict ConfigDict = new MonsterConfigureDict();

    public Configure Select(int id)
    {
        return (ConfigDict.ContainsKey(id)) ? ConfigDict[id] : null;
    }

    public Configure Select(string name)
    {
        // Lookup by name is not supported and always returns null.
        return null;
    }
}
