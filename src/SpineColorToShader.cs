/*
 * Tints a SkeletonAnimator's skeleton with SpwanColor every frame, in edit mode too. It runs the
 * same alpha fade as FxColorToShader: SetFadeAlpha sets a target alpha and duration, Update lerps
 * toward it, and OnDisable cancels it.
 */
using UnityEngine;
using Spine.Unity;

[ExecuteInEditMode]
public class SpineColorToShader : MonoBehaviour
{
    public Color SpwanColor = Color.white;

    private Color _currentColor = Color.white;

    private float _fadeAlpha = -1;
    private float _fadeTime = -1;
    private float _fadeDelta = 0;

    private SkeletonAnimator _animator;

    private void Awake()
    {
        _animator = GetComponent<SkeletonAnimator>();
    }

    void Update()
    {
        if (_animator != null)
        {
            _currentColor = SpwanColor;
            if (_fadeAlpha > -1)
            {
                _fadeDelta += Time.deltaTime;
                _currentColor = Color.Lerp(SpwanColor, new Color(SpwanColor.r, SpwanColor.g, SpwanColor.b, _fadeAlpha), _fadeDelta / _fadeTime);
            }

            // This is written every frame, so any other colour set on the skeleton is overwritten.
            _animator.Skeleton.SetColor(_currentColor);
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
        if (_fadeAlpha > -1)
        {
            // Retargeting during a fade starts from the colour currently shown.
            SpwanColor = _currentColor;
        }
        _fadeAlpha = fadeAlpha;
        _fadeTime = fadeTime;
        _fadeDelta = 0;
    }
}
