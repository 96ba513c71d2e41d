/*
 * Drives a 2D camera that follows a point of interest, keeps its view inside the stage bounds, and
 * hands frames to a post-effect camera. Each LateUpdate picks the interest point: a forced
 * position or agent, or else the player agent, which is then pulled toward a live boss. It smooths
 * two positions toward that point, one raw and one clamped, adds any shake, and clamps again.
 * Stage bounds arrive through OnStageBoundaryUpdated, and UpdateFrustumRect turns them into the
 * range the camera centre may take.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

[RequireComponent(typeof(PostProcessingBehaviour))]
public class BaseCameraController : MonoBehaviour
{
	/// <summary>
	/// Smoothed toward the raw target each frame; IsForceFocusingAcheived compares it to the target
	/// to decide when a focus is reached.
	/// </summary>
	protected Vector3 _sollenPosWithoutShake;

	/// <summary>
	/// Smoothed toward the clamped target; shake is added to this value, not stored in it.
	/// </summary>
	protected Vector3 _acturalPosWithoutShake;

	protected Vector3 _offSetFromInterest;

	protected Rect _stageRect;

	protected Vector2 _frustumRect;

	/// <summary>
	/// Together with _validTopRight this is the stage rect shrunk by half the frustum on each side,
	/// so a centre inside it keeps the whole view on stage.
	/// </summary>
	protected Vector2 _validBottomLeft;

	protected Vector2 _validTopRight;

	protected XWeakRef<PlayerController> _playerCtrl;

	protected CameraShakeInfo _shakeInfo;

	protected float _zoomDuration;

	protected float _zoomSpeed;

	protected bool _keepZoom;

	private Vector3 _interestPos;

	private Vector2? _forceFocusPos;

	private BaseAgent _forceFocusAgent;

	/// <summary>
	/// Null means the force focus lasts until it is stopped; otherwise UpdateActuallyFocusPosition
	/// lowers it by deltaTime each frame.
	/// </summary>
	private float? _forceFocusDuration;

	private float _forceFocusingSpeed;

	private bool _forceFocuslinear;

	private Vector2? _forceFocusOffset;

	private PostProcessingBehaviour _ppb;

	public CameraEffect PostEffectCamera;

	public RenderTexture CameraTex;

	public float FocusTolerance = 0.25f;

	public bool EnableCameraShake = true;

	public Plane[] CameraPlanes = new Plane[6];

	public Vector2 FrustumRect
	{
		get
		{
			return _frustumRect;
		}
		private set
		{
			_frustumRect = value;
		}
	}

	public Camera CameraComp
	{
		get;
		protected set;
	}

	public bool IsForceFocusing
	{
		get
		{
			// Forcing needs a position or agent, and either no duration or remaining time above
			// zero.
			if (_forceFocusPos.HasValue || (bool)_forceFocusAgent)
			{
				if (_forceFocusDuration.HasValue)
				{
					float? forceFocusDuration = _forceFocusDuration;
					return forceFocusDuration.HasValue && forceFocusDuration.GetValueOrDefault() > 0f;
				}
				return true;
			}
			return false;
		}
	}

	public virtual bool IsForceFocusingAcheived
	{
		get
		{
			if (_forceFocusDuration.HasValue)
			{
				float? forceFocusDuration = _forceFocusDuration;
				return forceFocusDuration.HasValue && forceFocusDuration.GetValueOrDefault() <= 0f;
			}
			// Without a duration, a focus counts as reached once the unclamped follow point is
			// within FocusTolerance of the interest plus the camera offset.
			return XMath.GapInRange((Vector2)_sollenPosWithoutShake, (Vector2)(_interestPos + _offSetFromInterest), FocusTolerance);
		}
	}

	public virtual bool IsZooming
	{
		get
		{
			return _zoomDuration > 0f || _keepZoom;
		}
	}

	public virtual bool IsZoomingFinished
	{
		get
		{
			return true;
		}
	}

	public virtual bool IsShaking
	{
		get
		{
			return !(_shakeInfo == null);
		}
	}

	protected BaseAgent _playerAgent
	{
		get
		{
			// Null when the weak reference no longer holds a controller.
			return (!_playerCtrl) ? null : _playerCtrl.Target.CurrentAgent;
		}
	}

	private PostProcessingBehaviour PPB
	{
		get
		{
			// Lazily fetches and caches the component.
			if ((bool)_ppb)
			{
				return _ppb;
			}
			_ppb = GetComponent<PostProcessingBehaviour>();
			return _ppb;
		}
	}

	private void Awake()
	{
	}

	private void LateUpdate()
	{
		// Order matters: the interest from force focus is computed first, then
		// UpdateBattleBossPosition may overwrite it before the targets are built.
		UpdateCameraShake();
		UpdateZoom();
		UpdateActuallyFocusPosition();
		UpdateBattleBossPosition();
		Vector3 targetPos = _interestPos + _offSetFromInterest;
		Vector3 validPosition = GetValidPosition(targetPos);
		if (IsForceFocusing)
		{
			if (_forceFocuslinear)
			{
				float a = _forceFocusingSpeed * Time.deltaTime;
				_sollenPosWithoutShake = XMath.LinearLerp(_sollenPosWithoutShake, targetPos, a, true);
				_acturalPosWithoutShake = XMath.LinearLerp(_acturalPosWithoutShake, validPosition, a, true);
			}
			else
			{
				// Lerp uses speed times deltaTime as a fraction, so with speed 4 at 60 fps each
				// frame covers about 6.7% of the remaining gap.
				_sollenPosWithoutShake = Vector3.Lerp(_sollenPosWithoutShake, targetPos, Time.deltaTime * _forceFocusingSpeed);
				_acturalPosWithoutShake = Vector3.Lerp(_acturalPosWithoutShake, validPosition, Time.deltaTime * _forceFocusingSpeed);
			}
		}
		else
		{
			_sollenPosWithoutShake = Vector3.Lerp(_sollenPosWithoutShake, targetPos, Time.deltaTime * XUtil.GetGGC().CameraFollowSpeed);
			_acturalPosWithoutShake = Vector3.Lerp(_acturalPosWithoutShake, validPosition, Time.deltaTime * XUtil.GetGGC().CameraFollowSpeed);
		}
		// Shake is added after smoothing and the sum is clamped again, so shaking can never show
		// past the stage edge.
		base.transform.position = GetValidPosition(_acturalPosWithoutShake + (Vector3)GetCameraShakeAddition());
	}

	public virtual void SetPostProcessProfile(PostProcessingProfile ppp)
	{
		if ((bool)PPB)
		{
			PPB.profile = ppp;
		}
	}

	public virtual void SetCameraRect(Rect rect)
	{
		CameraComp.rect = rect;
	}

	public virtual void SetCameraOffsetStance(Vector3 posOffset, float rotX)
	{
		_offSetFromInterest = posOffset;
		base.transform.eulerAngles = new Vector3(rotX, 0f, 0f);
	}

	public virtual void MoveFocusOnStageChange()
	{
		// A duration of zero goes negative on the next frame, which ends any force focus through
		// StopForceFocus.
		_forceFocusDuration = 0f;
		_shakeInfo = null;
		if ((bool)_playerAgent)
		{
			_interestPos = GetInterestByFocusingAgent(_playerAgent);
			_sollenPosWithoutShake = GetValidPosition(_interestPos + _offSetFromInterest);
			_acturalPosWithoutShake = _sollenPosWithoutShake;
			// Snaps both positions and the transform with no smoothing.
			base.transform.position = _acturalPosWithoutShake;
		}
	}

	public virtual void UpdateCameraShake()
	{
		if ((bool)_shakeInfo)
		{
			_shakeInfo.UpdateShakeOffset(Time.deltaTime);
			if (_shakeInfo.IsOutOfShakeTime)
			{
				_shakeInfo = null;
			}
		}
	}

	public virtual void UpdateZoom()
	{
	}

	public virtual void CameraShake(ECameraShake intensity)
	{
		if (EnableCameraShake)
		{
			// Each call replaces any shake in progress, and does nothing while EnableCameraShake
			// is false.
			_shakeInfo = new CameraShakeInfo(intensity);
		}
	}

	public virtual void CameraShake(float amount = 2f, float frequence = 5f, float duration = 0.3f, bool falloff = true)
	{
		if (EnableCameraShake)
		{
			_shakeInfo = new CameraShakeInfo(amount, frequence, duration, falloff);
		}
	}

	public virtual void ForceFocusAt(Vector2? pos, BaseAgent focusAtAgent, float? duration = default(float?), float focusSpeed = 4f, bool linear = false)
	{
		// A position, when set, takes precedence over the agent; _forceFocusOffset is left as it
		// was.
		_forceFocusPos = pos;
		_forceFocusAgent = focusAtAgent;
		_forceFocusDuration = duration;
		_forceFocusingSpeed = focusSpeed;
		_forceFocuslinear = linear;
	}

	public virtual void ForceFocusAt(BaseAgent focusAtAgent, Vector2 offset, float? duration = default(float?), float focusSpeed = 4f, bool linear = false)
	{
		// _forceFocusPos is left as it was, and if still set it takes precedence over the agent.
		_forceFocusAgent = focusAtAgent;
		_forceFocusDuration = duration;
		_forceFocusingSpeed = focusSpeed;
		_forceFocuslinear = linear;
		_forceFocusOffset = offset;
	}

	public virtual void StopForceFocus()
	{
		_forceFocusPos = default(Vector2?);
		_forceFocusAgent = null;
		_forceFocusDuration = default(float?);
		_forceFocusOffset = default(Vector2?);
	}

	public virtual void ZoomFov(float fov, float duration, bool keepZoom = false, float zoomSpeed = 12f)
	{
		_zoomDuration = duration;
		_zoomSpeed = zoomSpeed;
		_keepZoom = keepZoom;
	}

	public virtual void StopZoom()
	{
		_zoomDuration = 0f;
		_keepZoom = false;
	}

	public virtual void ResetFov()
	{
	}

	public virtual void UpdateFrustumRect()
	{
		// Example: a stage spanning 0 to 20 with a frustum 8 wide gives a valid x of 4 to 16.
		_validBottomLeft = new Vector2(_stageRect.xMin + _frustumRect.x * 0.5f, _stageRect.yMin + _frustumRect.y * 0.5f);
		_validTopRight = new Vector2(_stageRect.xMax - _frustumRect.x * 0.5f, _stageRect.yMax - _frustumRect.y * 0.5f);
		// When the stage is narrower than the view, e.g. width 6 with frustum 8 gives 4 and 2,
		// both bounds collapse to the midpoint 3 and that axis is locked.
		if (_validBottomLeft.x > _validTopRight.x)
		{
			float num = (_validBottomLeft.x + _validTopRight.x) / 2f;
			_validBottomLeft.x = num;
			_validTopRight.x = num;
		}
		if (_validBottomLeft.y > _validTopRight.y)
		{
			float num2 = (_validBottomLeft.y + _validTopRight.y) / 2f;
			_validBottomLeft.y = num2;
			_validTopRight.y = num2;
		}
	}

	protected void OnStageBoundaryUpdated(Rect stageRect)
	{
		_stageRect = stageRect;
		UpdateFrustumRect();
	}

	protected virtual BaseAgent GetCurrentFocusingAgent()
	{
		return (!_forceFocusAgent) ? _playerAgent : _forceFocusAgent;
	}

	protected virtual Vector2 GetInterestByFocusingAgent(BaseAgent focusingAgent)
	{
		if ((bool)focusingAgent)
		{
			// Looks ahead by about 0.118 of the frustum width in the facing direction; a width of
			// 16 puts the interest about 1.89 units ahead.
			float x = (_frustumRect.x / 2f - _frustumRect.x * 0.38200003f) * ((!focusingAgent.IsFacingRight) ? (-1) : 1);
			// The forced offset's x is mirrored with facing; its y is not.
			float num = _forceFocusOffset.HasValue ? (_forceFocusOffset.Value.x * (float)((!focusingAgent.IsFacingRight) ? (-1) : 1)) : 0f;
			float y = _forceFocusOffset.HasValue ? _forceFocusOffset.Value.y : 0f;
			return focusingAgent.FocusPos + new Vector2(x, 0f) + new Vector2(num, y);
		}
		return Vector2.zero;
	}

	protected virtual void UpdateActuallyFocusPosition()
	{
		BaseCameraController baseCameraController = this;
		float? forceFocusDuration = baseCameraController._forceFocusDuration;
		// A null duration stays null; a set one is decremented, so it can go below zero.
		baseCameraController._forceFocusDuration = ((!forceFocusDuration.HasValue) ? default(float?) : new float?(forceFocusDuration.GetValueOrDefault() - Time.deltaTime));
		if (!IsForceFocusing)
		{
			StopForceFocus();
		}
		BaseAgent currentFocusingAgent = GetCurrentFocusingAgent();
		_interestPos = ((!_forceFocusPos.HasValue) ? GetInterestByFocusingAgent(currentFocusingAgent) : _forceFocusPos.Value);
	}

	private void UpdateBattleBossPosition()
	{
		// Skipped while a forced offset is set; otherwise this runs after the force-focus step and
		// overwrites _interestPos.
		if (!Singleton<BattleManager2D>.Instance.IsBossAlive || _forceFocusOffset.HasValue || _playerAgent == null)
		{
			return;
		}
		BossHUDCtrl ui = Singleton<UIManager>.Instance.GetUI<BossHUDCtrl>(EMenuType.BossHUD);
		if (!ui.IsShowing || !ui.BossAgent || !_playerAgent)
		{
			return;
		}
		BaseAgent bossAgent = ui.BossAgent;
		Vector2 vector = bossAgent.FocusPos - _playerAgent.FocusPos;
		// With the boss hidden, the first showing BossSummon is used. If none is showing, the loop
		// ends holding the last tagged object's agent, which is still used if present.
		if (!bossAgent.IsShowing)
		{
			GameObject[] array = GameObject.FindGameObjectsWithTag("BossSummon");
			if (array.Length > 0)
			{
				BaseAgent baseAgent = null;
				foreach (GameObject gameObject in array)
				{
					baseAgent = gameObject.GetComponent<BaseAgent>();
					if ((bool)baseAgent && baseAgent.IsShowing)
					{
						break;
					}
				}
				if ((bool)baseAgent)
				{
					vector = baseAgent.FocusPos - _playerAgent.FocusPos;
				}
			}
		}
		// Each axis of the gap is capped at the max and reduced by the min. With a gap of (10, 1),
		// a max of (6, 4) and a min of (2, 2), this gives (4, -1), so the interest sits 4 units
		// toward the boss in x and level with the player.
		Vector2 a = Vector2.Min(new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y)), XUtil.GetRealseCfg().BattleCameraExtendMax) - XUtil.GetRealseCfg().BattleCameraExtendMin;
		// A non-positive axis contributes nothing, so the interest only moves toward the boss.
		if (a.x > 0f || a.y > 0f)
		{
			_interestPos = _playerAgent.FocusPos + Mathf.Max(a.x, 0f) * ((!(vector.x > 0f)) ? Vector2.left : Vector2.right) + Mathf.Max(a.y, 0f) * ((!(vector.y > 0f)) ? Vector2.down : Vector2.up);
		}
	}

	protected Vector2 GetCameraShakeAddition()
	{
		return (!_shakeInfo) ? Vector2.zero : _shakeInfo.GetShakeOffset();
	}

	protected Vector3 GetValidPosition(Vector3 targetPos)
	{
		// z passes through unchanged; only x and y are held inside the valid rect.
		return new Vector3(Mathf.Clamp(targetPos.x, _validBottomLeft.x, _validTopRight.x), Mathf.Clamp(targetPos.y, _validBottomLeft.y, _validTopRight.y), targetPos.z);
	}

	private void Update()
	{
		// Frustum planes are refreshed every frame before the post effect updates.
		UpdateCameraInfo();
		PostEffectCamera.Update();
		OnUpdate();
	}

	protected virtual void OnUpdate()
	{
	}

	private void UpdateCameraInfo()
	{
		GeometryUtility.CalculateFrustumPlanes(CameraComp, CameraPlanes);
	}

	public void StartInvertColorEffect(float faceTime, float duration)
	{
		PostEffectCamera.StartInvertColorEffect(faceTime, duration);
	}

	public void StartGaBlurEffect()
	{
		PostEffectCamera.StartGaBlurEffect();
	}

	public void StopGaBlurEffect()
	{
		PostEffectCamera.StopGaBlurEffect();
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// Keeps the latest source frame in CameraTex before the post effect writes the
		// destination.
		CameraTex = source;
		PostEffectCamera.OnRenderImage(source, destination);
	}
}
