/*
 * Pairs a story item's configuration record with a count. The save-data constructor looks the
 * record up by id and restores the count; the other constructor leaves the count at 0.
 */
using UnityEngine;
public class StoryItem
{
    public StoryItemConfigure ConfigData;


    public StoryItem(StoryItemConfigure data)
    {
        ConfigData = data;
    }

    public StoryItem(ItemSaveData data)
    {
        // ConfigData is assigned first because the Count setter reads ConfigData.Single.
        ConfigData = ConfigManager.ItemConfigs.ConfigDict[data.Id];
        Count = data.Count;
    }


    int _count;


    public int Id
    {
        get
        {
            return ConfigData.ItemId;
        }
    }

    public int NameId
    {
        get
        {
            return XUtil.GetItemNameLanguageId(Id);
        }
    }
     
    public string IconName
    {
        get
        {
            return ConfigData.IconName;
        }
    }

    public int DescriptionId
    {
        get
        {
            return XUtil.GetItemDescriptionLanguageId(Id);
        }
    }

    public int TradeEquipId
    {
        get
        {
            return ConfigData.TradeEquipmentId;
        }
    }


    public int Count
    {
        get
        {
            return _count;
        }

        set
        {
            // Single items are capped at 1. Example: 5 becomes 1, while 0 or a negative value
            // passes through unchanged.
            if (ConfigData.Single == (int)EItemSingle.Single)
            {
                _count = Mathf.Min(1, value);
            }
            else
            {
                _count = value;
            }
        }
    }
}
