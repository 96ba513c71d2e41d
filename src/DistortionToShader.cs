/*
 * Keeps this object's particle, skinned-mesh or mesh renderer hidden until the camera target
 * provides a CameraTex render texture. Once it does, each frame passes that texture to the
 * shader's _ScreenTex property and shows the renderer. Awake finds and disables the renderers and
 * caches the particle trail material. Update then pushes the texture through one shared
 * MaterialPropertyBlock.
 */
using UnityEngine;

public class DistortionToShader : MonoBehaviour
{
    MaterialPropertyBlock m_changeProp;
    ParticleSystemRenderer _particleRenderer;
    Material _particleTrail;
    SkinnedMeshRenderer _skinMeshRenderer;
    MeshRenderer _meshRenderer;

    private readonly int _propertyScreenTex = Shader.PropertyToID("_ScreenTex");


    /// <summary>
    /// Creates the block on first use and reuses it, so each frame only overwrites _ScreenTex
    /// instead of allocating a new block.
    /// </summary>
    MaterialPropertyBlock GetMaterialPropertyChange
    {
        get
        {
            if (m_changeProp == null)
            {
                m_changeProp = new MaterialPropertyBlock();
            }

            return m_changeProp;
        }
    }// Use this for initialization
    void Awake()
    {
        var particleSystem = GetComponent<ParticleSystem>();
        if (particleSystem)
        {
            _particleRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
            if (_particleRenderer)
            {
                // Disabled up front so nothing draws before _ScreenTex has a texture; Update turns
                // it back on.
                _particleRenderer.enabled = false;
                _particleTrail = _particleRenderer.trailMaterial;
            }   
        }

        _skinMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        if (_skinMeshRenderer)
        {
            _skinMeshRenderer.enabled = false;
        }

        _meshRenderer = GetComponent<MeshRenderer>();
        if (_meshRenderer)
        {
            _meshRenderer.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // When Awake found no renderer at all, Update does nothing.
        if (_particleRenderer || _skinMeshRenderer || _meshRenderer)
        {
            // 主角死后，便被回收。
            if (Singleton<ManagerRoot>.Instance.CameraCtrl.Target == null)
            {
                return;
            }

            RenderTexture cameraTex = Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraTex;
            if (cameraTex)
            {
                GetMaterialPropertyChange.SetTexture(_propertyScreenTex, cameraTex);

                if (_particleTrail)
                {
                    // The trail material gets the texture directly on the material, not through
                    // the property block.
                    _particleTrail.SetTexture(_propertyScreenTex, cameraTex);
                }

                // Only the first renderer found, in the order particle, skinned mesh, mesh, is
                // enabled and given the block; any other renderer on the same object stays
                // disabled from Awake.
                if (_particleRenderer)
                {
                    _particleRenderer.enabled = true;
                    _particleRenderer.SetPropertyBlock(GetMaterialPropertyChange);
                }
                else if (_skinMeshRenderer)
                {
                    _skinMeshRenderer.enabled = true;
                    _skinMeshRenderer.SetPropertyBlock(GetMaterialPropertyChange);
                }
                else if (_meshRenderer)
                {
                    _meshRenderer.enabled = true;
                    _meshRenderer.SetPropertyBlock(GetMaterialPropertyChange);
                }
            }
        }
    }
}
