/*
 * Shows a tutorial panel with title, video, image and description once, when the state reaches
 * TutorTime and the saved event flag named by EventMark is still 0. ShowTutorial sets that flag to
 * 1 in the save data and in the cached eventValue, so the panel does not return on later updates
 * or entries.
 */
using UnityEngine;

public class AnimTutorialEvent : StateMachineBehaviour 
{
    [Range(0, 1)]
    public float TutorTime;
    public string VideoName = string.Empty;
    public string ImageName = string.Empty;
    public int TitleMLId;
    public int DescriptionMLId;

    public string EventMark = string.Empty;
    private int eventValue;

    AnimOneShotTrigger _trigger;

    void Awake()
    {
        _trigger = new AnimOneShotTrigger(TutorTime, false);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();

        // Reread on every entry, so a flag set elsewhere also suppresses the panel.
        eventValue = Singleton<SaveDataManager>.Instance.GetEventValue(EventMark);
        if (0 == eventValue)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                ShowTutorial();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (0 == eventValue)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                ShowTutorial();
            }
        }
    }

    public void ShowTutorial()
    {
        Singleton<UIManager>.Instance.ShowTutorial(TitleMLId, VideoName, ImageName, DescriptionMLId, null);
        Singleton<SaveDataManager>.Instance.SetEventValue(EventMark, 1, false);
        eventValue = 1;
    }

}
