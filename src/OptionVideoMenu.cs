/*
 * Runs the video settings page with five OptionVideoItem rows: resolution, full screen, vertical
 * sync, video mode and apply. Arrow presses and a row's arrow buttons change pending values held
 * in this class, and each change refreshes that row's text. Only Apply writes those pending values
 * to the screen, QualitySettings and save data. Selecting a row sets _currOption, which decides
 * where keyboard arrows go. OnShow reloads the pending values and selects the resolution row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public class OptionVideoMenu : MenuBase
{

	private int m_CurrentRsolutionIndex = 0;

	private bool m_bFullScreen = false;

	private OptionVideoItem _resolutionItem;
	private OptionVideoItem _fullScreenItem;
	private OptionVideoItem _vSyncScreenItem;
	private OptionVideoItem _videoModeItem;
	private OptionVideoItem _applyItem;

	private EVideoOption _currOption = EVideoOption.None;

	private bool m_bInitView;
	private bool _currModeAVpro;

	/// <summary>
	/// Candidate sizes; InitView replaces this array with the candidates that Screen.resolutions
	/// reports.
	/// </summary>
	private Vector2Int[] m_ResolutionArray = new Vector2Int[] { 
		new Vector2Int(3840, 2160),
		new Vector2Int(2560, 1440),
		new Vector2Int(1920, 1080),
		new Vector2Int(1600, 900 ),
		new Vector2Int(1366, 768 ),
		new Vector2Int(1280, 720 ),
	};
	/// <summary>
	/// -1 while hidden; RefreshView loads the live QualitySettings count, and the toggles set it to
	/// 0 or 1.
	/// </summary>
	private int _VSyncCount = -1;


	void Awake()
	{
		InitView();
	}

	private void InitView()
	{
		if (!m_bInitView)
		{
			m_bInitView = true;

			_resolutionItem = transform.FindComponentAtPath<OptionVideoItem>("Resolution");
			_fullScreenItem = transform.FindComponentAtPath<OptionVideoItem>("FullScreen");
			_vSyncScreenItem = transform.FindComponentAtPath<OptionVideoItem>("VSync");
			_applyItem = transform.FindComponentAtPath<OptionVideoItem>("Apply");
			_videoModeItem = transform.FindComponentAtPath<OptionVideoItem>("VideoMode");

			_resolutionItem.AddSelectAct(OnSelectResolution);
			_resolutionItem.AddLeftAct(OnLeftResolution);
			_resolutionItem.AddRightAct(OnRightResolution);

			_fullScreenItem.AddSelectAct(OnSelectFullScreen);
			_fullScreenItem.AddLeftAct(OnLeftFullScreen);
			_fullScreenItem.AddRightAct(OnRightFullScreen);

			_vSyncScreenItem.AddSelectAct(OnSelectVSync);
			_vSyncScreenItem.AddLeftAct(OnLeftVSync);
			_vSyncScreenItem.AddRightAct(OnRightVSync);

			_videoModeItem.AddSelectAct(OnSelectVideoMode);
			_videoModeItem.AddLeftAct(OnLeftVideoMode);
			_videoModeItem.AddRightAct(OnRightVideoMode);

			_applyItem.AddSelectAct(OnSelectApply);
			_applyItem.AddClickAct(OnClickApply);

			var saveData = Singleton<SaveDataManager>.Instance;
			bool vSyncSetting = saveData.GameSettings.ValidVSync;
			// Applies the saved vertical sync choice once, when the view is first built.
			QualitySettings.vSyncCount = vSyncSetting ? 1 : 0;

			var arrResolutions = new List<Vector2Int>();
			var resolutions = Screen.resolutions;
			foreach (var resolution in resolutions)
			{
				Vector2Int tempR = new Vector2Int(resolution.width, resolution.height);

				// A size is kept only if it is among the candidates. A size that
				// Screen.resolutions lists more than once is kept more than once. If none match,
				// the array ends up empty, and the range checks in RefreshRsolution and
				// OnClickApply allow for that.
				if (System.Array.IndexOf(m_ResolutionArray, tempR) > -1)
				{
					arrResolutions.Add(tempR);
				}
			}

			// Reversed, so the row steps through sizes in the opposite order of
			// Screen.resolutions.
			arrResolutions.Reverse();
			m_ResolutionArray = arrResolutions.ToArray();
		}
	}

	private void OnRightVideoMode(EVideoOption option)
	{
		VideoModeRight();
	}

	private void OnLeftVideoMode(EVideoOption option)
	{
		VideoModeLeft();
	}

	private void OnSelectVideoMode(EVideoOption option)
	{
		_currOption = EVideoOption.VideoMode;
		SelectVideoItem(option);
	}

	private void OnRightVSync(EVideoOption option)
	{
		VSycnRight();
	}

	private void OnLeftVSync(EVideoOption option)
	{
		VSycnLeft();
	}

	private void OnSelectVSync(EVideoOption option)
	{
		_currOption = EVideoOption.VSync;
		SelectVideoItem(option);
	}

	private void OnClickApply(EVideoOption option)
	{
		OnClickApply();
	}

	private void OnSelectApply(EVideoOption option)
	{
		_currOption = EVideoOption.Apply;
		SelectVideoItem(option);
	}

	private void OnRightFullScreen(EVideoOption option)
	{
		FullScreenRight();
	}

	private void OnLeftFullScreen(EVideoOption option)
	{
		FullScreenLeft();
	}

	private void OnSelectFullScreen(EVideoOption option)
	{
		_currOption = EVideoOption.FullScreen;
		SelectVideoItem(option);
	}

	private void OnRightResolution(EVideoOption option)
	{
		ResolutionRight();
	}

	private void OnLeftResolution(EVideoOption option)
	{
		ResolutionLeft();
	}

	private void OnSelectResolution(EVideoOption option)
	{
		_currOption = EVideoOption.Resolution;
		SelectVideoItem(option);
	}

	private void SelectVideoItem(EVideoOption option)
	{
		_resolutionItem.SelectItemOption(option);
		_fullScreenItem.SelectItemOption(option);
		_vSyncScreenItem.SelectItemOption(option);
		_videoModeItem.SelectItemOption(option);
		_applyItem.SelectItemOption(option);
	}

	protected override void OnShow()
	{
		base.OnShow();
		InitView();
		// Video mode is reloaded from save data here, apart from RefreshView.
		_currModeAVpro = Singleton<SaveDataManager>.Instance.GameSettings.isModeAVpro;
		RefreshView();
		_resolutionItem.SelectItem();
	}

	protected override void OnHide()
	{
		base.OnHide();
		_VSyncCount = -1;
	}

	private void RefreshView()
	{
		// Stays 0 when no entry matches the saved size, so the row then shows the first entry.
		m_CurrentRsolutionIndex = 0;
		int x = Singleton<SaveDataManager>.Instance.GameSettings.OptionResolutionX;
		int y = Singleton<SaveDataManager>.Instance.GameSettings.OptionResolutionY;

		for (int i = 0; i < m_ResolutionArray.Length; ++i)
		{
			if (m_ResolutionArray[i].x == x && m_ResolutionArray[i].y == y)
			{
				m_CurrentRsolutionIndex = i;
				break;
			}
		}
		// Full screen and vertical sync start from the live settings, so edits left unapplied are
		// dropped on the next show.
		m_bFullScreen = Screen.fullScreen;
		_VSyncCount = QualitySettings.vSyncCount;

		RefreshRsolution();
		RefreshFullScreen();
		RefreshVSync();
		RefreshVideoMode();
	}

	private void OnClickApply()
	{
		// The check also fails on an empty array; then only the video mode is saved.
		if (m_ResolutionArray.Length > m_CurrentRsolutionIndex)
		{
			Singleton<SaveDataManager>.Instance.GameSettings.OptionResolutionX = m_ResolutionArray[m_CurrentRsolutionIndex].x;
			Singleton<SaveDataManager>.Instance.GameSettings.OptionResolutionY = m_ResolutionArray[m_CurrentRsolutionIndex].y;

			// GM is told the new full screen state before the resolution call, and
			// Screen.fullScreen is then set to the same value.
			Singleton<ManagerRoot>.Instance.GM.OnFullScreenModeChanged(m_bFullScreen);
			Screen.SetResolution(m_ResolutionArray[m_CurrentRsolutionIndex].x, m_ResolutionArray[m_CurrentRsolutionIndex].y, m_bFullScreen);
			Screen.fullScreen = m_bFullScreen;

			// Saved as a flag, where any count above 0 is stored as true; QualitySettings gets the
			// exact count.
			Singleton<SaveDataManager>.Instance.GameSettings.ValidVSync = (_VSyncCount > 0);
			QualitySettings.vSyncCount = _VSyncCount;
		}

		Singleton<SaveDataManager>.Instance.GameSettings.isModeAVpro = _currModeAVpro;
	}

	private void HandleLeft()
	{
		if (_currOption == EVideoOption.Resolution)
		{
			ResolutionLeft();
		}
		else if (_currOption == EVideoOption.FullScreen)
		{
			FullScreenLeft();
		}
		else if (_currOption == EVideoOption.VSync)
		{
			VSycnLeft();
		}
		else if (_currOption == EVideoOption.VideoMode)
		{
			VideoModeLeft();
		}
	}

	private void ResolutionLeft()
	{
		// Clamped at both ends, so a left press at index 0 stays at 0 and does not wrap.
		m_CurrentRsolutionIndex = Mathf.Clamp(m_CurrentRsolutionIndex -= 1, 0, m_ResolutionArray.Length - 1);
		RefreshRsolution();
	}

	private void FullScreenLeft()
	{
		m_bFullScreen = !m_bFullScreen;
		RefreshFullScreen();
	}

	private void VSycnLeft()
	{
		// Left and right both toggle: a count above 0 becomes 0, and 0 or -1 becomes 1. For
		// example, a live count of 2 becomes 0.
		_VSyncCount = (_VSyncCount > 0) ? 0 : 1;
		RefreshVSync();
	}

	private void HandleRight()
	{
		if (_currOption == EVideoOption.Resolution)
		{
			ResolutionRight();
		}
		else if (_currOption == EVideoOption.FullScreen)
		{
			FullScreenRight();
		}
		else if (_currOption == EVideoOption.VSync)
		{
			VSycnRight();
		}
		else if (_currOption == EVideoOption.VideoMode)
		{
			VideoModeRight();
		}
	}

	private void VideoModeRight()
	{
		ChangeVideoMode();
	}

	private void VideoModeLeft()
	{
		ChangeVideoMode();
	}

	private void ChangeVideoMode()
	{
		// There are only two modes, so both arrows flip the same flag.
		this._currModeAVpro = !_currModeAVpro;
		RefreshVideoMode();
	}

	private void VSycnRight()
	{
		_VSyncCount = (_VSyncCount > 0) ? 0 : 1;
		RefreshVSync();
	}

	private void ResolutionRight()
	{
		// Mathf.Max keeps the upper bound at 0 or more. With three sizes, a right press at index 2
		// stays at 2.
		m_CurrentRsolutionIndex = Mathf.Clamp(m_CurrentRsolutionIndex += 1, 0, Mathf.Max(0, m_ResolutionArray.Length - 1));
		RefreshRsolution();
	}

	private void FullScreenRight()
	{
		m_bFullScreen = !m_bFullScreen;
		RefreshFullScreen();
	}

	private void RefreshVSync()
	{
		if (m_bInitView)
		{
			bool isOn = _VSyncCount > 0;
			// The full screen and vertical sync rows both fill the same pair of text ids into
			// their own template, chosen by their boolean.
			_vSyncScreenItem.TxtMesh.SetMultipleLText(1272,
				MultipleLanguageParam.GetMultipLanguage(isOn ? 1223 : 1224));
		}
	}

	private void RefreshVideoMode()
	{
		if (m_bInitView && m_bInitView)
		{
			_videoModeItem.TxtMesh.SetMultipleLText(_currModeAVpro ?
				1379 : 1378);
		}
	}

	private void RefreshRsolution()
	{
		// The index check skips the text update when the array is empty.
		if (m_bInitView && m_CurrentRsolutionIndex >= 0 && m_CurrentRsolutionIndex < m_ResolutionArray.Length)
		{
			_resolutionItem.TxtMesh.SetMultipleLText(1221,
					   MultipleLanguageParam.GetNumber(m_ResolutionArray[m_CurrentRsolutionIndex].x,
				   m_ResolutionArray[m_CurrentRsolutionIndex].y));
		}
	}

	private void RefreshFullScreen()
	{
		if (m_bInitView)
		{
			_fullScreenItem.TxtMesh.SetMultipleLText(1222,
					   MultipleLanguageParam.GetMultipLanguage(m_bFullScreen ? 1223 : 1224));
		}
	}

	public override void HandleInputCommand(InputCommandState inCmdState)
	{
		switch (inCmdState.InputCommand)
		{
			case EInGameCommand.Game_LeftArrow:
			case EInGameCommand.UI_Left:
				{
					// Only presses are consumed; other states pass on unmarked, and the base menu
					// sees every command either way.
					if (inCmdState.InputState == EInputState.Press)
					{
						HandleLeft();
						inCmdState.Do();
					}
				}
				break;
			case EInGameCommand.Game_RightArrow:
			case EInGameCommand.UI_Right:
				{
					if (inCmdState.InputState == EInputState.Press)
					{
						HandleRight();
						inCmdState.Do();
					}
				}
				break;
			default:
				break;
		}

		base.HandleInputCommand(inCmdState);
	}
}
