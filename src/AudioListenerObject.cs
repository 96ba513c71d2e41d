/*
 * Moves the audio listener each frame. It follows the player agent's head while BattleManager2D
 * reports a valid agent, and otherwise follows the main camera.
 */
using UnityEngine;

/// <summary>
/// 场景中的音频侦听器
/// </summary>
public class AudioListenerObject : MonoBehaviour
{

    private Transform m_MainCamera;

    void Update()
    {
        if (!this.TryUpdatePositionWithAgent())
        {
            this.UpdatePositionWithCamera();
        }
    }

    private bool TryUpdatePositionWithAgent()
    {
        var result = false;
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
        {
            this.transform.position = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.HeadPos;
            result = true;
        }
        return result;
    }

    private void UpdatePositionWithCamera()
    {
        // Camera.main is looked up only while no camera is cached. A destroyed cached camera
        // compares as false, so it is looked up again.
        if (!m_MainCamera && Camera.main)
        {
            m_MainCamera = Camera.main.transform;
        }
        if (m_MainCamera)
        {
            this.transform.position = m_MainCamera.position;
        }
    }
}
