/*
 * Marks distortion-style renderers under this object from an editor context-menu action.
 * SetDistorion first looks up a fixed set of shaders by name into fields, then walks every
 * descendant. At each node it checks skinned meshes, meshes and particle renderers. Any renderer
 * whose shared material uses one of those shaders gets a DistortionToShader component if it lacks
 * one, and its object is moved to layer 25. IsDistorition compares against the cached fields, so
 * it is only meaningful after SetDistorion has filled them.
 */
using UnityEngine;

public class SetDistorionComponent : MonoBehaviour
{
    /// <summary>
    /// Each field is reassigned by SetDistorion on every run and holds null when Shader.Find finds
    /// no shader of that name.
    /// </summary>
    Shader IceShader;
    Shader UIGrabShader;
    Shader GrabShader;
    Shader WaterShader;
    Shader CutOutCullOffShader;
    Shader CutOutCullOff1;
    Shader CullOff1;
    Shader CullBack2;
    Shader CullBack1;
    Shader DistortionMobile;
    Shader Distortion;
    Shader Ice_03;
    Shader Ice_02;
    Shader Ice;
    Shader Distortionss;
    Shader Distortionui;
    Shader Distortion2;
    Shader liquid_02;
    Shader liqiud;
    Shader Distort2;
    Shader blur;


    /// <summary>
    /// The ContextMenu attribute exposes this method in the component's inspector menu, so it runs
    /// on demand rather than during play.
    /// </summary>
    [UnityEngine.ContextMenu("设置扭曲")]
    public void SetDistorion()
    {
        IceShader = UnityEngine.Shader.Find("Shader Forge/Particle Ice");
        UIGrabShader = UnityEngine.Shader.Find("DragonBones/BlendModes/UIGrab");
        GrabShader = UnityEngine.Shader.Find("DragonBones/BlendModes/Grab");
        WaterShader = UnityEngine.Shader.Find("Effects/Water");
        CutOutCullOffShader = UnityEngine.Shader.Find("Effects/Distortion/CutOutCullOff");
        CutOutCullOff1 = UnityEngine.Shader.Find("Effects/Distortion/CutOutCullOff+1");
        CullOff1 = UnityEngine.Shader.Find("Effects/Distortion/CullOff+1");
        CullBack2 = UnityEngine.Shader.Find("Effects/Distortion/CullBack+2");
        CullBack1 = UnityEngine.Shader.Find("Effects/Distortion/CullBack+1");
        DistortionMobile = UnityEngine.Shader.Find("KriptoFX/RFX1/DistortionMobile");
        Distortion = UnityEngine.Shader.Find("KriptoFX/RFX1/Distortion");
        Ice_03 = UnityEngine.Shader.Find("Shader Forge/Particle Ice_03");
        Ice_02 = UnityEngine.Shader.Find("Shader Forge/Particle Ice_02");
        Ice = UnityEngine.Shader.Find("Shader Forge/Particle Ice");
        Distortionss = UnityEngine.Shader.Find("Shader Forge/Particle Distortion");
        Distortionui = UnityEngine.Shader.Find("Shader Forge/Particle Distortion UI");
        Distortion2 = UnityEngine.Shader.Find("Shader Forge/Particle Distortion 02");
        liquid_02 = UnityEngine.Shader.Find("Shader Forge/liquid_02");
        liqiud = UnityEngine.Shader.Find("Shader Forge/liqiud");
        Distort2 = UnityEngine.Shader.Find("effect/Distort2");
        blur = UnityEngine.Shader.Find("Shader Forge/blur");

        // Only the children are started from, not this object itself; each child's name is carried
        // down the recursion so every log line names the top-level branch the object sits in.
        foreach (Transform item in transform)
        {
            Transform tf = item.GetComponent<Transform>();
            SearchCompopnent(tf, tf.name);
        }
    }

    /// <summary>
    /// Compares shaders by reference against the cached fields and returns true on the first match;
    /// a material whose shader matches none of them yields false.
    /// </summary>
    bool IsDistorition(Material material)
    {
        if (material.shader == IceShader)
            return true;
        if (material.shader == UIGrabShader)
            return true;
        if (material.shader == GrabShader)
            return true;
        if (material.shader == WaterShader)
            return true;
        if (material.shader == CutOutCullOffShader)
            return true;
        if (material.shader == CutOutCullOff1)
            return true;
        if (material.shader == CullOff1)
            return true;
        if (material.shader == CullBack2)
            return true;
        if (material.shader == CullBack1)
            return true;
        if (material.shader == DistortionMobile)
            return true;
        if (material.shader == Distortion)
            return true;
        if (material.shader == Ice_03)
            return true;
        if (material.shader == Ice_02)
            return true;
        if (material.shader == Ice)
            return true;
        if (material.shader == Distortionss)
            return true;
        if (material.shader == Distortionui)
            return true;
        if (material.shader == Distortion2)
            return true;
        if (material.shader == liquid_02)
            return true;
        if (material.shader == liqiud)
            return true;
        if (material.shader == Distort2)
            return true;
        if (material.shader == blur)
            return true;

        return false;
    }

    /// <summary>
    /// Depth-first walk: the node's own renderers are checked first, then each child is visited
    /// with the same top-level name. A null node ends that branch.
    /// </summary>
    void SearchCompopnent(Transform tf, string name)
    {
        if (tf == null)
            return;

        // The three checks are independent, so a node can match more than once, but the
        // existing-component test in each keeps it at a single DistortionToShader.
        FindSkinMesh(tf, name);
        FindMesh(tf, name);

        FindParticle(tf, name);

        foreach (Transform item in tf)
        {
            Transform transform = item.GetComponent<Transform>();
            SearchCompopnent(transform, name);
        }
    }

    /// <summary>
    /// Only sharedMaterial is tested, which is the renderer's first material slot.
    /// </summary>
    void FindSkinMesh(Transform tf, string name)
    {
        if (tf)
        {
            SkinnedMeshRenderer sm = tf.GetComponent<SkinnedMeshRenderer>();
            if (sm)
            {
                if (sm.sharedMaterial)
                {
                    if (IsDistorition(sm.sharedMaterial))
                    {
                        DistortionToShader dis = tf.GetComponent<DistortionToShader>();
                        // Adding only when missing makes re-running the menu repeatable: a second
                        // pass finds the component and keeps it, while the layer assignment and
                        // log line just repeat.
                        if (dis == null)
                        {
                            tf.gameObject.AddComponent<DistortionToShader>();
                        }

                        tf.gameObject.layer = 25;

                        UnityEngine.Debug.Log("设置扭曲=>" + name + "  " + tf.name);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same test as FindSkinMesh, applied to a MeshRenderer on the node.
    /// </summary>
    void FindMesh(Transform tf, string name)
    {
        if (tf)
        {
            MeshRenderer sm = tf.GetComponent<MeshRenderer>();
            if (sm)
            {
                if (sm.sharedMaterial)
                {
                    if (IsDistorition(sm.sharedMaterial))
                    {
                        DistortionToShader dis = tf.GetComponent<DistortionToShader>();
                        if (dis == null)
                        {
                            tf.gameObject.AddComponent<DistortionToShader>();
                        }
                        tf.gameObject.layer = 25;
                        UnityEngine.Debug.Log("设置扭曲=>" + name + "  " + tf.name);
                    }
                }
            }
        }
    }

    void FindParticle(Transform tf, string name)
    {
        if (tf)
        {
            ParticleSystem particleSystem = tf.GetComponent<ParticleSystem>();
            if (particleSystem)
            {
                // The renderer is taken from the same GameObject as the particle system; a system
                // without one, or whose renderer has no material, is skipped.
                ParticleSystemRenderer particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
                if (particleSystemRenderer)
                {
                    if (particleSystemRenderer.sharedMaterial)
                    {
                        if (IsDistorition(particleSystemRenderer.sharedMaterial))
                        {
                            DistortionToShader dis = tf.GetComponent<DistortionToShader>();
                            if (dis == null)
                            {
                                tf.gameObject.AddComponent<DistortionToShader>();
                            }
                            tf.gameObject.layer = 25;
                            UnityEngine.Debug.Log("设置扭曲=>" + name + "  " + tf.name);
                        }
                    }
                }
            }
        }
    }
}
