/*
 * Sets up an orthographic 2D camera from global config when it wakes. While enabled, it registers
 * itself as the camera controller's target and follows stage-boundary updates. Disabling it clears
 * that target and removes the listener.
 */
using UnityEngine;

public class CameraController2D : BaseCameraController
{
    private void Awake()
    {
        CameraComp = GetComponent<Camera>();
        CameraComp.orthographicSize = Singleton<ManagerRoot>.Instance.GlobalCfg.CameraDefaultSize;
        CameraComp.farClipPlane = Singleton<ManagerRoot>.Instance.GlobalCfg.CameraFarClipPlane;
        transform.position = Vector3.forward * Singleton<ManagerRoot>.Instance.GlobalCfg.CameraPosZ;
        CameraComp.orthographic = true;

        // Both shake-free positions start at the configured spawn point, so the first frame has no
        // offset to catch up.
        _sollenPosWithoutShake = transform.position;
        _acturalPosWithoutShake = transform.position;
        UpdateFrustumRect();

        _playerCtrl = new XWeakRef<PlayerController>(Singleton<BattleManager2D>.Instance.PlayerCtrl);
    }

    private void OnEnable()
    {
        Singleton<ManagerRoot>.Instance.CameraCtrl.SetNewTarget(this);
        EnableCameraShake = Singleton<SaveDataManager>.Instance.GameSettings.EnableCameraShake;
        Singleton<StageManager>.Instance.AddStageBoundaryUpdateListoner(OnStageBoundaryUpdated);
    }

    private void OnDisable()
    {
        Singleton<ManagerRoot>.Instance.CameraCtrl.SetNewTarget(null);
        Singleton<StageManager>.Instance.RemoveStageBoundaryUpdateListoner(OnStageBoundaryUpdated);
    }

    public override void UpdateFrustumRect()
    {
        // The visible height is twice the orthographic size and the width is that height times the
        // aspect. For example, size 5 at aspect 16/9 gives 10 by about 17.78.
        _frustumRect.y = CameraComp.orthographicSize * 2;
        _frustumRect.x = _frustumRect.y * CameraComp.aspect;
        base.UpdateFrustumRect();
    }
}
