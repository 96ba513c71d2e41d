/*
 * Difficulty menu with Easy and Normal buttons. Each time it is shown, it wires the button
 * callbacks once and selects Normal. Selecting a button brightens its label, greys the other and
 * sets the description text. Clicking starts a new game in slot 0 with LuYunChuan at difficulty 0
 * or 1, shows the gamepad window and hides this menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoSelectDifficulty : MenuBase
{
    #region comps
    public XButton BtnEasy;
    public XButton BtnNormal;

    public XTextMeshUGUI TxtEasy;
    public XTextMeshUGUI TxtNormal;

    public XTextMeshUGUI TxtDest;
    #endregion

    /// <summary>
    /// Guards listener registration so repeated OnShow calls don't stack listeners, which would
    /// start the game once per stacked listener.
    /// </summary>
    bool _bInitView;

    protected override void OnShow()
    {
        InitView();

        SelectFirst();
    }

    void SelectFirst()
    {
        // Normal is the default; ForceHighlight is called besides Select so the button appears
        // highlighted at once.
        BtnNormal.Select();
        BtnNormal.ForceHighlight();
    }

    void InitView()
    {
        if (!_bInitView)
        {
            _bInitView = true;
            BtnEasy.AddOnSelectAct(OnSelectEasy);
            BtnEasy.onClick.AddListener(OnClickEasy);

            BtnNormal.AddOnSelectAct(OnSelectNormal);
            BtnNormal.onClick.AddListener(OnClickNomal);
        }
    }


    void OnSelectNormal()
    {
        // Labels are recoloured on each select, so only the selected option shows white.
        TxtEasy.color = Color.grey;
        TxtNormal.color = Color.white;
        // dest
        TxtDest.SetMultipleLText(1346);
    }
    void OnSelectEasy()
    {
        TxtEasy.color = Color.white;
        TxtNormal.color = Color.grey;
        // dest
        TxtDest.SetMultipleLText(1345);
    }

    void OnClickEasy()
    {
        // Easy maps to difficulty 0 and Normal to 1.
        Demo_StartGame(0);
    }
    void OnClickNomal()
    {
        Demo_StartGame(1);
    }

    void Demo_StartGame(int difficulty)
    {
        Singleton<SaveDataManager>.Instance.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        Singleton<UIManager>.Instance.MapShowingFlag = false;

        Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.SetDifficulty(difficulty);
        Singleton<UIManager>.Instance.ShowUI(EMenuType.GamePadWindow);
        Singleton<UIManager>.Instance.HideUI(UIType);
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // Only presses are handled; hold and release states never reach the base handler.
        if(inCmdState.InputState == EInputState.Press)
        {
            switch (inCmdState.InputCommand)
            {
                case EInGameCommand.UI_Confirm:
                    base.HandleInputCommand(inCmdState);
                    break;
                case EInGameCommand.UI_Cancel:
                    base.HandleInputCommand(inCmdState);
                    // Cancel still goes to the base handler first, then the title menu is shown.
                    Singleton<UIManager>.Instance.ShowUI(EMenuType.TitleMenu);
                    break;
                default:
                    base.HandleInputCommand(inCmdState);
                    break;
            }
        }
    }
}
