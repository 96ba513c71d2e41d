/*
 * Feeds the real seconds elapsed since the component was last enabled into the particle renderer's
 * _UnScaleTime shader property, so the value does not depend on Time.timeScale.
 */
using UnityEngine;

public class UnScaleTimeToShader : MonoBehaviour
{
    ParticleSystemRenderer m_ParticleSystemt;
    MaterialPropertyBlock m_changeProp;
    private readonly int m_propertyUnscaleTime = Shader.PropertyToID("_UnScaleTime");

    float realtime;

    ParticleSystemRenderer PSystem
    {
        get { if (m_ParticleSystemt == null) m_ParticleSystemt = GetComponent<ParticleSystemRenderer>(); return m_ParticleSystemt; }
    }

    MaterialPropertyBlock GetMaterialPropertyChange
    {
        get
        {
            if(m_changeProp == null)
            {
                m_changeProp = new MaterialPropertyBlock();
            }
            return m_changeProp;
        }
    }// Use this for initialization


    void OnEnable () {
        realtime = Time.realtimeSinceStartup;
    }
	// Update is called once per frame
	void Update () {
        // If enabled at 10.0 and it is now 12.5, the shader receives 2.5; nothing is written while
        // the start time is still zero.
        if (realtime > 0)
        {
            GetMaterialPropertyChange.SetFloat(m_propertyUnscaleTime, Time.realtimeSinceStartup - realtime);
            PSystem.SetPropertyBlock(GetMaterialPropertyChange);
        }
    }
}
