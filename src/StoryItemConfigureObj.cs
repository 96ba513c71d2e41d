/*
 * Asset mapping item ids to story item configs; Select by id returns null when the id is absent,
 * and Select by name always returns null.
 */
using System;
using UnityEngine;

public partial class StoryItemConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class StoryItemConfigureDict : SerializableMap<Int32, StoryItemConfigure> { }

    public StoryItemConfigureDict ConfigDict = new StoryItemConfigureDict();

    public Configure Select(Int32 id)
    {
        return ConfigDict.ContainsKey(id) ? ConfigDict[id] : null;
    }

    public Configure Select(string name)
    {
        return null;
    }
}
