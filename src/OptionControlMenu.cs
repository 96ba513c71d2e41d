/*
 * Hosts a control-settings window built from PrefabControl under the AppentRoot child, shows it
 * again on each enable and gives it the input first. Cancel, escape and tab presses go back to the
 * previous UI unless the window reports it is monitoring input.
 */
using UnityEngine;

public class OptionControlMenu: MenuBase
{
	public GameObject PrefabControl;

	private Pause_OptionControl m_ControlWindow;
	private Transform m_AppendRoot;

	private bool m_bInitView;

	void Awake()
	{
		InitView();
	}

	private void OnEnable()
	{
		ShowCurrentOption();
	}

	private void InitView()
	{
		if (!m_bInitView)
		{
			m_bInitView = true;

			m_AppendRoot = transform.Find("AppentRoot");
		}
	}

	public override void HandleInputCommand(InputCommandState inCmdState)
	{
		bool bCancel = (inCmdState.InputCommand == EInGameCommand.UI_Cancel
			|| inCmdState.InputCommand == EInGameCommand.UI_Escape
			|| inCmdState.InputCommand == EInGameCommand.UI_PrevTab
			|| inCmdState.InputCommand == EInGameCommand.UI_NextTab) &&
				(inCmdState.InputState == EInputState.Press);

		if (m_ControlWindow && m_ControlWindow.isActiveAndEnabled)
		{
			m_ControlWindow.HandleInputCommand(inCmdState);
			// A clashing key stops here, so neither the back step nor the base menu sees the
			// input.
			if (m_ControlWindow.IsClashKey)
			{
				return;
			}
		}

		if (m_ControlWindow && !m_ControlWindow.IsInputMonitor && bCancel)
		{
			Singleton<UIManager>.Instance.BackToPrevUI(UIType);
			PlayBackAudio();
		}

		base.HandleInputCommand(inCmdState);
	}

	private void ShowCurrentOption()
	{
		// An existing but inactive window is reused. In every other case, including an already
		// active window, a new prefab instance is created and becomes current.
		if (m_ControlWindow && !m_ControlWindow.isActiveAndEnabled)
		{
			m_ControlWindow.Show();
		}
		else
		{
			GameObject goControl = GameObject.Instantiate(PrefabControl);
			goControl.transform.SetParent(m_AppendRoot);
			goControl.transform.ResetLocalPropertyS();

			m_ControlWindow = goControl.GetComponent<Pause_OptionControl>();
		}

		m_ControlWindow.Choose();
	}
}
