/*
 * Keeps hit-flash, outline, mask, spawn-colour and dissolve settings for a Spine skeleton and
 * forwards them to a SkeletonAnimator handed in through RefreshAnimator; each forwarding call is
 * skipped while no animator is set. Outline strength eases each frame from its current value
 * toward a target of 0 or 1 chosen by StartOutline and CloseOutline, and enabling the component
 * zeroes both. StartFlashHit takes flash values from the global config unless
 * OverriderGlobalFlashSetting is true.
 */
using UnityEngine;
using Spine.Unity;

public class SpineRendererFx : MonoBehaviour
{
    [Header("受击闪烁")]
    public bool OverriderGlobalFlashSetting;
    [Header("出生时重构渲染")]
    public bool ClearRenderOnDisable = true;
    public int FlashNumber = 2;
    public float FlashInterval = 0.5f;
    public float FlashDuration = 1.0f;
    public Color FlashColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

    // 描边
    [Header("描边")]
    public float FadeOutlineSpeed = 1.5f;
    /// <summary>
    /// Current outline strength, kept in 0..1 by the Clamp01 in UpdateShader.
    /// </summary>
    private float m_OutlineLineStrength;
    /// <summary>
    /// Target strength; only ever set to 0 or 1.
    /// </summary>
    private float m_OutlineEndStrength;

    [Header("描边")]
    public bool ValidMaskNois;

    private SkeletonAnimator m_SpineAnimator;

    // 生成
    [Header("生成颜色")]
    public Color SpawnColor = Color.white;

    #region Outside Function

    // 程序刷Spine的时候需要刷新Animator
    public void RefreshAnimator(SkeletonAnimator animator)
    {
        // Only assigns; ClearRenderOnDisable, the mask flag and the spawn colour are not pushed to
        // the new animator, so call this before RefreshFlash, SetActiveMaskNois and RefreshSpawn.
        m_SpineAnimator = animator;
    }

    // 程序刷新设置参数的时候需要调用
    public void RefreshFlash(bool overriderSetting, int flashNumber, float flashInterval, float flashDuration, Color flashColor, float fadeSpeed)
    {
        OverriderGlobalFlashSetting = overriderSetting;
        FlashNumber = flashNumber;
        FlashInterval = flashInterval;
        FlashDuration = flashDuration;
        FlashColor = flashColor;

        FadeOutlineSpeed = fadeSpeed;

        // The flash values are only stored; they take effect at the next StartFlashHit, and only
        // if overriderSetting is true, since otherwise the global config replaces them.
        InitializeAnimator();
    }

    public void RefreshSpawn(Color spawnColor)
    {
        SpawnColor = spawnColor;
        InitializeSpawnColor();
    }

    public void SetActiveMaskNois(bool valid)
    {
        ValidMaskNois = valid;
        if (m_SpineAnimator)
            m_SpineAnimator.SetMaskNois(ValidMaskNois);
    }

    #endregion

    private void OnEnable()
    {
        ResetShaderEffect();
    }

    private void Update()
    {
        UpdateShader();
    }

    #region Public Editor / Controller
    
    [ContextMenu("StartOutline")]
    public void StartOutline()
    {
        m_OutlineEndStrength = 1.0f;
    }

    [ContextMenu("CloseOutline")]
    public void CloseOutline()
    {
        m_OutlineEndStrength = 0.0f;
    }
    #endregion

    private void ResetShaderEffect()
    {
        m_OutlineEndStrength = m_OutlineLineStrength = 0.0f;
    }

    private void UpdateShader()
    {
        // strength
        if (m_OutlineEndStrength != m_OutlineLineStrength)
        {
            // Moves by deltaTime × speed toward the target: at speed 1.5 and 0.02 s frames that is
            // 0.03 a frame, reaching 1 from 0 in 34 frames. Clamp01 lands exactly on 0 or 1, equal
            // to the target, so updates then stop.
            m_OutlineLineStrength = Mathf.Clamp01(m_OutlineLineStrength + Time.deltaTime * FadeOutlineSpeed * (m_OutlineEndStrength > 0.0f ? 1 : -1));
            if (m_SpineAnimator)
                m_SpineAnimator.SetOutlineStrength(m_OutlineLineStrength);
        }

    }

    #region Custom Flash

    // 闪烁是否正在播放
    public bool IsEffectFlashing { get { return m_SpineAnimator != null && m_SpineAnimator.IsEffectFlashing; } }

    // 外部进行颜色闪烁的时候需要设置闪烁的颜色
    public void SetNewFlashColor(Color newFlashColor)
    {
        if (m_SpineAnimator)
            m_SpineAnimator.SetCustomFlashColor(newFlashColor);
    }

    // 外部进行颜色闪烁恢复的时候需要进行恢复闪烁的颜色
    public void ResetFlashColor()
    {
        if (m_SpineAnimator)
            m_SpineAnimator.ResetFlashColor();
    }

    // 闪烁颜色的设置在Prefab上设置
    [ContextMenu("StartFlashHit")]
    public void StartFlashHit()
    {
        // 如果不需要覆盖PFB设置则使用默认全局颜色
        if (!OverriderGlobalFlashSetting)
        {
            // These assignments overwrite the public fields, so inspector values are replaced by
            // the global ones on every call while the override is off.
            FlashNumber = Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultFlashTimes;
            FlashInterval = Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultFlashInterval;
            FlashDuration = Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultFlashDuration;
            FlashColor = Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultFlashColor;
        }

        StartFlashEffect(FlashNumber, FlashInterval, FlashDuration, FlashColor);
    }

    public void StartFlashEffect(int flashNumber, float flashInterval, float flashDuration, Color flashColor)
    {
        if (m_SpineAnimator)
            m_SpineAnimator.StartFlashHit(flashNumber, flashInterval, flashDuration, flashColor);
    }

    #endregion

    #region Color Utility

    private void InitializeAnimator()
    {
        if (m_SpineAnimator)
            m_SpineAnimator.clearStateOnDisable = ClearRenderOnDisable;
    }

    // 出生颜色色值
    [ContextMenu("StartSpawnColor")]
    private void InitializeSpawnColor()
    {
        // spawnColor != white 的情况下才进行溶解
        if (m_SpineAnimator && SpawnColor != Color.white)
        {
            m_SpineAnimator.SetSpawnColor(SpawnColor);
        }
    }

    public void ResetDissolve()
    {
        if (m_SpineAnimator)
            m_SpineAnimator.ResetDissolve();
    }

    public void StartDissolve(float time)
    {
        if (m_SpineAnimator)
            m_SpineAnimator.StartDissolve(time);
    }
    #endregion
}
