/*
 * Shows the film cover window when ShowUp is true and hides it otherwise, then finishes without
 * waiting for the window.
 */
using UnityEngine;

public class GE_FilmCover : GameEvent
{
	public bool ShowUp = true;

	public GE_FilmCover() : base()
	{
	}

	public override void Active()
	{
		base.Active();
		if(ShowUp)
		{
			Singleton<UIManager>.Instance.ShowUI(EMenuType.FilmCoverWindow);
		}
		else{
			Singleton<UIManager>.Instance.HideUI(EMenuType.FilmCoverWindow);
		}
		OnFinish();
	}
}
