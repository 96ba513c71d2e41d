/*
 * Drives one buff slot: its icon, gray cooldown overlay with a rotating line, stack count, name
 * and good or bad name background. The HUD pushes data through SetBuffInfo and then toggles
 * visibility with Show and Hide, which work by scaling the transform to one or to zero.
 * SetBuffInfo raises a one-shot flag, and Update fires the registered scale effect on the icon
 * image once a sprite is present. Showing an icon can also open the effect-buff HUD for the
 * current buff id, depending on a saved game setting.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuffIconCtrl : MonoBehaviour
{
	public Image BuffIcon;

	public Image BGIconFrame;

	public XTextMeshUGUI StackCountText;

	public XTextMeshUGUI BuffName;

	public Image BuffIconGray;

	public Transform FillLine;

	private int _buffId;

	private int _stackCount;

	private string _currIconName = string.Empty;

	private Image m_BuffBg;

	private Image m_BuffNameBg;

	/// <summary>
	/// Remaining time seen on the previous SetBuffInfo call. It starts at -1, so any later rise
	/// means the buff was refreshed.
	/// </summary>
	private float _lastRemainTime = -1f;

	private bool _isGoodBuff;

	private bool _bPlayScaleFx;

	public Action<Image> ScaleFxAction;

	/// <summary>
	/// The setter changes both sprites only when the name differs, so calling it every frame with
	/// the same name does no sprite work.
	/// </summary>
	public string IconName
	{
		get
		{
			return _currIconName;
		}
		set
		{
			if (_currIconName != value)
			{
				_currIconName = value;
				ImageExtend.OrderSetSprite(BuffIcon, _currIconName, false);
				ImageExtend.OrderSetSprite(BuffIconGray, _currIconName, false);
			}
		}
	}

	public int StackCount
	{
		get
		{
			return _stackCount;
		}
		set
		{
			_stackCount = value;
			// A single stack, or zero, shows no number; only counts of 2 and up are written.
			StackCountText.text = ((value > 1) ? value.ToString() : string.Empty);
		}
	}

	public Image BuffBg
	{
		get
		{
			if (m_BuffBg == null)
			{
				m_BuffBg = GetComponent<Image>();
			}
			return m_BuffBg;
		}
	}

	public Image BuffNameBg
	{
		get
		{
			if (m_BuffNameBg == null)
			{
				m_BuffNameBg = base.transform.FindComponentAtPath<Image>("buffNameFx");
			}
			return m_BuffNameBg;
		}
	}

	/// <summary>
	/// The name background sprite is swapped only when the value changes.
	/// </summary>
	private bool IsGoodBuff
	{
		set
		{
			if (_isGoodBuff != value)
			{
				_isGoodBuff = value;
				ImageExtend.OrderSetSprite(BuffNameBg, _isGoodBuff ? "buffNameBg" : "debuffNameBg", false);
			}
		}
	}

	private void Awake()
	{
		SetFillPercent(0f);
	}

	/// <summary>
	/// The gray overlay fills by the elapsed fraction, and the line turns with it around z. For
	/// example, 0.25 gives -90 degrees. The line shows only strictly between 0 and 1, so it is
	/// hidden for an empty or full overlay.
	/// </summary>
	private void SetFillPercent(float fillPercent)
	{
		BuffIconGray.fillAmount = fillPercent;
		if (fillPercent > 0f && fillPercent < 1f)
		{
			FillLine.gameObject.SetActive(value: true);
			FillLine.localEulerAngles = Vector3.forward * fillPercent * -360f;
		}
		else
		{
			FillLine.localEulerAngles = Vector3.zero;
			FillLine.gameObject.SetActive(value: false);
		}
	}

	private void Update()
	{
		if (IsShowing)
		{
			PlayScaleFx();
		}
	}

	private void PlayScaleFx()
	{
		// The flag stays set until BuffIcon has a sprite, and the effect then runs exactly once
		// for that trigger.
		if (_bPlayScaleFx && BuffIcon.sprite != null)
		{
			_bPlayScaleFx = false;
			if (ScaleFxAction != null)
			{
				ScaleFxAction(BuffIcon);
			}
		}
	}

	private bool IsShowing => !base.transform.IsZero();

	/// <summary>
	/// Opening the effect-buff HUD happens only on the hidden-to-visible change, and it uses the
	/// _buffId set by the SetBuffInfo call made just before.
	/// </summary>
	public void Show()
	{
		if (!IsShowing)
		{
			base.transform.ScaleOne();
			if (Singleton<SaveDataManager>.Instance.GameSettings.ShowBuffOptionMark)
			{
				ShowPlayerEffectBuff();
			}
		}
	}

	private void ShowPlayerEffectBuff()
	{
		Singleton<UIManager>.Instance.ShowUI<EffectBuffCtrl>(EMenuType.EffectBuffHUD, delegate(EffectBuffCtrl hud, OrderInfo info)
		{
			if (hud != null)
			{
				hud.SetBuff(_buffId);
			}
		});
	}

	public void Hide()
	{
		if (IsShowing)
		{
			base.transform.ScaleZero();
			FillLine.gameObject.SetActive(value: false);
			_buffId = 0;
		}
	}

	public void SetBuffInfo(int buffId, string iconName, int buffNameid, float remainTime, float duration, bool good)
	{
		_buffId = buffId;
		// The scale effect is requested for a new icon (empty name) or when remaining time went
		// up. For example, 3.2 last frame and 5.0 now means the buff was reapplied.
		if (string.IsNullOrEmpty(IconName) || remainTime > _lastRemainTime)
		{
			_bPlayScaleFx = true;
		}
		_lastRemainTime = remainTime;
		IconName = iconName;
		IsGoodBuff = good;
		BuffName.SetMultipleLText(buffNameid);
		// The fill is the elapsed fraction. With duration 10 and remainTime 7.5, it is (10 - 7.5)
		// / 10 = 0.25.
		SetFillPercent((duration - remainTime) / duration);
	}

	public void Clear()
	{
		IsGoodBuff = false;
		SetFillPercent(0f);
		BuffIcon.sprite = null;
		BuffIconGray.sprite = null;
		IconName = string.Empty;
	}

	/// <summary>
	/// Removing before adding keeps a single copy of the handler however often it is registered.
	/// </summary>
	public void AddScaleFxAction(Action<Image> action)
	{
		ScaleFxAction -= action;
		ScaleFxAction += action;
	}
}
