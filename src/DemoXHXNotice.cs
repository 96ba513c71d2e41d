/*
 * Notice window that, on a press of confirm, cancel or escape, returns to the previous UI, plays
 * the back sound and marks the command handled.
 */
using UnityEngine;

/// <summary>
/// 夏侯雪提示内容：按确认键关闭
/// </summary>
public class DemoXHXNotice : WindowBase
{
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
                if (inCmdState.InputState == EInputState.Press)
                {
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    PlayBackAudio();
                    inCmdState.Do();
                }
                break;
            case EInGameCommand.UI_Confirm:
                if(inCmdState.InputState == EInputState.Press)
                {
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    PlayBackAudio();
                    inCmdState.Do();
                }
                break;
        }

        // Every command, including one just handled, is still passed on to the base handler.
        base.HandleInputCommand(inCmdState);
    }
}
