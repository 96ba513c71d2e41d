/*
 * Shows four volume rows, each an inner OptionAudioItem that ties a slider and two labels to one
 * AudioManager volume. When a row's button or slider is selected, it calls back into the menu,
 * which records that row as current and redraws the highlight on every row. Left and right presses
 * nudge the current row's slider. A slider change writes the volume to AudioManager and rebuilds
 * the row's labels from the value read back. Every time the page is shown, the rows reload their
 * sliders from AudioManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class OptionAudioMenu : MenuBase
{
	/// <summary>
	/// None has no row; in each switch below, None and any unlisted value read volume 0, set
	/// nothing and leave text id 0.
	/// </summary>
	public enum EAudioOption
	{
		None,
		Playing,
		Bgm,
		Speak,
		Video,
	}

	private OptionAudioItem _currentItem;

	private bool m_bInitView;

	private List<OptionAudioItem> _listItems = new List<OptionAudioItem>();

	private void Awake()
	{
		InitView();
	}

	protected override void OnShow()
	{
		InitView();
		base.OnShow();
		foreach (var item in _listItems)
		{
			item.Refresh();
		}
	}

	/// <summary>
	/// Both Awake and OnShow call this. The flag means the rows and their callbacks are built only
	/// once, by whichever runs first, so OnShow can rely on a filled list.
	/// </summary>
	private void InitView()
	{
		if (!m_bInitView)
		{
			m_bInitView = true;

			_listItems.Add(new OptionAudioItem(transform.Find("Playing"), EAudioOption.Playing));
			_listItems.Add(new OptionAudioItem(transform.Find("Bgm"), EAudioOption.Bgm));
			_listItems.Add(new OptionAudioItem(transform.Find("Speak"), EAudioOption.Speak));
			_listItems.Add(new OptionAudioItem(transform.Find("Video"), EAudioOption.Video));

			foreach (var item in _listItems)
			{
				item.AddSelectAct(OnSelectItem);
			}
		}
	}

	/// <summary>
	/// Every row gets the same item and compares it with itself, so the chosen row is highlighted
	/// and all others are dimmed.
	/// </summary>
	private void OnSelectItem(OptionAudioItem item)
	{
		_currentItem = item;
		foreach (var i in _listItems)
		{
			i.Select(_currentItem);
		}
	}

	public override void HandleInputCommand(InputCommandState inCmdState)
	{
		switch (inCmdState.InputCommand)
		{
			case EInGameCommand.Game_LeftArrow:
			case EInGameCommand.UI_Left:
				{
					// The arrow is consumed even when no row is selected yet, so it does not reach
					// the base menu. As on the video page, only the press moves the slider.
					if (_currentItem != null && inCmdState.InputState == EInputState.Press)
					{
						_currentItem.HandleLeft();
					}
					inCmdState.Do();
				}
				break;
			case EInGameCommand.Game_RightArrow:
			case EInGameCommand.UI_Right:
				{
					if (_currentItem != null && inCmdState.InputState == EInputState.Press)
					{
						_currentItem.HandleRight();
					}
					inCmdState.Do();
				}
				break;
			default:
				break;
		}

		base.HandleInputCommand(inCmdState);
	}

	public class OptionAudioItem
	{
		private Image _imgSelect;

		private XTextMeshUGUI _txtName;
		private XTextMeshUGUI _txtValue;

		private USlider _slider;

		private XButton _btnItem;

		private EAudioOption _option;

		private Action<OptionAudioItem> _selectAct;

		/// <summary>
		/// Step per arrow press on the 0 to 1 slider scale, one percent of the displayed value.
		/// </summary>
		private float _adjustFact = 0.01f;

		public OptionAudioItem(Transform transform, EAudioOption option)
		{
			_option = option;
			_btnItem = transform.GetComponent<XButton>();
			 
			_imgSelect = transform.FindComponentAtPath<Image>("Select");
			_txtName = transform.FindComponentAtPath<XTextMeshUGUI>("Name");
			_txtValue = transform.FindComponentAtPath<XTextMeshUGUI>("Value");
			
			_slider = transform.FindComponentAtPath<USlider>("Slider");
 			
			// Both the row button and its slider report selection, so focus on either one makes
			// this row current.
			_btnItem.AddOnSelectAct(OnSelect);
			_slider.onValueChanged.AddListener(OnSliderValueChange);
			_slider.AddOnSelectAct(OnSelect);
		}

		private void OnSelect()
		{
			_selectAct?.Invoke(this);
		}

		public void Select(OptionAudioItem item)
		{
			// Reference comparison: passing this row selects it, and any other row or null
			// deselects it.
			var bSelect = (this == item);
			if (bSelect)
			{
				_txtName.SetFontSize(25);
				_txtName.color = Color.white;
				_imgSelect.enabled = true;
			}
			else
			{
				_txtName.SetFontSize(22);
				_txtName.color = StaticColor.CustomGray;
				_imgSelect.enabled = false;
			}
		}

		public void AddSelectAct(Action<OptionAudioItem> act)
		{
			// Removing before adding keeps one copy of a handler even if this is called again with
			// it.
			_selectAct -= act;
			_selectAct += act;
		}

		public void Refresh()
		{
			float value = 0;
			switch (_option)
			{
				case EAudioOption.None:
					break;
				case EAudioOption.Playing:
					value = Singleton<AudioManager>.Instance.GetSoundVolume;
					break;
				case EAudioOption.Bgm:
					value = Singleton<AudioManager>.Instance.GetBgmVolume;
					break;
				case EAudioOption.Speak:
					value = Singleton<AudioManager>.Instance.GetDialogVolume;
					break;
				case EAudioOption.Video:
					value = Singleton<AudioManager>.Instance.GetVideoVolume;
					break;
				default:
					break;
			}
			// OnSliderValueChange is called directly so that AudioManager and the labels are
			// updated from this value as part of Refresh.
			_slider.value = value;
			OnSliderValueChange(value);
		}

		public void HandleLeft()
		{
			// Clamped to 0..1: from 0.005 a left press gives -0.005, which is stored as 0.
			_slider.value = Mathf.Clamp01(_slider.value - _adjustFact);
		}

		public void HandleRight()
		{
			// From 0.995 a right press gives 1.005, which is clamped to 1.
			_slider.value = Mathf.Clamp01(_slider.value + _adjustFact);
		}

		/// <summary>
		/// After the value is handed to AudioManager, the labels are rebuilt from what AudioManager
		/// reports, not from the argument.
		/// </summary>
		private void OnSliderValueChange(float volume)
		{
			switch (_option)
			{
				case EAudioOption.None:
					break;
				case EAudioOption.Playing:
					Singleton<AudioManager>.Instance.SetPlayingVolume(volume);
					break;
				case EAudioOption.Bgm:
					Singleton<AudioManager>.Instance.SetBgmVolume(volume);
					break;
				case EAudioOption.Speak:
					Singleton<AudioManager>.Instance.SetDialogVolume(volume);
					break;
				case EAudioOption.Video:
					Singleton<AudioManager>.Instance.SetVideoVolume(volume);
					break;
				default:
					break;
			}

			UpdateTxtVolume();
		}

		private void UpdateTxtVolume()
		{
			int langId = 0;
			float vol = 0;
			switch (_option)
			{
				case EAudioOption.None:
					break;
				case EAudioOption.Playing:
					langId = 1218;
					vol = Singleton<AudioManager>.Instance.GetSoundVolume;
					break;
				case EAudioOption.Bgm:
					langId = 1219;
					vol = Singleton<AudioManager>.Instance.GetBgmVolume;
					break;
				case EAudioOption.Speak:
					langId = 1220;
					vol = Singleton<AudioManager>.Instance.GetDialogVolume;
					break;
				case EAudioOption.Video:
					langId = 1412;
					vol = Singleton<AudioManager>.Instance.GetVideoVolume;
					break;
				default:
					break;
			}

			_txtName.SetMultipleLText(langId);
			// Rounds up to a whole percent: 0.333 gives 33.3, shown as 34%, so any volume above 0
			// shows at least 1%.
			_txtValue.SetText(Mathf.CeilToInt(vol * 100) + "%");
		}
	}
}
