/*
 * Drives pooled battle HUD elements: floating numbers, mob HUDs and arrow HUDs. Each create call
 * queues its data in a FIFO list and orders one UI from UIPool with a completion callback. The
 * callback takes the oldest queued entry and binds it to the delivered UI, or recycles the UI when
 * nothing is queued. Floating numbers are tracked in a list and recycled in LateUpdate once out of
 * time. Mob and arrow HUDs are kept by HudId until recycled. Init claims the three pool channels
 * with sizes taken from the release config.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBattle : Singleton<UIBattle>
{
	/// <summary>
	/// Data for a floating number, held from the order until its UI is delivered.
	/// </summary>
	public class OrderInfo_FloatNumber : OrderInfo
	{
		public EFloatingTextType FloatingType;

		public uint FloatNumber;

		public Vector2 OriginPosition;

		public OrderInfo_FloatNumber(EFloatingTextType type, uint number, Vector2 pos)
		{
			FloatingType = type;
			FloatNumber = number;
			OriginPosition = pos;
		}
	}

	/// <summary>
	/// Defaults to false, so mob HUDs start hidden until ShowingMobHUD is set.
	/// </summary>
	private bool _showMobHUD;

	/// <summary>
	/// Pending float requests. Completions take from the front, matching deliveries to requests in
	/// queue order.
	/// </summary>
	private LinkedList<OrderInfo_FloatNumber> _floatNumberOrders = new LinkedList<OrderInfo_FloatNumber>();

	private LinkedList<FloatingNumberCtrl> _floatingNumbers = new LinkedList<FloatingNumberCtrl>();

	private LinkedList<MobAgent> _mobHudOrders = new LinkedList<MobAgent>();

	/// <summary>
	/// Live mob HUDs keyed by the agent's HudId. A duplicate HudId makes Add throw.
	/// </summary>
	private Dictionary<int, MobHUDCtrl> _mobHuds = new Dictionary<int, MobHUDCtrl>();

	private LinkedList<MobAgent> _ArrowHudOrders = new LinkedList<MobAgent>();

	private Dictionary<int, ArrowHUDCtrl> _ArrowHuds = new Dictionary<int, ArrowHUDCtrl>();

	public bool ShowDamageFloatNumber = true;

	public bool ShowHealFloatNumber = true;

	public bool ShowSoulFloatNumber = true;

	public void Init()
	{
		uint uITxtNumberCount = XUtil.GetRealseCfg().UITxtNumberCount;
		uint uITxtMobCount = XUtil.GetRealseCfg().UITxtMobCount;
		uint uITxtArrowCount = XUtil.GetRealseCfg().UITxtArrowCount;
		Singleton<UIPool>.Instance.ClaimUIChannel(EMenuType.UIFloatingNumber, uITxtNumberCount, true, true);
		Singleton<UIPool>.Instance.ClaimUIChannel(EMenuType.MobHUD, uITxtMobCount, true, true);
		Singleton<UIPool>.Instance.ClaimUIChannel(EMenuType.ArrowHUD, uITxtArrowCount, true, true);
	}

	private void Recycle(UIBase uibase)
	{
		Singleton<UIPool>.Instance.RecycleUI(uibase);
	}

	/// <summary>
	/// Must be called externally each frame for expired floating numbers to be returned to the
	/// pool.
	/// </summary>
	public void LateUpdate()
	{
		LateUpdateDeadFloatingNumber();
	}

	public void ClearAllFloatingNumbersAndTexts()
	{
		ClearAllFloatingNumbers();
	}

	public void CreateFloatingNumberAroundPos(EFloatingTextType ftType, uint num, Vector3 originPos, float randomRadius = 0.5f)
	{
		// Offsets the number by a random position within randomRadius, 0.5 by default.
		Vector3 pos = XUtil.GetRandomPositionAround3D(originPos, randomRadius);
		CreateFloatingNumber(ftType, num, pos);
	}

	public void CreateFloatingNumber(EFloatingTextType ftType, uint num, Vector3 originPos)
	{
		// A zero value or a hidden HUD produces no order at all.
		if (num != 0 && !Singleton<UIManager>.Instance.HideHUD)
		{
			// Types not listed in the switch are always shown.
			bool flag = true;
			switch (ftType)
			{
			case EFloatingTextType.DamageNumber_Enemy:
			case EFloatingTextType.DamageNumber_Player:
			case EFloatingTextType.DamageNumber:
				flag = ShowDamageFloatNumber;
				break;
			case EFloatingTextType.EpReduce:
			case EFloatingTextType.EpRecover:
			case EFloatingTextType.HealNumber:
				flag = ShowHealFloatNumber;
				break;
			case EFloatingTextType.SoulReward:
				flag = ShowSoulFloatNumber;
				break;
			}
			if (flag)
			{
				OrderInfo_FloatNumber item = new OrderInfo_FloatNumber(ftType, num, originPos);
				_floatNumberOrders.AddLast(item);
				// The info argument is null because the data waits in _floatNumberOrders instead.
				Singleton<UIPool>.Instance.OrderUI(EMenuType.UIFloatingNumber, CompleteFoatOrder, null, 1u);
			}
		}
	}

	private void CompleteFoatOrder(UIBase baseUI, OrderInfo info)
	{
		if (_floatNumberOrders.Count > 0)
		{
			OrderInfo_FloatNumber value = _floatNumberOrders.First.Value;
			_floatNumberOrders.RemoveFirst();
			if (baseUI is FloatingNumberCtrl fnc)
			{
				PlayFloatingNumber(fnc, value.FloatingType, value.FloatNumber, value.OriginPosition);
			}
		}
		else
		{
			// A UI delivered with no pending request goes straight back to the pool.
			Singleton<UIPool>.Instance.RecycleUI(baseUI);
		}
	}

	private void PlayFloatingNumber(FloatingNumberCtrl fnc, EFloatingTextType ftType, uint number, Vector3 startPos)
	{
		fnc.SetColor(GetColorForFloatingType(ftType));
		fnc.SetNumber(number);
		fnc.StartMove(startPos);
		// HideHUD is checked again because it may have changed between the order and the delivery.
		if (Singleton<UIManager>.Instance.HideHUD)
		{
			fnc.Hide();
		}
		else
		{
			fnc.Show();
		}
		_floatingNumbers.AddLast(fnc);
	}

	private void LateUpdateDeadFloatingNumber()
	{
		LinkedListNode<FloatingNumberCtrl> linkedListNode = _floatingNumbers.First;
		while (linkedListNode != null)
		{
			FloatingNumberCtrl value = linkedListNode.Value;
			// Next is read before Remove, which unlinks the current node.
			LinkedListNode<FloatingNumberCtrl> next = linkedListNode.Next;
			if (value.IsOutOfTime)
			{
				Recycle(value);
				_floatingNumbers.Remove(linkedListNode);
			}
			linkedListNode = next;
		}
	}

	private void ClearAllFloatingNumbers()
	{
		foreach (FloatingNumberCtrl floatingNumber in _floatingNumbers)
		{
			Recycle(floatingNumber);
		}
		// Cleared after the loop, because changing a LinkedList during foreach throws.
		_floatingNumbers.Clear();
	}

	private Color GetColorForFloatingType(EFloatingTextType ftType)
	{
		// Colors come from the XUtil.GetGGC config. Unknown types fall back to white.
		switch (ftType)
		{
		case EFloatingTextType.DamageNumber_Enemy:
			return XUtil.GetGGC().DamageNumber_Enemy;
		case EFloatingTextType.DamageNumber_Player:
			return XUtil.GetGGC().DamageNumber_Player;
		case EFloatingTextType.HealNumber:
			return XUtil.GetGGC().HealNumber;
		case EFloatingTextType.DamageNumber:
			return XUtil.GetGGC().DamageNumber;
		case EFloatingTextType.EpRecover:
			return XUtil.GetGGC().EpRecover;
		case EFloatingTextType.EpReduce:
			return XUtil.GetGGC().EpReduce;
		case EFloatingTextType.SoulReward:
			return XUtil.GetGGC().SoulReward;
		default:
			return Color.white;
		}
	}

	public bool ShowingMobHUD
	{
		get
		{
			return _showMobHUD;
		}
		set
		{
			// Only a real change is applied. It shows or hides every live mob HUD, skipping null
			// or destroyed ones.
			if (_showMobHUD != value)
			{
				_showMobHUD = value;
				foreach (KeyValuePair<int, MobHUDCtrl> mobHud in _mobHuds)
				{
					if (mobHud.Value != null)
					{
						if (_showMobHUD)
						{
							mobHud.Value.Show();
						}
						else
						{
							mobHud.Value.Hide();
						}
					}
				}
			}
		}
	}

	public void CreateMobHUD(MobAgent agent)
	{
		_mobHudOrders.AddLast(agent);
		Singleton<UIPool>.Instance.OrderUI(EMenuType.MobHUD, CompleteMobOrder, null, 1u);
	}

	private void CompleteMobOrder(UIBase baseUI, OrderInfo info)
	{
		if (_mobHudOrders.Count > 0)
		{
			MobAgent value = _mobHudOrders.First.Value;
			_mobHudOrders.RemoveFirst();
			if (baseUI is MobHUDCtrl mobHUDCtrl)
			{
				mobHUDCtrl.Init(value);
				_mobHuds.Add(value.HudId, mobHUDCtrl);
				// Shown only when the global HUD is visible and the mob HUD toggle is on.
				if (IsShowMob)
				{
					mobHUDCtrl.Show();
				}
				else
				{
					mobHUDCtrl.Hide();
				}
			}
		}
		else
		{
			Singleton<UIPool>.Instance.RecycleUI(baseUI);
		}
	}

	public void RecycleMobHud(int agentHudId)
	{
		if (_mobHuds.TryGetValue(agentHudId, out MobHUDCtrl value))
		{
			// The entry is unregistered before recycling. A destroyed controller is only
			// unregistered.
			_mobHuds.Remove(agentHudId);
			if ((bool)value)
			{
				value.OnRecycle();
				Recycle(value);
			}
		}
	}

	private bool IsShowMob => !Singleton<UIManager>.Instance.HideHUD && ShowingMobHUD;

	public void RecycleArrowHud(int agentHudId)
	{
		if (_ArrowHuds.TryGetValue(agentHudId, out ArrowHUDCtrl value))
		{
			_ArrowHuds.Remove(agentHudId);
			if ((bool)value)
			{
				value.OnRecycle();
				Recycle(value);
			}
		}
	}

	public void CreateArrowHUD(MobAgent agent)
	{
		_ArrowHudOrders.AddLast(agent);
		Singleton<UIPool>.Instance.OrderUI(EMenuType.ArrowHUD, CompleteArrowOrder, null, 1u);
	}

	private void CompleteArrowOrder(UIBase baseUI, OrderInfo info)
	{
		if (_ArrowHudOrders.Count > 0)
		{
			MobAgent value = _ArrowHudOrders.First.Value;
			_ArrowHudOrders.RemoveFirst();
			if (baseUI is ArrowHUDCtrl arrowHUDCtrl)
			{
				arrowHUDCtrl.Init(value);
				_ArrowHuds.Add(value.HudId, arrowHUDCtrl);
				// Arrow HUDs follow only the global HideHUD flag and ignore ShowingMobHUD.
				if (!Singleton<UIManager>.Instance.HideHUD)
				{
					arrowHUDCtrl.Show();
				}
				else
				{
					arrowHUDCtrl.Hide();
				}
			}
		}
		else
		{
			Singleton<UIPool>.Instance.RecycleUI(baseUI);
		}
	}
}
