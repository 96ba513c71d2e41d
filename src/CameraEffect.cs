/*
 * Holds one active post effect, either color inversion or a Gaussian blur, and applies it when a
 * host forwards OnRenderImage and Update to it. Inversion is timed: Update fades it in, holds it,
 * fades it out and then ends it. Blur stays on until StopGaBlurEffect. With no effect, or no
 * material for the chosen effect, the source is copied unchanged.
 */
using UnityEngine;

[System.Serializable]
public class CameraEffect
{
    public enum EPostEffect
    {
        None,
        InvertColor,
        GaussianBlur,
    }

    /// <summary>
    /// Only one effect runs at a time; starting one replaces whichever was active.
    /// </summary>
    private EPostEffect _currentEffect = EPostEffect.None;

    [Header("UI反色")]
    public Material InvertColorMaterial;

    [Header("UI模糊")]
    public Material GaussianBlurMaterial;

    private float m_InverFact = 0f;
    private float m_FaceTime = 0f;
    private float m_Duration = 0f;
    private float m_DeltaTime = 0f;

    [Range(0, 6), Tooltip("[降采样次数]向下采样的次数。此值越大,则采样间隔越大,需要处理的像素点越少,运行速度越快。")]
    private int DownSampleNum = 3;

    [Range(0.0f, 20.0f), Tooltip("[模糊扩散度]进行高斯模糊时，相邻像素点的间隔。此值越大相邻像素间隔越远，图像越模糊。但过大的值会导致失真。")]
    private float BlurSpreadSize = 6.0f;

    [Range(0, 8), Tooltip("[迭代次数]此值越大,则模糊操作的迭代次数越多，模糊效果越好，但消耗越大。")]
    private int BlurIterations = 1;

    readonly int m_propertyInvertFact = Shader.PropertyToID("_InvertFact");
    readonly int propertyBlurSample = Shader.PropertyToID("_DownSampleValue");

    public bool InEffect { get { return _currentEffect != EPostEffect.None; } }

    /// <summary>
    /// A missing material falls through to the plain copy so the destination is still filled.
    /// </summary>
    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        switch (_currentEffect)
        {
            case EPostEffect.InvertColor:
                if (InvertColorMaterial != null)
                {
                    InvertColorMaterial.SetFloat(m_propertyInvertFact, m_InverFact);
                    Graphics.Blit(source, destination, InvertColorMaterial);
                    return;
                }
                break;

            case EPostEffect.GaussianBlur:
                if (GaussianBlurMaterial == null) { break; }
                OnRenderImageBlur(source, destination);
                return;
        }
        Graphics.Blit(source, destination);
    }

    public void Update()
    {
        if (_currentEffect == EPostEffect.InvertColor)
        {
            UpdateInvertColor();
        }
    }

    [ContextMenu("PreInvertColor")]
    public void StartInvertColorEffect(float faceTime, float duration)
    {
        _currentEffect = EPostEffect.InvertColor;
        m_InverFact = m_DeltaTime = 0;
        m_FaceTime = faceTime;
        m_Duration = duration;
    }

    private void UpdateInvertColor()
    {
        // For example, faceTime 0.5 and duration 2: the factor rises at 2 per second until the
        // timer passes 2.5, then falls, and stops after 3. The timer advances after the check, so
        // each phase uses the time before this frame.
        if (m_DeltaTime > m_Duration + 2 * m_FaceTime)
        {
            StopInvertColor();
        }
        else if (m_DeltaTime > m_Duration + m_FaceTime)
        {
            m_InverFact = Mathf.Clamp01(m_InverFact - Time.deltaTime / m_FaceTime);
        }
        else
        {
            m_InverFact = Mathf.Clamp01(m_InverFact + Time.deltaTime / m_FaceTime);
        }
        m_DeltaTime += Time.deltaTime;
    }

    private void StopInvertColor()
    {
        m_FaceTime = m_Duration = m_InverFact = m_DeltaTime = 0;
        _currentEffect = EPostEffect.None;
    }

    private void OnRenderImageBlur(RenderTexture source, RenderTexture destination)
    {
        // The spread is scaled by 1/2^DownSampleNum. With 3 and spread 6 that gives 0.125 and
        // 0.75.
        float destValue = 1.0f / (1.0f * (1 << DownSampleNum));
        GaussianBlurMaterial.SetFloat(propertyBlurSample, BlurSpreadSize * destValue);

        source.filterMode = FilterMode.Bilinear;

        // For example, 1920×1080 downsampled three times gives 240×135.
        var width = source.width >> DownSampleNum;
        var height = source.height >> DownSampleNum;

        // 渲染缩小图像
        RenderTexture rt = RenderTexture.GetTemporary(width, height, 0, source.format);
        rt.filterMode = source.filterMode;

        // Pass 0 draws the reduced image; passes 1 and 2 below blur it vertically and then
        // horizontally.
        Graphics.Blit(source, rt, GaussianBlurMaterial, 0);

        for (int i = 0; i < BlurIterations; i++)
        {
            float iterationOffs = (i * 1.0f);
            // Each iteration widens the offset by its index, so it reads 0.75, 1.75, and so on.
            GaussianBlurMaterial.SetFloat(propertyBlurSample, BlurSpreadSize * destValue + iterationOffs);

            // 垂直模糊
            RenderTexture rt1 = RenderTexture.GetTemporary(width, height, 0, source.format);
            Graphics.Blit(rt, rt1, GaussianBlurMaterial, 1);
            // The previous target is released right after being read, so at most two temporaries
            // exist at once. The last one is released after the final copy.
            RenderTexture.ReleaseTemporary(rt);
            rt = rt1;

            // 横向模糊
            rt1 = RenderTexture.GetTemporary(width, height, 0, source.format);
            Graphics.Blit(rt, rt1, GaussianBlurMaterial, 2);
            RenderTexture.ReleaseTemporary(rt);
            rt = rt1;
        }

        // 渲染到最终图像对象
        Graphics.Blit(rt, destination);
        RenderTexture.ReleaseTemporary(rt);
    }

    public void StartGaBlurEffect()
    {
        _currentEffect = EPostEffect.GaussianBlur;
    }

    public void StopGaBlurEffect()
    {
        // Sets None whatever effect is active, so it also cuts off an inversion without resetting
        // its timers. StartInvertColorEffect resets them on the next start.
        _currentEffect = EPostEffect.None;
    }
}
