/*
 * Shows a first text screen that moves into the game after five real-time seconds, or when confirm
 * is held long enough to fill the key layout's bar. Holding adds unscaled time that becomes a 0..1
 * fill, and releasing resets it. Both routes go through GoPlayGame, which starts the loading
 * coroutine only while the menu is showing.
 */
using UnityEngine;
using System.Collections;

public class GameFirstTxtMenu : MenuBase
{
    public XTextMeshUGUI TxtContent;
    public CommandLayout KeyLayout;

    private float _holdTime;
    private float _breakTime;

    public float InvalidCommandTime = 1f;

    protected override void OnShow()
    {
        base.OnShow();
        ResetProcessBar();
        _breakTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        // The timer starts at OnShow and uses real time, so time scale does not delay the
        // automatic start.
        if (Time.realtimeSinceStartup - _breakTime > 5f)
        {
            GoPlayGame();
        }
    }


    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        EInGameCommand cmd = inCmdState.InputCommand;
        switch(cmd)
        {
            case EInGameCommand.UI_Cancel:
                break;
            case EInGameCommand.UI_Confirm:
                switch (inCmdState.InputState)
                {
                    case EInputState.Release:
                        ResetProcessBar();
                        break;
                    case EInputState.Press:
                    case EInputState.Hold:
                        // With InvalidCommandTime at 1, about one second of Press or Hold frames
                        // reaches a fill of 1; the fill is read back from the layout, and it stays
                        // 0 there without a fill image.
                        _holdTime += Time.unscaledDeltaTime;
                        UpdateKeylayoutProcessBar(_holdTime);
                        if (KeyLayout.GetPercentInProcessBar() >= 1f)
                        {
                            GoPlayGame();
                        }
                        break;
                }
                break;
        }
    }

    private void GoPlayGame()
    {
        if(IsShowing)
        {
            StartCoroutine(ClickCharactor());
        }
    }

    /// <summary>
    /// Blocks menu navigation and shows the loading screen, then waits one frame before starting
    /// with the selected character and allowing navigation again.
    /// </summary>
    IEnumerator ClickCharactor()
    {
        Singleton<UIManager>.Instance.CanNavigateMenu = false;
        Singleton<UIManager>.Instance.ShowUI(EMenuType.LoadingScreen);
        yield return null;
        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();
        Singleton<UIManager>.Instance.CanNavigateMenu = true;
    }

    private void ResetProcessBar()
    {
        _holdTime = 0f;
        if(KeyLayout)
        {
            KeyLayout.UpdateProcessBar(0);
        }
    }

    private void UpdateKeylayoutProcessBar(float holdTime)
    {
        if (KeyLayout)
        {
            // A hold of 0.5 s against a 1 s limit gives 0.5, and 1.5 s clamps to 1.
            float percent = Mathf.Clamp01(holdTime / InvalidCommandTime);
            KeyLayout.UpdateProcessBar(percent);
        }
    }
}
