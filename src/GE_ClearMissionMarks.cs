/*
 * On activation, clears the saved mission marks and finishes at once.
 */
using UnityEngine;

public class GE_ClearMissionMarks : GameEvent
{
	public GE_ClearMissionMarks()
		: base()
	{
	}

	public override void Active()
	{
		base.Active();
		Singleton<SaveDataManager>.Instance.ClearMissionMarks();
		OnFinish();
	}
}
