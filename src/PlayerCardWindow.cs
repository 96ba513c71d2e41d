/*
 * Runs the ID-card entry window. Submit, by click or by a confirm press, checks the card number
 * with XUtil.IsIdCardNumberValid and either shows the error text or hides the window.
 */
using UnityEngine.UI;

public class PlayerCardWindow : UIBase
{
	public XTextMeshUGUI TxtError;

	public InputField InputName;

	public InputField InputCard;

	public Button BtnSubmit;

	private void Awake()
	{
		BtnSubmit.onClick.AddListener(OnClickSubmit);
		TxtError.enabled = false;
	}

	protected override void OnShow()
	{
		base.OnShow();
		// Selecting the submit button on show gives controller input a focused control.
		BtnSubmit.Select();
	}

	private void OnClickSubmit()
	{
		TxtError.enabled = false;
		string text = InputCard.text;
		if (!XUtil.IsIdCardNumberValid(text))
		{
			TxtError.enabled = true;
			TxtError.SetText("身份证编码错误");
		}
		else
		{
			Singleton<UIManager>.Instance.HideUI(UIType);
		}
	}

	internal void HandleInputCommand(InputCommandState inCmdState)
	{
		switch (inCmdState.InputCommand)
		{
		case EInGameCommand.UI_Confirm:
			if (inCmdState.InputState == EInputState.Press)
			{
				OnClickSubmit();
			}
			break;
		}
		// Do is called for every command, including ones this window ignores.
		inCmdState.Do();
	}
}
