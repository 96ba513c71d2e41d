/*
 * Shows one teaching prompt with its title, sentence, duration and type, plays its audio on the
 * dialog audio channel, and finishes immediately.
 */
using UnityEngine;
using System.Xml.Serialization;

public class TeachingInfo :  JsonDataItem
{
    public int Type;
    public int TitleId = 0;
    public int SentenceId = 0;
    public string AudioName = string.Empty;
    public bool LoopAudio = false;
    /// <summary>
    /// Duration is handed to the UI; the event itself does not wait for it.
    /// </summary>
    public float Duration = 0;
}

public class GE_Teaching : GameEvent
{
    public TeachingInfo CurrTeachingInfo = new TeachingInfo();

    public override void Active()
    {
        base.Active();
        PresentTeaching();
    }

    void PresentTeaching()
    {
        Singleton<UIManager>.Instance.PresentTeaching(CurrTeachingInfo.TitleId, CurrTeachingInfo.SentenceId, CurrTeachingInfo.Duration, CurrTeachingInfo.Type);
        Singleton<AudioManager>.Instance.PlayDialogAudio(CurrTeachingInfo.AudioName, 0.0625f, CurrTeachingInfo.LoopAudio);
        OnFinish();
    }
}
