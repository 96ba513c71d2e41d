/*
 * A game event that preloads a video asset ahead of time, then on activation clears the game for
 * the current protagonist and finishes at once.
 */
using UnityEngine;

public class GE_ClearGame : GameEvent 
{
	public GE_ClearGame()
		: base()
	{
	}

	public override void Preload()
	{
		base.Preload();
		string videoPath = "Stuff";
		MonoBehaviourSingleton<PreloadAssetMono>.Instance.PreloadAssetVideo(videoPath.ToLower(), videoPath);
	}

	public override void Active()
	{
		base.Active();
		Singleton<ManagerRoot>.Instance.GM.ClearGameForCurrentProtagnist();
		OnFinish();
	}
}
