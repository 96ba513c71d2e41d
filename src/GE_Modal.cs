/*
 * Shows a modal question window with the given text ids and waits for a press. Confirm jumps the
 * parent chain to branch IndexOfBranchChainToWhenFalse before finishing, while cancel or escape
 * just finishes. OnFinish hides the modal window before running the base finish.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_Modal : GameEvent_Interactive
{
    public int IndexOfBranchChainToWhenFalse = 0;
    public int QuestionTextId = 1000000;
    public int ConfirmTextId = 2000;
    public int CancelTextId = 2005;


    public override void Active ()
    {
	    base.Active();

        Singleton<UIManager>.Instance.ShowUI<ModalWindowCtrl>(EMenuType.ModalWindow, 
                    (modal, info) =>
                    {
                        if (modal)
                        {
                            modal.SetQuestionText(QuestionTextId, ConfirmTextId, CancelTextId);
                        }
                    });
	}

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // Only presses count; releases and other commands are dropped rather than passed to the
        // base handler.
        if(inCmdState.InputState == EInputState.Press)
        {
            switch(inCmdState.InputCommand)
            {
                case EInGameCommand.UI_Confirm:
                    _parentChain.JumpToBranch(IndexOfBranchChainToWhenFalse);
                    OnFinish();
                    break;
                case EInGameCommand.UI_Cancel:
                case EInGameCommand.UI_Escape:
                    OnFinish();
                    break;
            }
        }
    }

    protected override void OnFinish()
    {
        Singleton<UIManager>.Instance.HideUI(EMenuType.ModalWindow);
        base.OnFinish();
    }

}
