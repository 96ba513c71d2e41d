/*
 * Asset holding shop item configs keyed by id; lookup by id returns null for unknown ids, and
 * lookup by name always returns null.
 */
using System;
using UnityEngine;

public partial class ShopItemConfigureObj : ScriptableObject, IConfigureObj
{
    [Serializable]
    public class ShopItemConfigureDict : SerializableMap<Int32, ShopItemConfigure> { }

    public ShopItemConfigureDict ConfigDict = new ShopItemConfigureDict();

    public Configure Select(Int32 id)
    {
        return ConfigDict.ContainsKey(id) ? ConfigDict[id] : null;
    }

    public Configure Select(string name)
    {
        return null;
    }
}
