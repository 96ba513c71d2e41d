/*
 * Shows the rewards for a cleared instance level and grants any that were not yet taken. SetReward
 * builds the view once and resets it. It then grants the first-clear reward and each time-limit
 * reward whose limit the clear time meets, setting flags on the saved instance so each grant
 * happens only once. Each of the four reward groups (Level, TimeO, TimeS, TimeT) fills its slots
 * at once but reveals its panel only when its staggered reveal time passes in Update. A group
 * holding a new grant passes its soul total to AddSoulNumber on reveal, and UpdateAddSoulFx
 * animates the summed soul counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InstanceRewardWindow : MenuBase
{
	private XTextMeshUGUI _txtFastestTime;
	private XTextMeshUGUI _txtClearTime;
	private XTextMeshUGUI _txtSumSoul;
	/// <summary>
	/// Counts the groups queued in one ShowReward pass. The Nth group is revealed N times
	/// ShowRewardInterval seconds after its call, so the groups appear one after another.
	/// </summary>
	private int _delayShowCount;
	/// <summary>
	/// Holds one panel per reward group. InitView fills it once, and it is empty until then, which
	/// Update checks.
	/// </summary>
	private Dictionary<EInstaceRewardName, RewardItemS> m_RewardItemS = new Dictionary<EInstaceRewardName, RewardItemS>();

	private bool m_InitView;

	/// <summary>
	/// Multiplies the remaining gap to set the counter speed. With 0.38, a gap of 100 souls counts
	/// up at 38 per second and takes about 2.6 seconds.
	/// </summary>
	public float TotalNumberFxTime = 0.38f;

	/// <summary>
	/// Seconds between successive group reveals.
	/// </summary>
	public float ShowRewardInterval = 0.5f;

	/// <summary>
	/// _currTotal is the shown soul value and _destTotal the target. _currModSpeed is the units per
	/// second added until the target is reached, and zero means idle.
	/// </summary>
	private float _currModSpeed;

	private float _currTotal;

	private float _destTotal;

	/// <summary>
	/// Controls one reward group panel: its child item slots, the time limit label, the check mark
	/// and a delayed reveal.
	/// </summary>
	public class RewardItemS
	{
		public class RewardItem
		{
			public ERewardType RewardType;

			public int Number;

			private GameObject m_Object;

			private Image m_Bg;

			private XTextMeshUGUI m_Number;

			/// <summary>
			/// Expects the slot object to carry an Image and a child named Number.
			/// </summary>
			public RewardItem(Transform transform)
			{
				m_Object = transform.gameObject;
				m_Bg = transform.GetComponent<Image>();
				m_Number = transform.FindComponentAtPath<XTextMeshUGUI>("Number");
			}

			public void Show(int type, string value)
			{
				UpdateIcon(type, value);
				UpdateNumber(type, value);
				m_Object.SetActive(true);
			}

			/// <summary>
			/// Artifacts display 1 whatever the value string holds. Every other type parses the
			/// value as an integer, so a non-numeric value throws FormatException.
			/// </summary>
			private void UpdateNumber(int type, string value)
			{
				RewardType = (ERewardType)type;
				switch (RewardType)
				{
				case ERewardType.Artifact:
					Number = 1;
					break;
				case ERewardType.Soul:
				case ERewardType.Story:
					Number = int.Parse(value);
					break;
				default:
					Number = int.Parse(value);
					break;
				}
				m_Number.SetNumber(Number);
			}

			/// <summary>
			/// Artifacts look up their window icon using the value as a config id, and Soul and
			/// Story use fixed sprites. Any other type is treated as an item id, using the bordered
			/// icon when CanWear is 1 and the no-background icon otherwise. An unknown id logs an
			/// error and leaves the old sprite. Every path ends by sizing the icon to 72 by 72.
			/// </summary>
			private void UpdateIcon(int type, string value)
			{
				switch ((ERewardType)type)
				{
				case ERewardType.Artifact:
				{
					Artifact.ArtifactData artifactData = (Artifact.ArtifactData)(object)ConfigManager.ArtifactConfigs.Select(value);
					if (artifactData != null)
					{
						m_Bg.OrderSetSprite(artifactData.IconNameWindow);
					}
					break;
				}
				case ERewardType.Soul:
					m_Bg.OrderSetSprite("Soul");
					break;
				case ERewardType.Story:
					m_Bg.OrderSetSprite("Material");
					break;
				default:
				{
					StoryItemConfigure value2;
					if (ConfigManager.ItemConfigs.ConfigDict.TryGetValue(type, out value2))
					{
						if (value2.CanWear == 1)
						{
							m_Bg.OrderSetSprite(value2.IconName);
						}
						else
						{
							m_Bg.OrderSetSprite(value2.IconName_NoBg);
						}
					}
					else
					{
						Debug.LogErrorFormat("不存在id为 {0} 的StoryItem", new object[1]
						{
							type
						});
					}
					break;
				}
				}
				m_Bg.rectTransform.sizeDelta = Vector2.one * 72f;
			}

			/// <summary>
			/// Clears the type and count so GetSoul stops counting this slot.
			/// </summary>
			public void Hide()
			{
				RewardType = ERewardType.None;
				Number = 0;
				m_Object.SetActive(false);
			}
		}

		private XTextMeshUGUI _txtClearTime;

		private Transform _transfOk;

		private GameObject _objRoot;

		private List<RewardItem> m_RewardItemS = new List<RewardItem>();

		private float _delayShowTime;

		private Action<int> _showAct;

		/// <summary>
		/// Collects as slots every child of ListRoot whose name contains RewardItem, in hierarchy
		/// order, and starts hidden.
		/// </summary>
		public RewardItemS(Transform transform)
		{
			_objRoot = transform.gameObject;
			_txtClearTime = transform.FindComponentAtPath<XTextMeshUGUI>("Time");
			_transfOk = transform.Find("ListRoot/Ok");
			Transform transform2 = transform.Find("ListRoot");
			foreach (Transform item in transform2)
			{
				if (((UnityEngine.Object)item).name.Contains("RewardItem"))
				{
					RewardItem item2 = new RewardItem(item);
					m_RewardItemS.Add(item2);
				}
			}
			Hide();
		}

		/// <summary>
		/// Removing first keeps the handler from being added twice, so the soul total is not
		/// counted twice on reveal.
		/// </summary>
		public void AddShowAct(Action<int> act)
		{
			RemoveShowAct(act);
			_showAct = (Action<int>)Delegate.Combine(_showAct, act);
		}

		public void RemoveShowAct(Action<int> act)
		{
			_showAct = (Action<int>)Delegate.Remove(_showAct, act);
		}

		/// <summary>
		/// Clears the reveal time and all handlers, so a group that is not queued again stays
		/// hidden.
		/// </summary>
		public void Reset()
		{
			_delayShowTime = 0f;
			_showAct = null;
			Hide();
		}

		private void Hide()
		{
			if ((bool)_objRoot)
			{
				_objRoot.SetActive(false);
			}
		}

		/// <summary>
		/// Reveals only on the change from hidden to shown. The handlers fire once per reveal even
		/// though Update keeps calling this after the time has passed.
		/// </summary>
		private void Show()
		{
			if ((bool)_objRoot && !_objRoot.activeSelf)
			{
				_objRoot.SetActive(true);
				if (_showAct != null)
				{
					_showAct(GetSoul());
				}
			}
		}

		/// <summary>
		/// Sums Number over slots whose type is Soul. Hidden slots have type None and add nothing.
		/// </summary>
		private int GetSoul()
		{
			int soul = 0;
			m_RewardItemS.ForEach(delegate(RewardItem item)
			{
				if (item.RewardType == ERewardType.Soul)
				{
					soul += item.Number;
				}
			});
			return soul;
		}

		/// <summary>
		/// A time of zero means nothing is scheduled. Real time is used, so time scale does not
		/// delay the reveal.
		/// </summary>
		public void Update()
		{
			if (_delayShowTime > 0f && Time.realtimeSinceStartup >= _delayShowTime)
			{
				Show();
			}
		}

		public void SetDalayShowTime(float delayTime)
		{
			_delayShowTime = delayTime;
		}

		private bool IsArtifact(int type)
		{
			return (ERewardType)type == ERewardType.Artifact;
		}

		/// <summary>
		/// Fills the slots from the group's reward list in enumeration order and hides any slots
		/// left over. Rewards beyond the slot count are not shown. num becomes the group's time
		/// limit, and Level uses int.MaxValue so the check mark shows for any clear time above
		/// zero. For example, a 95 second clear against a TimeOut of 120 shows the mark.
		/// </summary>
		public void ShowRewardS(EInstaceRewardName eRewardName, InstanceLevelConfigure config, bool showArtifact = true)
		{
			StageInstance instance = Singleton<SaveDataManager>.Instance.CurrProtagData.GetInstance(config.PageId);
			int num = 0;
			switch (eRewardName)
			{
			case EInstaceRewardName.Level:
				{
					num = int.MaxValue;
					IEnumerator<KeyValuePair<int, string>> enumerator = config.RewardLevel.GetEnumerator();
					for (int j = 0; j < m_RewardItemS.Count; j++)
					{
						if (enumerator.MoveNext())
						{
							bool flag = IsArtifact(enumerator.Current.Key);
							// An artifact reward leaves its slot hidden rather than shifting later
							// rewards into it.
							if (flag && !showArtifact)
							{
								m_RewardItemS[j].Hide();
							}
							else
							{
								m_RewardItemS[j].Show(enumerator.Current.Key, enumerator.Current.Value);
							}
						}
						else
						{
							m_RewardItemS[j].Hide();
						}
					}
					break;
				}
			case EInstaceRewardName.TimeO:
				{
					num = config.TimeOut;
					IEnumerator<KeyValuePair<int, string>> enumerator4 = config.RewardTime.GetEnumerator();
					for (int l = 0; l < m_RewardItemS.Count; l++)
					{
						if (enumerator4.MoveNext())
						{
							m_RewardItemS[l].Show(enumerator4.Current.Key, enumerator4.Current.Value);
						}
						else
						{
							m_RewardItemS[l].Hide();
						}
					}
					break;
				}
			case EInstaceRewardName.TimeS:
				{
					num = config.TimeOutS;
					IEnumerator<KeyValuePair<int, string>> enumerator3 = config.RewardTimeS.GetEnumerator();
					for (int k = 0; k < m_RewardItemS.Count; k++)
					{
						if (enumerator3.MoveNext())
						{
							m_RewardItemS[k].Show(enumerator3.Current.Key, enumerator3.Current.Value);
						}
						else
						{
							m_RewardItemS[k].Hide();
						}
					}
					break;
				}
			case EInstaceRewardName.TimeT:
				{
					num = config.TimeOutT;
					IEnumerator<KeyValuePair<int, string>> enumerator2 = config.RewardTimeT.GetEnumerator();
					for (int i = 0; i < m_RewardItemS.Count; i++)
					{
						if (enumerator2.MoveNext())
						{
							m_RewardItemS[i].Show(enumerator2.Current.Key, enumerator2.Current.Value);
						}
						else
						{
							m_RewardItemS[i].Hide();
						}
					}
					break;
				}
			}
			if ((bool)instance)
			{
				_transfOk.gameObject.SetActive(instance.CurrentClearSecond > 0 && instance.CurrentClearSecond <= num);
			}
			if ((bool)_txtClearTime)
			{
				_txtClearTime.SetText(GetTimeFormat(num));
			}
		}

		/// <summary>
		/// Formats whole minutes and remaining seconds without padding, so 125 gives 2m5s.
		/// </summary>
		private string GetTimeFormat(int second)
		{
			return second / 60 + "m" + second % 60 + "s";
		}
	}

	/// <summary>
	/// Runs once per window, and later calls do nothing, so each dictionary key is added only once.
	/// </summary>
	private void InitView()
	{
		if (!m_InitView)
		{
			m_InitView = true;
			_txtFastestTime = base.transform.FindComponentAtPath<XTextMeshUGUI>("FastestTime");
			_txtClearTime = base.transform.FindComponentAtPath<XTextMeshUGUI>("ClearTime");
			_txtSumSoul = base.transform.FindComponentAtPath<XTextMeshUGUI>("SumSoul/Number");
			m_RewardItemS.Add(EInstaceRewardName.Level, new RewardItemS(base.transform.Find("RewardLevel")));
			m_RewardItemS.Add(EInstaceRewardName.TimeO, new RewardItemS(base.transform.Find("RewardTimeO")));
			m_RewardItemS.Add(EInstaceRewardName.TimeS, new RewardItemS(base.transform.Find("RewardTimeS")));
			m_RewardItemS.Add(EInstaceRewardName.TimeT, new RewardItemS(base.transform.Find("RewardTimeT")));
		}
	}

	/// <summary>
	/// Returns null for a group that has not been created.
	/// </summary>
	private RewardItemS GetRewardItem(EInstaceRewardName eRewardItem)
	{
		RewardItemS value = null;
		m_RewardItemS.TryGetValue(eRewardItem, out value);
		return value;
	}

	/// <summary>
	/// Any press of cancel, confirm or escape closes the window, refreshes battle state, sets the
	/// level mode to Normal and moves to the last page. The command is marked done before the base
	/// class sees it.
	/// </summary>
	public override void HandleInputCommand(InputCommandState inCmdState)
	{
		switch (inCmdState.InputCommand)
		{
		case EInGameCommand.UI_Cancel:
		case EInGameCommand.UI_Confirm:
		case EInGameCommand.UI_Escape:
			if (inCmdState.InputState == EInputState.Press)
			{
				Singleton<UIManager>.Instance.BackToPrevUI(UIType);
				Singleton<BattleManager2D>.Instance.RefreshBeforeTransfer();
				Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
				Singleton<StageManager>.Instance.TransferToLastPage();
				PlayBackAudio();
				inCmdState.Do();
			}
			break;
		}
		base.HandleInputCommand(inCmdState);
	}

	/// <summary>
	/// Sets up the view on first use and clears the previous state before showing rewards. With no
	/// current save data, the window stays empty.
	/// </summary>
	public void SetReward(bool showArtifact)
	{
		InitView();
		ResetView();
		if (Singleton<SaveDataManager>.Instance.CurrProtagData != null)
		{
			ShowReward(showArtifact);
		}
	}

	/// <summary>
	/// Must run before ShowReward so that handlers and reveal times from the last showing are
	/// dropped and the soul counter restarts at zero.
	/// </summary>
	private void ResetView()
	{
		foreach (RewardItemS value in m_RewardItemS.Values)
		{
			value.Reset();
		}
		_currModSpeed = 0f;
		_currTotal = 0f;
		_destTotal = 0f;
		_txtSumSoul.EmptyLText();
	}

	/// <summary>
	/// Drives both the group reveals and the soul counter each frame.
	/// </summary>
	private void Update()
	{
		if (m_RewardItemS.Count > 0)
		{
			foreach (RewardItemS value in m_RewardItemS.Values)
			{
				value.Update();
			}
		}
		UpdateAddSoulFx();
	}

	/// <summary>
	/// Writes the fastest and current clear times as hh:mm:ss and marks the instance cleared. It
	/// then grants and queues the groups in the order Level, TimeO, TimeS, TimeT, which sets the
	/// reveal order. _delayShowCount starts at zero, so the first queued group appears one interval
	/// after this call.
	/// </summary>
	private void ShowReward(bool showArtifact)
	{
		_delayShowCount = 0;
		StageInstance instance = Singleton<SaveDataManager>.Instance.CurrProtagData.GetInstance(Singleton<StageManager>.Instance.CurrPageId);
		InstanceLevelConfigure instanceLevelConfig = AbsSingleton<ConfigManager>.Instance.GetInstanceLevelConfig(Singleton<StageManager>.Instance.CurrPageId);
		if (instance != null)
		{
			// For example, 3725 seconds formats as 01:02:05.
			TimeSpan timeSpan = new TimeSpan(0, 0, instance.FastestClearSecond);
			_txtFastestTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			TimeSpan timeSpan2 = new TimeSpan(0, 0, instance.CurrentClearSecond);
			_txtClearTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan2.Hours, timeSpan2.Minutes, timeSpan2.Seconds);
			instance.Cleared = true;
		}
		if ((bool)instance)
		{
			TakeClearLevelReward(instance, instanceLevelConfig, showArtifact);
			TakeClearTimeO(instance, instanceLevelConfig);
			TakeClearTimeS(instance, instanceLevelConfig);
			TakeClearTimeT(instance, instanceLevelConfig);
		}
	}

	/// <summary>
	/// Skipped entirely when the limit is 0, so the group is neither granted nor queued. Rewards
	/// are granted once per instance, when the flag is still 0 and the clear time is within the
	/// limit, and the flag is set before granting. The group is shown either way, but only a new
	/// grant feeds the soul counter.
	/// </summary>
	private void TakeClearTimeT(StageInstance stageInstance, InstanceLevelConfigure config)
	{
		if (config.TimeOutT == 0)
		{
			return;
		}
		bool flag = false;
		if (stageInstance.HasClearRewardT == 0 && (bool)stageInstance && stageInstance.CurrentClearSecond <= config.TimeOutT)
		{
			stageInstance.HasClearRewardT = 1;
			flag = true;
			IEnumerator<KeyValuePair<int, string>> enumerator = config.RewardTimeT.GetEnumerator();
			while (enumerator.MoveNext())
			{
				TakeReward(enumerator.Current.Key, enumerator.Current.Value);
			}
		}
		DelayShowRewardItem(EInstaceRewardName.TimeT, config, flag);
	}

	/// <summary>
	/// Works like TakeClearTimeT, using TimeOutS, RewardTimeS and HasClearRewardS.
	/// </summary>
	private void TakeClearTimeS(StageInstance stageInstance, InstanceLevelConfigure config)
	{
		if (config.TimeOutS == 0)
		{
			return;
		}
		bool flag = false;
		if (stageInstance.HasClearRewardS == 0 && (bool)stageInstance && stageInstance.CurrentClearSecond <= config.TimeOutS)
		{
			stageInstance.HasClearRewardS = 1;
			flag = true;
			IEnumerator<KeyValuePair<int, string>> enumerator = config.RewardTimeS.GetEnumerator();
			while (enumerator.MoveNext())
			{
				TakeReward(enumerator.Current.Key, enumerator.Current.Value);
			}
		}
		DelayShowRewardItem(EInstaceRewardName.TimeS, config, flag);
	}

	/// <summary>
	/// Works like TakeClearTimeT, using TimeOut, RewardTime and HasClearRewardO.
	/// </summary>
	private void TakeClearTimeO(StageInstance stageInstance, InstanceLevelConfigure config)
	{
		if (config.TimeOut == 0)
		{
			return;
		}
		bool flag = false;
		if (stageInstance.HasClearRewardO == 0 && (bool)stageInstance && stageInstance.CurrentClearSecond <= config.TimeOut)
		{
			stageInstance.HasClearRewardO = 1;
			flag = true;
			IEnumerator<KeyValuePair<int, string>> enumerator = config.RewardTime.GetEnumerator();
			while (enumerator.MoveNext())
			{
				TakeReward(enumerator.Current.Key, enumerator.Current.Value);
			}
		}
		DelayShowRewardItem(EInstaceRewardName.TimeO, config, flag);
	}

	/// <summary>
	/// The first clear grants the whole Level list and marks it taken. Later clears run
	/// TakeOldReward instead, and the panel still shows but adds nothing to the soul counter.
	/// </summary>
	private void TakeClearLevelReward(StageInstance stageInstance, InstanceLevelConfigure config, bool showArtifact)
	{
		bool flag = false;
		if (stageInstance.HasFirstReward == 0)
		{
			stageInstance.HasFirstReward = 1;
			flag = true;
			IEnumerator<KeyValuePair<int, string>> enumerator = config.RewardLevel.GetEnumerator();
			while (enumerator.MoveNext())
			{
				TakeReward(enumerator.Current.Key, enumerator.Current.Value);
			}
		}
		else
		{
			IEnumerator<KeyValuePair<int, string>> enumerator2 = config.RewardLevel.GetEnumerator();
			while (enumerator2.MoveNext())
			{
				TakeOldReward(enumerator2.Current.Key, enumerator2.Current.Value);
			}
		}
		DelayShowRewardItem(EInstaceRewardName.Level, config, flag, showArtifact);
	}

	/// <summary>
	/// Each call advances the reveal count even when the group is missing, so spacing follows call
	/// order. Attaching or detaching AddSoulNumber decides whether this group's souls count toward
	/// the shown total.
	/// </summary>
	private void DelayShowRewardItem(EInstaceRewardName eRewardName, InstanceLevelConfigure config, bool newRewardMark, bool showArtifact = true)
	{
		_delayShowCount++;
		RewardItemS rewardItem = GetRewardItem(eRewardName);
		if (rewardItem != null)
		{
			if (!newRewardMark)
			{
				rewardItem.RemoveShowAct(AddSoulNumber);
			}
			else
			{
				rewardItem.AddShowAct(AddSoulNumber);
			}
			rewardItem.ShowRewardS(eRewardName, config, showArtifact);
			rewardItem.SetDalayShowTime(Time.realtimeSinceStartup + (float)_delayShowCount * ShowRewardInterval);
		}
	}

	/// <summary>
	/// Applies one reward to the save data. Soul changes the soul count, and any other type is an
	/// item id raised by the parsed count. Artifacts grant nothing here.
	/// </summary>
	private void TakeReward(int rewardType, string rewardId)
	{
		switch ((ERewardType)rewardType)
		{
		case ERewardType.Story:
			// A Story reward adds the configured count of essence, as its row shows.
			Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(XUtil.GetGGC().EssenceItemId, int.Parse(rewardId));
			break;
		case ERewardType.Soul:
		{
			int soul = int.Parse(rewardId);
			Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(soul);
			break;
		}
		default:
			Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(rewardType, int.Parse(rewardId));
			break;
		case ERewardType.Artifact:
			break;
		}
	}

	/// <summary>
	/// On a repeat clear, adds a reward item only when its configured count is 1 and the player
	/// holds none. Other counts, and the Artifact, Soul and Story types, are ignored.
	/// </summary>
	private void TakeOldReward(int rewardId, string rewardNum)
	{
		switch ((ERewardType)rewardId)
		{
		default:
		{
			int storyItemCount = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(rewardId);
			int num = int.Parse(rewardNum);
			if (storyItemCount == 0 && num == 1)
			{
				Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(rewardId, num);
			}
			break;
		}
		case ERewardType.Artifact:
		case ERewardType.Soul:
		case ERewardType.Story:
			break;
		}
	}

	/// <summary>
	/// Raises the target and recomputes the speed from the remaining gap, so later groups speed up
	/// the count. Adding 50 while 20 of 100 is shown sets the speed to (150 - 20) times 0.38, about
	/// 49.4 per second.
	/// </summary>
	private void AddSoulNumber(int addSoul)
	{
		_destTotal += addSoul;
		_currModSpeed = (_destTotal - _currTotal) * TotalNumberFxTime;
	}

	/// <summary>
	/// Advances by unscaled time, then clamps to the target and stops once it overshoots. The label
	/// gets the truncated integer.
	/// </summary>
	private void UpdateAddSoulFx()
	{
		if (_currModSpeed > 0f)
		{
			_currTotal += _currModSpeed * Time.unscaledDeltaTime;
			if ((_currModSpeed > 0f && _currTotal > _destTotal) || (_currModSpeed < 0f && _currTotal < _destTotal))
			{
				_currTotal = _destTotal;
				_currModSpeed = 0f;
			}
			SetTotalNumber((int)_currTotal);
		}
	}

	private void SetTotalNumber(int currTotal)
	{
		_txtSumSoul.SetNumber(currTotal);
	}
}
