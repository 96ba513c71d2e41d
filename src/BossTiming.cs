/*
 * Shows and runs a UI timer during boss fights, but only while the current protagonist is
 * XiaHouXue; every handler checks that first. Init subscribes the five handlers to battle and
 * game-manager events. A boss coming alive shows the timer, and control being released during a
 * battle with a live boss starts it. Leaving battle or the player dying stops it, and leaving the
 * game scene clears and hides it.
 */
using UnityEngine;

public class BossTiming
{
	public bool IsInited = false;
	
	public BossTiming()
	{
	}
	
	public void Init()
	{
		// The flag keeps repeated Init calls from subscribing the handlers a second time.
		if (IsInited == false)
		{
			Singleton<BattleManager2D>.Instance.AddBattleStateListoner(OnBattleStateChanged);
			Singleton<BattleManager2D>.Instance.AddBossLifeStateChangeListoner(OnBossLifeStateChanged);
			Singleton<BattleManager2D>.Instance.AddPlayerDeadListoner(OnPlayerDead);
			
			Singleton<ManagerRoot>.Instance.GM.AddForbidControlListoner(OnForbidControlChanged);
			Singleton<ManagerRoot>.Instance.GM.AddGamePhaseChanged(OnGamePhaseChanged);
			
			IsInited = true;
		}
	}
	
	public void OnBattleStateChanged(bool isInBattle)
	{
		if (isInBattle == false)
		{
			if (Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum == EProtagnist.XiaHouXue)
			{
				Singleton<UIManager>.Instance.StopTimer();
				Singleton<UIManager>.Instance.HideTimer();
			}
		}
	}
	
	public void OnBossLifeStateChanged(bool isBossAlive)
	{
		if (isBossAlive)
		{
			if (Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum == EProtagnist.XiaHouXue)
			{
				Singleton<UIManager>.Instance.ShowTimer();
			}
		}
	}
	
	public void OnForbidControlChanged(bool isForbidingCtrl)
	{
		if (isForbidingCtrl == false)
		{
			// Regaining control alone is not enough; the timer starts only inside a battle whose
			// boss is alive.
			if (Singleton<BattleManager2D>.Instance.IsInBattle && Singleton<BattleManager2D>.Instance.IsBossAlive)
			{
				if (Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum == EProtagnist.XiaHouXue)
				{
					Singleton<UIManager>.Instance.StartTimer();
				}
			}
		}
	}
	
	public void OnGamePhaseChanged(EGamePhase gamePhase)
	{
		if (gamePhase != EGamePhase.GameScene)
		{
			if (Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum == EProtagnist.XiaHouXue)
			{
				Singleton<UIManager>.Instance.ClearTimer();
				Singleton<UIManager>.Instance.HideTimer();
			}
		}
	}
	
	public void OnPlayerDead()
	{
		if (Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum == EProtagnist.XiaHouXue)
		{
			Singleton<UIManager>.Instance.StopTimer();
		}
	}
}
