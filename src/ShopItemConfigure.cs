/*
 * Serializable config row for a shop item: its item id and a list of name ids.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopItemConfigure : Configure
{
    public Int32 ItemId;

    [Serializable]
    public class NameIdList : SerializableList<Int32> { }
    public NameIdList NameId = new NameIdList();
}
