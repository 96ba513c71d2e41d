/*
 * Yes/no prompt window: SetQuestionText fills the question from a language id and relabels the
 * confirm and cancel key hints, and showing the window plays the choice sound.
 */
using UnityEngine;

public class ModalWindowCtrl : UIBase
{
    public XTextMeshUGUI QuestionText;
    public CommandLayout KeyConfirm;
    public CommandLayout KeyCancel;
    

    protected override void OnShow()
    {
        base.OnShow();

        Singleton<AudioManager>.Instance.PlayUISound(EUISound.ShowChoice);
    }

    public void SetQuestionText(int questionId, int confirmId, int cancelId)
    {
        QuestionText.SetMultipleLText(questionId);
        KeyConfirm.SetCommandOverrideId(EInGameCommand.UI_Confirm, confirmId);
        KeyCancel.SetCommandOverrideId(EInGameCommand.UI_Cancel, cancelId);
    }
}
