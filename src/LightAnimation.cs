/*
 * Scales the light's starting intensity by a curve over the time since enable; IgnorePause
 * switches to unscaled time so the light keeps animating while the time scale is zero.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightAnimation : MonoBehaviour
{
    public AnimationCurve LightIntensity;

    public bool IgnorePause = false;

    private Light _lightComp;
    private float _defaultIntensity;

    private float _timer;

    void Awake()
    {
        _lightComp = GetComponent<Light>();
        _defaultIntensity = _lightComp.intensity;
    }

    void OnEnable()
    {
        _timer = 0f;
    }

    void Update()
    {
        // Evaluated before the timer advances, so the first frame uses the curve value at time 0.
        _lightComp.intensity = LightIntensity.Evaluate(_timer) * _defaultIntensity;

        _timer += ( IgnorePause ? Time.unscaledDeltaTime : Time.deltaTime );
    }
}
