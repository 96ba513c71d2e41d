/*
 * Holding the confirm command fills a progress bar. Once the bar is full, or the hold time reaches
 * InvalidCommandTime when there is no KeyLayout, the menu hides itself, shows the gamepad window
 * and plays audio. Releasing the command, or showing the menu again, resets the hold time.
 */
using System.Security.Cryptography;
using UnityEngine;

public class GameTextMenu:MenuBase
{
	private float _holdTime;
	public XTextMeshUGUI TxtContent;
	public float InvalidCommandTime = 1;
	public CommandLayout KeyLayout;

	protected override void OnShow()
	{
		base.OnShow();
		// Clears hold time left over from an earlier showing, so the bar starts empty.
		ResetProcessBar();
	}

	public override void HandleInputCommand(InputCommandState inCmdState)
	{
		EInGameCommand inGameCmd = inCmdState.InputCommand;
		switch (inGameCmd)
		{
			case EInGameCommand.UI_Confirm:
				switch (inCmdState.InputState)
				{
					case EInputState.Release:
						ResetProcessBar();
						break;
					case EInputState.Press:
					case EInputState.Hold:
						// Unscaled time keeps the hold working while the time scale is zero.
						_holdTime += Time.unscaledDeltaTime;
						UpdateKeylayoutProcessBar(_holdTime);
						// Reads the bar back when there is a KeyLayout; otherwise compares
						// _holdTime directly.
						if (KeyLayout ? KeyLayout.GetPercentInProcessBar() >= 1 : _holdTime >= InvalidCommandTime)
						{
							GotoNext();
						}
						break;
					case EInputState.None:
						break;
					default:
						break;
				}
				break;
		}
	}

	private void GotoNext()
	{
		Singleton<UIManager>.Instance.HideUI(UIType);
		Singleton<UIManager>.Instance.ShowUI(EMenuType.GamePadWindow);
		PlayBackAudio();
	}

	private void ResetProcessBar()
	{
		_holdTime = 0;
		if (KeyLayout)
		{
			KeyLayout.UpdateProcessBar(0);
		}
	}

	private void UpdateKeylayoutProcessBar(float holdTime)
	{
		if (KeyLayout)
		{
			// For example, 0.5 s held with InvalidCommandTime 1 gives 0.5; longer holds clamp to
			// 1.
			float percent = Mathf.Clamp01(holdTime / InvalidCommandTime);
			KeyLayout.UpdateProcessBar(percent);
		}
	}
}
