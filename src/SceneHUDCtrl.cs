/*
 * Shows a save indicator text when StartSaveEffect is called, pulsing its alpha for three seconds
 * of unscaled time and then hiding it. Hiding the HUD stops the effect at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneHUDCtrl : UIBase
{
    #region
    bool m_Initialize;
    #endregion

    private XTextMeshUGUI m_SaveFileTxt;
    private float m_SaveCountTime = 0.0f;
    private bool m_SaveFlag;
    private float m_SaveDuration = 3;


    void Awake()
    {
        InitView();
    }
    #region Initialize
    void InitView()
    {
        if (!m_Initialize)
        {
            m_Initialize = true;
            InitSaveEffect();
        }
    }
    #endregion

    protected override void OnHide()
    {
        base.OnHide();
        HideSaveObj();
    }

    void Update()
    {
        UpdateSaveEffect();
    }

    #region Save flag

    /// <summary>
    /// Calling it again while the effect is running restarts the three-second count.
    /// </summary>
    public void StartSaveEffect()
    {
        m_SaveFlag = true;
        m_SaveCountTime = 0;
    }

    void InitSaveEffect()
    {
        m_SaveFileTxt = base.transform.FindComponentAtPath<XTextMeshUGUI>("SaveEffect");

        m_SaveFileTxt.SetMultipleLText(1057);
        HideSaveObj();
    }
    void HideSaveObj()
    {
        m_SaveFlag = false;
        m_SaveCountTime = 0;

        if (m_SaveFileTxt)
        {
            m_SaveFileTxt.enabled = false;
        }
    }
    void UpdateSaveEffect()
    {
        if (m_Initialize && m_SaveFlag)
        {
            // Unscaled time keeps the count running while the game's time scale is zero.
            m_SaveCountTime += Time.unscaledDeltaTime;

            if (m_SaveCountTime > m_SaveDuration)
            {
                HideSaveObj();
            }
            else
            {
                m_SaveFileTxt.enabled = true;
                m_SaveFileTxt.ColorAlphaSin(Singleton<ManagerRoot>.Instance.GlobalCfg.BloodLossLoopTime, 1f, 1f);
            }
        }
    }
    #endregion

}
