/*
 * Shows a timed speech bubble pinned to a world position. Setup stores the text, duration and
 * position and resets the timer. Each LateUpdate then moves the bubble to that position on screen
 * and fades it in and out along FadeCurve. Once the timer passes Duration, it hides the bubble and
 * asks UIManager to remove it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SmallTalkHUDCtrl : UIBase
{
    public Image BG;
    public int BoardWidth = 10;
    public XTextMeshUGUI TalkContent;
    public float FadeDuration = 0.25f;
    public AnimationCurve FadeCurve;

    private CanvasGroup _cgComp;
    private float _timer;

    public CanvasGroup CanvasGroupComp
    {
        // The CanvasGroup is looked up on first use and cached, so Alpha works even before any
        // other setup.
        get { if (!_cgComp) _cgComp = GetComponent<CanvasGroup>(); return _cgComp; }
    }

    public float Alpha
    {
        get { return CanvasGroupComp.alpha; }
        set { CanvasGroupComp.alpha = value; }
    }

    public int FontSize
    {
        get { return (int)TalkContent.fontSize; }
    }

    public float Duration { get; private set; }
    public Vector3 WorldPos { get; private set; }

    /// <summary>
    /// Example with Duration 2 and FadeDuration 0.25: the bubble fades in while the timer is below
    /// 0.25, keeps its alpha until 1.75, then (2 - timer) / 0.25 falls from 1 to 0. The timer
    /// advances after these checks, so the first frame evaluates the curve at 0.
    /// </summary>
    void LateUpdate()
    {
        UpdateScreenPosition();
        if (_timer > Duration)
        {
            Singleton<UIManager>.Instance.HideUI(UIType);
            Singleton<UIManager>.Instance.RemoveSmallTalkHUD(this);
        }
        else if (_timer < FadeDuration)
        {
            float t = Mathf.Clamp01(_timer / FadeDuration);
            Alpha = FadeCurve.Evaluate(t);
        }
        else if (_timer > (Duration - FadeDuration))
        {
            float t = Mathf.Clamp01((Duration - _timer) / FadeDuration);
            Alpha = FadeCurve.Evaluate(t);
        }

        _timer += Time.deltaTime;
    }

    [ContextMenu("test")]
    public void Test()
    {
        Setup("You're not worth my trouble. Just go home.", 2f, Vector3.zero);
    }

    public void Setup(string content, float duration, Vector3 worldPos)
    {
        var contents = content.Split(new char[] { '\n', '\r' });
        TalkContent.text = content;

        Duration = duration;
        WorldPos = worldPos;

        _timer = 0;
    }

    public void UpdateScreenPosition()
    {
        transform.localPosition = XUtil.WorldToUIPos(WorldPos);
    }
}
