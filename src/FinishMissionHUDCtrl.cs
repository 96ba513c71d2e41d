/*
 * Shows a mission-complete banner with the mission's name and description, fades it along
 * AlphaCurve over ShowTime seconds of unscaled time, then hides itself. OnShow restarts the timer
 * and alpha and plays the completion sound, and Update drives the fade each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishMissionHUDCtrl : UIBase
{
    public CanvasGroup CanvasAlpha;
    public AnimationCurve AlphaCurve;
    public float ShowTime = 1.0f;
    float _deltaTime;
    XTextMeshUGUI _txtName;
    XTextMeshUGUI _txtDescription;
    private bool _bInitUI;

    void Awake()
    {
        initUI();
    }

    void initUI()
    {
        if (!_bInitUI)
        {
            _bInitUI = true;
            _txtName = transform.FindComponentAtPath<XTextMeshUGUI>("MissionName");
            _txtDescription = transform.FindComponentAtPath<XTextMeshUGUI>("MissionContent");

        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Resetting here makes every reopen restart the fade from the beginning.
        CanvasAlpha.alpha = 1;
        _deltaTime = 0;
        Singleton<AudioManager>.Instance.PlayUISound(EUISound.CompleteTask);
    }

    public void ShowConent(int missionId)
    {
        initUI();
        _txtName.SetMultipleLText(XUtil.GetMissionNameLanguageId(missionId));
        _txtDescription.SetMultipleLText(XUtil.GetMissionDescriptionLanguageId(missionId));
    }

    void Update()
    {
        // The hide happens on the frame after the timer passes ShowTime, so the curve's last
        // sample is at a ratio just above 1.
        if (_deltaTime > ShowTime)
        {
            Singleton<UIManager>.Instance.HideUI(UIType);
            return;
        }
        _deltaTime += Time.unscaledDeltaTime;
        // Unscaled time keeps the fade running while game time is paused or slowed; with ShowTime
        // 1 and 0.25 s elapsed, the curve is sampled at 0.25.
        CanvasAlpha.alpha = AlphaCurve.Evaluate(_deltaTime / ShowTime);
    }
}
