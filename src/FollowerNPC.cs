/*
 * Moves an NPC after the player on the ground once IsFollowing is set. Each physics step runs in
 * order: the ground is checked, then horizontal speed is chosen or a pending teleport is applied,
 * then the NPC turns to face its motion. Horizontal motion is written straight to the transform
 * and clamped to the stage. The rigidbody keeps only vertical velocity, so gravity still acts.
 * Following uses a start/stop distance band, and teleports are requested from outside but carried
 * out in the next FixedUpdate, with a short cooldown between them.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(CapsuleCollider2D))]
public class FollowerNPC : MonoBehaviour {
  private enum HoriDirection { None, Left, Right }

  // ------------------------- Foundmental Parameters ------------------------- //
  public string PrefabPath = string.Empty;
  public string AnimMoveParamName_Int = "move";
  public string AnimInBattleParamName_Bool = "battle";
  public string AnimJumpParamName_Bool = "jump";
  
  // -------------------------- Movement Parameters -------------------------- //
  [Range(0f, 16f)] public float FollowSpeed = 8f;
  [Range(0f, 32f)] public float FollowAcceleration = 16f;
  [Range(0f, 128f)] public float MoveDump = 48f;

  // ------------------------- Following Parameters ------------------------- //
  [Range(2f, 5f)] public float FollowDistance = 3f;
  [Range(0f, 2f)] public float StopFollowDistance = 1f;
  public int TeleportFxId = -1;

  // --------------------------- Private Variables -------------------------- //
  private ContactFilter2D _contactFilter = new ContactFilter2D();
  /// <summary>
  /// Scratch buffer for the ground cast; only the hit count is used.
  /// </summary>
  private RaycastHit2D[] _raycastHits = new RaycastHit2D[8];
  private float _horiSpeed;
  /// <summary>
  /// Signed horizontal distance from the NPC to the player's feet; a positive value means the
  /// player is to the right.
  /// </summary>
  private float _destVec;
  private Animator _animator;
  private Rigidbody2D _mRigidBody;
  private CapsuleCollider2D _mCollider;
  private bool _isFollowing;
  /// <summary>
  /// Records whether the NPC is already moving, so that a started walk keeps going until the NPC is
  /// within StopFollowDistance.
  /// </summary>
  private bool _isFollowMoving;
  private BaseTimer _teleportCD = new BaseTimer();
  /// <summary>
  /// Null means no teleport is pending; it is consumed by UpdateMovement.
  /// </summary>
  private Vector2? _teleportDestPos;
  
  // --------------------------- Properties Access -------------------------- //
  protected float _vertSpeed {
    get {
      return Mathf.Clamp(_mRigidBody.velocity.y, -XUtil.GetGGC().VertSpeedLimit, XUtil.GetGGC().VertSpeedLimit);
    }

    set {
      _mRigidBody.velocity = new Vector2(0, Mathf.Clamp(value, -XUtil.GetGGC().VertSpeedLimit, XUtil.GetGGC().VertSpeedLimit));
    }
  }
  private HoriDirection _moveDiretion {
    get {
      if (_horiSpeed < 0)
        return HoriDirection.Left;
      else if (_horiSpeed > 0)
        return HoriDirection.Right;
      else
        return HoriDirection.None;
    }
  }
  private HoriDirection _destDirection {
    get {
      if (_destVec < 0)
        return HoriDirection.Left;
      else if (_destVec > 0)
        return HoriDirection.Right;
      else
        return HoriDirection.None;
    }
  }
  public Animator Anim { 
    get { 
      if (!_animator)
        _animator = GetComponent<Animator>(); 
      return _animator; 
    } 
  }
  private Rigidbody2D _rigidBody { 
    get { 
      if (!_mRigidBody)
        _mRigidBody = GetComponent<Rigidbody2D>(); 
      return _mRigidBody; 
    } 
  }
  private CapsuleCollider2D _collider {
    get {
      if (!_mCollider)
        _mCollider = GetComponent<CapsuleCollider2D>();
      return _mCollider;
    }
  }
  public bool IsGrounded { get; private set; }
  public bool IsFollowing { 
    get { return _isFollowing; } 
    set {
      // Acts only on a real change, so setting the same value twice does not register the listener
      // or the follower twice. Turning following off also resets the move and battle animation
      // flags.
      if (_isFollowing != value) {
        _isFollowing = value;
        if (_isFollowing) {
          gameObject.tag = "Follower";
          Singleton<BattleManager2D>.Instance.AddBattleStateListoner(OnBattleStateChanged);
          Singleton<StageManager>.Instance.RegistFollower(this);
        } else {
          gameObject.tag = "NPC";
          Singleton<BattleManager2D>.Instance.RemoveBattleStateListoner(OnBattleStateChanged);
          Singleton<StageManager>.Instance.UnregistFollower(this);
          Anim.SetInteger(AnimMoveParamName_Int, 0);
          Anim.SetBool(AnimInBattleParamName_Bool, false);
        }
      }
    } 
  }

  // ------------------------------ Unity API ------------------------------ //
  private void Awake() {
    gameObject.tag = "NPC";
    gameObject.layer = XUtil.GetGGC().NPCLayer;

    // Rotation is frozen and gravity comes from the global config. The teleport cooldown lasts
    // 0.125 s.
    _rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
    _rigidBody.gravityScale = XUtil.GetGGC().Gravity;

    _teleportDestPos = null;
    _teleportCD.TimeLimit = 0.125f;
  }

  private void Start() {
    // Only ground, floor and solid-floor layers count for the ground cast.
    int layerMask = XUtil.GetGGC().GroundLayerMask | XUtil.GetGGC().FloorLayerMask | XUtil.GetGGC().SolidFloorLayerMask;
    _contactFilter.SetLayerMask(layerMask);
  }

  private void OnDestroy() {
    Singleton<BattleManager2D>.Instance.RemoveBattleStateListoner(OnBattleStateChanged);
    Singleton<StageManager>.Instance.UnregistFollower(this);
  }

  private void FixedUpdate() {
    // The order matters: the grounded state feeds the speed update, and facing reads the speed
    // just computed.
    GroundCheck();
    UpdateMovement(Time.fixedDeltaTime);
    UpdateFaceDirection();
  }

  private void Update() {
    // The cooldown counts down in Update, while the teleport itself happens in FixedUpdate.
    _teleportCD.Update(Time.deltaTime);
    if (Anim) {
      Anim.SetBool("inGameModeNormal", Singleton<GameInfo>.Instance.IsNormalMode);
    }
  }

  public void TeleportToPos(Vector2 pos) {
    // A request made within 0.125 s of the last accepted one is dropped. A later request made
    // after the cooldown replaces a pending destination.
    if (_teleportCD.IsOutOfTime) {
      _teleportDestPos = pos;
      _teleportCD.ResetTimer();
    }
  }
  
  // ----------------------------- Self Methods ---------------------------- //
  private void GroundCheck() {
    // Casts the capsule 0.0625 units down; any hit on the filtered layers counts as grounded.
    int hitResult = _collider.Cast(Vector2.down, _contactFilter, _raycastHits, 0.0625f);
    IsGrounded = hitResult > 0;
    Anim.SetBool("isGrounded", IsGrounded);
  }

  private void UpdateMovement(float deltaTime) {
    // Nothing moves during battle, during a game event, or without a valid player. A pending
    // teleport stays queued until these conditions allow.
    if (IsFollowing
      && !Singleton<BattleManager2D>.Instance.IsInBattle 
      && !Singleton<UIManager>.Instance.IsInGameEvent
      && Singleton<BattleManager2D>.Instance.IsPlayerAgentValid) {
      if (_teleportDestPos.HasValue) {
        // 传送到目的地
        Singleton<FXManager>.Instance.PlayFx(TeleportFxId, transform.position);
        // The destination is moved to a valid stage position using half the collider width. The
        // effect plays at both the old and the new spot, and that step does no other movement.
        Vector2 validPos = Singleton<StageManager>.Instance.GetValidPositionInCurrentStage(_teleportDestPos.Value, _collider.size.x * 0.5f);
        transform.position = validPos;
        Singleton<FXManager>.Instance.PlayFx(TeleportFxId, validPos);
        _teleportDestPos = null;
      } else {
        UpdateHoriSpeedOnFollowing(deltaTime);
        ApplySpeed(deltaTime);
      }
    }
  }

  private void UpdateHoriSpeedOnFollowing(float deltaTime) {
    // Horizontal speed changes only on the ground; in the air the last speed carries on.
    if (IsGrounded) {
      // while dest dist > DistThr, accelerate
      // while dest dist < DistThr but > StopDist, keep moving
      // while dest dist < StopDist, stop moving
      BaseAgent playerAgent = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
      _destVec = playerAgent.FeetPos.x - transform.position.x;
      float destDist = Mathf.Abs(_destVec);

      if (destDist < StopFollowDistance) {
        _isFollowMoving = false;
      }

      // With the defaults, an idle NPC starts at a distance over 3 and a moving one keeps going
      // until it is under 1. At 2 units it keeps whatever state it was in.
      bool moveCmd = (!_isFollowMoving && destDist > FollowDistance) || (_isFollowMoving && destDist > StopFollowDistance);
      if (moveCmd) {
        // The NPC speeds up only while it is still or already heading toward the player. If the
        // player is behind it, it falls through to braking and turns only once its speed reaches
        // 0.
        if (_moveDiretion == HoriDirection.None || _destDirection == _moveDiretion) {
          Anim.SetInteger(AnimMoveParamName_Int, 1);
          float delta = 0f;
          if (_destDirection == HoriDirection.Left) {
            delta = -FollowAcceleration * deltaTime;
          } else if (_destDirection == HoriDirection.Right) {
            delta = FollowAcceleration * deltaTime;
          }
          _horiSpeed += delta;
          // Example: at FollowAcceleration 16 with a 0.02 s step, speed grows by 0.32 per step up
          // to the cap of 8.
          _horiSpeed = Mathf.Clamp(_horiSpeed, -FollowSpeed, FollowSpeed);
          _isFollowMoving = true;
          return;
        }
      }
      
      // decelerate while dest dist < StopDist
      if (_horiSpeed != 0f) {
        Anim.SetInteger(AnimMoveParamName_Int, 0);
        // The step is signed like the speed: 0.02*48*4 = 3.84 per step with the defaults. Speeds
        // under SpeedThreshold are set to 0.
        float delta = deltaTime * (_horiSpeed > 0f ? MoveDump : -MoveDump) * 4f;
        _horiSpeed = Mathf.Abs(_horiSpeed) < XUtil.GetGGC().SpeedThreshold ? 0f : XMath.LinearLerp(_horiSpeed, 0, delta);
      }
    }
  }

  private void ApplySpeed(float deltaTime) {
    // This assignment also resets horizontal rigidbody velocity and clamps vertical velocity to
    // VertSpeedLimit.
    _vertSpeed = _mRigidBody.velocity.y;
    Anim.SetFloat("vertSpeed", _vertSpeed);
    Vector3 deltaPos = new Vector3(_horiSpeed * deltaTime, _vertSpeed * deltaTime);
    Vector3 destPos = transform.position + deltaPos;
    transform.position = Singleton<StageManager>.Instance.GetValidPositionInCurrentStage(destPos, _collider.size.x * 0.5f);
    // Animation plays at the fraction of full speed, for example 4/8 = 0.5, with a floor of 0.01.
    // A stopped NPC plays at normal speed.
    Anim.speed = _horiSpeed == 0f ? 1f : Mathf.Max(Mathf.Abs(_horiSpeed) / FollowSpeed, 0.01f);
  }

  private void UpdateFaceDirection() {
    // When still, the NPC faces the last sampled player side. If both values are zero, it keeps
    // its current facing.
    if (_moveDiretion != HoriDirection.None) {
      SetFaceToRight(_moveDiretion == HoriDirection.Right);
    } else {
      if (_destDirection == HoriDirection.Left) {
        SetFaceToRight(false);
      } else if (_destDirection == HoriDirection.Right) {
        SetFaceToRight(true);
      }
    }
  }

  private void SetFaceToRight(bool right) {
    // Only the sign of the x scale changes, so its size is kept.
    transform.localScale = new Vector3((right ? 1 : -1) * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
  }

  private void OnBattleStateChanged(bool battleState) {
    Anim.SetBool(AnimInBattleParamName_Bool, battleState);
  }
}
