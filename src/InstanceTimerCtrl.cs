/*
 * Shows the three time limits of the current instance page as labels. Play clears the labels and
 * looks up the page's level config. It shows each limit panel only when its limit is above zero
 * and writes the limit as minutes and seconds. Awake finds the child objects once, and Reset and
 * Play rely on that having run.
 */
using UnityEngine;

public class InstanceTimerCtrl : MonoBehaviour
{
	private GameObject _objTimeO;

	private GameObject _objTimeS;

	private GameObject _objTimeT;

	private XTextMeshUGUI _txtTimeO;

	private XTextMeshUGUI _txtTimeS;

	private XTextMeshUGUI _txtTimeT;

	private bool _bInitialize;

	private float _instancelimitTime;

	private bool _ticking;

	private void Awake()
	{
		Initialize();
	}

	/// <summary>
	/// Expects children named RewardTimeO, RewardTimeS and RewardTimeT, each with a Time label.
	/// </summary>
	private void Initialize()
	{
		if (!_bInitialize)
		{
			_bInitialize = true;
			_objTimeO = ((Component)base.transform.Find("RewardTimeO")).gameObject;
			_objTimeS = ((Component)base.transform.Find("RewardTimeS")).gameObject;
			_objTimeT = ((Component)base.transform.Find("RewardTimeT")).gameObject;
			_txtTimeO = base.transform.FindComponentAtPath<XTextMeshUGUI>("RewardTimeO/Time");
			_txtTimeS = base.transform.FindComponentAtPath<XTextMeshUGUI>("RewardTimeS/Time");
			_txtTimeT = base.transform.FindComponentAtPath<XTextMeshUGUI>("RewardTimeT/Time");
		}
	}

	/// <summary>
	/// If the config table or the page entry is missing, the panels keep their previous active
	/// state with emptied labels.
	/// </summary>
	public void Play()
	{
		Reset();
		int currPageId = Singleton<StageManager>.Instance.CurrPageId;
		InstanceLevelConfigureObj config = AbsSingleton<ConfigManager>.Instance.GetConfig<InstanceLevelConfigureObj>();
		if ((bool)config)
		{
			InstanceLevelConfigure instanceLevelConfigure = (object)config.Select(currPageId) as InstanceLevelConfigure;
			if ((bool)(Configure)instanceLevelConfigure)
			{
				_instancelimitTime = instanceLevelConfigure.TimeOutT;
				if (instanceLevelConfigure.TimeOut > 0)
				{
					_objTimeO.SetActive(true);
					_txtTimeO.text = GetTimeFormat(instanceLevelConfigure.TimeOut);
				}
				else
				{
					_objTimeO.SetActive(false);
				}
				if (instanceLevelConfigure.TimeOutS > 0)
				{
					_objTimeS.SetActive(true);
					_txtTimeS.text = GetTimeFormat(instanceLevelConfigure.TimeOutS);
				}
				else
				{
					_objTimeS.SetActive(false);
				}
				if (instanceLevelConfigure.TimeOutT > 0)
				{
					_objTimeT.SetActive(true);
					_txtTimeT.text = GetTimeFormat(instanceLevelConfigure.TimeOutT);
				}
				else
				{
					_objTimeT.SetActive(false);
				}
			}
		}
		_ticking = true;
	}

	/// <summary>
	/// Writes whole minutes then remaining seconds without padding, so 90 gives 1m30s.
	/// </summary>
	private string GetTimeFormat(int second)
	{
		return second / 60 + "m" + second % 60 + "s";
	}

	public void Stop()
	{
		_ticking = false;
	}

	/// <summary>
	/// Empties all three labels but leaves each panel's active state unchanged.
	/// </summary>
	public void Reset()
	{
		_txtTimeO.EmptyLText();
		_txtTimeS.EmptyLText();
		_txtTimeT.EmptyLText();
	}
}
