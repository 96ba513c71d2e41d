/*
 * Forces the camera target to focus on a fixed point or on an NPC agent, or stops a forced focus.
 * A blocking event polls the camera on each update and finishes once the focus is reported
 * achieved; a non-blocking one finishes right after starting.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_CameraFocus : GameEvent
{
    public bool StopFocus = false;
    public bool FocusAtNPC = false;
    public string NPCName = string.Empty;
    public bool NPCAsFollower = false;
    public Vector2 FocusPosition;
    public float Duration = 0;
    public bool KeepFocus = true;
    public float FocusSpeed = 4f;
    public bool LinearSpeed = false;
	

    public override void Active ()
    {
        base.Active();

        // With KeepFocus on, null is passed for the duration; only with it off does Duration reach
        // the camera.
        float? duration = null;
        if(!KeepFocus)
        {
            duration = Duration;
        }

        if(StopFocus)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.StopForceFocus();
        }
        else if(FocusAtNPC)
        {
            // NPCAsFollower picks the follower lookup instead of the NPC one. If no object or no
            // BaseAgent is found, the camera is never told to focus.
            GameObject npc = Singleton<StageManager>.Instance.GetNPCGameObject(NPCName, NPCAsFollower ? "Follower" : "NPC");
            if(npc)
            {
                BaseAgent agent = npc.GetComponent<BaseAgent>();
                if(agent)
                {
                    Singleton<ManagerRoot>.Instance.CameraCtrl.Target.ForceFocusAt(null, agent, duration, FocusSpeed, LinearSpeed);
                }
            }
        }
        else
        {
            // Fixed-point focus passes the position and no agent, the mirror image of the NPC
            // call.
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.ForceFocusAt(FocusPosition, null, duration, FocusSpeed, LinearSpeed);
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
            if (Singleton<ManagerRoot>.Instance.CameraCtrl.Target.IsForceFocusingAcheived)
            {
                OnFinish();
            }
        }
    }


}
