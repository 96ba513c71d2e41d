/*
 * Fills the player's buff bar each frame. Awake or the first AddScaleFxAction call collects the
 * child BuffIconCtrl components once and hides them all. Update then walks the current agent's
 * buff dictionary with a single enumerator shared by all icons, so each icon takes the next buff
 * that has an icon name. Icons left over once the buffs run out are cleared and hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuffHUDCtrl : MonoBehaviour
{
	private List<BuffIconCtrl> _buffIcons = new List<BuffIconCtrl>();

	private bool _initialize;

	/// <summary>
	/// Awake and AddScaleFxAction both call Initialize, so whichever runs first fills the list, and
	/// the _initialize flag keeps children from being added twice.
	/// </summary>
	private void Awake()
	{
		Initialize();
	}

	public void AddScaleFxAction(Action<Image> action)
	{
		Initialize();
		_buffIcons.ForEach(delegate(BuffIconCtrl ctrl)
		{
			ctrl.AddScaleFxAction(action);
		});
	}

	private void Initialize()
	{
		if (!_initialize)
		{
			BuffIconCtrl[] componentsInChildren = GetComponentsInChildren<BuffIconCtrl>();
			_buffIcons.AddRange(componentsInChildren);
			_buffIcons.ForEach(delegate(BuffIconCtrl icon)
			{
				icon.Hide();
			});
			_initialize = true;
		}
	}

	private void Update()
	{
		if (!Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
		{
			return;
		}
		// The enumerator is created once per frame and only moves forward; icon i never revisits
		// buffs taken by earlier icons. For example, with buffs A (icon), B (no icon) and C (icon)
		// and three icons, icon 0 shows A, icon 1 skips B and shows C, and icon 2 is hidden.
		Dictionary<int, Buff>.Enumerator enumerator = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.Buffs.GetEnumerator();
		for (int i = 0; i < _buffIcons.Count; i++)
		{
			BuffIconCtrl buffIconCtrl = _buffIcons[i];
			bool hasBuff = false;
			while (enumerator.MoveNext())
			{
				Buff value = enumerator.Current.Value;
				if (value.IconName.Length > 0)
				{
					buffIconCtrl.StackCount = value.StackCount;
					buffIconCtrl.SetBuffInfo(value.SrcData.Id, value.IconName, XUtil.GetBuffNameLanguageId(value.SrcData.Id), value.RemainTime, value.Duration, value.StateType == EBuffState.None);
					hasBuff = true;
					break;
				}
			}
			if (!hasBuff)
			{
				buffIconCtrl.Clear();
				buffIconCtrl.Hide();
			}
			else
			{
				buffIconCtrl.Show();
			}
		}
	}
}
