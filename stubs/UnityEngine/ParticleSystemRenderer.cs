// Stand-in for UnityEngine.ParticleSystemRenderer (Unity engine): a Renderer that also keeps a trail material.
namespace UnityEngine
{
    /// <summary>Renderer of a particle system.</summary>
    public class ParticleSystemRenderer : Renderer
    {
        [SerializeField] private Material m_TrailMaterial;

        public Material trailMaterial { get => m_TrailMaterial; set => m_TrailMaterial = value; }
    }
}
