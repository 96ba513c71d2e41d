/*
 * Starts a camera shake with the set amount, frequency, duration and falloff. A non-blocking event
 * finishes at once; a blocking one finishes on the first update where the camera no longer reports
 * shaking.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_CameraShake : GameEvent
{
    public float Amount = 2f;
    public float Frequence = 5f;
    public float Duration = 0.3f;
    public bool FallOff = true;
	public override void Active ()
    {
        base.Active();

        Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraShake(Amount, Frequence, Duration, FallOff);

        if (IsNonBlock)
        {
            OnFinish();
        }
        
	}

    protected override void DoUpdate(float deltaTime)
    {
        if (!IsNonBlock)
        {
            if (!Singleton<ManagerRoot>.Instance.CameraCtrl.Target.IsShaking)
            {
                OnFinish();
            }
        }
    }

}
