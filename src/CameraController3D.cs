/*
 * Sets up a perspective camera, and an optional distortion camera, from the global config. It
 * keeps the distortion camera's field of view, viewport rect and enabled state in step with the
 * main camera. Each UpdateZoom eases the field of view toward a target. While zooming, that target
 * is the requested zoom value. Otherwise it is the default, widened during boss fights by the
 * player's distance to the boss. After each field of view change it recomputes the frustum size
 * before handing over to the base class. Enabling registers the camera with the camera manager and
 * the stage boundary listener; disabling undoes both.
 */
using System;
using UnityEngine;

public class CameraController3D : BaseCameraController
{
	private float _zoomFov;

	private float _defFov;

	public Camera DistortionCamera;

	public float ZoomTolerance = 0.1f;

	public override bool IsZoomingFinished
	{
		get
		{
			// With keepZoom set, the zoom counts as finished once the field of view is within
			// ZoomTolerance of _zoomFov. Otherwise it is finished once _zoomDuration, which
			// UpdateZoom lowers every frame, drops below zero.
			return (!this._keepZoom) ? (this._zoomDuration < 0f) : XMath.GapInRange(this.CameraComp.fieldOfView, this._zoomFov, this.ZoomTolerance);
		}
	}

	private void Awake()
	{
		this.CameraComp = base.GetComponent<Camera>();
		this.CameraComp.fieldOfView = Singleton<ManagerRoot>.Instance.GlobalCfg.Camera3DFov;
		this._defFov = Singleton<ManagerRoot>.Instance.GlobalCfg.Camera3DFov;
		this.CameraComp.nearClipPlane = 0.1f;
		this.CameraComp.farClipPlane = Singleton<ManagerRoot>.Instance.GlobalCfg.Camera3DFarClip;
		this.CameraComp.orthographic = false;
		// UI and distortion layers are removed from this camera's mask; the distortion camera
		// below is given only the distortion layers.
		this.CameraComp.cullingMask &= ~(Singleton<ManagerRoot>.Instance.GlobalCfg.UILayerMask | Singleton<ManagerRoot>.Instance.GlobalCfg.DistortionLayerMask);
		base.transform.position = Vector3.forward * Singleton<ManagerRoot>.Instance.GlobalCfg.Camera3DPosZ;
		base.transform.eulerAngles = new Vector3(Singleton<ManagerRoot>.Instance.GlobalCfg.Camera3DRotX, 0f, 0f);
		if (this.DistortionCamera)
		{
			this.DistortionCamera.fieldOfView = this.CameraComp.fieldOfView;
			this.DistortionCamera.nearClipPlane = this.CameraComp.nearClipPlane;
			this.DistortionCamera.farClipPlane = this.CameraComp.farClipPlane;
			this.DistortionCamera.orthographic = this.CameraComp.orthographic;
			this.DistortionCamera.cullingMask = Singleton<ManagerRoot>.Instance.GlobalCfg.DistortionLayerMask;
			// Without the optimization setting, both cameras draw straight to the screen, and the
			// distortion camera clears only depth so it draws over the main camera's image.
			if (!XUtil.GetRealseCfg().Optimization)
			{
				this.CameraComp.targetTexture = null;
				this.DistortionCamera.targetTexture = null;
				this.DistortionCamera.clearFlags = CameraClearFlags.Depth;
			}
		}
		this._sollenPosWithoutShake = base.transform.position;
		this._acturalPosWithoutShake = base.transform.position;
		this.UpdateFrustumRect();
		this._playerCtrl = new XWeakRef<PlayerController>(Singleton<BattleManager2D>.Instance.PlayerCtrl);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (!this.DistortionCamera)
		{
			return;
		}
		// The distortion camera is off while a post effect is active and comes back afterwards;
		// the enabled checks avoid setting the flag every frame.
		bool inEffect = PostEffectCamera.InEffect;
		if (inEffect)
		{
			if (this.DistortionCamera.enabled)
			{
				this.DistortionCamera.enabled = false;
			}
		}
		else if (!this.DistortionCamera.enabled)
		{
			this.DistortionCamera.enabled = true;
		}
	}

	private void OnEnable()
	{
		Singleton<ManagerRoot>.Instance.CameraCtrl.SetNewTarget(this);
		this.EnableCameraShake = Singleton<SaveDataManager>.Instance.GameSettings.EnableCameraShake;
		Singleton<StageManager>.Instance.AddStageBoundaryUpdateListoner(new Action<Rect>(this.OnStageBoundaryUpdated));
	}

	private void OnDisable()
	{
		Singleton<ManagerRoot>.Instance.CameraCtrl.SetNewTarget(null);
		Singleton<StageManager>.Instance.RemoveStageBoundaryUpdateListoner(new Action<Rect>(this.OnStageBoundaryUpdated));
	}

	public override void UpdateZoom()
	{
		base.UpdateZoom();
		// Moves a fraction speed × deltaTime of the way to the target each frame: at 60 fps with
		// speed 12, t = 0.2, so a field of view of 60 aiming at 70 becomes 62.
		float d = Mathf.Lerp(this.CameraComp.fieldOfView, (float)((!this.IsZooming) ? this.AfterBattleBossZoom(this._defFov) : ((double)this._zoomFov)), ((!this.IsZooming) ? Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultZoomSpeed : this._zoomSpeed) * Time.deltaTime);
		this.CameraComp.fieldOfView = d;
		if (this.DistortionCamera)
		{
			this.DistortionCamera.fieldOfView = this.CameraComp.fieldOfView;
		}
		// This counts down even when no zoom is running, so IsZoomingFinished sees a negative
		// duration once a timed zoom has run out.
		this._zoomDuration -= Time.deltaTime;
		this.UpdateFrustumRect();
	}

	/// <summary>
	/// Returns fov unchanged unless a boss is alive, a player agent exists and no zoom is running.
	/// Only the x distance to the target is used: it is clamped to the x of BattleCameraExtendMax
	/// and reduced by the x of BattleCameraExtendMin. For example, with a default of 60, FovMax 75,
	/// x min 4, x max 12 and a distance of 8: v.x = 4, ratio 4/8 = 0.5, result 67.5.
	/// </summary>
	private float AfterBattleBossZoom(float fov)
	{
		float result = fov;
		if (Singleton<BattleManager2D>.Instance.IsBossAlive && this._playerAgent && !this.IsZooming)
		{
			BossHUDCtrl uI = Singleton<UIManager>.Instance.GetUI<BossHUDCtrl>(EMenuType.BossHUD);
			if (uI && uI.BossAgent && this._playerAgent)
			{
				BaseAgent bossAgent = uI.BossAgent;
				Vector2 vector = bossAgent.FocusPos - this._playerAgent.FocusPos;
				if (!bossAgent.IsShowing)
				{
					GameObject[] array = GameObject.FindGameObjectsWithTag("BossSummon");
					if (array.Length > 0)
					{
						BaseAgent baseAgent = null;
						// If no summon is showing, the loop ends holding the last object's agent,
						// which may be null.
						foreach (GameObject gameObject in array)
						{
							baseAgent = gameObject.GetComponent<BaseAgent>();
							if (baseAgent && baseAgent.IsShowing)
							{
								break;
							}
						}
						if (baseAgent)
						{
							vector = baseAgent.FocusPos - this._playerAgent.FocusPos;
						}
					}
				}
				Vector2 a = vector;
				Vector2 v = Vector2.Min(new Vector2(Mathf.Abs(a.x), Mathf.Abs(a.y)), XUtil.GetRealseCfg().BattleCameraExtendMax) - XUtil.GetRealseCfg().BattleCameraExtendMin;
				if (v.x > 0f)
				{
					float num = XUtil.GetRealseCfg().BattleCameraFovMax - this._defFov;
					Vector2 v2 = XUtil.GetRealseCfg().BattleCameraExtendMax - XUtil.GetRealseCfg().BattleCameraExtendMin;
					float num2 = this._defFov + num * Mathf.Min(Mathf.Abs(v.x) / v2.x, 1f);
					result = num2;
				}
			}
		}
		return result;
	}

	public override void SetCameraRect(Rect rect)
	{
		base.SetCameraRect(rect);
		if (this.DistortionCamera)
		{
			this.DistortionCamera.rect = rect;
		}
	}

	public override void ZoomFov(float fov, float duration, bool keepZoom = false, float zoomSpeed = 12f)
	{
		this._zoomFov = fov;
		base.ZoomFov(fov, duration, keepZoom, zoomSpeed);
	}

	public override void ResetFov()
	{
		base.ResetFov();
		this.StopZoom();
		// Unlike UpdateZoom, this snaps straight to the default without easing.
		this.CameraComp.fieldOfView = this._defFov;
	}

	public override void UpdateFrustumRect()
	{
		// Visible height at the camera's |z| distance is 2·|z|·tan(fov/2); the constant converts
		// degrees to radians. At z = -10 and fov 60 this gives about 11.55, and a 16:9 aspect
		// gives a width of about 20.5.
		this._frustumRect.y = 2f * Mathf.Abs(((Component)this.CameraComp).transform.position.z) * Mathf.Tan(this.CameraComp.fieldOfView * 0.5f * 0.0174532924f);
		this._frustumRect.x = this._frustumRect.y * this.CameraComp.aspect;
		base.UpdateFrustumRect();
	}
}
