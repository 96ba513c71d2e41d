/*
 * Ability that shows a teaching popup with the configured title, content, duration and type, only
 * while the current save's Worlds value is at most 1.
 */
using System;
using UnityEngine;

public class PlayTutorialHUDAbility : Ability
{
	public PlayTutorialHUDAbility(AbilityCarrier carrior, AbilityData data) : base(carrior, data)
	{
	}

	public AData_PlayTutorialHUD SrcData { get { return (AData_PlayTutorialHUD)_data.Target; } }

    public int Type { get { return SrcData.TType; } }

    public int TitleId { get { return SrcData.TitleId; } }

	public int ContentId { get { return SrcData.ContentId; } }

	public float Duration { get { return SrcData.Duration; } }

    public bool UseEventMark { get { return SrcData.UseEventMark; } }

    public string EventMarkName { get { return SrcData.EventMarkName; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
        if(Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds > 1)
        {
            return;
        }

        bool bShow = true;

        // With an event mark the popup shows only while the mark reads 0; the mark is then set to
        // 1, so later triggers skip it.
        if (UseEventMark)
        {
            bShow = Singleton<SaveDataManager>.Instance.GetEventValue(EventMarkName) == 0;
            Singleton<SaveDataManager>.Instance.SetEventValue(EventMarkName, 1);
        }

        if (bShow)
        {
            Singleton<UIManager>.Instance.PresentTeaching(TitleId, ContentId, Duration, Type);
        }
	}
}
