/*
 * Shows a style reward panel whose visibility is held in a CanvasGroup alpha. OnShow sets the
 * alpha to 1 and OnHide sets it to 0, while FadeOut starts a delayed fade that Update carries out.
 * The setters only push values into the bar and text fields.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Monitor(Puppet), Editor Module by <seealso cref="BattleStyleControl"/>
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class BattleStyleRewardHUD : UIBase
{
    #region Render Field

    private CanvasGroup m_cg;

    /// <summary>
    /// Looks up the required CanvasGroup on first use and caches it.
    /// </summary>
    private CanvasGroup _cg
    {
        get
        {
            if (!m_cg)
            {
                m_cg = GetComponent<CanvasGroup>();
            }
            return m_cg;
        }
    }
    /// <summary>
    /// Alpha > 0f
    /// </summary>
    public bool IsVisible { get { return _cg.alpha > 0f; } }

    public Image ScoreProgressBarFrame;
    public Image ScoreProgressBar;
    public XTextMeshUGUI BaseReward;
    public XTextMeshUGUI RewardFactor;
    public XTextMeshUGUI FinalValidReward;

    private bool _fadingOut;
    private float _fadeOutTimer;

    #endregion

    public float FadeOutDelay = 3f;

    /// <summary>
    /// Reports the panel as not showing as soon as a fade starts, even while it is still fully
    /// opaque.
    /// </summary>
    public override bool IsShowing { get { return _fadingOut == false; } }

    protected override void OnShow()
    {
        base.OnShow();
        _fadingOut = false;
        _cg.alpha = 1f;
    }

    protected override void OnHide()
    {
        base.OnHide();
        _fadingOut = true;
        _cg.alpha = 0f;
    }

    public void FadeOut()
    {
        _fadingOut = true;
        _fadeOutTimer = 0f;
    }

    private void Update()
    {
        this._fadeOutTimer += Time.deltaTime;
        // The timer runs every frame, but FadeOut resets it. After FadeOutDelay seconds, alpha
        // drops by one per second, so a full fade takes one more second. The IsVisible check stops
        // further decrements once alpha is no longer above zero.
        if (IsVisible && _fadingOut && _fadeOutTimer > FadeOutDelay)
        {
            this._cg.alpha -= Time.deltaTime;
        }
    }

    public void SetRewardColor(Color color)
    {
        ScoreProgressBar.color = color;
        ScoreProgressBarFrame.color = color;
    }

    public void SetBaseReward(int baseReward)
    {
        BaseReward.SetText(baseReward.ToString());
    }

    public void SetProgressBarPercent(float percent)
    {
        ScoreProgressBar.fillAmount = Mathf.Clamp01(percent);
    }

    public void SetRewardFactor(float rewardFactor)
    {
        // Shows two decimal places, so 1.5 appears as 1.50.
        RewardFactor.SetText(string.Format("{0:F2}", rewardFactor));
    }

    public void SetFinalValidReward(int reward)
    {
        FinalValidReward.SetText(reward.ToString());
    }
}
