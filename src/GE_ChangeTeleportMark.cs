/*
 * Adds or removes the teleport page PageId in the save data according to IsAddingMark, then
 * finishes at once.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_ChangeTeleportMark : GameEvent
{
    public int PageId;

    public bool IsAddingMark = true;


    public GE_ChangeTeleportMark()
        : base()
    {
        
    }

    public override void Active()
    {
        base.Active();

        if (IsAddingMark)
        {
            Singleton<SaveDataManager>.Instance.AddTeleportPage(PageId);
        }
        else
        {
            Singleton<SaveDataManager>.Instance.RemoveTeleportPage(PageId);
        }

        OnFinish();
    }
}
