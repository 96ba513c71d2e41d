/*
 * Shows the black cover and fades it in or out over FadeDuration. A non-blocking event finishes at
 * once, while a blocking one adds up frame time in DoUpdate and finishes once that total passes
 * FadeDuration.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_BlackCover : GameEvent
{
    public bool IsFadeIn = true;
    public float FadeDuration = 0.25f;

    float _timer = 0;

    public override void Active()
    {
        base.Active();

        // Timing starts from this activation.
        _timer = 0f;
        Singleton<UIManager>.Instance.ShowUI<BlackCoverCtrl>(EMenuType.BlackCoverCtrl, 
                    (black, info) =>
                    {
                        if(black)
                        {
                            black.Fade(IsFadeIn, FadeDuration);
                        }
                    });

        if (IsNonBlock)
        {
            OnFinish();
        }
	}

    protected override void DoUpdate(float deltaTime)
    {
        if (!IsNonBlock)
        {
            _timer += deltaTime;
            // The test is strictly greater: with the default 0.25, a frame that brings the total
            // to exactly 0.25 still waits one more frame.
            if (_timer > FadeDuration)
            {
                OnFinish();
            }
        }
    }

}
