/*
 * Text entry with an id and content that IIdentified can get and set, stored in an IdMap inside
 * the LanguageTextIdMap asset. Select by id returns the entry or null, and Select by name always
 * returns null.
 */
using System;
using UnityEngine;

[Serializable]
public class LanguageTextData : Configure, IIdentified
{
    public int Id;
    public string TextContent = string.Empty;

    public int GetId()
    {
        return Id;
    }

    public void SetId(int newId)
    {
        this.Id = newId;
    }
}

[CreateAssetMenu(menuName="ScriptObject/LanguageTextObj")]
public class LanguageTextIdMap : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class LanguageTextDataMap : IdMap<LanguageTextData>{}
    public LanguageTextDataMap ConfigDict = new LanguageTextDataMap();

    public Configure Select(int id)
    {
        return ConfigDict.ContainsKey(id) ? ConfigDict[id] : null;
    }

    public Configure Select(string name)
    {
        return null;
    }
}
