/*
 * Adds or removes a mission mark in the save data, may mirror the change in GameInfo depending on
 * ShowUpTip and blocking, and finishes within Active on every path.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_ChangeMissionMark : GameEvent_Interactive
{
    public int MissionId;

    /// <summary>
    /// 是否显示提示框(TipUp).
    /// </summary>
    public bool ShowUpTip;

    public bool IsAddingMark = true;


    public override void Active()
    {
        base.Active();

        if(IsAddingMark)
        {
            Singleton<SaveDataManager>.Instance.AddMissionMark(MissionId);
        }
        else
        {
            Singleton<SaveDataManager>.Instance.RemoveMissionMark(MissionId);
        }

        // The non-blocking path mirrors only removals, so a mark added with ShowUpTip reaches
        // GameInfo only when the event blocks.
        if (IsNonBlock)
        {

            if(ShowUpTip && !IsAddingMark)
            {
                Singleton<GameInfo>.Instance.RemoveMission(MissionId);
            }

            OnFinish();
        }
        else
        {
            // Both GameInfo calls are followed by an immediate finish; the event does not wait for
            // any tip to close.
            if (ShowUpTip)
            {
                if(IsAddingMark)
                {
                    Singleton<GameInfo>.Instance.AddMission(MissionId);
                    OnFinish();
                }
                else
                {
                    Singleton<GameInfo>.Instance.RemoveMission(MissionId);
                    OnFinish();
                }
            }
            else
            {
                OnFinish();
            }
        }        
        
    }
}
