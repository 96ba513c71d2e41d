/*
 * Shows a one-time teaching prompt through the UI when the state's progress reaches TutorTime, but
 * only while the current protagonist's Worlds value is 1 or less. Each entry rereads the saved
 * event flag named by EventMark, and the prompt fires only if that flag is 0. Showing it writes 1
 * to the save data and to the cached eventValue, so later updates and later entries skip it.
 */
using UnityEngine;

public class AnimTeachingEvent : StateMachineBehaviour 
{
    [Range(0, 1)]
    public float TutorTime;
    public string AudioName = string.Empty;
    public int Type;
    public int TitleId;
    public int SentenceId;
    public float Duration;
    public bool LoopAudio;

    public string EventMark = string.Empty;
    private int eventValue;

    AnimOneShotTrigger _trigger;

    void Awake()
    {
        // The trigger copies TutorTime once here and, being non-looping, shoots at most once until
        // the next Reset.
        _trigger = new AnimOneShotTrigger(TutorTime, false);
    }
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds > 1)
        {
            return;
        }

        _trigger.Reset();
        eventValue = Singleton<SaveDataManager>.Instance.GetEventValue(EventMark);
        if(0 == eventValue)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {            
                ShowTeaching();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds > 1)
        {
            return;
        }

        if (0 == eventValue)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                ShowTeaching();
            }
        }
    }

    public void ShowTeaching()
    {
        if (Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds > 1)
        {
            return;
        }

        Singleton<UIManager>.Instance.PresentTeaching(this.TitleId, this.SentenceId, this.Duration, this.Type);
        Singleton<SaveDataManager>.Instance.SetEventValue(EventMark, 1, false);
        eventValue = 1;
    }
}
