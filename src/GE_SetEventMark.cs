/*
 * Sets or increases a named event value in the save data. When that event is the current
 * protagonist's instance event, it unlocks the instance whose id is EventValue. A newly unlocked
 * instance saves game settings, is registered with GameInfo, and, if the event blocks, shows the
 * unlock window, whose close finishes the event. Every other outcome finishes at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// 顺便作为特殊事件的入口之一
/// </summary>
public class GE_SetEventMark : GameEvent
{
    public string EventName = string.Empty;
    public int EventValue = 0;
    public bool Increase = false;
    public string Description = "事件名称例： LYC_instance (值instanceId) XHX_instance (值instanceId)";

    public override void Active()
    {
        base.Active();

        // Fetched before the event value is set; EventValue is checked against this list to decide
        // whether the instance is new.
        List<int> currInstscnePages = Singleton<SaveDataManager>.Instance.CurrGameData.GetInstancePages();

        ESpecialEvent se = Singleton<SaveDataManager>.Instance.SetEventValue(EventName, EventValue, Increase);

        EProtagnist character = Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum;
        // Each special event counts only for its own protagonist, so a match for the other
        // character is ignored.
        if ((se == ESpecialEvent.InstanceLYC && character == EProtagnist.LuYunChuan)
            || (se == ESpecialEvent.InstanceXHX && character == EProtagnist.XiaHouXue))
        {
            if (!currInstscnePages.Contains(EventValue))
            {
                Singleton<SaveDataManager>.Instance.SaveGameSettings();

                //触发开启新副篇
                Singleton<GameInfo>.Instance.AddNewInstance(EventValue);

                if (!IsNonBlock)
                {
                    Singleton<UIManager>.Instance.ShowUnlockWindow(EventValue, OnFinish);
                }
                else
                {
                    OnFinish();
                }
            }
            else
            {
                OnFinish();
            }
        }
        else
        {
            OnFinish();
        }
    }

}
