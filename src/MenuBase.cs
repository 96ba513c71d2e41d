/*
 * Menu screens built on the interactive UI base. When shown, the menu puts the cursor on a
 * designated first button without that button's selection sound. A press of cancel or escape
 * returns to the previous UI and plays the back sound.
 */
using UnityEngine;

/// <summary>
/// 菜单ui类的基类
/// </summary>
public class MenuBase : UIIntercation
{
    /// <summary>
    /// Button that receives the cursor each time the menu is shown. When it is unassigned,
    /// ResetCursor only logs a warning.
    /// </summary>
    public XButton FirstSelectButton;

    #region Export

    protected override void OnShow()
    {
        base.OnShow();
        // 关闭第一个按键音效;
        if (FirstSelectButton)
        {
            FirstSelectButton.PlaySoundOnSelect = false;
        }

        // Selecting the button runs its OnSelect, which plays the select sound while
        // PlaySoundOnSelect is on, so the flag is turned off around this call.
        ResetCursor();
        // 恢复第一个按键音效;
        if (FirstSelectButton)
        {
            // Set to true here so that later selections made by the player play the sound.
            FirstSelectButton.PlaySoundOnSelect = true;
        }
    }

    /// <summary>
    /// Selects the first button and then forces its highlighted look instantly. Subclasses may
    /// override this to place the cursor elsewhere.
    /// </summary>
    public virtual void ResetCursor()
    {
        if (FirstSelectButton)
        {
            FirstSelectButton.Select();
            FirstSelectButton.ForceHighlight();
        }
        else
        {
            Debug.LogWarning(gameObject.name + " dose NOT have first select button");
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // Base handling runs first, so direction and confirm commands are processed before cancel
        // and escape are checked.
        base.HandleInputCommand(inCmdState);
        // Only Press acts here; Hold and Release of cancel or escape do nothing in this override.
        if (inCmdState.InputState == EInputState.Press)
        {
            switch (inCmdState.InputCommand)
            {
                // 取消;
                case EInGameCommand.UI_Cancel:
                    // Cancel and escape act the same: the UI manager goes back from this menu's
                    // UIType, and then the back sound plays unless DisenableBackAudio is set.
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    PlayBackAudio();
                    inCmdState.Do();
                    break;
                // 取消;
                case EInGameCommand.UI_Escape:
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    PlayBackAudio();
                    inCmdState.Do();
                    break;
            }
        }
    }
    #endregion;
}
