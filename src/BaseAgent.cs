/*
 * Runs a 2D combat character on Unity's Animator, Rigidbody2D, collider and mesh renderer, with
 * subclasses filling in the virtual hooks. On each unpaused frame, Update advances properties,
 * abilities, dizziness, the pre-attack and hit casts, attached effects and timed animator
 * parameters, but only once OnSpawn has assigned Properties and an AbilityManager; before that it
 * only moves the agent. FixedUpdate runs the ground check. Animation events call the OnAnim*
 * methods, which set motion-state counters, forced moves, attack windows and effects that those
 * per-frame updates then read. Incoming hits go through BeAttack, which checks invincibility,
 * defence and block before applying damage, knockback and combat events to both sides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The RequireComponent attributes guarantee that the GetComponent calls in Awake find an Animator,
/// Rigidbody2D, Collider2D and MeshRenderer to cache.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(MeshRenderer))]
public abstract class BaseAgent : MonoBehaviour
{
	/// <summary>
	/// Read by GroundCheck: solid-floor contacts count toward IsOnFloor only when this is set,
	/// while ordinary floor contacts always count.
	/// </summary>
	public bool CanJumpOffSolidFloor;

	/// <summary>
	/// Compared against zero in TakeDamage and AttackCast: any non-zero side gets enemy-style
	/// damage numbers and aims its attacks at the player layer mask.
	/// </summary>
	public ESideCode SideCode = ESideCode.Neutral;

	public EAIHatePriority HatePriority = EAIHatePriority.Normal;

	/// <summary>
	/// Multiplied into _currGravity on every UpdatePosition; Awake stores the inspector value in
	/// OriginGravityFactor so ResetGravityFactor can restore it after buffs or scripts change it.
	/// </summary>
	public float GravityFactor = 1f;

	public bool CanStopForceMove = true;

	/// <summary>
	/// Copied into the current AIController's DebugInfo on every Update, including paused frames.
	/// </summary>
	public bool DebugAIDecision;

	public bool DrawAttackGizmo;

	/// <summary>
	/// Gates the body-part paths: part attack and hit animation events, the part checks in
	/// IsObjectGoingToBeAttacked, and part registration on spawn.
	/// </summary>
	public bool IsMultiPartMode;

	public bool IgnoreByBattleManager;

	/// <summary>
	/// Passed to the stage clamp in UpdatePosition; DeltaMoveByTrap passes false regardless of this
	/// field.
	/// </summary>
	public bool IgnoreBattleRect;

	public float FocusFov = 56f;

	/// <summary>
	/// Added to HeadPos by FocusPos, with x mirrored when the agent faces left.
	/// </summary>
	public Vector2 FocusOffset;

	/// <summary>
	/// IsInvicible stays true while _invicibleTimerOnSpawn, reset to zero by OnSpawn and advanced
	/// only in DoUpdate, is below this; with 0.1 the agent cannot be hit for its first tenth of a
	/// second of battle updates.
	/// </summary>
	public float InvicibleDurationOnSpawn = 0.1f;

	/// <summary>
	/// Indexed by ShowHideChild; an index outside the list or a destroyed entry is ignored.
	/// </summary>
	public List<GameObject> ChildrenToControl = new List<GameObject>();

	/// <summary>
	/// Toggled active by Show and Hide together with the agent; null entries are skipped.
	/// </summary>
	public List<GameObject> ShowOrHideTogether = new List<GameObject>();

	/// <summary>
	/// Keyed by each part's own PartName, so several parts can share one name; lookups that need
	/// one position take the first part in the list.
	/// </summary>
	private Dictionary<string, List<AgentBodyPart>> _validBodyParts = new Dictionary<string, List<AgentBodyPart>>();

	public float HitFreeze;

	/// <summary>
	/// Configured in Awake from the global shake settings as horizontal-only; HitShake starts it
	/// and UpdatePosition adds its per-frame offset to the feet position.
	/// </summary>
	protected ShakeInfo2D _hitShake = new ShakeInfo2D();

	/// <summary>
	/// Remaining dizzy time, changed only through DizzyDuration so the enter-dizzy side effects
	/// run.
	/// </summary>
	private float _dizzyDuration;

	/// <summary>
	/// Reused buffer for OverlapAreaNonAlloc in GroundCheck, so at most eight colliders are seen
	/// per check.
	/// </summary>
	private Collider2D[] _currGroundChecks = new Collider2D[8];

	/// <summary>
	/// Floor and solid-floor colliders found under the feet by the last GroundCheck;
	/// JumpOffCurrentFloor disables collision with exactly these.
	/// </summary>
	protected HashSet<Collider2D> _currValidFloors = new HashSet<Collider2D>();

	/// <summary>
	/// Colliders whose collision with the body collider is currently disabled; ClearIgnoringFloors
	/// re-enables every one before emptying the set.
	/// </summary>
	protected HashSet<Collider2D> _ignoringFloors = new HashSet<Collider2D>();

	protected ContactFilter2D _contactFilter = default(ContactFilter2D);

	protected RaycastHit2D[] _raycastHits = new RaycastHit2D[16];

	/// <summary>
	/// Set by TeleportToPosition to the feet position after the jump.
	/// </summary>
	protected Vector2? _prevFeetPos;

	/// <summary>
	/// Set by FreezeAnimator and counted down in DoUpdate; while positive, the animator speed is
	/// held at zero.
	/// </summary>
	protected float _animationFreezeTimer;

	protected Rigidbody2D _rigidBody;

	protected Collider2D _BBCollider;

	protected MeshRenderer _meshRenderer;

	/// <summary>
	/// Horizontal speed in units per second; UpdatePosition applies it by moving FeetPos directly
	/// rather than through the rigidbody.
	/// </summary>
	protected float _horiSpeed;

	protected int _horiCmd;

	protected int _vertCmd;

	protected bool _animMove;

	/// <summary>
	/// Auto-resetting flag built in Awake with a 0.125 s reset time; FlyToTaget raises it and can
	/// change that time.
	/// </summary>
	protected XParamEx<bool> _flyToTarget;

	protected bool _flyInverse;

	/// <summary>
	/// _leftCmd and _rightCmd drive UpdateFaceDirection, which turns the agent only when exactly
	/// one of them is set.
	/// </summary>
	protected bool _leftCmd;

	protected bool _rightCmd;

	protected bool _upCmd;

	protected bool _downCmd;

	/// <summary>
	/// Switches _currGravity to the dive gravity; GroundCheck clears it on landing.
	/// </summary>
	protected bool _isDiving;

	protected float _fatalFactor;

	/// <summary>
	/// Counted down on each battle update; while it is still positive, a dodge attack is upgraded
	/// to NiceDodgeAtk in OnAnimHitValid.
	/// </summary>
	protected float _closeCallTimer;

	/// <summary>
	/// One CountBool per motion type, keyed by the enum's int value; SetAnimMotionState adds votes,
	/// GetAnimMotionState reads it as a bool, and a missing entry reads as false.
	/// </summary>
	private Dictionary<int, CountBool> _animMotionState = new Dictionary<int, CountBool>();

	/// <summary>
	/// Active forced movement or null; a new forced move replaces the previous one rather than
	/// adding to it.
	/// </summary>
	private ForciblyMoveInfo _currForceMove;

	/// <summary>
	/// Scanning window opened by OnAnimAttacking; while it is true, PreAttackUpdate refills its
	/// InRangeObjs each frame.
	/// </summary>
	private PreAttackInfo _preAtkInfo = new PreAttackInfo();

	/// <summary>
	/// Damage window opened by OnAnimHitValid; AttackHitUpdate casts with it each frame while it is
	/// true.
	/// </summary>
	private AttackHitInfo _atkHitInfo = new AttackHitInfo();

	protected float _invicibleTimerOnSpawn;

	/// <summary>
	/// Maps FXManager play ids to offset, flip and body-part binding; AttachedFxUpdate repositions
	/// each entry every frame and drops ids that are no longer playing.
	/// </summary>
	protected Dictionary<int, AttachedFxInfo> _attachedFxInfo = new Dictionary<int, AttachedFxInfo>();

	/// <summary>
	/// Scratch set: ids are collected during enumeration and removed afterwards, because a
	/// Dictionary cannot be changed while it is being enumerated.
	/// </summary>
	private HashSet<int> _obsFx = new HashSet<int>();

	private Dictionary<int, AttachedFxInfo> _attachedSpriteFxInfo = new Dictionary<int, AttachedFxInfo>();

	private HashSet<int> _obsSpFx = new HashSet<int>();

	/// <summary>
	/// Ids registered by AddAnimStopableFx and stopped together by OnAnimStopAnimStopableFx;
	/// UpdateAnimStopableFxId prunes finished ones every frame.
	/// </summary>
	private HashSet<int> _animStopableFx = new HashSet<int>();

	private HashSet<int> _animStopableSpriteFx = new HashSet<int>();

	/// <summary>
	/// Shared scratch set for that pruning, used first for particle ids and then for sprite ids.
	/// </summary>
	private HashSet<int> _obsAnimStopableFxIds = new HashSet<int>();

	/// <summary>
	/// Buffer for the step-media overlap; only the first collider found decides the current media.
	/// </summary>
	private Collider2D[] _steppingOnColliders = new Collider2D[8];

	private StepSoundMedia _currSteppingMedia;

	/// <summary>
	/// One handler per animator parameter name, driving the parameter over time until it expires
	/// and is reset to its default.
	/// </summary>
	private Dictionary<string, AgentAnimParamHandler> _animatorParamHandlers = new Dictionary<string, AgentAnimParamHandler>();

	private List<string> _obsAnimParamHandlers = new List<string>();

	/// <summary>
	/// Running scripted-move coroutine, or null; GE_Drive stops it before starting another.
	/// </summary>
	protected Coroutine _GE_Driving;

	/// <summary>
	/// False makes IsInvicible true and makes PlayAttachedFx and PlayAttachedSpriteFx return -1;
	/// Hide clears it, Show and AfterSpawn set it.
	/// </summary>
	public bool IsShowing = true;

	public int FlashNumber = 2;

	public float FlashInterval = 0.5f;

	public float FlashDuration = 1f;

	public Color FlashColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	[Header("描边")]
	public float FadeOutlineSpeed = 1.5f;

	[Header("受击闪烁")]
	public bool OverriderGlobalFlashSetting;

	[Header("生成颜色")]
	public Color SpawnColor = Color.white;

	[Header("shader效果")]
	public bool MaskNois;

	private Action<ECombatEventType, BaseAgent> _onCombatEvent;

	/// <summary>
	/// Set by OnRecycle and cleared by OnSpawn, so OnDestroy runs the recycle teardown only if the
	/// pool has not already done it for this spawn.
	/// </summary>
	private bool _hasBeenRecyle;

	public float OriginGravityFactor { get; private set; }

	public Dictionary<string, List<AgentBodyPart>> ValidBodyParts
	{
		get
		{
			return _validBodyParts;
		}
	}

	public XWeakRef<BaseController> CurrentController { get; private set; }

	public abstract CharProperties Properties { get; set; }

	public abstract void HandleInputCommand(InputCommandState inCmdState);

	public virtual int CharacterId
	{
		get
		{
			return -1;
		}
	}

	public AbilityManager AbilityMgr { get; protected set; }

	public bool IsReadyForBattle
	{
		get
		{
			// Gates the battle branch of Update; until OnSpawn assigns Properties and creates
			// AbilityMgr, Update only moves the agent.
			return Properties != null && AbilityMgr != null;
		}
	}

	public virtual bool IsFlyable
	{
		get
		{
			return false;
		}
	}

	public virtual bool IsFacingRight
	{
		get
		{
			// Facing is stored as the sign of localScale.x, which SetFaceToRight flips while
			// keeping its magnitude; an x scale of exactly zero reads as facing left.
			return base.transform.localScale.x > 0f;
		}
		set
		{
			SetFaceToRight(value);
		}
	}

	public virtual Vector3 ValidScale
	{
		get
		{
			// Rebuilds the scale with the x sign taken from IsFacingRight, so a subclass that
			// overrides IsFacingRight still gets a matching mirrored scale for fx offsets and step
			// effects.
			float absScaleX = Mathf.Abs(base.transform.localScale.x);
			float scaleX = ((!IsFacingRight) ? (0f - absScaleX) : absScaleX);
			return new Vector3(scaleX, base.transform.localScale.y, base.transform.localScale.z);
		}
	}

	public virtual bool CanBeForceblyMoved
	{
		get
		{
			return true;
		}
	}

	public virtual bool IsBladeSoulReleasing
	{
		get
		{
			return false;
		}
	}

	public virtual bool IsWeak
	{
		get
		{
			// Before Properties is assigned, the agent reports not weak, not dead and no valid
			// shield.
			return (Properties != null) ? Properties.IsWeak : false;
		}
	}

	public virtual bool IsDead
	{
		get
		{
			return (Properties != null) ? Properties.IsDead : false;
		}
	}

	public virtual bool IsShieldValid
	{
		get
		{
			return (Properties != null) ? Properties.IsShieldValid : false;
		}
	}

	public virtual bool CanChangeFaceDir
	{
		get
		{
			return !GetAnimMotionState(EMotionType.LockDirection);
		}
	}

	public virtual bool IsKeepingHeight
	{
		get
		{
			return GetAnimMotionState(EMotionType.KeepHeight);
		}
	}

	public virtual bool IsInvicible
	{
		get
		{
			// Any one of four conditions is enough: the spawn grace period, a true Invicible
			// motion state (from animation intervals or the block window), any buff marked
			// invincible, or being hidden.
			return _invicibleTimerOnSpawn < InvicibleDurationOnSpawn || GetAnimMotionState(EMotionType.Invicible) || IsAnyBuffInvicible() || !IsShowing;
		}
	}

	public virtual bool IsDefencing
	{
		get
		{
			return GetAnimMotionState(EMotionType.Defencing);
		}
	}

	public virtual bool IsForbidenDecision
	{
		get
		{
			return GetAnimMotionState(EMotionType.ForbidenDecision);
		}
	}

	public virtual bool IsBlocking
	{
		get
		{
			return GetAnimMotionState(EMotionType.Blocking);
		}
	}

	public virtual bool IsInDizzyAnim
	{
		get
		{
			return GetAnimMotionState(EMotionType.Dizzy);
		}
	}

	public virtual bool IsInBattleStance
	{
		get
		{
			return true;
		}
	}

	public virtual bool IsSwitchingStance
	{
		get
		{
			return false;
		}
	}

	public bool IsUnderGameEventControl { get; protected set; }

	public bool ForceFinishGameEventControl { get; protected set; }

	public float DizzyDuration
	{
		get
		{
			return _dizzyDuration;
		}
		set
		{
			// The reset runs only on the transition from not dizzy to dizzy; lengthening or
			// shortening a dizziness already in progress clears no commands and releases no input.
			float dizzyDuration = value;
			bool wasDizzy = IsDizzy;
			_dizzyDuration = dizzyDuration;
			bool isDizzyNow = IsDizzy;
			if (!wasDizzy && isDizzyNow)
			{
				ResetAllCommands();
				CurrentController.Target.ReleaseAllInput();
			}
		}
	}

	public bool IsDizzy
	{
		get
		{
			return DizzyDuration > 0f;
		}
	}

	public bool IsAttacking
	{
		get
		{
			return (bool)_preAtkInfo || (bool)_atkHitInfo;
		}
	}

	public Vector2 ValidBoxSize { get; protected set; }

	public Vector2 ValidBoxOffset { get; protected set; }

	public Vector2 TopLeftPosOfGroundCheckBox
	{
		get
		{
			// The ground-check box is the body width centered on the feet, reaching
			// GroundCheckRadius above and below them; with feet at (2, 0), width 1 and radius 0.1
			// it spans (1.5, 0.1) to (2.5, -0.1).
			return new Vector2(FeetPos.x - ValidBoxSize.x / 2f, FeetPos.y + XUtil.GetGGC().GroundCheckRadius);
		}
	}

	public Vector2 BottomRightPosOfGroundCheckBox
	{
		get
		{
			return new Vector2(FeetPos.x + ValidBoxSize.x / 2f, FeetPos.y - XUtil.GetGGC().GroundCheckRadius);
		}
	}

	public int HudId
	{
		get
		{
			// The GameObject's instance id doubles as the HUD key that OnRecycle uses to recycle
			// the mob and arrow HUDs.
			return base.gameObject.GetInstanceID();
		}
	}

	public bool IsMovingRight
	{
		get
		{
			return _horiSpeed > 0f;
		}
	}

	public bool IsGrounded { get; protected set; }

	public bool IsOnFloor { get; protected set; }

	public bool IsVisibleInScreen
	{
		get
		{
			if (_BBCollider == null)
			{
				Debug.Log("_BBCollider is Null!~  Agent Name=>" + base.gameObject.name);
			}
			// A missing collider is logged and reported as off screen instead of throwing.
			return (!(_BBCollider == null)) ? XUtil.VisibleInScreen(_BBCollider.bounds) : false;
		}
	}

	public bool HidingHeadHUD { get; set; }

	public virtual float PosZ { get; set; }

	protected float _feetOffsetY
	{
		get
		{
			// Bottom of the body box relative to the transform: with an offset y of 0.5 and a
			// height of 1 the feet sit exactly at the transform.
			return ValidBoxOffset.y - ValidBoxSize.y * 0.5f;
		}
	}

	public virtual Vector2 FeetPos
	{
		get
		{
			// The getter and setter are inverses: setting moves the transform so that the box
			// bottom, shifted by the x offset, lands on the given point.
			return new Vector2(base.transform.position.x + ValidBoxOffset.x, base.transform.position.y + _feetOffsetY);
		}
		set
		{
			base.transform.position = new Vector2(value.x - ValidBoxOffset.x, value.y - _feetOffsetY);
		}
	}

	public virtual Vector2 CenterPos
	{
		get
		{
			// The box center is the transform position plus ValidBoxOffset, the same offset the
			// ground check refreshes every fixed step.
			return (Vector2)base.transform.position + ValidBoxOffset;
		}
		set
		{
			base.transform.position = value - ValidBoxOffset;
		}
	}

	public virtual Vector2 HeadPos
	{
		get
		{
			return FeetPos + new Vector2(0f, ValidBoxSize.y);
		}
	}

	public virtual Vector2 FocusPos
	{
		get
		{
			return HeadPos + new Vector2(IsFacingRight ? FocusOffset.x : (0f - FocusOffset.x), FocusOffset.y);
		}
	}

	public event Action<string> OnAnimFrameEvent;

	public Animator AgentAnimator { get; protected set; }

	protected virtual float _currGravity
	{
		get
		{
			// Global gravity, or dive gravity while diving, times GravityFactor and the product of
			// buff gravity factors; a shielded agent whose shield is broken gets at least 1, so a
			// GravityFactor of 0 still yields 1 there.
			float baseGravity = ((!_isDiving) ? XUtil.GetGGC().Gravity : XUtil.GetGGC().DiveGravity);
			float gravity = GravityFactor * baseGravity * GetBuffGravityFactor();
			if (Properties != null && Properties.HasShield && !Properties.IsShieldValid)
			{
				gravity = Mathf.Max(1f, gravity);
			}
			return gravity;
		}
	}

	protected float _vertSpeed
	{
		get
		{
			// Reads are clamped to the global vertical speed limit in both directions.
			return Mathf.Clamp(_rigidBody.velocity.y, 0f - XUtil.GetGGC().VertSpeedLimit, XUtil.GetGGC().VertSpeedLimit);
		}
		set
		{
			// Writing replaces the whole rigidbody velocity with x set to zero, so horizontal
			// motion has to come from _horiSpeed through FeetPos.
			_rigidBody.velocity = new Vector2(0f, Mathf.Clamp(value, 0f - XUtil.GetGGC().VertSpeedLimit, XUtil.GetGGC().VertSpeedLimit));
		}
	}

	public int HorizonCmd
	{
		get
		{
			return _horiCmd;
		}
	}

	private void Awake()
	{
		// Rotation is frozen and gravityScale starts at zero; UpdatePosition sets the real gravity
		// from _currGravity each time it runs.
		IsShowing = true;
		OriginGravityFactor = GravityFactor;
		AgentAnimator = GetComponent<Animator>();
		AgentAnimator.SetFloat("moveSpeedFactor", 1f);
		AgentAnimator.logWarnings = false;
		_rigidBody = GetComponent<Rigidbody2D>();
		_rigidBody.freezeRotation = true;
		_rigidBody.gravityScale = 0f;
		_rigidBody.velocity = Vector2.zero;
		_BBCollider = GetComponent<Collider2D>();
		_BBCollider.isTrigger = false;
		// ValidBoxSize is computed once here from the collider bounds times localScale; later
		// scale changes do not refresh it, while ValidBoxOffset is refreshed in GroundCheck.
		ValidBoxSize = XMath.MultiplyVec2(_BBCollider.bounds.size, base.transform.localScale);
		_meshRenderer = GetComponent<MeshRenderer>();
		_flyToTarget = new XParamEx<bool>(false, 0.125f);
		CurrentController = new XWeakRef<BaseController>(null);
		_hitShake.HoriMoveOnly = true;
		_hitShake.SetupShake(XUtil.GetGGC().HitShakeAmount, XUtil.GetGGC().HitShakeFrequence, XUtil.GetGGC().HitShakeDuration, XUtil.GetGGC().FallOff);
		// Subclass setup runs last, after every cached component and the hit shake are ready.
		DoAwake();
	}

	protected virtual void DoAwake()
	{
	}

	private void OnEnable()
	{
		// Zeroing both speeds stops a pooled agent from carrying motion from its previous life
		// into the next.
		_horiSpeed = 0f;
		_vertSpeed = 0f;
		DoOnEnable();
	}

	protected virtual void DoOnEnable()
	{
	}

	private void OnDisable()
	{
		// Motion-state counters are dropped on disable so votes from an interrupted animation
		// cannot survive into the next activation.
		ClearMotionState();
	}

	private void OnDestroy()
	{
		// OnRecycle already sets _hasBeenRecyle, so a pooled agent that was recycled is not torn
		// down a second time here.
		if (!_hasBeenRecyle)
		{
			OnRecycle();
		}
	}

	private void Start()
	{
		DoStart();
	}

	protected virtual void DoStart()
	{
	}

	private void FixedUpdate()
	{
		if (!Singleton<ManagerRoot>.Instance.GM.IsGamePaused)
		{
			DoFixedUpdate();
		}
	}

	protected virtual void DoFixedUpdate()
	{
		// The isGrounded animator parameter is refreshed right after each ground check so
		// transitions see the new result in the same step.
		GroundCheck();
		AgentAnimator.SetBool("isGrounded", IsGrounded);
	}

	private void Update()
	{
		// The AI debug flag, step media and anim-stoppable fx pruning run even while the game is
		// paused; everything else waits.
		AIController aiController = CurrentController.Target as AIController;
		if (aiController != null)
		{
			aiController.DebugInfo = DebugAIDecision;
		}
		if (!Singleton<ManagerRoot>.Instance.GM.IsGamePaused)
		{
			if (IsReadyForBattle)
			{
				// Properties and abilities advance first, then the frozen flag and timers, then
				// the attack casts, fx following and animator handlers, and finally the subclass
				// DoUpdate.
				Properties.Update();
				AbilityMgr.Update(Time.deltaTime);
				AgentAnimator.SetBool("fix", AbilityMgr.IsInState(EBuffState.Frozen));
				_closeCallTimer -= Time.deltaTime;
				UpdateDizzyState();
				PreAttackUpdate();
				AttackHitUpdate();
				AttachedFxUpdate();
				AttachedSpriteFxUpdate();
				UpdateAnimParamHandlers();
				DoUpdate();
			}
			else
			{
				// Without properties and abilities the agent still falls and moves, so an
				// unspawned agent keeps settling.
				UpdatePosition(Time.deltaTime);
			}
		}
		UpdateSteppingMedias();
		UpdateAnimStopableFxId();
	}

	protected virtual void DoUpdate()
	{
		_animationFreezeTimer -= Time.deltaTime;
		// The animator is fully stopped while the freeze timer is positive and resumes at speed 1
		// afterwards, which discards any other speed set in between.
		AgentAnimator.speed = ((_animationFreezeTimer > 0f) ? 0 : 1);
		_invicibleTimerOnSpawn += Time.deltaTime;
	}

	public virtual void RegistBodyPart(string partName, AgentBodyPart bodyPart)
	{
		// The key comes from bodyPart.PartName; a second part with the same name is appended to
		// the existing list.
		string bodyPartName = bodyPart.PartName;
		List<AgentBodyPart> parts = null;
		if (ValidBodyParts.TryGetValue(bodyPartName, out parts))
		{
			parts.Add(bodyPart);
			return;
		}
		parts = new List<AgentBodyPart>();
		parts.Add(bodyPart);
		ValidBodyParts.Add(bodyPartName, parts);
	}

	public bool HasBodyPart(string partName)
	{
		List<AgentBodyPart> parts = null;
		// A name registered with an empty list counts as absent.
		if (ValidBodyParts.TryGetValue(partName, out parts) && parts.Count > 0)
		{
			return true;
		}
		return false;
	}

	public List<AgentBodyPart> GetBodyPart(string partName)
	{
		List<AgentBodyPart> parts = null;
		ValidBodyParts.TryGetValue(partName, out parts);
		// Returns null when the name was never registered.
		return parts;
	}

	protected virtual void UpdateCtrlState(bool forceUpdate = false)
	{
	}

	protected virtual void UpdateFaceDirection()
	{
		// Holding both directions or neither keeps the current facing, and a LockDirection motion
		// state blocks turning altogether.
		if (CanChangeFaceDir && (_leftCmd ^ _rightCmd))
		{
			SetFaceToRight(_rightCmd);
		}
	}

	protected virtual void UpdatePosition(float deltaTime)
	{
		// Gravity is reapplied every frame so buff and dive changes take effect immediately; while
		// KeepHeight is active the vertical speed is forced to zero.
		_rigidBody.gravityScale = _currGravity;
		_vertSpeed = ((!IsKeepingHeight) ? _rigidBody.velocity.y : 0f);
		// A forced move takes priority over animation-driven movement, and neither runs under
		// game-event control, where the drive coroutine writes the speeds itself.
		if (!IsUnderGameEventControl)
		{
			if (IsForciblyMoving())
			{
				UpdateForciblyMove();
			}
			else
			{
				UpdateAnimMove();
			}
		}
		AgentAnimator.SetFloat("vertSpeed", _vertSpeed);
		// Movement is integrated by hand from the two speeds plus the shake offset, then clamped
		// to the stage with half the body width as margin; at _horiSpeed 4 and a delta of 0.02 the
		// feet move 0.08 right before the clamp.
		Vector2 movement = new Vector2(_horiSpeed * deltaTime, _vertSpeed * deltaTime);
		Vector2 shakeMovement = _hitShake.UpdateMovement(deltaTime);
		Vector2 newFeetPos = FeetPos + movement + shakeMovement;
		newFeetPos = Singleton<StageManager>.Instance.GetValidPositionInCurrentStage(newFeetPos, ValidBoxSize.x * 0.5f, IgnoreBattleRect);
		FeetPos = newFeetPos;
	}

	protected virtual void UpdateAnimMove()
	{
	}

	public void SetController(BaseController ctrl)
	{
		CurrentController.SetNewTarget(ctrl);
	}

	public void AddCombatEventListoner(Action<ECombatEventType, BaseAgent> listoner)
	{
		// Removing first makes adding idempotent, so the same listener registered twice is still
		// invoked once per event.
		_onCombatEvent -= listoner;
		_onCombatEvent += listoner;
	}

	public void RemoveCombatEventListoner(Action<ECombatEventType, BaseAgent> listoner)
	{
		_onCombatEvent -= listoner;
	}

	/// <summary>
	/// Tells the combat-event listeners of an event this agent's abilities respond to.
	/// </summary>
	public void RaiseCombatEvent(ECombatEventType eventType, BaseAgent target)
	{
		if (_onCombatEvent != null)
		{
			_onCombatEvent(eventType, target);
		}
	}

	public void TeleportToPosition(Vector2 newPos, bool asFeetPos = true)
	{
		// Both branches record the resulting feet position in _prevFeetPos, including when the
		// target was given as a center.
		if (asFeetPos)
		{
			FeetPos = newPos;
			_prevFeetPos = FeetPos;
		}
		else
		{
			CenterPos = newPos;
			_prevFeetPos = FeetPos;
		}
	}

	public Vector3 CalculateCenterPos(Vector3 pos)
	{
		// Computes where the center would be for an arbitrary transform position without moving
		// the agent, using the cached box height.
		return CalculateFeetPos(pos) + new Vector3(0f, ValidBoxSize.y * 0.5f);
	}

	public Vector3 CalculateFeetPos(Vector3 pos)
	{
		// Feet offset for an arbitrary position, from the collider's local offset and bounds
		// height scaled by the transform's y scale.
		return pos + new Vector3(0f, (_BBCollider.offset.y - _BBCollider.bounds.size.y / 2f) * base.transform.localScale.y);
	}

	public virtual void Show()
	{
		IsShowing = true;
		// Effects resume before the linked objects are reactivated; Hide does the reverse.
		ResumeAllFx();
		if (ShowOrHideTogether.Count > 0)
		{
			foreach (GameObject item in ShowOrHideTogether)
			{
				if (item != null)
				{
					item.SetActive(true);
				}
			}
		}
	}

	public virtual void Hide()
	{
		IsShowing = false;
		PauseAllFx();
		if (ShowOrHideTogether.Count > 0)
		{
			foreach (GameObject item in ShowOrHideTogether)
			{
				if (item != null)
				{
					item.SetActive(false);
				}
			}
		}
	}

	public virtual void ResetAllCommands()
	{
		// Clears animation-driven movement and asks the subclass to refresh its control state
		// immediately; the base UpdateCtrlState does nothing.
		_animMove = false;
		UpdateCtrlState(true);
	}

	public void FlyToTaget(float? commandDuration, bool inverse = false)
	{
		// A null duration keeps the previous auto-reset time.
		if (commandDuration.HasValue)
		{
			_flyToTarget.AutoResetTime = commandDuration.Value;
		}
		_flyToTarget.ParamValue = true;
		_flyInverse = inverse;
	}

	public virtual void OnAnimState(string eventName, EAnimState animState)
	{
		// The base class handles no state events and only warns.
		Debug.LogWarningFormat("{0}: there is no process for state event: {1}", base.gameObject.name, eventName);
	}

	public virtual void OnAnimFrame(string eventName)
	{
		// Handles a fixed set of frame events; unknown names log a warning, and every name,
		// handled or not, is then passed on to OnAnimFrameEvent subscribers.
		switch (eventName)
		{
		case "SpawnEnemies":
			Singleton<StageManager>.Instance.SpawnEnemiesFromAllSpawnInfos();
			break;
		case "Suicide":
			FinishDying();
			break;
		case "StepSound":
			// Without a current step media (nothing under the feet on the step-media layers), step
			// sounds and step effects are skipped.
			if ((bool)_currSteppingMedia)
			{
				_currSteppingMedia.PlayStepSound();
			}
			break;
		case "StepFx":
			if ((bool)_currSteppingMedia)
			{
				if (_currSteppingMedia.IsMediaFxAtFeetPos)
				{
					_currSteppingMedia.PlayStepFx(FeetPos + new Vector2(0f, 0.01f), ValidScale);
				}
				else
				{
					// The effect goes on the first step-media surface found by a downward ray from
					// the center reaching twice the body height, raised 0.01 like the
					// feet-position case.
					RaycastHit2D hit = Physics2D.Raycast(CenterPos, Vector2.down, ValidBoxSize.y * 2f, XUtil.GetGGC().StepMediaLayerMask);
					_currSteppingMedia.PlayStepFx(hit.point + new Vector2(0f, 0.01f), ValidScale);
				}
			}
			break;
		default:
			Debug.LogWarning("there is no process for frame event: " + eventName);
			break;
		}
		if (this.OnAnimFrameEvent != null)
		{
			this.OnAnimFrameEvent(eventName);
		}
	}

	public virtual void OnAnimInterval(string eventName, bool valid)
	{
	}

	public virtual void OnAnimInterval(EMotionType motion, bool valid)
	{
		// Each interval start or end adds one vote to that motion type's counter, so overlapping
		// intervals from different clips combine.
		SetAnimMotionState(motion, valid);
	}

	public virtual void OnAnimMove(bool valid)
	{
		// Read by subclasses in UpdateAnimMove; ResetAllCommands also clears it.
		_animMove = valid;
	}

	public virtual void OnAnimForceMove(float startSpeed, bool falloff, float duration, bool moveToRight)
	{
		NewForciblyMove(startSpeed, falloff, duration, moveToRight);
	}

	public virtual void OnAnimForceMove(float startSpeed, bool falloff, float duration, Vector2 moveDirection)
	{
		NewForciblyMove(startSpeed, falloff, duration, moveDirection);
	}

	public virtual void OnAnimForceMoveFinish()
	{
		RemoveForcilbyMove();
	}

	public virtual void OnAnimJump(float groundBurst, float airBurst, float horiBurst = 0f)
	{
		// The vertical speed is replaced, not added to, using the ground burst when grounded and
		// the air burst otherwise; horiBurst is added in the facing direction.
		_vertSpeed = ((!IsGrounded) ? airBurst : groundBurst);
		_horiSpeed += (IsFacingRight ? horiBurst : (0f - horiBurst));
	}

	public virtual void OnAnimJumpOff()
	{
		JumpOffCurrentFloor();
	}

	public virtual void OnAnimAttacking(bool valid, Vector2 offset, EAttackShape attackShape = EAttackShape.FaceSide, float atkRange = 0f, bool chaosAttack = false)
	{
		// Opening stores the cast shape and starts per-frame target scanning; closing only stops
		// the scan, and the in-range list is emptied by the next PreAttackUpdate.
		if (valid)
		{
			_preAtkInfo.AttackRange = atkRange;
			_preAtkInfo.Offset = offset;
			_preAtkInfo.AttackShape = attackShape;
			_preAtkInfo.ChaosAttack = chaosAttack;
			_preAtkInfo.IsUpdatingTargets = true;
		}
		else
		{
			_preAtkInfo.IsUpdatingTargets = false;
		}
	}

	public virtual void OnAnimHitValid(bool valid, Vector2 offset, EAttackShape attackShape = EAttackShape.FaceSide, float damageFactor = 0f, float strength = 0f, bool reverseHitDirection = false, bool specifyDistance = false, float hitMoveDistance = 0f, float atkRange = 0f, EAttackType atkType = EAttackType.NormalAtk, float bladeSoulPoint = 1f, int hitFxId = -1, string hitSpriteFxName = "", bool canBeBlock = true, int shieldDamage = 0, bool chaosAttack = false)
	{
		if (valid)
		{
			// Opening a hit window ends the pre-attack scan; a dodge attack of either kind is
			// re-chosen here from _closeCallTimer, and abilities hear the attack event before the
			// hit starts.
			_preAtkInfo.IsUpdatingTargets = false;
			EAttackType actualAtkType = atkType;
			if (actualAtkType == EAttackType.DodgeAtk || actualAtkType == EAttackType.NiceDodgeAtk)
			{
				actualAtkType = ((_closeCallTimer <= 0f) ? EAttackType.DodgeAtk : EAttackType.NiceDodgeAtk);
			}
			if (AbilityMgr != null)
			{
				AbilityMgr.ResponseCombatEvent(XUtil.GetAttackCombatEvent(actualAtkType), null);
			}
			_atkHitInfo.StartNewHit(attackShape, damageFactor, strength, reverseHitDirection, specifyDistance, hitMoveDistance, atkRange, offset, actualAtkType, bladeSoulPoint, hitFxId, hitSpriteFxName, canBeBlock, shieldDamage, chaosAttack);
		}
		else
		{
			_atkHitInfo.StopHit();
		}
	}

	public virtual void OnAnimBodyPartAttacking(string partName, bool valid)
	{
		List<AgentBodyPart> parts;
		// Only the opening event starts the parts' pre-attack; a closing event does nothing here.
		if (valid && IsMultiPartMode && ValidBodyParts.TryGetValue(partName, out parts))
		{
			foreach (AgentBodyPart item in parts)
			{
				item.StartPreAttack();
			}
		}
	}

	public virtual void OnAnimBodyPartHit(string partName, bool valid, float damageFactor = 0f, float strength = 0f, bool specifyDistance = false, float hitMoveDistance = 0f, EAttackType atkType = EAttackType.NormalAtk, int hitFxId = -1, bool chaosAttack = false, bool reverseAttackDirection = false)
	{
		List<AgentBodyPart> parts;
		// Outside multi-part mode, or for an unknown part name, the event is ignored.
		if (IsMultiPartMode && ValidBodyParts.TryGetValue(partName, out parts))
		{
			foreach (AgentBodyPart item in parts)
			{
				if (valid)
				{
					item.StartHit(damageFactor, strength, specifyDistance, hitMoveDistance, atkType, hitFxId, chaosAttack, reverseAttackDirection);
				}
				else
				{
					item.StopHit();
				}
			}
		}
	}

	public virtual void OnAnimConsumeEP(float cost)
	{
		Properties.Consume(ECharPropType.EP, cost);
	}

	public virtual int PlayAttachedFx(int fxId, Vector2 offset, bool followFlip = true, string partName = null, int? uniquePlayingId = default(int?), int? number = default(int?))
	{
		// While hidden nothing is played and -1 is returned; otherwise the effect starts at the
		// feet, or at the first part registered under partName, plus an offset mirrored by the
		// current scale.
		if (!IsShowing)
		{
			return -1;
		}
		Vector2 scaledOffset = XMath.MultiplyVec2(offset, ValidScale);
		Vector3 pos = FeetPos;
		if (!string.IsNullOrEmpty(partName))
		{
			List<AgentBodyPart> bodyPart = GetBodyPart(partName);
			if (bodyPart != null && bodyPart.Count > 0)
			{
				pos = bodyPart[0].transform.position;
			}
		}
		Vector3? fxScale = null;
		if (followFlip)
		{
			fxScale = ValidScale;
		}
		int playId;
		// A supplied number switches to the numbered-effect call; either way a valid play id is
		// recorded so AttachedFxUpdate keeps the effect following the agent.
		if (number.HasValue)
		{
			playId = Singleton<FXManager>.Instance.PlayNumberFx(fxId, pos + (Vector3)scaledOffset, fxScale, uniquePlayingId, number, base.name, "play anim loop fx", fxId.ToString());
		}
		else
		{
			playId = Singleton<FXManager>.Instance.PlayFx(fxId, pos + (Vector3)scaledOffset, fxScale, uniquePlayingId, base.name, "play anim loop fx", fxId.ToString());
		}
		if (playId != -1)
		{
			// A reused play id, for example through uniquePlayingId, replaces the earlier binding
			// instead of adding a second one.
			if (_attachedFxInfo.ContainsKey(playId))
			{
				_attachedFxInfo[playId] = new AttachedFxInfo(offset, followFlip, partName);
			}
			else
			{
				_attachedFxInfo.Add(playId, new AttachedFxInfo(offset, followFlip, partName));
			}
		}
		return playId;
	}

	public virtual void StopAttachedFx(int playId)
	{
		Singleton<FXManager>.Instance.StopFx(playId);
		// The binding is dropped at once so the follow update no longer moves this id.
		_attachedFxInfo.Remove(playId);
	}

	public virtual int PlayAttachedSpriteFx(string spriteFxName, Vector2 offset, bool followFlip = true, string partName = null)
	{
		if (!IsShowing)
		{
			return -1;
		}
		Vector2 scaledOffset = XMath.MultiplyVec2(offset, ValidScale);
		Vector3 pos = FeetPos;
		if (!string.IsNullOrEmpty(partName))
		{
			List<AgentBodyPart> bodyPart = GetBodyPart(partName);
			if (bodyPart != null && bodyPart.Count > 0)
			{
				pos = bodyPart[0].transform.position;
			}
		}
		// Sprite effects take a direction vector from the facing instead of a scale.
		int playId = Singleton<SpriteFxManager>.Instance.PlaySpriteFxWithDirection(spriteFxName, pos + (Vector3)scaledOffset, IsFacingRight ? Vector2.right : Vector2.left);
		if (playId != -1)
		{
			_attachedSpriteFxInfo.Add(playId, new AttachedFxInfo(offset, followFlip, partName));
		}
		return playId;
	}

	public virtual void StopAttachedSpriteFx(int playId)
	{
		Singleton<SpriteFxManager>.Instance.StopFx(playId);
		_attachedSpriteFxInfo.Remove(playId);
	}

	public virtual void OnAnimAddParamHandler(string paramName, float destValue, EParamType paramType, float duration, float setDelay = 0f)
	{
		// An existing handler for the name only gets a new destination value; its duration and
		// delay stay as they were. Empty names are ignored.
		if (!string.IsNullOrEmpty(paramName))
		{
			AgentAnimParamHandler handler;
			if (_animatorParamHandlers.TryGetValue(paramName, out handler))
			{
				handler.DestParam.SetCurrValue(destValue, paramType);
			}
			else
			{
				handler = new AgentAnimParamHandler(paramName, destValue, paramType, duration, setDelay);
				_animatorParamHandlers.Add(paramName, handler);
			}
		}
	}

	public virtual void OnAnimRemoveParamHandler(string paramName)
	{
		AgentAnimParamHandler handler;
		if (!string.IsNullOrEmpty(paramName) && _animatorParamHandlers.TryGetValue(paramName, out handler))
		{
			// Only asks the handler to finish; the entry is removed and the parameter reset to its
			// default in UpdateAnimParamHandlers once it reports being out of time.
			handler.ForceFinish();
		}
	}

	public void RemoveAnimParamHandler(string paramName)
	{
		OnAnimRemoveParamHandler(paramName);
	}

	public virtual void OnAnimOffsetPosZ(int hashCode, float offset)
	{
	}

	public virtual void OnAnimRemoveOffsetPosZ(int hashCode)
	{
	}

	public void AddAnimStopableFx(int id)
	{
		_animStopableFx.Add(id);
	}

	public void AddAnimStopableSpriteFx(int id)
	{
		_animStopableSpriteFx.Add(id);
	}

	public void OnAnimStopAnimStopableFx()
	{
		// Stops every registered id, then forgets them all.
		foreach (int item in _animStopableFx)
		{
			Singleton<FXManager>.Instance.StopFx(item);
		}
		_animStopableFx.Clear();
	}

	public void OnAnimStopAnimStopableSpriteFx()
	{
		foreach (int item in _animStopableSpriteFx)
		{
			Singleton<SpriteFxManager>.Instance.StopFx(item);
		}
		_animStopableSpriteFx.Clear();
	}

	private void UpdateAnimStopableFxId()
	{
		// Ids are gathered first and removed afterwards because a HashSet cannot be changed while
		// it is being enumerated; the same scratch set is cleared and reused for the sprite ids.
		_obsAnimStopableFxIds.Clear();
		foreach (int item in _animStopableFx)
		{
			if (!Singleton<FXManager>.Instance.IsFxPlayIdInOrderOrPlaying(item))
			{
				_obsAnimStopableFxIds.Add(item);
			}
		}
		foreach (int obsAnimStopableFxId in _obsAnimStopableFxIds)
		{
			_animStopableFx.Remove(obsAnimStopableFxId);
		}
		_obsAnimStopableFxIds.Clear();
		foreach (int spriteItem in _animStopableSpriteFx)
		{
			if (!Singleton<SpriteFxManager>.Instance.IsPlayIdInOrderOrPlaying(spriteItem))
			{
				_obsAnimStopableFxIds.Add(spriteItem);
			}
		}
		foreach (int obsSpriteFxId in _obsAnimStopableFxIds)
		{
			_animStopableSpriteFx.Remove(obsSpriteFxId);
		}
	}

	public void ShowHideChild(int fxIndex, bool show)
	{
		// The active state is changed only when it differs from the request; invalid indexes and
		// destroyed children are ignored.
		if (fxIndex >= 0 && fxIndex < ChildrenToControl.Count)
		{
			GameObject child = ChildrenToControl[fxIndex];
			if ((bool)child)
			{
				if (child.activeSelf && !show)
				{
					child.SetActive(false);
				}
				else if (!child.activeSelf && show)
				{
					child.SetActive(true);
				}
			}
		}
	}

	public virtual void GE_Drive(Vector2 destPos, float moveSpeed, float epsilon, Action onFinish)
	{
		// A drive already in progress is stopped without calling its onFinish, and any forced move
		// is cleared so it cannot fight the scripted motion.
		if (_GE_Driving != null)
		{
			StopCoroutine(_GE_Driving);
		}
		RemoveForcilbyMove();
		_GE_Driving = StartCoroutine(StartGEDrive(destPos, moveSpeed, epsilon, onFinish));
	}

	private IEnumerator StartGEDrive(Vector2 destPos, float moveSpeed, float epsilon, Action onFinish)
	{
		// These flags make UpdatePosition skip forced and animation movement until the drive ends;
		// a move speed of zero teleports at once.
		ForceFinishGameEventControl = false;
		IsUnderGameEventControl = true;
		AgentAnimator.SetBool("break", false);
		if (moveSpeed == 0f)
		{
			TeleportToPosition(destPos);
		}
		else if (IsFlyable)
		{
			// Flying agents head straight for the target in 2D at constant speed and snap onto it
			// when the next step would overshoot, when inside epsilon, or when forced to finish;
			// at distance 0.3, speed 10 and a delta of 0.05 the step of 0.5 overshoots, so it
			// snaps.
			float sqrEpsilon = epsilon * epsilon;
			while (true)
			{
				Vector2 destDir = destPos - CenterPos;
				Vector2 moveVelocity = destDir.normalized * moveSpeed;
				Vector2 movement = moveVelocity * Time.deltaTime;
				if (ForceFinishGameEventControl || movement.sqrMagnitude > destDir.sqrMagnitude || destDir.sqrMagnitude < sqrEpsilon)
				{
					SetFaceToRight(destDir.x > 0f);
					// The snap treats destPos as a feet position, while the distance checks
					// measure from CenterPos.
					TeleportToPosition(destPos);
					break;
				}
				_horiSpeed = moveVelocity.x;
				_vertSpeed = moveVelocity.y;
				SetFaceToRight(_horiSpeed > 0f);
				yield return null;
			}
		}
		else
		{
			// Grounded agents move only along x, and the loop ends once the center x is within
			// epsilon of the target x.
			while (!XMath.GapInRange(CenterPos.x, destPos.x, epsilon))
			{
				float horiDist = Mathf.Abs(CenterPos.x - destPos.x);
				float actualHoriSpeed = ((!(destPos.x > CenterPos.x)) ? (0f - moveSpeed) : moveSpeed);
				float horiMoveDistance = Mathf.Abs(actualHoriSpeed * Time.deltaTime);
				if (ForceFinishGameEventControl || horiMoveDistance > horiDist || horiDist < epsilon)
				{
					SetFaceToRight(destPos.x > CenterPos.x);
					TeleportToPosition(destPos);
					break;
				}
				_horiSpeed = actualHoriSpeed;
				SetFaceToRight(_horiSpeed > 0f);
				yield return null;
			}
		}
		// The speed is zeroed and control released before onFinish runs, so the callback can start
		// another drive or move the agent normally.
		_horiSpeed = 0f;
		IsUnderGameEventControl = false;
		_GE_Driving = null;
		if (onFinish != null)
		{
			onFinish();
		}
	}

	public void ForceFinishGEDrive()
	{
		// The running drive reads this flag on its next frame and snaps to the destination.
		ForceFinishGameEventControl = true;
	}

	public virtual void SetAnimationParameter(string paramName, EParamType paramType, float value, float duration)
	{
		// A duration of zero writes the parameter immediately, where for triggers non-zero sets
		// and zero resets; any other duration hands the value to a timed handler.
		if (duration == 0f)
		{
			switch (paramType)
			{
			case EParamType.Scalar:
				AgentAnimator.SetFloat(paramName, value);
				break;
			case EParamType.Integer:
				AgentAnimator.SetInteger(paramName, (int)value);
				break;
			case EParamType.Bool:
				AgentAnimator.SetBool(paramName, value != 0f);
				break;
			case EParamType.Trigger:
				if (value != 0f)
				{
					AgentAnimator.SetTrigger(paramName);
				}
				else
				{
					AgentAnimator.ResetTrigger(paramName);
				}
				break;
			}
		}
		else
		{
			OnAnimAddParamHandler(paramName, value, paramType, duration);
		}
	}

	protected virtual void SetAnimationParameter(string paramName, EParamType paramType, IParameter paramValue, float animSpeed)
	{
		switch (paramType)
		{
		case EParamType.Scalar:
		{
			float? floatValue = paramValue.GetValue<float>();
			AgentAnimator.SetFloat(paramName, floatValue.Value);
			break;
		}
		case EParamType.Integer:
		{
			int? intValue = paramValue.GetValue<int>();
			AgentAnimator.SetInteger(paramName, intValue.Value);
			break;
		}
		case EParamType.Bool:
		{
			bool? boolValue = paramValue.GetValue<bool>();
			AgentAnimator.SetBool(paramName, boolValue.Value);
			break;
		}
		case EParamType.Trigger:
			if (paramValue.GetValue<bool>().Value)
			{
				AgentAnimator.SetTrigger(paramName);
			}
			else
			{
				AgentAnimator.ResetTrigger(paramName);
			}
			break;
		}
		// Every call through this overload also overwrites moveSpeedFactor with animSpeed.
		AgentAnimator.SetFloat("moveSpeedFactor", animSpeed);
	}

	public void FreezeAnimator(float time)
	{
		// Overwrites the remaining freeze time rather than adding to it.
		_animationFreezeTimer = time;
	}

	public virtual bool IsObjectGoingToBeAttacked(GameObject obj)
	{
		// Checks three sources in turn: the in-range list from the pre-attack scan, a fresh cast
		// for an active hit window, then each body part in multi-part mode.
		if (_preAtkInfo.InRangeObjs.Contains(obj))
		{
			return true;
		}
		if ((bool)_atkHitInfo)
		{
			RaycastHit2D[] hits = AttackCast(_atkHitInfo.AttackRange, _atkHitInfo.Offset, _atkHitInfo.AttackShape, _atkHitInfo.ChaosAttack);
			foreach (RaycastHit2D hit in hits)
			{
				GameObject hitObj = hit.collider.gameObject;
				if (hitObj == obj)
				{
					return true;
				}
			}
		}
		if (IsMultiPartMode)
		{
			foreach (KeyValuePair<string, List<AgentBodyPart>> validBodyPart in ValidBodyParts)
			{
				List<AgentBodyPart> parts = validBodyPart.Value;
				foreach (AgentBodyPart item in parts)
				{
					if (item.IsObjectGoingTobeAttacked(obj))
					{
						return true;
					}
				}
			}
			return false;
		}
		return false;
	}

	public virtual bool IsSelfGoingToBeAttacked()
	{
		// Delegates to the battle manager, which asks the other agents.
		bool result = Singleton<BattleManager2D>.Instance.IsAgentGoingToBeAttacked(this);
		return result;
	}

	public virtual EAttackResult BeAttack(BaseAgent source, bool attackToRight, float damage, float strength, bool specifyDistance, float hitMoveDistance, EAttackType atkType, float bladeSoulPoint = 0f, int hitFxId = -1, string hitSpriteFxName = "", bool canBeDefence = true, bool canBeBlocked = true, Vector2? hitPos = default(Vector2?), bool playHurtSound = true, int shieldDamage = 0, bool attackByBullet = false)
	{
		// Invincible or dead agents and any hit during a UI game event return Miss, before
		// defence, damage or events are considered.
		if (IsInvicible || Properties.IsDead || Singleton<UIManager>.Instance.IsInGameEvent)
		{
			return EAttackResult.Miss;
		}
		bool isWeak = Properties.IsWeak;
		bool attackFromBehind = false;
		if ((bool)source)
		{
			// The source is behind when it stands on the side the agent is not facing.
			bool sourceOnRight = source.FeetPos.x - FeetPos.x > 0f;
			attackFromBehind = IsFacingRight != sourceOnRight;
		}
		// Toughness is subtracted from the attack strength before the global table turns it into a
		// hit power.
		float validStrength = strength - Properties.Toughness;
		int hitPower = XUtil.GetGGC().GetHitPower(validStrength);
		if (!isWeak)
		{
			// Facing and attack direction differ only when the attack travels toward the agent's
			// front: facing right and hit by an attack moving left counts as a frontal attack.
			if (attackToRight ^ IsFacingRight)
			{
				// Defence fully stops hits below power 3; a stronger hit drains 999 EP and then
				// falls through to the block check and normal damage.
				if (IsDefencing && canBeDefence && CouldDefence())
				{
					Singleton<AudioManager>.Instance.PlaySoundClip("defence", XUtil.GetAudioABNameByCharacter());
					if (hitPower < 3)
					{
						ActDefence(strength, source);
						return EAttackResult.Defenced;
					}
					Properties.Consume(ECharPropType.EP, 999f);
				}
				// Blocking also needs a hit power below 3, and the attack must come from the front
				// unless it is a bullet.
				if (IsBlocking && canBeBlocked && hitPower < 3 && (attackByBullet || !attackFromBehind))
				{
					ActBlockAttack();
					Singleton<AudioManager>.Instance.PlayUISound(EUISound.Block);
					if (atkType == EAttackType.SpellAtk || atkType == EAttackType.SpellAtk1 || atkType == EAttackType.SpellAtk2 || atkType == EAttackType.SpellAtk3 || atkType == EAttackType.SpellAtk4 || atkType == EAttackType.SpellAtk5)
					{
						AbilityMgr.ResponseCombatEvent(ECombatEventType.BlockSpellSuccess, source);
					}
					else
					{
						AbilityMgr.ResponseCombatEvent(ECombatEventType.BlockSuccess, source);
					}
					return EAttackResult.Blocked;
				}
			}
			// The hit shake and flash depend on the raw damage being above 1, not on the damage
			// actually taken.
			float actualDamage = TakeDamage(source, damage, true, hitPos);
			if (damage > 1f)
			{
				HitShake();
				StartFlashHit();
			}
			// Real damage halves any remaining dizziness, so 2 s of dizziness drops to 1 s.
			if (DizzyDuration > 0f && actualDamage > 0f)
			{
				DizzyDuration *= 0.5f;
			}
			AbilityMgr.ResponseCombatEvent((atkType != EAttackType.Mark) ? ECombatEventType.BeAttacked : ECombatEventType.HitByMark, source);
			if (hitPower > 0)
			{
				// Camera shake by hit power: 1 is weak, 2 is normal, anything 3 or above is strong.
				ECameraShake shakeType = ((hitPower == 1) ? ECameraShake.Weak : ((hitPower != 2) ? ECameraShake.Strong : ECameraShake.Normal));
				Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraShake(shakeType);
				// With a source, knockback is directional and based on widths; without one, the
				// strength alone sets it.
				if ((bool)source)
				{
					ActHit(source, attackToRight, hitPower, specifyDistance, hitMoveDistance);
				}
				else
				{
					ActHit((int)strength);
				}
			}
			// Shield cost is the per-type cost plus shieldDamage, and the shield is charged only
			// when the total is positive.
			if (Properties.HasShield)
			{
				int shieldCost = XUtil.GetShieldConsumeByAttackType(atkType);
				shieldCost += shieldDamage;
				if (shieldCost > 0)
				{
					Properties.Shield.Consume(shieldCost);
				}
			}
			// Hit effects wait for a short delay in a coroutine; the hurt sound plays at once.
			StartCoroutine(PlayHitFx(hitFxId, hitSpriteFxName, attackToRight));
			if (playHurtSound)
			{
				PlayHurtSound();
			}
		}
		// The source's abilities are told of the hit even when this target is weak, with an extra
		// spell or physical hit event unless the attack is a mark.
		if ((bool)source)
		{
			ECombatEventType hitEvent = XUtil.GetHitCombatEvent(atkType);
			source.AbilityMgr.ResponseCombatEvent(hitEvent, this);
			if (atkType != EAttackType.Mark)
			{
				if (atkType == EAttackType.SpellAtk || atkType == EAttackType.SpellAtk1 || atkType == EAttackType.SpellAtk2 || atkType == EAttackType.SpellAtk3 || atkType == EAttackType.SpellAtk4 || atkType == EAttackType.SpellAtk5)
				{
					source.AbilityMgr.ResponseCombatEvent(ECombatEventType.AnySpellHit, this);
				}
				else
				{
					source.AbilityMgr.ResponseCombatEvent(ECombatEventType.PhysicsHit, this);
				}
			}
		}
		return (!isWeak) ? EAttackResult.Hit : EAttackResult.HitWeakTarget;
	}

	public virtual void HitShake()
	{
		_hitShake.StartShake();
	}

	public virtual float TakeDamage(BaseAgent srcAgent, float damage, bool createFloatingNumber = true, Vector2? hitPos = default(Vector2?))
	{
		// Zero or negative damage, or damage during a UI game event, changes nothing and returns
		// 0.
		if (damage <= 0f || Singleton<UIManager>.Instance.IsInGameEvent)
		{
			return 0f;
		}
		// Damage gets a ±1% jitter and a floor of 1: 50 becomes 49.5 to 50.5, and 0.4 becomes 1.
		float amount = damage * UnityEngine.Random.Range(0.99f, 1.01f);
		float takenDamage = Properties.TakeDamage((!(amount < 1f)) ? amount : 1f);
		if (takenDamage > 0f)
		{
			Vector2 floatPos = (!hitPos.HasValue) ? CenterPos : hitPos.Value;
			if (createFloatingNumber)
			{
				UIBattle uiBattle = Singleton<UIBattle>.Instance;
				// Any non-zero side uses the enemy-style damage number, shown rounded at the hit
				// point or the body center.
				EFloatingTextType type = ((SideCode != 0) ? EFloatingTextType.DamageNumber_Enemy : EFloatingTextType.DamageNumber_Player);
				uiBattle.CreateFloatingNumberAroundPos(type, (uint)Mathf.Round(takenDamage), new Vector3(floatPos.x, floatPos.y, base.transform.position.z));
			}
			if ((bool)srcAgent)
			{
				// Tells the source how much was actually taken, which drives its life steal.
				srcAgent.OnCauseDamage(takenDamage);
			}
		}
		return takenDamage;
	}

	public virtual void Revive()
	{
		// Going to zero through the setter clears dizziness without triggering the enter-dizzy
		// reset.
		DizzyDuration = 0f;
		Disarm();
		Properties.Revive();
		AgentAnimator.SetBool("die", false);
		AgentAnimator.SetBool("drawWeapon", false);
	}

	public virtual void ChangeHp(float amount, bool byPassFactor, bool showFloatNumber = true)
	{
		// Unless bypassed, positive amounts are scaled by the heal factor and others by the damage
		// factor; the floating number shows the amount as passed in.
		float actualAmount = amount;
		if (!byPassFactor)
		{
			actualAmount = ((!(amount > 0f)) ? (amount * Properties.TakeDamageFactor) : (amount * Properties.TakeHealFactor));
		}
		Properties.ChangeHp(actualAmount);
		Vector2 floatPos = XUtil.GetRandomPositionAround2D(CenterPos, 0.5f);
		if (showFloatNumber && Mathf.Abs(amount) > 0f)
		{
			Singleton<UIBattle>.Instance.CreateFloatingNumber((!(amount > 0f)) ? EFloatingTextType.DamageNumber : EFloatingTextType.HealNumber, (uint)Mathf.Abs(amount), floatPos);
		}
	}

	public virtual void ChangeHpByPercent(float percent, bool byPassFactor = false, bool showFloatNumber = true)
	{
		float actualPercent = percent;
		if (!byPassFactor)
		{
			actualPercent = ((!(percent > 0f)) ? (percent * Properties.TakeDamageFactor) : (percent * Properties.TakeHealFactor));
		}
		// Here the floating number shows the change Properties reports, not the requested percent.
		float changedHp = Properties.ChangeHpByPercent(actualPercent);
		Vector2 floatPos = XUtil.GetRandomPositionAround2D(CenterPos, 0.5f);
		if (showFloatNumber && Mathf.Abs(changedHp) > 0f)
		{
			Singleton<UIBattle>.Instance.CreateFloatingNumber((!(changedHp > 0f)) ? EFloatingTextType.DamageNumber : EFloatingTextType.HealNumber, (uint)Mathf.Abs(changedHp), floatPos);
		}
	}

	public virtual void SetHpPercent(float percent, bool byPassFactor, bool showFloatNumber = true)
	{
		// The change needed to reach the target: with a cap of 200, a value of 150 and a percent
		// of 0.5 the amount is -50, which then passes through ChangeHp and its factors.
		float amount = Properties.Hp.PropCap * percent - Properties.Hp.PropValue;
		ChangeHp(amount, byPassFactor, showFloatNumber);
	}

	public virtual void ChangeEp(float amount)
	{
	}

	public virtual void ChangeEpByPercent(float percent)
	{
	}

	public virtual void SetEpPercent(float percent)
	{
	}

	public virtual void OnCauseDamage(float damage)
	{
		// Life steal heals through ChangeHp with factors applied: 40 damage at a rate of 0.1 asks
		// for 4 HP.
		if (Properties != null && Properties.LifeStealRate > 0f)
		{
			ChangeHp(damage * Properties.LifeStealRate, false);
		}
	}

	public virtual void HandleAttackResult(BaseAgent target, EAttackResult atkRes)
	{
		switch (atkRes)
		{
		case EAttackResult.Hit:
			// A landed hit cuts the attacker's horizontal speed to a quarter; misses leave it
			// unchanged.
			_horiSpeed *= 0.25f;
			break;
		case EAttackResult.Defenced:
			BeDefence(target);
			break;
		case EAttackResult.Blocked:
			BeBlock(target);
			break;
		case EAttackResult.Miss:
			break;
		}
	}

	public virtual bool BeDispel(BaseAgent source, bool ignoreWeakAnim = false, bool? dispelToRight = default(bool?))
	{
		return false;
	}

	public virtual void OnDispelSuccess(int soulReward = 0)
	{
	}

	public virtual void BeDefence(BaseAgent source)
	{
		// The defender pushes this attacker backward; the push strength falls from 1.5 source
		// widths at a gap of zero to 0.1 source widths at a gap of two source widths.
		bool pushToRight = !IsFacingRight;
		float gap = (FeetPos.x - source.FeetPos.x) * (pushToRight ? 1 : (-1)) - ValidBoxSize.x * 0.5f;
		float sourceWidth = source.ValidBoxSize.x;
		float strength = XMath.Rescale(gap, 0f, sourceWidth * 2f, sourceWidth * 1.5f, sourceWidth * 0.1f);
		if (CanBeForceblyMoved)
		{
			NewForciblyMove(XUtil.CalculateForceMoveStartSpeed(strength), true, 0.2f, pushToRight);
		}
	}

	public virtual void BeBlock(BaseAgent source)
	{
		// Being blocked staggers this attacker with hit power 2 in the direction the blocker
		// faces.
		ActHit(source, source.IsFacingRight, 2, false, 0f);
	}

	public virtual void AddDizzyTime(float duration)
	{
		// Only lengthens dizziness: a shorter duration than the remaining one is ignored, and the
		// times are never summed.
		if (duration > DizzyDuration)
		{
			DizzyDuration = duration;
		}
	}

	public virtual void OnSpawn(CharProperties prop, Vector3 pos, int physicsLayer, int skillCapacity = 3)
	{
		// The renderer stays off until AfterSpawn two frames later; attack windows, forced move,
		// position, layers, abilities, commands and floors are all reset for the reused object.
		if ((bool)_meshRenderer)
		{
			_meshRenderer.enabled = false;
		}
		_hasBeenRecyle = false;
		_atkHitInfo.StopHit();
		_preAtkInfo.IsUpdatingTargets = false;
		RemoveForcilbyMove();
		Properties = prop;
		TeleportToPosition(pos);
		ClearStepSoundMedias();
		base.gameObject.layer = physicsLayer;
		foreach (KeyValuePair<string, List<AgentBodyPart>> validBodyPart in ValidBodyParts)
		{
			foreach (AgentBodyPart item in validBodyPart.Value)
			{
				item.gameObject.layer = physicsLayer;
			}
		}
		// Creating the AbilityManager after Properties is assigned makes IsReadyForBattle true
		// from the next Update.
		AbilityMgr = new AbilityManager(this, skillCapacity);
		ResetAllCommands();
		ClearIgnoringFloors();
		_currValidFloors.Clear();
		if (IsMultiPartMode)
		{
			MakeAllValidBodyPartTo(delegate(AgentBodyPart part)
			{
				AgentBodyPart.OnParentAgentSpawn(part);
				Singleton<BattleManager2D>.Instance.RegistAgentBodyPart(part);
			});
		}
		// The spawn grace period restarts here and is counted in DoUpdate.
		_invicibleTimerOnSpawn = 0f;
		base.gameObject.SetActive(true);
		StartCoroutine(AfterSpawn());
	}

	private IEnumerator AfterSpawn()
	{
		// Waiting two frames lets the spawn position and animator settle before the mesh is shown.
		yield return null;
		yield return null;
		if ((bool)_meshRenderer)
		{
			_meshRenderer.enabled = true;
		}
		IsShowing = true;
	}

	public virtual void OnBattleStateChange(bool isInBattle)
	{
	}

	public virtual void NewForciblyMove(float speed, bool falloff, float duration, bool moveToRight)
	{
		_currForceMove = new ForciblyMoveInfo(speed, falloff, duration, moveToRight ? Vector2.right : Vector2.left, true);
	}

	public virtual void NewForciblyMove(float speed, bool falloff, float duration, Vector2 direction)
	{
		_currForceMove = new ForciblyMoveInfo(speed, falloff, duration, direction, false);
	}

	public virtual void BeForciblyDragTo(Vector2 targetPos, float duration = 0.25f)
	{
		// Only agents with a non-boss controller are dragged; the move starts with enough speed to
		// cover the distance in the given duration with falloff.
		if ((bool)CurrentController && !CurrentController.Target.IsBoss)
		{
			ResetAllCommands();
			Vector2 moveToVector = targetPos - FeetPos;
			float distance = moveToVector.magnitude;
			float speed = XUtil.CalculateForceMoveStartSpeed(distance, duration);
			_currForceMove = new ForciblyMoveInfo(speed, true, duration, moveToVector);
		}
	}

	public virtual void DeltaMoveByTrap(Vector3 movement)
	{
		// Trap movement applies only while grounded and is clamped to the stage.
		if (IsGrounded)
		{
			Vector2 newFeetPos = FeetPos + (Vector2)movement;
			newFeetPos = Singleton<StageManager>.Instance.GetValidPositionInCurrentStage(newFeetPos, ValidBoxSize.x * 0.5f, false);
			FeetPos = newFeetPos;
		}
	}

	public virtual void Reset()
	{
	}

	[ContextMenu("StartOutline")]
	public virtual void StartOutline()
	{
	}

	[ContextMenu("CloseOutline")]
	public virtual void CloseOutline()
	{
	}

	public virtual void SetNewFlashColor(Color newFlashColor)
	{
	}

	public virtual void ResetFlashColor()
	{
	}

	[ContextMenu("StartFlashHit")]
	public virtual void StartFlashHit()
	{
	}

	public virtual void StartFlashEffect(int flashNumber, float flashInterval, float flashDuration, Color flashColor)
	{
	}

	public virtual void StartDissolve()
	{
	}

	public virtual void ResetDissolve()
	{
	}

	private void UpdateSteppingMedias()
	{
		// The media is cleared first, so when no step-media collider overlaps the ground box it
		// stays null and step events do nothing.
		ClearStepSoundMedias();
		int count = Physics2D.OverlapAreaNonAlloc(TopLeftPosOfGroundCheckBox, BottomRightPosOfGroundCheckBox, _steppingOnColliders, XUtil.GetGGC().StepMediaLayerMask);
		if (count > 0)
		{
			Collider2D coll = _steppingOnColliders[0];
			_currSteppingMedia = Singleton<StageManager>.Instance.GetStepMedia(coll);
		}
	}

	protected virtual void ClearStepSoundMedias()
	{
		_currSteppingMedia = null;
	}

	public virtual void RegistFeetShadowFadeArea(FeetShadowFadeArea area)
	{
	}

	public virtual void UnRegistFeetShadowFadeArea(FeetShadowFadeArea area)
	{
	}

	public virtual void ClearFeetShadowFadeAreas()
	{
	}

	public virtual void OnShieldBreak()
	{
		// Zeroes vertical speed, and through the setter the rigidbody's x velocity too.
		_vertSpeed = 0f;
	}

	protected virtual void OnWeak(bool isWeak)
	{
		// Becoming weak or recovering cancels both attack windows and clears the in-range list.
		_preAtkInfo.IsUpdatingTargets = false;
		_preAtkInfo.InRangeObjs.Clear();
		_atkHitInfo.StopHit();
		AgentAnimator.SetBool("weak", isWeak);
	}

	protected virtual void OnDead()
	{
		SetAnimatorParamOnDead();
		RecoredDead();
	}

	protected virtual void RecoredDead()
	{
		Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumTotalDispels);
	}

	protected void SetAnimatorParamOnDead()
	{
		AgentAnimator.SetBool("die", true);
	}

	protected virtual void FinishDying()
	{
	}

	public virtual void OnRecycle()
	{
		// The teardown order is gravity, body-part unregistration, the recycled flag, HUDs,
		// dizziness, abilities, attached effects and then motion states.
		ResetGravityFactor();
		MakeAllValidBodyPartTo(Singleton<BattleManager2D>.Instance.UnRegistAgentBodyPart);
		_hasBeenRecyle = true;
		Singleton<UIBattle>.Instance.RecycleMobHud(HudId);
		Singleton<UIBattle>.Instance.RecycleArrowHud(HudId);
		DizzyDuration = 0f;
		if (AbilityMgr != null)
		{
			AbilityMgr.OnRecycle();
		}
		StopAllAttachedFx();
		StopAllAttachedSpriteFx();
		ClearMotionState();
	}

	public void ClearMotionState()
	{
		_animMotionState.Clear();
	}

	public virtual void ResetGravityFactor()
	{
		GravityFactor = OriginGravityFactor;
	}

	public virtual void SetFaceToRight(bool right)
	{
		// Keeps the scale magnitude and sets only its sign.
		base.transform.localScale = new Vector3(Mathf.Abs(base.transform.localScale.x) * (float)((!right) ? (-1) : 1), base.transform.localScale.y, base.transform.localScale.z);
	}

	public virtual void FaceToPosition(float posX)
	{
		// A target at exactly the same x makes the agent face left.
		SetFaceToRight(posX - FeetPos.x > 0f);
	}

	public virtual void ActHit(BaseAgent source, bool hitDir, int hitPower, bool specifyMoveDistance, float moveDistance)
	{
		// Power 0 or below does nothing; the animator gets the power clamped to 0..2, and power 1
		// raises ActHit while 2 or more raises ActStagger.
		if (hitPower <= 0)
		{
			return;
		}
		_atkHitInfo.StopHit();
		AgentAnimator.SetBool("hitRight", hitDir);
		int clampedPower = Mathf.Clamp(hitPower, 0, 2);
		AgentAnimator.SetInteger("hit", clampedPower);
		if (clampedPower == 1)
		{
			AbilityMgr.ResponseCombatEvent(ECombatEventType.ActHit, this);
		}
		else if (clampedPower == 2)
		{
			AbilityMgr.ResponseCombatEvent(ECombatEventType.ActStagger, this);
		}
		if (!CanBeForceblyMoved)
		{
			return;
		}
		float moveDist = 0f;
		float moveTime = 0.2f;
		if (specifyMoveDistance)
		{
			moveDist = moveDistance;
		}
		else
		{
			float sourceWidth = Mathf.Abs(source.ValidBoxSize.x);
			float selfWidth = Mathf.Abs(ValidBoxSize.x);
			float selfX = FeetPos.x;
			float sourceX = source.FeetPos.x;
			float destX = selfX;
			// Knockback aims beyond the source by twice the source width plus half this agent's
			// width, scaled 1, 1.25 or 1.5 and lasting 0.2, 0.35 or 0.5 s for power 1, 2 or 3 and
			// above.
			float baseDist = sourceWidth * 2f + selfWidth * 0.5f;
			if (hitPower == 1)
			{
				destX = sourceX + (hitDir ? baseDist : (0f - baseDist));
			}
			else if (hitPower == 2)
			{
				destX = sourceX + (hitDir ? baseDist : (0f - baseDist)) * 1.25f;
				moveTime = 0.35f;
			}
			else
			{
				destX = sourceX + (hitDir ? baseDist : (0f - baseDist)) * 1.5f;
				moveTime = 0.5f;
			}
			float minDist = sourceWidth;
			float limitedDist = Mathf.Min(baseDist, Mathf.Abs(destX - FeetPos.x));
			// Between source and destination the distance is the smaller of the base and the
			// remaining gap, otherwise the source width; with the source at 0 (width 1), self at 1
			// (width 1), hitting right at power 1: base 2.5, target 2.5, distance min(2.5, 1.5) =
			// 1.5.
			moveDist = ((!hitDir) ? ((selfX < destX || selfX > sourceX) ? minDist : limitedDist) : ((selfX > destX || selfX < sourceX) ? minDist : limitedDist));
		}
		if (moveDist > 0f)
		{
			float speed = XUtil.CalculateForceMoveStartSpeed(moveDist, moveTime);
			NewForciblyMove(speed, true, moveTime, hitDir);
		}
	}

	public virtual void ActHit(int hitStrength, bool? atkToRight = default(bool?))
	{
		// The flash always starts; knockback and the hit animation need toughness-adjusted power
		// above zero.
		StartFlashHit();
		int hitPower = XUtil.GetGGC().GetHitPower(hitStrength - Properties.Toughness);
		if (hitPower > 0)
		{
			if (CanBeForceblyMoved)
			{
				_atkHitInfo.StopHit();
				// Distance is width times power times a random 0.75 to 1.25 and time is 0.2 s per
				// power, so width 1 at power 2 moves 1.5 to 2.5 over 0.4 s, backward unless a
				// direction is given.
				float moveDist = ValidBoxSize.x * (float)hitPower * UnityEngine.Random.Range(0.75f, 1.25f);
				float moveTime = (float)hitPower * 0.2f;
				float speed = XUtil.CalculateForceMoveStartSpeed(moveDist, moveTime);
				NewForciblyMove(speed, true, moveTime, atkToRight.HasValue ? atkToRight.Value : (!IsFacingRight));
			}
			AgentAnimator.SetInteger("hit", Mathf.Clamp(hitPower, 0, 2));
		}
	}

	protected IEnumerator PlayHitFx(int hitFxId, string hitSpriteFxName, bool attackToRight, float delay = 0.05f)
	{
		// The delay accumulates scaled deltaTime, and the effects play at the center as it is when
		// the delay ends, mirrored by the attack direction.
		float delayTimer = 0f;
		while (delayTimer < delay)
		{
			delayTimer += Time.deltaTime;
			yield return null;
		}
		Singleton<FXManager>.Instance.PlayFx(hitFxId, CenterPos, new Vector3(attackToRight ? 1 : (-1), 1f, 1f), null, base.name, "play hit fx", hitFxId.ToString());
		Singleton<SpriteFxManager>.Instance.PlaySpriteFx(hitSpriteFxName, CenterPos, 0f, attackToRight);
		PlayHurtFx();
	}

	public virtual bool CouldDefence()
	{
		return true;
	}

	public virtual void ActDefence(float validStr, BaseAgent attacker)
	{
		if (CanBeForceblyMoved)
		{
			// A small push opposite the facing, with the effect placed at the front edge of the
			// box a quarter of its height above center.
			NewForciblyMove(XUtil.CalculateForceMoveStartSpeed(0.4f), true, 0.2f, !IsFacingRight);
		}
		Vector2 playPos = CenterPos + new Vector2(ValidBoxSize.x * 0.5f * ValidScale.x, ValidBoxSize.y * 0.25f);
		PlayDefenceFx(playPos);
		AbilityMgr.ResponseCombatEvent(ECombatEventType.Defenced, attacker);
	}

	protected virtual void ActBlockAttack()
	{
		// Rewards, stats and records apply only to the player agent; every blocker gets the brief
		// invincibility.
		AgentAnimator.SetBool("blockSuccess", true);
		if (Singleton<BattleManager2D>.Instance.IsPlayerAgent(this))
		{
			Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeEquipedArtifactMana(XUtil.GetGGC().BlockBladeSoul);
			Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumBlocks);
			Singleton<BattleManager2D>.Instance.IncreaseBattleRecord(EBattleRecord.BlockAttack);
			if (Properties.IsNearDeath)
			{
				Singleton<BattleManager2D>.Instance.IncreaseBattleRecord(EBattleRecord.DyingBlock);
			}
			Singleton<BattleManager2D>.Instance.BattleStyleReward.BattleStyleEvent(BattleStyleRewardAssistor.EEvent.Block);
		}
		StartCoroutine(BlockSuccessInvicibleProcess());
	}

	protected IEnumerator BlockSuccessInvicibleProcess()
	{
		// Adds a true vote and, 0.1 s later, a matching false vote to the Invicible counter.
		SetAnimMotionState(EMotionType.Invicible, true);
		yield return new WaitForSeconds(0.1f);
		SetAnimMotionState(EMotionType.Invicible, false);
	}

	protected virtual void PlayDefenceFx(Vector2 playPos)
	{
	}

	public virtual void PlayHurtFx()
	{
	}

	public virtual void PlayHurtSound()
	{
	}

	public virtual void Disarm()
	{
	}

	protected RaycastHit2D[] AttackCast(float castRange, Vector2 rangeOffset, EAttackShape attackShape, bool chaosAttack = false)
	{
		int layerMask = 0;
		// Chaos attacks hit every combat layer; otherwise a non-zero side targets the player layer
		// and side zero targets both enemy layers.
		layerMask = ((!chaosAttack) ? ((SideCode != 0) ? XUtil.GetGGC().PlayerLayerMask : (XUtil.GetGGC().EnemyLayerMask | XUtil.GetGGC().FlyEnemyLayerMask)) : (XUtil.GetGGC().EnemyLayerMask | XUtil.GetGGC().FlyEnemyLayerMask | XUtil.GetGGC().PlayerLayerMask));
		Vector2 scaledOffset = new Vector2(rangeOffset.x * ValidScale.x, rangeOffset.y);
		switch (attackShape)
		{
		case EAttackShape.FaceSide:
		{
			// FaceSide places a box of width castRange just in front of the agent: range 2, offset
			// x 0.5, facing left puts its center 1.5 left of CenterPos.
			Vector2 faceOffset = new Vector2((castRange / 2f + rangeOffset.x) * ValidScale.x, rangeOffset.y);
			Vector2 castCenter = CenterPos + faceOffset;
			return Physics2D.BoxCastAll(castCenter, new Vector2(castRange, ValidBoxSize.y * 0.75f), 0f, (!IsFacingRight) ? (Vector2.left) : (Vector2.right), 0.05f, layerMask);
		}
		case EAttackShape.TwoSide:
		{
			Vector2 castCenter = CenterPos + scaledOffset;
			// TwoSide is a box twice the range wide centered on the offset point, and Round a
			// circle of radius castRange; all casts travel only 0.05 in the facing direction, and
			// unknown shapes hit nothing.
			return Physics2D.BoxCastAll(castCenter, new Vector2(castRange * 2f, ValidBoxSize.y * 0.75f), 0f, (!IsFacingRight) ? (Vector2.left) : (Vector2.right), 0.05f, layerMask);
		}
		case EAttackShape.Round:
		{
			Vector2 castCenter = CenterPos + scaledOffset;
			return Physics2D.CircleCastAll(castCenter, castRange, (!IsFacingRight) ? (Vector2.left) : (Vector2.right), 0.05f, layerMask);
		}
		default:
			return new RaycastHit2D[0];
		}
	}

	protected virtual void GroundCheck()
	{
		// The offset is rescaled every check so it follows facing flips, and the hits are then
		// counted per layer: ground, floor and solid floor.
		ValidBoxOffset = XMath.MultiplyVec2(_BBCollider.offset, base.transform.localScale);
		bool wasGrounded = IsGrounded;
		int groundCount = 0;
		int floorCount = 0;
		int solidFloorCount = 0;
		int layerMask = XUtil.GetGGC().GroundLayerMask | XUtil.GetGGC().FloorLayerMask | XUtil.GetGGC().SolidFloorLayerMask;
		Vector2 topLeftPosOfGroundCheckBox = TopLeftPosOfGroundCheckBox;
		Vector2 bottomRightPosOfGroundCheckBox = BottomRightPosOfGroundCheckBox;
		int hitCount = Physics2D.OverlapAreaNonAlloc(topLeftPosOfGroundCheckBox, bottomRightPosOfGroundCheckBox, _currGroundChecks, layerMask);
		_currValidFloors.Clear();
		hitCount = Mathf.Min(hitCount, _currGroundChecks.Length);
		for (int i = 0; i < hitCount; i++)
		{
			Collider2D hitCollider = _currGroundChecks[i];
			if (hitCollider.gameObject.layer == XUtil.GetGGC().GroundLayerId)
			{
				groundCount++;
			}
			else if (hitCollider.gameObject.layer == XUtil.GetGGC().FloorLayerId)
			{
				_currValidFloors.Add(hitCollider);
				floorCount++;
			}
			else if (hitCollider.gameObject.layer == XUtil.GetGGC().SolidFloorLayerId)
			{
				_currValidFloors.Add(hitCollider);
				solidFloorCount++;
			}
		}
		// Ignored floors stay ignored only while no ground is touched and every current floor
		// contact is an ignored one; touching ground or any other floor restores all their
		// collisions, so a jump-off falls through until it lands somewhere new.
		if (_ignoringFloors.Count > 0)
		{
			if (groundCount > 0)
			{
				ClearIgnoringFloors();
			}
			else
			{
				HashSet<Collider2D>.Enumerator enumerator = _currValidFloors.GetEnumerator();
				while (enumerator.MoveNext())
				{
					Collider2D floor = enumerator.Current;
					if (!_ignoringFloors.Contains(floor))
					{
						ClearIgnoringFloors();
						break;
					}
				}
			}
		}
		// A flying agent that is not weak counts only the ground layer as support, so it passes
		// over floors; any other agent is grounded on any of the three layers.
		IsGrounded = ((!IsFlyable || IsWeak) ? (groundCount + floorCount + solidFloorCount > 0) : (groundCount > 0));
		IsOnFloor = floorCount > 0 || (solidFloorCount > 0 && CanJumpOffSolidFloor);
		if (IsGrounded && _isDiving)
		{
			_isDiving = false;
		}
		// Landing resets the jump counter and cuts horizontal speed to a quarter.
		if (!wasGrounded && IsGrounded)
		{
			AgentAnimator.SetInteger("jumpCount", 0);
			_horiSpeed *= 0.25f;
		}
	}

	protected ForciblyMoveInfo GetCurrentForciblyMove()
	{
		return _currForceMove;
	}

	protected bool IsForciblyMoving()
	{
		return _currForceMove != null;
	}

	protected void UpdateForciblyMove()
	{
		if (_currForceMove != null)
		{
			// Horizontal speed always comes from the move; vertical only when it is not
			// horizontal-only. The move is dropped once out of time, after its last velocity has
			// been applied.
			Vector2 velocityOnUpdate = _currForceMove.GetVelocityOnUpdate(Time.deltaTime, IsFacingRight);
			_horiSpeed = velocityOnUpdate.x;
			if (!_currForceMove.HoriMoveOnly)
			{
				_vertSpeed = velocityOnUpdate.y;
			}
			if (_currForceMove.IsOutOfTime)
			{
				_currForceMove = null;
			}
		}
	}

	public void RemoveForcilbyMove()
	{
		// Also zeroes horizontal speed, so the agent stops instead of drifting at the last forced
		// speed.
		_currForceMove = null;
		_horiSpeed = 0f;
	}

	public virtual void StopAnimationByEvent(float stopTime)
	{
	}

	protected void ForceBreakMove()
	{
		// Keeps the move object but zeroes its BurstSpeed, so it keeps running until its time
		// ends.
		if (_currForceMove != null)
		{
			_currForceMove.BurstSpeed = 0f;
		}
		_horiSpeed = 0f;
	}

	protected void JumpOffCurrentFloor()
	{
		// Restores any previous jump-off first, then ignores every floor currently underfoot;
		// GroundCheck restores them later.
		if (_currValidFloors.Count > 0)
		{
			ClearIgnoringFloors();
			SwitchIgnoreAllColliders(_currValidFloors, true);
		}
	}

	private void SwitchIgnoreAllColliders(HashSet<Collider2D> colliders, bool ignore)
	{
		// Toggles the physics contact pair and keeps _ignoringFloors in step with it.
		foreach (Collider2D collider in colliders)
		{
			Physics2D.IgnoreCollision(_BBCollider, collider, ignore);
			if (ignore)
			{
				_ignoringFloors.Add(collider);
			}
			else
			{
				_ignoringFloors.Remove(collider);
			}
		}
	}

	protected void ClearIgnoringFloors()
	{
		foreach (Collider2D ignoringFloor in _ignoringFloors)
		{
			Physics2D.IgnoreCollision(_BBCollider, ignoringFloor, false);
		}
		_ignoringFloors.Clear();
	}

	protected virtual void UpdateDizzyState()
	{
		// Dizziness drains at the recover speed, so 2 s at a speed of 0.5 lasts 4 s; it goes
		// through the setter.
		if (DizzyDuration > 0f)
		{
			float recover = Time.deltaTime * Properties.DizzyRecoverSpeed;
			DizzyDuration -= recover;
		}
		AgentAnimator.SetBool("dizzy", IsDizzy);
	}

	private void PreAttackUpdate()
	{
		// The list is rebuilt from scratch each frame, so it reflects only the current cast.
		_preAtkInfo.InRangeObjs.Clear();
		if ((bool)_preAtkInfo)
		{
			RaycastHit2D[] hits = AttackCast(_preAtkInfo.AttackRange, _preAtkInfo.Offset, _preAtkInfo.AttackShape, _preAtkInfo.ChaosAttack);
			for (int i = 0; i < hits.Length; i++)
			{
				GameObject hitObj = hits[i].collider.gameObject;
				_preAtkInfo.InRangeObjs.Add(hitObj);
			}
		}
	}

	private void AttackHitUpdate()
	{
		if (!(bool)_atkHitInfo)
		{
			return;
		}
		RaycastHit2D[] hits = AttackCast(_atkHitInfo.AttackRange, _atkHitInfo.Offset, _atkHitInfo.AttackShape, _atkHitInfo.ChaosAttack);
		foreach (RaycastHit2D hit in hits)
		{
			Vector2 point = hit.point;
			GameObject hitObj = hit.collider.gameObject;
			// Each object is hit at most once per window through AttackedObjs; this agent's own
			// colliders are skipped, and objects that resolve to no agent are not recorded.
			if (_atkHitInfo.AttackedObjs.Contains(hitObj) || hitObj == base.gameObject || this == Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(hitObj))
			{
				continue;
			}
			float attack = Properties.Attack;
			// Special attack types scale the base attack by their own factor; other types use it
			// as is.
			switch (_atkHitInfo.AttackType)
			{
			case EAttackType.FatalAtk:
				attack *= Properties.FatalAttackFactor;
				break;
			case EAttackType.NiceDodgeAtk:
				attack *= Properties.DodgeAttackFactor;
				break;
			case EAttackType.BlockAtk:
				attack *= Properties.BlockAttackFactor;
				break;
			case EAttackType.AirAttack:
				attack *= Properties.AirAttackFactor;
				break;
			case EAttackType.FallAttack:
				attack *= Properties.FallAttackFactor;
				break;
			case EAttackType.SlaughterAtk:
				attack *= Properties.SlaughtAttackFactor;
				break;
			}
			BaseAgent targetAgent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(hitObj);
			if (!targetAgent)
			{
				AgentBodyPart bodyPart = Singleton<BattleManager2D>.Instance.GetAgentPartByGameObject(hitObj);
				if ((bool)bodyPart)
				{
					targetAgent = bodyPart.ParentAgent;
				}
			}
			if ((bool)targetAgent)
			{
				// When the shape is the enum's zero value the direction follows the facing,
				// flipped by ReverseHitDirection; otherwise it is whether the target stands right
				// of this agent.
				bool hitToRight = ((_atkHitInfo.AttackShape != 0) ? (targetAgent.FeetPos.x > FeetPos.x) : (IsFacingRight ^ _atkHitInfo.ReverseHitDirection));
				EAttackResult atkResult = Singleton<BattleManager2D>.Instance.HandleAttackMessage(this, hitObj, hitToRight, attack * _atkHitInfo.DamageFactor, Properties.Strength + _atkHitInfo.AttackStength, _atkHitInfo.SpecifyDisntance, _atkHitInfo.HitMoveDistance, _atkHitInfo.AttackType, _atkHitInfo.BladeSoulPoint, _atkHitInfo.HitFxId, _atkHitInfo.HitSpriteFxName, true, _atkHitInfo.CanBeBlock, point, _atkHitInfo.ShieldDamage);
				// Mana is granted at most once per window and only when the player's attack lands
				// as a plain Hit.
				if (!_atkHitInfo.HasFilledMana && atkResult == EAttackResult.Hit && Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(base.gameObject))
				{
					Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeEquipedArtifactMana((int)_atkHitInfo.BladeSoulPoint);
					_atkHitInfo.HasFilledMana = true;
				}
				_atkHitInfo.AttackedObjs.Add(hitObj);
			}
		}
	}

	private void PauseAllFx()
	{
		// Particle effects are paused only if still queued or playing; every sprite effect is
		// paused.
		foreach (KeyValuePair<int, AttachedFxInfo> item in _attachedFxInfo)
		{
			if (Singleton<FXManager>.Instance.IsFxPlayIdInOrderOrPlaying(item.Key))
			{
				Singleton<FXManager>.Instance.PauseFx(item.Key);
			}
		}
		Dictionary<int, AttachedFxInfo>.Enumerator enumerator = _attachedSpriteFxInfo.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<int, AttachedFxInfo> current = enumerator.Current;
			Singleton<SpriteFxManager>.Instance.PauseSpriteFx(current.Key);
		}
	}

	private void ResumeAllFx()
	{
		foreach (KeyValuePair<int, AttachedFxInfo> item in _attachedFxInfo)
		{
			if (Singleton<FXManager>.Instance.IsFxPlayIdInOrderOrPlaying(item.Key))
			{
				Singleton<FXManager>.Instance.ResumeFx(item.Key);
			}
		}
		Dictionary<int, AttachedFxInfo>.Enumerator enumerator = _attachedSpriteFxInfo.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<int, AttachedFxInfo> current = enumerator.Current;
			Singleton<SpriteFxManager>.Instance.ResumeSpriteFx(current.Key);
		}
	}

	private void AttachedFxUpdate()
	{
		// Dead ids are queued during enumeration and removed afterwards; live ones are moved to
		// the feet or bound part plus the scaled offset.
		foreach (KeyValuePair<int, AttachedFxInfo> item in _attachedFxInfo)
		{
			if (!Singleton<FXManager>.Instance.IsFxPlayIdInOrderOrPlaying(item.Key))
			{
				_obsFx.Add(item.Key);
				continue;
			}
			AttachedFxInfo info = item.Value;
			Vector2 scaledOffset = new Vector2(info.Offset.x * ValidScale.x, info.Offset.y * ValidScale.y);
			Vector3? fxScale = null;
			if (info.FollowFlip)
			{
				fxScale = ValidScale;
			}
			Vector3 pos = FeetPos;
			if (!string.IsNullOrEmpty(info.BindPartName))
			{
				List<AgentBodyPart> bodyPart = GetBodyPart(info.BindPartName);
				if (bodyPart != null && bodyPart.Count > 0)
				{
					pos = bodyPart[0].transform.position;
				}
			}
			Singleton<FXManager>.Instance.SetFxST(item.Key, pos + (Vector3)scaledOffset, fxScale);
		}
		foreach (int playId in _obsFx)
		{
			_attachedFxInfo.Remove(playId);
		}
		_obsFx.Clear();
	}

	private void StopAllAttachedFx()
	{
		Dictionary<int, AttachedFxInfo>.Enumerator enumerator = _attachedFxInfo.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<int, AttachedFxInfo> current = enumerator.Current;
			Singleton<FXManager>.Instance.StopFx(current.Key);
		}
		_attachedFxInfo.Clear();
	}

	private void AttachedSpriteFxUpdate()
	{
		// Finished sprite effects are pruned first, then every remaining one is moved, and it gets
		// a facing only when it follows the flip.
		Dictionary<int, AttachedFxInfo>.Enumerator enumerator = _attachedSpriteFxInfo.GetEnumerator();
		while (enumerator.MoveNext())
		{
			if (!Singleton<SpriteFxManager>.Instance.IsPlayIdInOrderOrPlaying(enumerator.Current.Key))
			{
				_obsSpFx.Add(enumerator.Current.Key);
			}
		}
		HashSet<int>.Enumerator obsEnumerator = _obsSpFx.GetEnumerator();
		while (obsEnumerator.MoveNext())
		{
			int obsPlayId = obsEnumerator.Current;
			_attachedSpriteFxInfo.Remove(obsPlayId);
		}
		_obsSpFx.Clear();
		enumerator = _attachedSpriteFxInfo.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<int, AttachedFxInfo> current = enumerator.Current;
			AttachedFxInfo info = current.Value;
			Vector2 scaledOffset = new Vector2(info.Offset.x * ValidScale.x, info.Offset.y * ValidScale.y);
			bool? faceRight = default(bool?);
			if (info.FollowFlip)
			{
				faceRight = IsFacingRight;
			}
			Vector3 pos = FeetPos;
			if (!string.IsNullOrEmpty(info.BindPartName))
			{
				List<AgentBodyPart> bodyPart = GetBodyPart(info.BindPartName);
				if (bodyPart != null && bodyPart.Count > 0)
				{
					pos = bodyPart[0].transform.position;
				}
			}
			Singleton<SpriteFxManager>.Instance.SetSpriteFxTRS(current.Key, pos + (Vector3)scaledOffset, faceRight);
		}
	}

	private void StopAllAttachedSpriteFx()
	{
		Dictionary<int, AttachedFxInfo>.Enumerator enumerator = _attachedSpriteFxInfo.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<int, AttachedFxInfo> current = enumerator.Current;
			Singleton<SpriteFxManager>.Instance.StopFx(current.Key);
		}
		_attachedSpriteFxInfo.Clear();
	}

	private void UpdateAnimParamHandlers()
	{
		// Delaying handlers are skipped; expired ones write their default value and are queued for
		// removal after the loop; the others write their current value, with triggers driven as
		// bools.
		foreach (KeyValuePair<string, AgentAnimParamHandler> item in _animatorParamHandlers)
		{
			AgentAnimParamHandler handler = item.Value;
			handler.Update(Time.deltaTime);
			if (handler.IsDelaying)
			{
				continue;
			}
			if (handler.DestParam.IsOutOfTime)
			{
				_obsAnimParamHandlers.Add(handler.ParamName);
				switch (handler.DestParam.ParamType)
				{
				case EParamType.Scalar:
					AgentAnimator.SetFloat(handler.ParamName, handler.DestParam.GetDefFloat());
					break;
				case EParamType.Integer:
					AgentAnimator.SetInteger(handler.ParamName, handler.DestParam.GetDefInt());
					break;
				case EParamType.Bool:
				case EParamType.Trigger:
					AgentAnimator.SetBool(handler.ParamName, handler.DestParam.GetDefBool());
					break;
				}
				continue;
			}
			switch (handler.DestParam.ParamType)
			{
			case EParamType.Scalar:
				AgentAnimator.SetFloat(handler.ParamName, handler.DestParam.GetCurrFloat());
				break;
			case EParamType.Integer:
				AgentAnimator.SetInteger(handler.ParamName, handler.DestParam.GetCurrInt());
				break;
			case EParamType.Bool:
			case EParamType.Trigger:
				AgentAnimator.SetBool(handler.ParamName, handler.DestParam.GetCurrBool());
				break;
			}
		}
		foreach (string obsAnimParamHandler in _obsAnimParamHandlers)
		{
			_animatorParamHandlers.Remove(obsAnimParamHandler);
		}
		_obsAnimParamHandlers.Clear();
	}

	private void DrawValidBox()
	{
		// Draws the body box, centered on the transform plus ValidBoxOffset, as cyan debug lines
		// visible in the scene view.
		Vector2 topLeft = new Vector2(base.transform.position.x - ValidBoxSize.x / 2f + ValidBoxOffset.x, base.transform.position.y + ValidBoxSize.y / 2f + ValidBoxOffset.y);
		Vector2 topRight = new Vector2(base.transform.position.x + ValidBoxSize.x / 2f + ValidBoxOffset.x, base.transform.position.y + ValidBoxSize.y / 2f + ValidBoxOffset.y);
		Vector2 bottomRight = new Vector2(base.transform.position.x + ValidBoxSize.x / 2f + ValidBoxOffset.x, base.transform.position.y - ValidBoxSize.y / 2f + ValidBoxOffset.y);
		Vector2 bottomLeft = new Vector2(base.transform.position.x - ValidBoxSize.x / 2f + ValidBoxOffset.x, base.transform.position.y - ValidBoxSize.y / 2f + ValidBoxOffset.y);
		Debug.DrawLine(topLeft, topRight, Color.cyan);
		Debug.DrawLine(topRight, bottomRight, Color.cyan);
		Debug.DrawLine(bottomRight, bottomLeft, Color.cyan);
		Debug.DrawLine(bottomLeft, topLeft, Color.cyan);
	}

	protected void SetAnimMotionState(EMotionType mt, bool valid)
	{
		// Creates the counter on first use so the first vote is never lost.
		int key = (int)mt;
		CountBool value;
		if (!_animMotionState.TryGetValue(key, out value))
		{
			value = new CountBool();
			_animMotionState.Add(key, value);
		}
		value.Add(valid);
	}

	protected bool GetAnimMotionState(EMotionType mt)
	{
		int key = (int)mt;
		CountBool value;
		if (_animMotionState.TryGetValue(key, out value))
		{
			return (bool)value;
		}
		return false;
	}

	protected void RemoveAnimMotionState(EMotionType mt)
	{
		// Drops the counter entirely, discarding every vote it held.
		_animMotionState.Remove((int)mt);
	}

	protected bool IsAnyBuffInvicible()
	{
		if (Properties != null && AbilityMgr != null)
		{
			foreach (KeyValuePair<int, Buff> buff in AbilityMgr.Buffs)
			{
				if (buff.Value.IsInvicible)
				{
					return true;
				}
			}
		}
		return false;
	}

	protected float GetBuffGravityFactor()
	{
		// Buff gravity factors multiply together: buffs of 0.5 and 2 give 1, and no buffs give 1.
		float factor = 1f;
		if (Properties != null && AbilityMgr != null)
		{
			foreach (KeyValuePair<int, Buff> buff in AbilityMgr.Buffs)
			{
				factor *= buff.Value.GravityFactor;
			}
		}
		return factor;
	}

	public void ClearStandOnStageState()
	{
		// Drops the motion-state counter stored under key 8 entirely, whatever votes it held.
		_animMotionState.Remove(8);
	}

	private void MakeAllValidBodyPartTo(Action<AgentBodyPart> act)
	{
		// A null action is ignored; otherwise it visits every part in every name list.
		if (act != null)
		{
			Dictionary<string, List<AgentBodyPart>>.Enumerator enumerator = ValidBodyParts.GetEnumerator();
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, List<AgentBodyPart>> current = enumerator.Current;
				List<AgentBodyPart> parts = current.Value;
				List<AgentBodyPart>.Enumerator partEnumerator = parts.GetEnumerator();
				while (partEnumerator.MoveNext())
				{
					AgentBodyPart part = partEnumerator.Current;
					act(part);
				}
			}
		}
	}
}
