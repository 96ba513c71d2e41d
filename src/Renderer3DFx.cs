/*
 * Animates shader effects on a list of skinned mesh renderers: a spawn tint, a fading outline,
 * timed hit flashes or a fixed custom colour, and a curve-driven dissolve. Public calls only set
 * targets, counters and timers; LateUpdate then advances each effect in a fixed order and writes
 * the values into one shared MaterialPropertyBlock, which it pushes to every renderer. Because the
 * block is shared, a property set by one step stays in it and is pushed again by the later steps.
 * RefreshRenderer must run first, since every effect writes nothing while the renderer list is
 * null.
 */
using System.Collections.Generic;
using UnityEngine;


public class Renderer3DFx : MonoBehaviour
{
    #region 公共字段

    /// <summary>
    /// When false, StartFlashHit replaces the four flash fields with the global defaults.
    /// </summary>
    [Header("受击闪烁")] public bool OverriderGlobalFlashSetting;

    public int FlashNumber = 2;

    public float FlashInterval = 0.5f;

    public float FlashDuration = 1f;

    public Color FlashColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

    [Header("描边")]
    public float FadeOutlineSpeed = 1.5f; // 材质显隐速度

    /// <summary>
    /// Current outline strength, moved toward m_OutlineEndStrength each frame; both stay within
    /// 0..1.
    /// </summary>
    private float m_OutlineLineStrength = 0f;
    
    private float m_OutlineEndStrength = 0f;

    [Header("生成颜色")]
    public Color SpawnColor = Color.white;
    
    [Header("消融效果")]
    public bool ValidDisFade;

    /// <summary>
    /// Any value other than StaticColor.CustomEmpty replaces flashing entirely while it is set.
    /// </summary>
    [Space(5)] public Color CutomColorNew = new Color(0, 0, 0, 0); // 当前应用颜色

    private Color defaultColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

    public Gradient DisFadeColor = new Gradient();

    [Range(0, 100)] public float DisFadeDuration = 1f;

    [Space(5)]
    public bool ValidDisLight;

    public AnimationCurve DisLightCurve = new AnimationCurve();

    [Range(0, 100)] public float DisLightDuration = 1f;

    [Space(5)]
    public bool ValidDis;

    public AnimationCurve DisCurve = new AnimationCurve();

    [Range(0, 100)] public float DisDuration = 1f;

    #endregion

    #region 内核

    private List<SkinnedMeshRenderer> _Renderer;

    /// <summary>
    /// One block is created and reused for every property write instead of allocating per frame;
    /// GetMaterialPropertyChange creates it lazily.
    /// </summary>
    private MaterialPropertyBlock m_changeProp;// 改变属性的块

    private readonly int m_propertyOutlineStrength = Shader.PropertyToID("_OutlineStrength"); // 描边系数

    private readonly int m_propertySpawnColor = Shader.PropertyToID("_SpawnColor"); // 生成颜色

    private readonly int m_propertyFlashColor = Shader.PropertyToID("_FlashColor"); // 闪烁颜色

    private int _flashNumber; // 剩余次数
    
    private readonly int _propertyFadeCor = Shader.PropertyToID("_FadeColor");

    private readonly int _propertyDissolve = Shader.PropertyToID("_Dissolve");

    private readonly int _propertyDissolveLight = Shader.PropertyToID("_Light");

    private float _flashDeltaTime; // 闪烁计时器

    private bool _isFlashing; // 是否正在显示闪烁色

    /// <summary>
    /// Elapsed seconds for the three dissolve tracks, cleared together by StartDissolve.
    /// </summary>
    private float _deltaFadeTime;

    private float _deltaLightTime;

    private float _deltaDissolveTime;
    
    private bool _bStartDissolve;
    #endregion

    #region 接口

    public void RefreshRenderer(List<SkinnedMeshRenderer> renderder)
    {
        _Renderer = renderder;
        // Switches each listed renderer's material to StaticShader.SpineUnit3D right away.
        ChangeShader(StaticShader.SpineUnit3D);
    }

    public void RefreshFlash(bool overriderSetting, int flashNumber, float flashInterval, float flashDuration, Color flashColor, float fadeSpeed)
    {
        OverriderGlobalFlashSetting = overriderSetting;
        FlashNumber = flashNumber;
        FlashInterval = flashInterval;
        FlashDuration = flashDuration;
        FlashColor = flashColor;
        FadeOutlineSpeed = fadeSpeed;
    }

    public void RefreshSpawn(Color flashColor)
    {
        ChangeShader(StaticShader.SpineUnit3D);
        SpawnColor = flashColor;
    }

    public void SetCustomColor(Color customColor)
    {
        CutomColorNew = customColor;
    }

    public void ResetCustomColor()
    {
        CutomColorNew = StaticColor.CustomEmpty;
        // Clearing the sentinel alone would leave the last custom colour in the block until a
        // flash runs, so the default colour is written immediately.
        CoverColor(defaultColor);
    }

    public void StartFlashHit()
    {
        ChangeShader(StaticShader.SpineUnit3D);
        // 闪烁
        if (!OverriderGlobalFlashSetting)
        {
            // The defaults are read from the global config on every hit, so config changes apply
            // to the next hit.
            FlashNumber = Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultFlashTimes;
            FlashInterval = Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultFlashInterval;
            FlashDuration = Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultFlashDuration;
            FlashColor = Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultFlashColor;
        }
        // A hit during a visible flash leaves _isFlashing set, so that flash restarts its full
        // duration and FlashNumber more flashes follow.
        _flashNumber = FlashNumber;
        _flashDeltaTime = 0f;
    }

    #endregion

    private MaterialPropertyBlock GetMaterialPropertyChange 
    {
        get
        {
            if (m_changeProp==null)
            {
                m_changeProp = new MaterialPropertyBlock();
            }
            return m_changeProp;
        }

    }

    private void ChangeShader(Shader newShader)
    {
        if (_Renderer != null)
        {
            SkinnedMeshRenderer _oneMeshRender = null;
            Material mat;
            for (var j = 0; j < _Renderer.Count; j++)
            {
                _oneMeshRender = _Renderer[j];
                // 若为空或者材质为空继续
                if (_oneMeshRender != null)
                {
                    // Renderer.material gives this renderer its own material instance, so the
                    // shader change does not touch the shared asset.
                    mat = _oneMeshRender.material;
                    // Comparing first avoids reassigning the shader on every call.
                    if (mat != null && mat.shader!=newShader)
                    {
                        mat.shader = newShader;
                    }
                }
            }
        }
        
    }

    private void LateUpdate()
    {
        // 生成颜色
        LateUpdateSpawn();
        // 统一刷新描边参数
        LateUpdateOutline();

        // 统一刷新闪烁色
        LateUpdateFlash();
        LateUpdateDissolve();
    }

    private void LateUpdateSpawn()
    {
        // White means no spawn tint and is skipped, so the block keeps whatever spawn colour it
        // last held.
        if (_Renderer != null && SpawnColor != Color.white)
        {
            GetMaterialPropertyChange.SetColor(m_propertySpawnColor, SpawnColor);
            _Renderer.ForEach(renderer =>
            {
                if (renderer)
                {
                    renderer.SetPropertyBlock(GetMaterialPropertyChange);
                }
            });
        }
    }

    [ContextMenu("StartOutline")]
    public void StartOutline()
    {
        ChangeShader(StaticShader.SpineUnit3D);
        m_OutlineEndStrength = 1f;
    }

    [ContextMenu("CloseOutline")]
    public void CloseOutline()
    {
        m_OutlineEndStrength = 0f;
    }

    private void ResetShaderEffect()
    {
        m_OutlineEndStrength = 0f;
        m_OutlineLineStrength = 0f;

    }
            
    /// <summary>
    /// 渐隐渐现的描边 Update中灰度渐变 这里刷一下值
    /// </summary>
    private void LateUpdateOutline()
    {
        if (m_OutlineEndStrength != m_OutlineLineStrength)
        {
            // Moves at FadeOutlineSpeed per second toward the target and clamps to 0..1; the
            // targets are only ever 0 or 1, so the clamp lands exactly on the target and the
            // inequality then stops further writes. At speed 1.5 a full fade takes about 0.67 s.
            m_OutlineLineStrength = Mathf.Clamp01(m_OutlineLineStrength + Time.deltaTime * FadeOutlineSpeed * (m_OutlineEndStrength > 0f ? 1 : -1));
            
            if (_Renderer != null)
            {
                GetMaterialPropertyChange.SetFloat(m_propertyOutlineStrength, m_OutlineLineStrength);
                _Renderer.ForEach(renderer =>
                {
                    if (renderer)
                    {
                        renderer.SetPropertyBlock(GetMaterialPropertyChange);
                    }
                });
            }
        }
    }

    private void LateUpdateFlash()
    {
        // A custom colour freezes the flash timers; they resume where they were once it is
        // cleared.
        if (TryLateUpdateCustomColor())
        {
            return;
        }

        // With FlashNumber 2, FlashInterval 0.5 and FlashDuration 1: default colour for 0.5 s,
        // flash for just over 1 s, default for 0.5 s, flash again, then the default colour, after
        // which both conditions are false and this step stops writing.
        if (_flashNumber > 0 || _isFlashing)
        {
            // One timer measures both the gap and the flash; each phase switch resets it to zero
            // and drops the overshoot.
            _flashDeltaTime += Time.deltaTime;
            
            // 这帧应有是否有颜色
            if (!LateUpdateFlashColor())
            {
                LateUpdateDefaultColor();
            }
        }
    }

    /// <summary>
    /// 这帧是否有指定闪烁的颜色
    /// </summary>
    /// <returns></returns>
    private bool LateUpdateFlashColor()
    {
        if (_isFlashing)
        {
            CoverColor(FlashColor);
            // The flash ends on the first frame past FlashDuration. The flash colour has already
            // been applied this frame; after the last flash the default colour replaces it.
            bool reachFlashDuration = _flashDeltaTime > FlashDuration;
            if (reachFlashDuration)
            {
                _isFlashing = false;
                _flashDeltaTime = 0f;
                if (_flashNumber <= 0)
                {
                    CoverColor(defaultColor);
                }
            }
            return true;
        }
        return false;
    }

    private void LateUpdateDefaultColor()
    {
        if (!_isFlashing)
        {
            CoverColor(defaultColor);
            
            // The gap uses >= while the flash end uses >, so a zero FlashInterval starts the flash
            // on the first frame.
            bool reachFlashInterval = _flashDeltaTime >= FlashInterval;
            if (reachFlashInterval)
            {
                _isFlashing = true;
                // The count drops when a flash starts, so the last flash still plays out after
                // _flashNumber reaches zero, because _isFlashing keeps this step running.
                _flashNumber--;
                _flashDeltaTime = 0f;
            }
        }
    }

    private bool TryLateUpdateCustomColor()
    {
        if (CutomColorNew != StaticColor.CustomEmpty)
        {
            CoverColor(CutomColorNew);
            return true;
        }
        return false;
    }

    private void CoverColor(Color coverColor)
    {
        if (_Renderer != null)
        {
            // Only the flash colour property changes here; the whole block is then pushed to every
            // renderer that still exists.
            GetMaterialPropertyChange.SetColor(m_propertyFlashColor, coverColor);
            _Renderer.ForEach(renderer =>
                {
                    if (renderer)
                    {
                        renderer.SetPropertyBlock(GetMaterialPropertyChange);
                    }
                });
        }
    }

    #region 角色消融

    [ContextMenu("StopDissolve")]
    public void ResetDissolve()
    {
        _bStartDissolve = false;
        if (_Renderer != null)
        {
            // Zeros are written into the shared block, so later pushes by other steps keep the
            // dissolve cleared; the shader set by StartDissolve stays in place.
            GetMaterialPropertyChange.SetFloat(_propertyDissolve, 0f);
            GetMaterialPropertyChange.SetFloat(_propertyDissolveLight, 0f);
            GetMaterialPropertyChange.SetColor(_propertyFadeCor, new Color(0.0f, 0.0f, 0.0f, 0.0f));
            _Renderer.ForEach(renderer =>
            {
                if (renderer)
                {
                    renderer.SetPropertyBlock(GetMaterialPropertyChange);
                }
            });
        }
    }

    [ContextMenu("TestDissolve")]
    public void StartDissolve()
    {
        // Only the shader switch and the timer reset happen here; the tracks start advancing in
        // the next LateUpdate.
        ChangeShader(StaticShader.DissolveShader);
        // 重置状态
        _deltaFadeTime = _deltaLightTime = _deltaDissolveTime = 0;
        _bStartDissolve = true;
    }

    private void LateUpdateDissolve()
    {
        if (!_bStartDissolve)
        {
            return;
        }
        
        // Each track is independent and written only when enabled; a disabled track leaves its
        // last value in the block.
        if (ValidDisFade)
        {
            _deltaFadeTime += Time.deltaTime;
            // Normalized time is capped at 1, so the track holds its end value until
            // ResetDissolve. Example: DisFadeDuration 2 with 0.5 s elapsed gives 0.25. A zero
            // duration with positive elapsed time gives infinity, which the cap turns into 1.
            var time = Mathf.Min(_deltaFadeTime / DisFadeDuration, 1.0f);
            var color = DisFadeColor.Evaluate(time);

            GetMaterialPropertyChange.SetColor(_propertyFadeCor, color);
        }

        if (ValidDisLight)
        {
            _deltaLightTime += Time.deltaTime;
            var time = Mathf.Min(_deltaLightTime / DisLightDuration, 1.0f);
            var lightPower = DisLightCurve.Evaluate(time);
            
            GetMaterialPropertyChange.SetFloat(_propertyDissolveLight, lightPower);
        }

        if (ValidDis)
        {
            _deltaDissolveTime += Time.deltaTime;
            var time = Mathf.Min(_deltaDissolveTime / DisDuration, 1.0f);
            var threshold = DisCurve.Evaluate(time);
            
            GetMaterialPropertyChange.SetFloat(_propertyDissolve, threshold);
        }

        // Pushed on every frame while dissolving, even when no track is enabled.
        if (_Renderer != null)
        {
            _Renderer.ForEach(renderer =>
            {
                if (renderer)
                {
                    renderer.SetPropertyBlock(GetMaterialPropertyChange);
                }
            });
        }
    }
    #endregion
}
