/*
 * On activation, resets the current protagonist's healed-times counter to zero and finishes.
 */
using UnityEngine;

public class GE_ResetHealedTimes : GameEvent
{
	public GE_ResetHealedTimes()
		: base()
	{}

	public override void Active()
	{
		base.Active();
		Singleton<SaveDataManager>.Instance.CurrProtagData.HealedTimes = 0;
		OnFinish();
	}
}
