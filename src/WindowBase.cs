/// <summary>
/// 窗体类UI的基类
/// </summary>
public class WindowBase : UIIntercation
{
    /// <summary>
    /// Base handling runs first. Then a press of cancel or escape sends the UI manager back from
    /// this window's UIType, plays the back sound unless disabled, and calls Do on the command.
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        base.HandleInputCommand(inCmdState);
        if (inCmdState.InputState == EInputState.Press)
        {
            switch (inCmdState.InputCommand)
            {
                case EInGameCommand.UI_Cancel:
                case EInGameCommand.UI_Escape:
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    PlayBackAudio();
                    inCmdState.Do();
                    break;
                default:
                    break;
            }
        }
    }
}
