/*
 * Sets the UI manager's map-showing flag and finishes at once, without waiting for the map.
 */
using UnityEngine;
using System.Xml.Serialization;

//打开地图界面
public class GE_OpenMap : GameEvent_Interactive
{
    public override void Active()
    {
        base.Active();

        Singleton<UIManager>.Instance.MapShowingFlag = true;
        OnFinish();
    }
}
