/*
 * Either stops the camera zoom, or zooms to Fov with the given duration, keep flag and speed.
 * Non-blocking events finish immediately. Blocking ones poll the camera on each update and finish
 * once it reports the zoom finished, and this polling also applies after a stop.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_CameraZoom : GameEvent
{
    public bool StopZoom = false;
    public float Duration = 0;
    public float Fov = 56.0f;
    public bool KeepZoom = true;
    public float ZoomSpeed = 12f;
    
    public override void Active ()
    {
        base.Active();

        if(StopZoom)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.StopZoom();
        }
        else
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.ZoomFov(Fov, Duration, KeepZoom, ZoomSpeed);
        }
        
        if (IsNonBlock)
        {
            OnFinish();
        }
	}

    protected override void DoUpdate(float deltaTime)
    {
        if (!IsNonBlock)
        {
            if (Singleton<ManagerRoot>.Instance.CameraCtrl.Target.IsZoomingFinished)
            {
                OnFinish();
            }
        }
    }
}
