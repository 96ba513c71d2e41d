/*
 * Lets one sorting-order value drive the particle, line and trail renderers together, including in
 * edit mode. Awake seeds the value from the particle renderer, and Update pushes any later change
 * to each renderer whose Support flag is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomLayerOrder : MonoBehaviour {
    public ParticleSystem ParticleSys;
    public LineRenderer LineRender;
    public TrailRenderer TrailRender;

    public bool SupportParticle;
    public bool SupportLineRender;
    public bool SupportTrailRender;

    public int SoringOrder;

    private int _lastSoringOrder;
    private ParticleSystemRenderer _particleRenderer;
    private bool _bInitUI;

    private void Awake()
    {
        InitUI();
    }
    private void InitUI()
    {
        if (!_bInitUI)
        {
            _bInitUI = true;
            _particleRenderer = ParticleSys.GetComponent<ParticleSystemRenderer>();
            // Seeding both values from the particle renderer makes the first Update see no change,
            // so nothing is written until the value is edited.
            SoringOrder = _lastSoringOrder = _particleRenderer.sortingOrder;
        }
    }

    private void Update()
    {
        // Repeated here; the flag makes only the first call do any work.
        InitUI();
        // Renderers are written only on frames where the value differs from the last one applied.
        if (SoringOrder != _lastSoringOrder)
        {
            _lastSoringOrder = SoringOrder;
            if (SupportParticle && _particleRenderer)
            {
                _particleRenderer.sortingOrder = SoringOrder;
            }
            if (SupportLineRender)
            {
                LineRender.sortingOrder = SoringOrder;
            }
            if (SupportTrailRender)
            {
                TrailRender.sortingOrder = SoringOrder;
            }
        }
    }
}
