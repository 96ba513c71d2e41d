/*
 * Looks up a page's configuration by id and keeps it only through a weak reference, and defines
 * small holders for a destination page-and-port pair and an item id with its count.
 */
using UnityEngine;

/// <summary>
/// Interaction Page Info.
/// </summary>
public class PageInfo
{
    public PageInfo(int pageId)
    {
        JsonConfig.PageData pd = ConfigManager.PageDatas.GetData(pageId);
        // Only the weak wrapper is stored; the config object itself is not referenced directly.
        this.ConfigWR = new XWeakRef<JsonConfig.PageData>(pd);
    }

    #region 数据项

    public XWeakRef<JsonConfig.PageData> ConfigWR
    {
        get;
        private set;
    }

    #endregion
    
    public class TransferCode
    {
        public int DestPageId;
        public int DestPortId;

        public TransferCode(int pageId, int portId)
        {
            this.DestPageId = pageId;
            this.DestPortId = portId;
        }
    }

    public class ItemCode
    {
        public int ItemId;
        public int ItemCount;

        public ItemCode(int itemId, int count)
        {
            this.ItemId = itemId;
            this.ItemCount = count;
        }
    }


    // 可被判空
    public static implicit operator bool(PageInfo info)
    {
        // Lets callers write if (info) to test for a null reference.
        return !(info == null);
    }
}
