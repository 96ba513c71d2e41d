/*
 * Places an off-screen indicator for one MobAgent. Init binds the agent and picks the player or
 * monster arrow sprite, and LateUpdate then either hides the indicator or pins it to the screen
 * edge nearest the agent on every frame. Showing and hiding only change the transform's scale, so
 * the component keeps updating while hidden. OnRecycle clears the agent, which stops all updates
 * until Init runs again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 需要注意 Init 初始化时机,HUD层，要过滤 HUD 自身层滤镜效果
/// 因为使用 LateUpdate 所以需要在控制UI层之后运行 
/// </summary>
public class ArrowHUDCtrl : UIBase
{
    private MobAgent _agent;
    private RectTransform m_RTransform;
    private Image m_Image;
    private float _alphaTimer;
    private bool m_InitView;

    public override bool IsShowing { get { return this.transform.IsZero() == false; } }

    public override void Show()
    {
        this.transform.ScaleOne();
    }

    public override void Hide()
    {
        this.transform.ScaleZero();
    }

    public void Init(MobAgent agent)
    {
        this._agent = agent;
        if (this._agent != null)
        {
            this.InitView();
            switch (this._agent.SideCode)
            {
                case ESideCode.Player:
                    this.m_Image.OrderSetSprite(@"ArrowPlayer", false);
                    break;
                case ESideCode.Monster:
                    this.m_Image.OrderSetSprite(@"ArrowMonster", false);
                    break;
                default:
                    this.m_Image.OrderSetSprite(@"ArrowMonster", false);
                    break;
            }
        }
    }

    public void OnRecycle()
    {
        // Moves the recycled indicator far below the screen so it is not seen before its next
        // Init.
        this.transform.position = Vector3.down * 10000;
        this._agent = null;
    }

    private void InitView()
    {
        if (!this.m_InitView)
        {
            this.m_InitView = true;
            this.m_RTransform = this.GetComponent<RectTransform>();
            this.m_Image = this.GetComponent<Image>();
        }
    }

    private void LateUpdate()
    {
        if (this._agent == null)
        {
            return;
        }

        // The arrow shows only while the player agent is valid and the tracked agent is off
        // screen; in every other case it is scaled to zero.
        if (BattleManager2D.Instance.IsPlayerAgentValid && !this._agent.IsVisibleInScreen)
        {
            this.transform.ScaleOne();
            this.InitView();
            this.UpdatePositionAndRotation();
        }
        else
        {
            this.transform.ScaleZero();
        }
    }

    private void UpdateAlpha()
    {
        this._alphaTimer += Time.deltaTime / ManagerRoot.Instance.GlobalCfg.ArrowFlashLoopTime;
        this.m_Image.ColorAlphaSin(_alphaTimer, 0, 1f);
    }

    private void UpdatePositionAndRotation()
    {
        Vector2 heroScreenPos = XUtil.WorldToUIPos(_agent.CenterPos);
        var screenSize = XUtil.ResolutionAspect;

        // 偏移
        var offset = screenSize * 0.5f - this.m_RTransform.sizeDelta * 0.5f;
        // Clamps the agent's UI position into a range centred on zero, inset by half the icon size
        // so the icon stays fully inside. Example: a 1920x1080 screen and a 64x64 icon give an
        // offset of (928, 508), so an agent at (1500, -200) puts the icon at (928, -200).
        var posIcon = Vector2.Min(offset, Vector2.Max(-offset, heroScreenPos));

        this.m_RTransform.anchoredPosition3D = posIcon;
    }
}
