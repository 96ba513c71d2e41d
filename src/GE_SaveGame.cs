/*
 * Saves the current game data and finishes in the same call.
 */
using UnityEngine;
using System.Xml.Serialization;

//保存游戏
public class GE_SaveGame : GameEvent
{
    public override void Active()
    {
        base.Active();

        Singleton<SaveDataManager>.Instance.SaveCurrentData();
        OnFinish();
    }

}
