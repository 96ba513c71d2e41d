/*
 * Serializable tutorial config rows with image, video and text ids, plus an asset keyed by id
 * whose id lookup returns null when missing and whose name lookup always returns null.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialsConfigure : Configure
{
    public Int32 Id;
    public Int32 TypeId;
    public Int32 ShowType;
    public String ImageName = String.Empty;
    public String VideoName = String.Empty;
    public Int32 TitleMLId;
    public Int32 DescriptionMLId;
}


public partial class TutorialsConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class TutorialsConfigureDict : SerializableMap<Int32, TutorialsConfigure> { }

    public TutorialsConfigureDict ConfigDict = new TutorialsConfigureDict();

    public Configure Select(Int32 id)
    {
        return ConfigDict.ContainsKey(id) ? ConfigDict[id] : null;
    }

    public Configure Select(string name)
    {
        return null;
    }
}
