/*
 * Moves the player to port PortId of page PageId, first switching the level mode when ChangeMode
 * is set, then finishes.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_TransferToPage : GameEvent
{
    public int PageId;
    public int PortId;
    public bool ChangeMode = false;
    public ELevelMode TransferMode;

    public override void Active ()
    {
        base.Active();

        if(ChangeMode)
        {
            Singleton<GameInfo>.Instance.SetLevelMode(TransferMode);
        }

        Singleton<StageManager>.Instance.TransferToPage(PageId, PortId);
        OnFinish();
    }

}
