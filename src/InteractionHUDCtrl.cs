/*
 * Shows an interaction hint that rises into place and fades in at the screen point of a world
 * position. OnShow puts it RiseHight units below that point with zero alpha, then LateUpdate eases
 * the offset and alpha through the global interaction curve over FadeDuration and afterwards keeps
 * it pinned to the point every frame.
 */
using UnityEngine;

public class InteractionHUDCtrl : UIBase
{
    // Inspector Assigned                           
    public CommandLayout HintComp;
    public float FadeDuration = 0.25f;
    public float RiseHight = 10;

    // Non-Inspector
    private CanvasGroup m_CGComponent;
    private float m_Time;
    private bool m_Initialize = false;
    private Vector3 m_ShowPosition = Vector3.zero;

    /// <summary>
    /// Set this before showing; OnShow and LateUpdate both re-project this world position every
    /// frame.
    /// </summary>
    public void SetShowPoSition(Vector3 position)
    {
        m_ShowPosition = position;
    }

    private void Awake()
    {
        InitView();
    }

    protected override void OnShow()
    {
        base.OnShow();
        transform.localPosition = XUtil.WorldToUIPos(m_ShowPosition) + Vector3.down * RiseHight;
        m_CGComponent.alpha = 0;
        m_Time = 0;
    }

    private void InitView()
    {
        if (!m_Initialize)
        {
            m_Initialize = true;
            m_CGComponent = this.GetComponent<CanvasGroup>();
        }
    }

    private void LateUpdate()
    {
        if (m_Initialize && m_Time <= FadeDuration)
        {
            // Example: FadeDuration 0.25 and m_Time 0.125 give a ratio of 0.5; if the curve
            // returns 0.5 there, the hint is 5 units low at half alpha.
            var ratio = Mathf.Clamp01(m_Time / FadeDuration);
            var tempRatio = Singleton<ManagerRoot>.Instance.GlobalCfg.InteractionCurve.Evaluate(ratio);
            transform.localPosition = XUtil.WorldToUIPos(m_ShowPosition) + (Vector3.down * RiseHight) * (1 - tempRatio);
            m_CGComponent.alpha = tempRatio;
            m_Time += Time.deltaTime;
        }
        else
        {
            transform.localPosition = XUtil.WorldToUIPos(m_ShowPosition);
        }
    }

    public void SetDescrition(int interactHintLid)
    {
        // Replaces the hint text id shown for the Agent_Attack_Interact command.
        HintComp.SetCommandOverrideId(EInGameCommand.Agent_Attack_Interact, interactHintLid);
    }
}
