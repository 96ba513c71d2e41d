/*
 * Fades the alpha of the ParticleSystemRenderers under this object through one shared
 * MaterialPropertyBlock. Awake walks the transform tree and collects the renderers. SetFadeAlpha
 * starts a fade, and Update lerps from StartColor toward the same colour with the target alpha,
 * writing the result to both _TintColor and _Color on every collected renderer. OnDisable cancels
 * any running fade.
 */
using System.Collections.Generic;
using UnityEngine;

public class FxColorToShader : MonoBehaviour
{
    private MaterialPropertyBlock m_changeProp;

    public List<ParticleSystemRenderer> ParticleRenders = new List<ParticleSystemRenderer>();

    public Color StartColor = Color.white;
    public Color CurrentColor = Color.white;

    /// <summary>
    /// A value of -1 means no fade is running; both Update and SetFadeAlpha test for it with &gt;
    /// -1.
    /// </summary>
    private float _fadeAlpha = -1;
    private float _fadeTime = -1;
    private float _fadeDelta = 0;

    private readonly int _propertyTintColor = Shader.PropertyToID("_TintColor");
    private readonly int _propertyColor = Shader.PropertyToID("_Color");

    private MaterialPropertyBlock GetMaterialPropertyChange
    {
        get { return m_changeProp ?? (m_changeProp = new MaterialPropertyBlock()); }
    }

    private void Awake()
    {
        SearchComponent(transform);
    }

    private void SearchComponent(Transform transform)
    {
        if (transform == null)
        {
            return;
        }
        // The transform is checked before its children, so a renderer on the root object is
        // collected too.
        FindTailComponent(transform);
        foreach (Transform item in transform)
        {
            SearchComponent(item);
        }
    }

    private void FindTailComponent(Transform transform)
    {
        var particle = transform.GetComponent<ParticleSystemRenderer>();
        if (particle)
        {
            ParticleRenders.Add(particle);
        }
    }

    private void OnDisable()
    {
        Clear();
    }

    private void Clear()
    {
        _fadeAlpha = -1;
        _fadeTime = -1;
        _fadeDelta = 0;
    }

    public void SetFadeAlpha(float fadeAlpha, float fadeTime)
    {
        // Retargeting mid-fade makes the colour last shown the new StartColor, so the next fade
        // continues from there instead of snapping back.
        if (_fadeAlpha > -1)
        {
            StartColor = CurrentColor;
        }
        _fadeAlpha = fadeAlpha;
        _fadeTime = fadeTime;
        _fadeDelta = 0;
    }

    private void Update()
    {
        if (ParticleRenders.Count > 0)
        {
            CurrentColor = StartColor;
            if (_fadeAlpha > -1)
            {
                _fadeDelta += Time.deltaTime;
                // Color.Lerp clamps its factor, so the alpha holds at _fadeAlpha once _fadeDelta
                // reaches _fadeTime; for example, with fadeTime 2, after 1 second the colour is
                // half way.
                CurrentColor = Color.Lerp(StartColor, new Color(StartColor.r, StartColor.g, StartColor.b, _fadeAlpha), _fadeDelta / _fadeTime);
            }

            GetMaterialPropertyChange.SetColor(_propertyTintColor, CurrentColor);
            GetMaterialPropertyChange.SetColor(_propertyColor, CurrentColor);
            foreach (var render in ParticleRenders)
            {
                if (render != null)
                {
                    render.SetPropertyBlock(GetMaterialPropertyChange);
                }
            }
        }
    }
}
