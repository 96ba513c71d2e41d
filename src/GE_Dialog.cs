/*
 * Plays a list of dialog lines in order. Each line can carry voice audio, a skip rule, a timed
 * auto-advance and a parent-chain event to force-finish when the line ends. PresentNextDialog is
 * the one place that advances: Active, confirm presses and the timer all call it, and it finishes
 * the event once the index runs past the list. OnFinish hides the dialog window unless
 * KeepDialogWindowAfterFinish is set, and fades out the dialog audio.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A FinishEventOnEnd of -1 means no chain event is force-finished; a DialogDuration of 0 or less
/// turns off auto-advance.
/// </summary>
public class DialogInfo : JsonDataItem
{
    public int NameId;
    public int SentenceId;
    public string DialogAudioName = string.Empty;
    public bool LoopDialogAudio = false;
    public bool CanSkip = true;     //主角可以按确定键跳过
    public float DialogDuration = 0;
    public int FinishEventOnEnd = -1;
}

public class GE_Dialog : GameEvent_Interactive
{
    public List<DialogInfo> Dialogs = new List<DialogInfo>();
    public bool KeepDialogWindowAfterFinish = false;

    /// <summary>
    /// Index of the next line to claim, which is one ahead of _currDialog while a line is showing.
    /// </summary>
    int _currDialogIndex = 0;
    float _currDialogTime = 0f;
    DialogInfo _currDialog = null;

    public override void Active ()
    {
        base.Active();

        _currDialogIndex = 0;
        PresentNextDialog();
	}

    protected override void DoUpdate (float deltaTime)
    {
        // _currDialog becomes null once the last line has been passed, so nothing below runs after
        // the list is done.
        if (_currDialog)
        {
            //检查对话自动消失
            if (_currDialog.DialogDuration > 0f)
            {
                _currDialogTime += deltaTime;
                if (_currDialogTime > _currDialog.DialogDuration)
                {
                    PresentNextDialog();
                }
            }

            //检查对话语音是否播完
            if ((_currDialog && !string.IsNullOrEmpty(_currDialog.DialogAudioName))
                && Singleton<AudioManager>.Instance.IsDialogAudioStoped()
                && _currDialog.FinishEventOnEnd != -1 )
            {
                // When a voiced line's audio has stopped, its chain event is force-finished
                // without waiting for the text to be dismissed. This check runs on every update
                // while its conditions hold.
                _parentChain.ForceFinishEvent(_currDialog.FinishEventOnEnd);
            }
        }
    }
    
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
		// Confirm advances only when no line is showing or the line is skippable; unskippable
		// lines and all other input go to the base handler.
		if (inCmdState.InputCommand == EInGameCommand.UI_Confirm && inCmdState.InputState == EInputState.Press && (!(_currDialog) || _currDialog.CanSkip))
		{
            PresentNextDialog();
        }
        else
        {
            base.HandleInputCommand(inCmdState);
        }
    }

    protected override void OnFinish()
    {
        base.OnFinish();

        if (!KeepDialogWindowAfterFinish)
        {
            Singleton<UIManager>.Instance.HideDialogWindow();
        }

        Singleton<AudioManager>.Instance.FadeOutDialogAudio(0.0625f);
    }

    void PresentNextDialog()
    {
        _currDialogTime = 0f;

        // A confirm while text is still being revealed only completes the text, and the next
        // confirm advances, so an early press on a line takes two presses to move on.
        if (Singleton<UIManager>.Instance.IsShowingDialog && !Singleton<UIManager>.Instance.IsCurrentDialogCompleted())
        {
            //当前对话还没读完时,读取下一句对话前,加载当前对话语句,但不加载语音
            Singleton<UIManager>.Instance.CompleteDialogInmediatly();
        }
        else
        {
            //执行文字显示结束时的事件
            if ((_currDialog) && _currDialog.FinishEventOnEnd != -1)
            {
                // The chain event of the line being left is force-finished before the next line is
                // claimed.
                _parentChain.ForceFinishEvent(_currDialog.FinishEventOnEnd);
            }

            _currDialog = ClaimDialog(_currDialogIndex);
            ++_currDialogIndex;

            if (_currDialog != null)
            {
                Singleton<UIManager>.Instance.PresentDialog(_currDialog.NameId, _currDialog.SentenceId, _currDialog.CanSkip);
                Singleton<AudioManager>.Instance.PlayDialogAudio(_currDialog.DialogAudioName, 0.0625f, _currDialog.LoopDialogAudio);
            }
            else
            {
                // Example with two lines: Active shows index 0, a confirm shows index 1, and the
                // next claim, of index 2, returns null and ends the event.
                OnFinish();
            }
        }
        
    }

    DialogInfo ClaimDialog(int index)
    {
        DialogInfo d = null;
        // Any out-of-range index, including any index into an empty list, returns null, which
        // PresentNextDialog treats as the end.
        if (Dialogs.Count > 0 && index >= 0 && index < Dialogs.Count)
        {
            d = Dialogs[index];
        }
        return d;
    }

}
