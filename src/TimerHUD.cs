/*
 * Counts unscaled time while a battle runs and control is not forbidden, and shows it through
 * XUtil.GetHMS. Each frame's delta is also passed on to the TA timer or the instance timer. A page
 * change clears the instance timer, and SaveClearTime stores and then clears it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimerHUD : UIBase
{
	public XTextMeshUGUI TxtTimer;
	private float _time;
	private bool _bMSVisible;

	void Awake()
	{
		Singleton<StageManager>.Instance.AddBeforeChangePageListoner(OnBeforeChangePage);
	}

	private void OnBeforeChangePage(int obj)
	{
		Singleton<GameInfo>.Instance.ClearInstace();
	}

	public void SaveClearTime()
	{
		float instaceTime = Singleton<GameInfo>.Instance.InstaceTime;
		// The cast to int drops the fraction, so 83.9 seconds is stored as 83, along with the
		// current page id and difficulty.
		Singleton<SaveDataManager>.Instance.RecordInstance(Singleton<StageManager>.Instance.CurrPageId, (int)instaceTime, Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty);
		Singleton<GameInfo>.Instance.ClearInstace();
    }

	public void SetMSVisible(bool visible)
	{
		_bMSVisible = visible;
	}

	public void Play()
	{
		Clear();
    }

	public void Clear()
	{
		_bMSVisible = false;
		_time = 0;
		UpdateTxt();
		// Passing 0 refreshes the mode timers without adding time.
		UpdateTimeMode(0);
    }

	void Update ()
    {
		if (CheckValidUpdate())
		{
			_time += Time.unscaledDeltaTime;
			UpdateTxt();
			UpdateTimeMode(Time.unscaledDeltaTime);
		}
	}

	private bool CheckValidUpdate()
	{
		return Singleton<BattleManager2D>.Instance.IsInBattle && !Singleton<ManagerRoot>.Instance.GM.ForbidControl;
	}

	private void UpdateTxt()
	{
		TxtTimer.SetText(XUtil.GetHMS(_time, _bMSVisible));
	}

	private void UpdateTimeMode(float unscaledDeltaTime)
	{
		// TA mode is checked first, so when both flags are set only the TA time advances.
		if (Singleton<GameInfo>.Instance.IsTAMode)
		{
			Singleton<TAInfo>.Instance.UpdateTATime(unscaledDeltaTime);
		}
		else if(Singleton<GameInfo>.Instance.IsInstanceMode)
		{
			Singleton<GameInfo>.Instance.UpdateInstaceTime(unscaledDeltaTime);
        }
	}
}
