/*
 * Drives one projectile from launch to cleanup. Init loads combat values and resets timers. Update
 * then runs a standby phase that follows an agent and can aim, a flight phase that moves the body
 * by code and sweeps its collider for agents and ground, and a recycle phase once
 * IsWaitingForRecycle is set. Hits, defences, ground contacts and the life limit lead into
 * finishing methods that play effects, spawn child bullets, summon agents and deal area damage,
 * while a block turns the bullet around instead. _velocity, _aimDir, _peneCount and the _hittedObj
 * cooldown table are shared by the movement and collision methods, and Init must run before each
 * launch to clear what the finishing paths leave behind.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// ExecuteInEditMode makes Update run in the editor too, where it only refreshes the tail renderer
/// search; Awake configures the required Rigidbody2D and Collider2D.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class Bullet : MonoBehaviour
{
    /// <summary>
    /// StandbyDuration is the time after Init during which the bullet does not fly but follows
    /// _followAgent and, with AutoAim, turns toward a target; flight starts once _lifeTimer reaches
    /// it.
    /// </summary>
    [Header("运动模式")]
    [Range(0, 30)]
    public float StandbyDuration;

    [Range(0, 20)]
    public float FollowSpeed = 4;  // =0表示静止

    /// <summary>
    /// When set, non-tracing flight rotates the bullet along its current velocity every frame, so a
    /// gravity arc visibly curves; a block flips the aim only when this is set.
    /// </summary>
    public bool AlignOnVelocity = true;
    /// <summary>
    /// When set, the follow offset is used as given; otherwise it is combined with the followed
    /// agent's localScale through XMath.MultiplyVec2.
    /// </summary>
    public bool FollowWithoutFlip;

    /// <summary>
    /// FlyDuration counts after standby, so the life limit is StandbyDuration + FlyDuration; e.g.
    /// 0.5 + 3 finishes the bullet 3.5 s after Init unless something ends it earlier.
    /// </summary>
    [Range(0, 20)]
    public float FlyDuration = 3;

    [Range(0, 100)]
    public float FlySpeed = 16;

    /// <summary>
    /// Added downward to the velocity each frame in non-tracing flight only, e.g. Gravity 10 in a
    /// 0.02 s frame lowers the vertical speed by 0.2; AutoTrace ignores it.
    /// </summary>
    [Range(0, 100)]
    public float Gravity;

    /// <summary>
    /// A value above zero lets ground and obstacle contacts reflect the velocity scaled by this
    /// factor instead of finishing the bullet; zero finishes it on the first contact.
    /// </summary>
    [Range(0, 1)]
    public float BounceFactor;  // 1 表示完全反弹
    public string FlyAudioName = string.Empty;
    public string BounceSound = string.Empty;

    /// <summary>
    /// CanBeDefence and CanBeBlocked are passed into BeAttack, CanReturnOnBlocked decides whether a
    /// Blocked result turns the bullet around, AutoTrace switches flight to continuous homing,
    /// IsOppositeSide flips the side given to Init, and ChaosAttack widens the sweep to enemy and
    /// player layers alike.
    /// </summary>
    public bool CanBeDefence = true;
    public bool CanBeBlocked = true;
    public bool CanReturnOnBlocked = true;
    public bool CanBePerfectDodge = true;
    public bool CanBeClearedByAbility = true;
    public bool AutoTrace;
    public bool IgnoreWeakWhenAiming = true;
    public bool IsOppositeSide;
    public bool ChaosAttack;

    /// <summary>
    /// Also the reset time of each _hittedObj entry, so one target can be hit again only after its
    /// entry is dropped; Awake raises values below 0.125 to 0.125.
    /// </summary>
    [Range(0.125f, 4)]
    public float HitInterval = 1;
    

    [Header("效果表现")]
    public bool NoFlipOrRotate;
    public bool IsParticleFx;
    public bool Is3DFx;
    /// <summary>
    /// Used only by CreateSpawnFx during Init; the FX id it returns is kept so ForceFinish can stop
    /// that effect.
    /// </summary>
    public string SpawnSpriteFx = string.Empty;
    public int SpawnFxId = -1;
    public float SpawnFxOffsetX;
    public string HitSound = string.Empty;
    public bool TargetPlayHurtSound = true;
    
    /// <summary>
    /// When set, CheckGroundHit returns at once, so ground and obstacles neither stop nor bounce
    /// the bullet and OnHitGround children never spawn.
    /// </summary>
    [Tooltip("忽略地面")]
    public bool IgnoreGround;
    public float BuffDration;
    public string ExplodeSpriteFx = string.Empty;
    public int ExplodeFxId = -1;
    public string ExplodeHitSpriteFx = string.Empty;
    public int ExplodeHitFxId = -1;
    public int FinishFxId = -1;
    /// <summary>
    /// BuffId, BuffDration and BuffCount are added as a pre-buff to each agent that takes a valid
    /// hit; DamageShield is consumed from the target's shield only on a plain Hit result.
    /// </summary>
    public int BuffId = -1;
    public int BuffCount = 1;
    public int DamageShield;

    /// <summary>
    /// Read only by TryToSummonAgent, which runs at the life limit and from RuningFinally; a
    /// positive SummonDuration is passed as a timed summon of that length.
    /// </summary>
    [Header("结束时召唤")]
    public int MonsterId = -1;
    public int SummonId = -1;
    public float SummonDuration;
    public EAIHatePriority HatePriority = EAIHatePriority.Normal;
    public int FxOnDisapear = -1;
    public Vector2 OffsetOfDisapearFx = Vector2.zero;
    
    /// <summary>
    /// Read only by SpawnChildrenBullets; SpawnChildrenMode chooses when it runs, and each child's
    /// attack and strength are its own base value plus the given fraction of this bullet's Attack
    /// and Strength.
    /// </summary>
    [Header("子母弹生成设置")]
    public ESpawnChildMode SpawnChildrenMode;
    public string ChildBulletPrefab = string.Empty;
    public EAttackType ChildAttackType = EAttackType.SpellAtk;
    public bool InverseSideCode;
    public float ChildDistanceOffset;
    public float ChildAttack;
    public float ChildInheritAttackFactor;
    public bool ChildAttackDispel;
    public float ChildStrength;
    public float ChildInheritStrengthFactor;
    public bool ChildSpecifyDistance;
    public float ChildHitMoveDistance;
    public int ChildPenetrate;

    /// <summary>
    /// Periodic mode subtracts this from _spawnTimer instead of zeroing it, so the remainder
    /// carries over, e.g. 0.5 with the timer at 0.52 spawns once and keeps 0.02.
    /// </summary>
    [Range(0.1f, 4)]
    public float SpawnInterval = 0.5f;  // 间隔时间向子弹生成位置
    public bool AlignChildBaseAngleWithParent = true;
    public float ChildAngleOffset = 90;

    [Range(1, 32)]
    public int ChildrenCount = 1;
    public float ChildDeltaAngle = 30;

    /// <summary>
    /// Each entry keeps one object visible for Delay seconds after the bullet starts recycling;
    /// Awake sorts the list by Delay in ascending order.
    /// </summary>
    [Header("延迟回收，只支持第一级子物体")]
    public List<DelayRecycle> DelayedRecycles = new List<DelayRecycle>();
    /// <summary>
    /// The agent followed during standby, with _offset measured from its FeetPos; Init replaces
    /// both and OnRecycle releases the agent.
    /// </summary>
    private XWeakRef<BaseAgent> _followAgent = new XWeakRef<BaseAgent>(null);
    private Vector2 _offset;
    /// <summary>
    /// Seconds since Init; it drives both the standby and life-limit checks and is set back to
    /// StandbyDuration when the bullet is blocked.
    /// </summary>
    private float _lifeTimer;
    /// <summary>
    /// Seconds spent in the recycle phase, compared against each DelayRecycle.Delay.
    /// </summary>
    private float _recycleTimer;
    /// <summary>
    /// Number of targets that have hit or defended against this flight; the bullet finishes when it
    /// exceeds PenetrateLevel.
    /// </summary>
    private int _peneCount;
    private int _flyAudioPlayingId = -1;
    private float _spawnTimer;
    /// <summary>
    /// Centre for child spawning; the ground and finishing paths set it just before calling
    /// SpawnChildrenBullets.
    /// </summary>
    private Vector3 _spawnPos;
    /// <summary>
    /// Shared by both sweeps, which swap its layer mask before each Cast; Awake sets useTriggers so
    /// trigger colliders are reported.
    /// </summary>
    private ContactFilter2D _contactFilter = new ContactFilter2D();
    private Collider2D _collider;
    private Rigidbody2D _rigid2D;
    /// <summary>
    /// Target position from BattleManager2D, refreshed every _autoAimInterval seconds by
    /// AimToTarget.
    /// </summary>
    private Vector2? _autoAimTargetPos;
    private float _autoAimTickTimer;
    /// <summary>
    /// Null until the first flight frame builds it from _aimDir and FlySpeed, which lets Init reset
    /// it and lets gravity and bounces change it afterwards.
    /// </summary>
    private Vector3? _velocity;
    /// <summary>
    /// Selects which combat event, if any, valid hits report to the carrier given to Init.
    /// </summary>
    private EBulletCarriorTrigger _carriorTrigger;
    /// <summary>
    /// Ensures UpdateRecycle hides the bullet's child objects only on its first call after the
    /// bullet stops.
    /// </summary>
    private bool _startRecycleDelay = false;

    #region Properties
    /// <summary>
    /// Starts as the side passed to Init (flipped when IsOppositeSide is set) and flips again on
    /// each block, which changes the layers the bullet can hit.
    /// </summary>
    public ESideCode SideCode
    {
        get; private set;
    }
    /// <summary>
    /// The shooter, credited for hits, explosions and child bullets; a block replaces it with the
    /// blocker and OnRecycle clears it.
    /// </summary>
    public XWeakRef<BaseAgent> Owner = new XWeakRef<BaseAgent>(null);
    public bool AutoAim
    {
        get; private set;
    }
    public float Attack
    {
        get; private set;
    }
    public float Strength
    {
        get; private set;
    }
    public bool SpecifyDistance
    {
        get; private set;
    }
    public float HitMoveDistance
    {
        get; private set;
    }
    public int PenetrateLevel
    {
        get; private set;
    }
    public bool AttackDispel
    {
        get; private set;
    }
    public float ExplodeRadius
    {
        get; private set;
    }
    public float ExplodeAttack
    {
        get; private set;
    }
    public float ExplodeStrenth
    {
        get; private set;
    }
    public bool ExplodeDispel
    {
        get; private set;
    }
    public EAttackType AttackType
    {
        get; private set;
    }
    /// <summary>
    /// True once _lifeTimer reaches StandbyDuration, so with a StandbyDuration of 0 it is true from
    /// the first frame.
    /// </summary>
    public bool StandyByFinished
    {
        get { return _lifeTimer >= StandbyDuration; }
    }
    /// <summary>
    /// Checked in Update before any movement, so the frame that crosses the limit finishes the
    /// bullet without moving it.
    /// </summary>
    public bool HasReachedLifeLimit
    {
        get { return _lifeTimer >= StandbyDuration + FlyDuration; }
    }
    /// <summary>
    /// Set by FinishWhenReachLifeLimit, RuningFinally, ForceFinish and OnRecycle and cleared by
    /// Init and BeBlocked; while true, Update only runs UpdateRecycle and CheckAgentHit reports
    /// nothing.
    /// </summary>
    public bool IsWaitingForRecycle
    {
        get; private set;
    }
    /// <summary>
    /// True when no non-null DelayRecycle entry still has an active object, including when the list
    /// is empty; UpdateRecycle stops ticking the entries once it is true.
    /// </summary>
    public bool IsOutOfRecycleTime
    {
        get
        {
            bool res = true;
            foreach (var delay in DelayedRecycles)
            {
                if (delay != null)
                {
                    res &= !delay.IsActive();
                }
            }
            return res;
        }
    }
    #endregion

    #region AwakeUpdate
    /// <summary>
    /// Turns the body into a kinematic, gravity-free trigger so physics never moves or pushes it;
    /// the position is set by code and contacts come from Collider2D.Cast sweeps.
    /// </summary>
    private void Awake()
    {
        _collider = GetComponent<Collider2D>();
        _collider.isTrigger = true;  // 使用cast进行casting检测

        _rigid2D = GetComponent<Rigidbody2D>();
        _rigid2D.gravityScale = 0;
        _rigid2D.bodyType = RigidbodyType2D.Kinematic;

        gameObject.layer = LayerMask.NameToLayer("Bullet");
        _contactFilter.useTriggers = true;

        // Sorted ascending by Delay via DelayRecycle.CompareTo; the child lists are captured once
        // here and reused by Init, UpdateRecycle and AimToDirection.
        DelayedRecycles.Sort();
        transform.GetChildrenRecursively(_childrenRecursive);
        transform.GetChildren(_children);

        if (HitInterval < 0.125f)
        {
            HitInterval = 0.125f;
        }
    }
    /// <summary>
    /// Called from Update when the application is not playing; it creates TailComponent if missing
    /// and runs its renderer search over this transform.
    /// </summary>
    public void Update_Editor()
    {
        UpdateTailComponent_Editor();
    }
    #endregion

    #region RenderTail
    public RenderTailComponent TailComponent;
    private void UpdateTailComponent_Editor()
    {
        if (TailComponent == null)
        {
            TailComponent = new RenderTailComponent();
        }
        TailComponent.SearchRendererComp(transform);
    }
    public void ClearTailComponent()
    {
        if (TailComponent != null)
            TailComponent.Clear();
    }
    #endregion

    #region Init
    /// <summary>
    /// Must be called for each launch: it stores the combat, explosion, follow and carrier data,
    /// resets timers, penetration and hit history, reactivates parts hidden by recycling, plays the
    /// spawn effect and starts the fly sound.
    /// </summary>
    public void Init(Vector3 SpawnPos, BaseAgent shooter, Vector2 orignDircetion, ESideCode sideCode, bool autoAim, EAttackType atkType, float attack, float strenth, bool specifyDistance, float hitMoveDistance, int peneLv, bool atkDispel, float explodeRadius = 0, float explodeAtk = 0, float explodeStr = 0, bool explodeDispel = false, Vector2 followOffset = default, BaseAgent followAgent = null, AbilityCarrier carrior = null, EBulletCarriorTrigger carriorTrigger = EBulletCarriorTrigger.None)
    {
        Owner.SetNewTarget(shooter);
        // AimToDirection runs first for the rotation, then _aimDir is overwritten with the
        // normalized direction, so the stored aim is a unit vector even when NoFlipOrRotate skips
        // the rotation.
        AimToDirection(orignDircetion);

        SideCode = IsOppositeSide ? XUtil.GetOppositeSideCode(sideCode) : sideCode;
        AutoAim = autoAim;
        AttackType = atkType;
        Attack = attack;
        Strength = strenth;
        SpecifyDistance = specifyDistance;
        HitMoveDistance = hitMoveDistance;
        PenetrateLevel = peneLv;
        AttackDispel = atkDispel;

        ExplodeRadius = explodeRadius;
        ExplodeAttack = explodeAtk;
        ExplodeStrenth = explodeStr;
        ExplodeDispel = explodeDispel;

        _offset = followOffset;
        _followAgent.SetNewTarget(followAgent);
        _castCarrior.SetNewTarget(carrior);
        _carriorTrigger = carriorTrigger;

        _aimDir = orignDircetion.normalized;

        _velocity = null;

        _lifeTimer = 0;
        _recycleTimer = 0;
        _startRecycleDelay = false;

        // UpdateRecycle and DelayRecycle deactivate these objects, so they are switched back on
        // before the bullet flies again.
        foreach (var t in _childrenRecursive)
        {
            t.gameObject.SetActive(true);
        }
        foreach (var delay in DelayedRecycles)
        {
            if (delay != null && delay.DelayObject)
            {
                delay.DelayObject.SetActive(true);
            }
        }
        _peneCount = 0;
        IsWaitingForRecycle = false;
        _hittedObj.Clear();

        CreateSpawnFx(SpawnPos, orignDircetion);
        // The callback stores the playing id so OnRecycle can stop this sound.
        if (FlyAudioName.Length > 0)
        {
            Singleton<AudioManager>.Instance.PlaySoundClip(FlyAudioName, XUtil.GetAudioABNameByCharacter(), false, null, false, id => _flyAudioPlayingId = id);
        }
    }
    #endregion

    #region Update
    /// <summary>
    /// Runs one phase per frame: editor refresh, recycle, life-limit finish, flight (hit cooldowns,
    /// movement, periodic children) or standby (follow and optional aim).
    /// </summary>
    void Update()
    {
        if (!Application.isPlaying)
        {
            Update_Editor();
            return;
        }

        if (IsWaitingForRecycle)
        {
            UpdateRecycle();
            return;
        }

        _lifeTimer += Time.deltaTime;
        if (HasReachedLifeLimit)
        {
            FinishWhenReachLifeLimit();
            return;
        }

        if (StandyByFinished)
        {
            UpdateHittedObject();
            UpdateBulletMove();
            UpdateSpawnChildren();
        }
        else
        {
            TryFollowAgent();
            if (AutoAim)
            {
                AimToTarget();
            }
        }
    }
    /// <summary>
    /// On its first call it hides every child transform that is not a DelayRecycle object and has
    /// no active child; after that it advances _recycleTimer and lets each entry hide its own
    /// object once its Delay has passed.
    /// </summary>
    private void UpdateRecycle()
    {
        if (!_startRecycleDelay)
        {
            foreach (var t in _childrenRecursive)
            {
                bool isDelay = false;
                foreach (var delay in DelayedRecycles)
                {
                    if (delay.DelayObject == t.gameObject)
                    {
                        isDelay = true;
                        continue;
                    }
                }
                if (!isDelay && !t.IsAnyChildAcitve())
                {
                    t.gameObject.SetActive(false);
                }
            }
            _startRecycleDelay = true;
        }

        _recycleTimer += Time.deltaTime;
        if (!IsOutOfRecycleTime)
        {
            foreach (var delay in DelayedRecycles)
            {
                delay.TryToDeactive(_recycleTimer);
            }
        }
    }
    /// <summary>
    /// Moves toward the target point with a Lerp factor of deltaTime * FollowSpeed, e.g.
    /// FollowSpeed 4 at 60 fps covers about 6.7% of the gap per frame; Lerp clamps the factor at 1.
    /// </summary>
    private void TryFollowAgent()
    {
        if (_followAgent)
        {
            var target = _followAgent.Target;

            Vector2 pos = target.FeetPos + (FollowWithoutFlip ? _offset : XMath.MultiplyVec2(_offset, target.transform.localScale));
            transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * FollowSpeed);
        }
    }
    /// <summary>
    /// Objects already hit, each with a cooldown built from HitInterval; CheckAgentHit skips them,
    /// so one target is not hit twice until UpdateHittedObject drops its entry.
    /// </summary>
    private Dictionary<GameObject, XParamEx<float>> _hittedObj = new Dictionary<GameObject, XParamEx<float>>();
    private HashSet<GameObject> _obsHittedObjs = new HashSet<GameObject>();
    /// <summary>
    /// Removes entries that report IsOverResetTime; keys are collected into _obsHittedObjs first
    /// because a Dictionary cannot be changed while it is being enumerated.
    /// </summary>
    private void UpdateHittedObject()
    {
        _obsHittedObjs.Clear();
        foreach (var hit in _hittedObj)
        {
            var obj = hit.Key;
            var inActiveTimer = hit.Value;
            if (inActiveTimer.IsOverResetTime)
            {
                _obsHittedObjs.Add(obj);
            }
        }
        foreach (var obj in _obsHittedObjs)
        {
            _hittedObj.Remove(obj);
        }
        _obsHittedObjs.Clear();
    }
    /// <summary>
    /// Sweeps this frame's movement; if the sweep ended the bullet and returned a point, the bullet
    /// snaps there, otherwise it advances by the full movement.
    /// </summary>
    private void UpdateBulletMove()
    {
        // AutoTrace re-aims every frame and rebuilds the velocity at constant FlySpeed, so gravity
        // and bounce changes do not carry over in this mode.
        if (AutoTrace)
        {
            AimToTarget();
            _velocity = _aimDir.normalized * FlySpeed;
            Debug.DrawLine(transform.position, transform.position + (Vector3)_velocity);
            var movement = (Vector2)_velocity * Time.deltaTime;
            var checkPos = CollideCheck(movement);
            transform.position = IsWaitingForRecycle && checkPos.HasValue ? checkPos.Value : transform.position + (Vector3)movement;
        }
        else
        {
            // Non-tracing flight keeps its velocity between frames; it is built from the aim only
            // on the first flight frame after Init.
            if (_velocity == null)
            {
                _velocity = _aimDir.normalized * FlySpeed;
            }
            _velocity = _velocity + Vector3.down * Gravity * Time.deltaTime;
            if(AlignOnVelocity)
                AimToDirection(_velocity.Value);
            var movement = (Vector2)_velocity * Time.deltaTime;
            var checkPos = CollideCheck(movement);
            transform.position = IsWaitingForRecycle && checkPos.HasValue ? checkPos.Value : transform.position + (Vector3)movement;
        }
    }
    /// <summary>
    /// Only Periodicity spawns from here; the other modes spawn from the ground and finishing
    /// paths.
    /// </summary>
    private void UpdateSpawnChildren()
    {
        if (SpawnChildrenMode == ESpawnChildMode.Periodicity)
        {
            _spawnTimer += Time.deltaTime;
            if (_spawnTimer > SpawnInterval)
            {
                _spawnTimer -= SpawnInterval;
                SpawnChildrenBullets();
            }
        }
    }
    /// <summary>
    /// Drops the cached target every _autoAimInterval seconds (0.1 s by default) and queries
    /// BattleManager2D again; with no target found it aims right, or left when the owner exists and
    /// faces left.
    /// </summary>
    private void AimToTarget()
    {
        _autoAimTickTimer += Time.deltaTime;
        if (_autoAimTickTimer > _autoAimInterval)
        {
            _autoAimTargetPos = null;
            _autoAimTickTimer = 0;
        }

        if (_autoAimTargetPos == null)
        {
            _autoAimTargetPos = Singleton<BattleManager2D>.Instance.GetClosestAttackablePosForBullet(transform.position, SideCode, true, IgnoreWeakWhenAiming);
        }
        if (_autoAimTargetPos != null)
        {
            var dir = _autoAimTargetPos.Value - (Vector2)transform.position;
            AimToDirection(dir);
        }
        else
        {
            var dir = Owner.Target == null || Owner.Target.IsFacingRight ? Vector2.right : Vector2.left;
            AimToDirection(dir);
        }
    }
    #endregion

    /// <summary>
    /// This marks the bullet as finished and drops its agent references, so a dead owner or follow
    /// target is not kept alive. It also stops the fly sound.
    /// </summary>
    public void OnRecycle()
    {
        IsWaitingForRecycle = true;
        _followAgent.SetNewTarget(null);
        Owner.SetNewTarget(null);

        // Clearing the cached target makes the next AimToTarget call query again instead of
        // reusing an old position.
        _autoAimTargetPos = null;

        Singleton<AudioManager>.Instance.StopAudioClip(_flyAudioPlayingId);
    }

    private int _spawnFxPlayingId = -1;
    /// <summary>
    /// Offsets the effect along the launch direction by SpawnFxOffsetX times that vector's length,
    /// and derives the sprite angle and horizontal flip from the direction through XMath.
    /// </summary>
    private void CreateSpawnFx(Vector3 pos, Vector2 direction)
    {
        var spawnPos = pos + (Vector3)direction * SpawnFxOffsetX;

        XMath.Calculate2dSpriteZAngleFromDirection(direction, true, out float angle, out bool flipX);

        Singleton<SpriteFxManager>.Instance.PlaySpriteFx(SpawnSpriteFx, spawnPos, angle, flipX);
        _spawnFxPlayingId = Singleton<FXManager>.Instance.PlayFx(SpawnFxId, spawnPos);
    }

    #region Helper
    private float _autoAimInterval = 0.1f; // s
    private Vector2 _aimDir = Vector2.zero;
    /// <summary>
    /// Zero vectors are ignored so a stalled velocity keeps the last aim. Particle effects rotate
    /// about Z, 3D effects turn each direct child toward a point one aim vector ahead, and sprites
    /// rotate about Z while the Y scale turns negative when the angle is 90 degrees or more from
    /// the right, e.g. 135 degrees.
    /// </summary>
    private void AimToDirection(Vector2 direction)
    {
        if (direction.sqrMagnitude == 0 || NoFlipOrRotate) return;
        _aimDir = direction;
        if (IsParticleFx)
        {
            float angle = Vector2.SignedAngle(Vector2.right, _aimDir);
            transform.eulerAngles = new Vector3(0, 0, angle);
        }
        else if (Is3DFx)
        {
            var pos = transform.position + ((Vector3)_aimDir);
            foreach (var child in _children)
            {
                child.LookAt(pos, Vector3.up);
            }
        }
        else
        {
            float angle = Vector2.SignedAngle(Vector2.right, _aimDir);
            bool forward = Mathf.Abs(angle) < 90;

            transform.eulerAngles = new Vector3(0, 0, angle);
            transform.localScale = new Vector3(transform.localScale.x, Mathf.Abs(transform.localScale.y) * (forward ? 1 : -1), transform.localScale.z);
        }
    }

    /// <summary>
    /// Ends a bullet that flew its full time: OnFinalFinish children spawn at the current position,
    /// FinishFxId plays, the summon runs, the bullet is marked for recycling and area damage
    /// follows when ExplodeRadius is positive.
    /// </summary>
    private void FinishWhenReachLifeLimit()
    {
        if (SpawnChildrenMode == ESpawnChildMode.OnFinalFinish)
        {
            _spawnPos = transform.position;
            SpawnChildrenBullets();
        }

        Singleton<FXManager>.Instance.PlayFx(FinishFxId, transform.position);
        TryToSummonAgent();

        IsWaitingForRecycle = true;
        if (ExplodeRadius > 0)
        {
            Singleton<BattleManager2D>.Instance.ExplodeAtPosition(Owner.Target, transform.position, ExplodeRadius, SideCode, ExplodeAttack, ExplodeStrenth, ExplodeDispel);
        }
    }

    /// <summary>
    /// Ends a bullet at a contact point: OnFinalFinish children spawn at pos and the explode
    /// effects use pos with the velocity as direction, while the area damage and summon use the
    /// bullet's own position.
    /// </summary>
    private void RuningFinally(Vector3 pos)
    {
        if (SpawnChildrenMode == ESpawnChildMode.OnFinalFinish)
        {
            _spawnPos = pos;
            SpawnChildrenBullets();
        }
        Singleton<SpriteFxManager>.Instance.PlaySpriteFxWithDirection(ExplodeSpriteFx, pos, _velocity);
        Singleton<FXManager>.Instance.PlayFx(ExplodeFxId, pos);

        IsWaitingForRecycle = true;
        if (ExplodeRadius > 0)
        {
            Singleton<BattleManager2D>.Instance.ExplodeAtPosition(Owner.Target, transform.position, ExplodeRadius, SideCode, ExplodeAttack, ExplodeStrenth, ExplodeDispel);
        }
        TryToSummonAgent();
    }

    /// <summary>
    /// The trigger id comes from the owner's AI controller when there is one, otherwise -1; the
    /// summon faces right when this bullet's X scale is positive.
    /// </summary>
    private void TryToSummonAgent()
    {
        var controller = Owner ? Owner.Target.CurrentController.Target as AIController : null;
        int triggerID = controller != null ? controller.SpawnTriggerId : -1;

        Singleton<BattleManager2D>.Instance.SummonAgent(MonsterId, SummonId, triggerID, SideCode, transform.position, SummonDuration > 0, SummonDuration, FxOnDisapear, OffsetOfDisapearFx, transform.localScale.x > 0, HatePriority);
    }

    /// <summary>
    /// Finishes the bullet from outside without children, summon or area damage: it plays the
    /// explode effects, stops the spawn effect and marks the bullet for recycling.
    /// </summary>
    public void ForceFinish()
    {
        Singleton<SpriteFxManager>.Instance.PlaySpriteFxWithDirection(ExplodeSpriteFx, transform.position, _velocity);
        Singleton<FXManager>.Instance.PlayFx(ExplodeFxId, transform.position);
        Singleton<FXManager>.Instance.StopFx(_spawnFxPlayingId);
        IsWaitingForRecycle = true;
    }

    #endregion

    #region Collide
    /// <summary>
    /// Shared result buffer for both sweeps, so a Cast reports at most 32 contacts per call.
    /// </summary>
    private RaycastHit2D[] _hitResults = new RaycastHit2D[32];
    private XWeakRef<AbilityCarrier> _castCarrior = new XWeakRef<AbilityCarrier>(null);
    /// <summary>
    /// Agents are checked first; the ground sweep runs only when no agent hit ended the bullet, and
    /// its result then replaces the agent result.
    /// </summary>
    private Vector2? CollideCheck(Vector2 movement)
    {
        Vector2? checkPos = null;
        checkPos = CheckAgentHit(movement);
        if (!IsWaitingForRecycle)
        {
            checkPos = CheckGroundHit(movement);
        }
        return checkPos;
    }
    /// <summary>
    /// Sweeps the collider along this frame's movement against the opposing side's layer, or enemy,
    /// flying enemy and player layers with ChaosAttack, and resolves contacts in order until one
    /// ends the bullet. The returned point is the last contact looked at, skipped ones included.
    /// </summary>
    private Vector2? CheckAgentHit(Vector2 movement)
    {
        Vector2? checkPos = null;

        if (IsWaitingForRecycle || Singleton<BattleManager2D>.Instance.HasPlayerDead)
        {
            return checkPos;
        }

        var oppositeSide = XUtil.GetOppositeSideCode(SideCode);
        int agentLayer = 0;
        if (ChaosAttack)
        {
            agentLayer = XUtil.GetGGC().EnemyLayerMask | XUtil.GetGGC().FlyEnemyLayerMask | XUtil.GetGGC().PlayerLayerMask;
        }
        else
        {
            agentLayer = XUtil.GetGGC().GetLayerMaskBySideCode(oppositeSide);
        }
           _contactFilter.SetLayerMask(agentLayer);

        int cnt = _collider.Cast(movement, _contactFilter, _hitResults, movement.magnitude);
        if (cnt > 0)
        {
            for (int i = 0; i < cnt; i++)
            {
                // A contact earlier in this loop may have finished the bullet, so later contacts
                // are ignored.
                if (IsWaitingForRecycle)
                    break;

                RaycastHit2D currHit = _hitResults[i];
                GameObject target = currHit.collider.gameObject;
                checkPos = currHit.point;

                if (_hittedObj.ContainsKey(target))
                {
                    continue;
                }

                var targetAgent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(target);
                // Whole agents not in multi-part mode and on an opposing side take the hit
                // directly; anything else is looked up as an agent part.
                if (targetAgent && !targetAgent.IsMultiPartMode && XUtil.AreOppositeSide(SideCode, targetAgent.SideCode))
                {
                    bool isAttackForward = movement.x > 0;
                    // With no horizontal movement the direction comes from the target: against a
                    // defending agent it is the opposite of its facing, otherwise it depends on
                    // whether the bullet's centre lies left of the contact.
                    if (movement.x == 0)
                    {
                        if (targetAgent.IsDefencing)
                        {
                            isAttackForward = !targetAgent.IsFacingRight;
                        }
                        else
                        {
                            isAttackForward = _collider.bounds.center.x < checkPos.Value.x;
                        }
                    }
                    var hitResult = targetAgent.BeAttack(Owner.Target, isAttackForward, Attack, Strength, SpecifyDistance, HitMoveDistance, AttackType, playHurtSound: TargetPlayHurtSound, canBeBlocked: CanBeBlocked, hitPos: checkPos, canBeDefence: CanBeDefence, attackByBullet: true);
                    if (AttackDispel)
                    {
                        if (hitResult == EAttackResult.Hit || hitResult == EAttackResult.HitWeakTarget)
                        {
                            targetAgent.BeDispel(Owner.Target, ignoreWeakAnim: true, dispelToRight: _velocity.Value.x > 0);
                        }
                    }

                    if (DamageShield > 0 && hitResult == EAttackResult.Hit)
                    {
                        if (targetAgent.Properties.HasShield)
                        {
                            targetAgent.Properties.Shield.Consume(DamageShield);
                        }
                    }

                    // A Blocked result with CanReturnOnBlocked turns the bullet around; Defenced,
                    // or Blocked with CanBeBlocked off, counts as a defence; any other non-zero
                    // result counts as a valid hit and adds the pre-buff.
                    if (hitResult == EAttackResult.Blocked && CanReturnOnBlocked)
                    {
                        BeBlocked(targetAgent);
                    }
                    else if (hitResult == EAttackResult.Defenced || (hitResult == EAttackResult.Blocked && !CanBeBlocked))
                    {
                        BeDefenced(currHit, movement);
                    }
                    else if (hitResult != 0)
                    {// 击中目标
                        OnHittingValidTarget(currHit, targetAgent, movement);
                        targetAgent.AbilityMgr.AddPreBuff(BuffId, BuffDration, BuffCount, false);
                    }
                }
                else
                {
                    var targetPart = Singleton<BattleManager2D>.Instance.GetAgentPartByGameObject(target);
                    if (targetPart && XUtil.AreOppositeSide(SideCode, targetPart.ParentAgent.SideCode))
                    {
                        // Parts get their direction only from movement.x and no block or defence
                        // options; a non-zero result counts as a valid hit on the parent agent.
                        var partResult = targetPart.TakeAttack(Owner.Target, movement.x > 0, Attack, Strength, SpecifyDistance, HitMoveDistance, AttackType, playHurtSound: TargetPlayHurtSound, hitPos: checkPos);
                        if (partResult != 0)
                        { // 击中目标
                            OnHittingValidTarget(currHit, targetPart.ParentAgent, movement);
                            targetPart.ParentAgent.AbilityMgr.AddPreBuff(BuffId, BuffDration, BuffCount, false);
                        }
                        if (DamageShield > 0 && partResult == EAttackResult.Hit)
                        {
                            if (targetPart.ParentAgent.Properties.HasShield)
                                targetPart.ParentAgent.Properties.Shield.Consume(DamageShield);
                        }
                        if (AttackDispel && partResult == EAttackResult.Hit)
                        {
                            targetPart.BeDispel(Owner.Target, ignoreWeakAnim: true, dispelToRight: _velocity.Value.x > 0);
                        }
                    }
                }
            }
        }
        return checkPos;
    }
    /// <summary>
    /// Returns null when IgnoreGround is set, otherwise the current position, replaced by the first
    /// contact point when the sweep touches ground or an obstacle; only that first contact is used.
    /// </summary>
    private Vector2? CheckGroundHit(Vector2 movement)
    {
        if (IgnoreGround)
        {
            return null;
        }
        Vector2? checkPos = transform.position;
        _contactFilter.SetLayerMask(XUtil.GetGGC().GroundLayerMask | XUtil.GetGGC().ObstacleLayerMask);
        int cnt2 = _collider.Cast(movement, _contactFilter, _hitResults, movement.magnitude);
        if (cnt2 > 0)
        {
            RaycastHit2D currHit = _hitResults[0];
            checkPos = currHit.point;
            if (SpawnChildrenMode == ESpawnChildMode.OnHitGround)
            {
                _spawnPos = checkPos.Value;
                SpawnChildrenBullets();
            }

            // Example: velocity (4, -3) on a floor with normal (0, 1) and factor 0.5 reflects to
            // (4, 3) and scales to (2, 1.5). Moving away from the surface leaves the velocity
            // alone, and a speed of about 0.32 or less (squared 0.1) finishes the bullet.
            if (BounceFactor > 0 && _velocity != null)
            {
                if (_velocity.Value.sqrMagnitude > 0.1f)
                {
                    if (Vector3.Dot(_velocity.Value, currHit.normal) < 0)
                    {
                        _velocity = Vector3.Reflect(_velocity.Value, currHit.normal) * BounceFactor;
                        Singleton<AudioManager>.Instance.PlaySouldClip3D(BounceSound, XUtil.GetAudioABNameByCharacter(), checkPos.Value);
                    }
                }
                else
                {
                    RuningFinally(checkPos.Value);
                }
            }
            else
            {
                RuningFinally(checkPos.Value);
            }
        }
        return checkPos;
    }

    /// <summary>
    /// Turns the bullet around: the blocker becomes its owner, its side flips, Attack is scaled by
    /// BlockBulletDamageFactor, the velocity reverses (and the aim with AlignOnVelocity), and
    /// _lifeTimer returns to StandbyDuration for a fresh FlyDuration with penetration reset. Player
    /// blocks also update platform stats and battle records.
    /// </summary>
    private void BeBlocked(BaseAgent blocker)
    {
        Owner.SetNewTarget(blocker);
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgent(blocker))
        {
            var platform = Singleton<PlatformManager>.Instance;
            platform.IncreaseStat(EStat.NumBlocks, 1);
            platform.IncreaseStat(EStat.NumBlockBullets, 1);

            var battle = Singleton<BattleManager2D>.Instance;
            battle.IncreaseBattleRecord(EBattleRecord.BlockAttack, 1);
            battle.IncreaseBattleRecord(EBattleRecord.BlockBullet, 1);
        }

        SideCode = XUtil.GetOppositeSideCode(SideCode);
        Attack *= XUtil.GetGGC().BlockBulletDamageFactor;
        _lifeTimer = StandbyDuration;
        _recycleTimer = 0;

        _startRecycleDelay = false;
        _peneCount = 0;
        IsWaitingForRecycle = false;

        if (AlignOnVelocity)
        {
            AimToDirection(-_aimDir);
        }
        _velocity = -_velocity;

        _autoAimTargetPos = null;
    }

    /// <summary>
    /// Records the defender with a HitInterval cooldown and counts it toward penetration; e.g. with
    /// PenetrateLevel 0 the first defence finishes the bullet, with 2 the third contact does.
    /// Otherwise the explode effect and hit sound play and flight continues.
    /// </summary>
    private void BeDefenced(RaycastHit2D currHit, Vector2 movement)
    {
        _hittedObj.Add(currHit.collider.gameObject, new XParamEx<float>(0, HitInterval));
        _peneCount++;
        if (_peneCount > PenetrateLevel)
        {
            RuningFinally(currHit.point);
        }
        else
        {
            Singleton<SpriteFxManager>.Instance.PlaySpriteFxWithDirection(ExplodeSpriteFx, currHit.point, movement);
            Singleton<FXManager>.Instance.PlayFx(ExplodeFxId, currHit.point, ordererInfo: new string[] { name, "play explode fx", ExplodeFxId.ToString() });
            Singleton<AudioManager>.Instance.PlaySouldClip3D(HitSound, XUtil.GetAudioABNameByCharacter(), currHit.point);
        }
    }

    /// <summary>
    /// Same cooldown and penetration rule as BeDefenced; in between it reports CarrierEvent when
    /// the trigger is CarriorEvent, otherwise CarrierHit, to the carrier if one is set and the
    /// trigger is not None.
    /// </summary>
    private void OnHittingValidTarget(RaycastHit2D currHit, BaseAgent targetAgent, Vector2 movement)
    {
        _hittedObj.Add(currHit.collider.gameObject, new XParamEx<float>(0, HitInterval));
        _peneCount++;

        if (_castCarrior && _carriorTrigger != EBulletCarriorTrigger.None)
        {
            ECombatEventType type = ECombatEventType.CarrierHit;
            if (_carriorTrigger == EBulletCarriorTrigger.CarriorEvent)
            {
                type = ECombatEventType.CarrierEvent;
            }
            _castCarrior.Target.OnCombatEvent(type, targetAgent);
        }

        if (_peneCount > PenetrateLevel)
        {
            RuningFinally(currHit.point);
        }
        else
        {
            Singleton<SpriteFxManager>.Instance.PlaySpriteFxWithDirection(ExplodeSpriteFx, currHit.point, movement);
            Singleton<FXManager>.Instance.PlayFx(ExplodeFxId, currHit.point, ordererInfo: new string[] { name, "play explode fx", ExplodeFxId.ToString() });
            Singleton<AudioManager>.Instance.PlaySouldClip3D(HitSound, XUtil.GetAudioABNameByCharacter(), currHit.point);
        }
    }

    #endregion

    /// <summary>
    /// Fans out ChildrenCount children from a base angle of ChildAngleOffset, plus the parent's aim
    /// angle when AlignChildBaseAngleWithParent is set, in steps of ChildDeltaAngle, each placed
    /// ChildDistanceOffset from _spawnPos. Example: offset 90, aim to the right, 3 children, delta
    /// 30 give 90, 120 and 150 degrees.
    /// </summary>
    private void SpawnChildrenBullets()
    {
        float angle0 = ChildAngleOffset;
        if (AlignChildBaseAngleWithParent)
        {
            angle0 += Vector2.SignedAngle(Vector2.right, _aimDir);
        }

        for (int i = 0; i < ChildrenCount; i++)
        {
            float angle = Mathf.Deg2Rad * (angle0 + i * ChildDeltaAngle);
            var birthDirection = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            Vector3 birthPos = _spawnPos + (Vector3)(birthDirection.normalized * ChildDistanceOffset);

            // Example: ChildAttack 10, ChildInheritAttackFactor 0.5 and Attack 40 give 30 before
            // the difficulty factor is applied.
            float childAttack = (ChildAttack + ChildInheritAttackFactor * Attack) * XUtil.GetAttackFactorByDifficulty();
            Singleton<BattleManager2D>.Instance.SpawnBullet(ChildBulletPrefab,
                new OrderInfo_Bullet(birthPos, Vector3.zero, birthDirection,
                Owner.Target, InverseSideCode ? XUtil.GetOppositeSideCode(SideCode) : SideCode, atkType: ChildAttackType,
                atk: childAttack,
                str: ChildStrength + ChildInheritStrengthFactor * Strength,
                specifyDistance: ChildSpecifyDistance,
                hitMoveDistance: ChildHitMoveDistance,
                peneLv: ChildPenetrate,
                atkDispel: ChildAttackDispel));
        }
    }

    #region Utilty structure

    /// <summary>
    /// One object whose hiding is delayed during recycling; entries sort by Delay, and this
    /// CompareTo places any entry after null.
    /// </summary>
    [Serializable]
    public class DelayRecycle : IComparable<DelayRecycle>
    {
        public GameObject DelayObject;
        public float Delay;
        public DelayRecycle()
        {
        }
        public int CompareTo(DelayRecycle other)
        {
            if (other == null)
            {
                return 1;
            }
            return Delay.CompareTo(other.Delay);
        }
        /// <summary>
        /// Hides the object once the recycle time is strictly greater than Delay and its transform
        /// reports no active child; a missing object is skipped.
        /// </summary>
        public void TryToDeactive(float time)
        {
            if (time > Delay && DelayObject && !DelayObject.transform.IsAnyChildAcitve())
            {
                DelayObject.SetActive(false);
            }
        }
        /// <summary>
        /// A missing object counts as inactive, so it never holds up IsOutOfRecycleTime.
        /// </summary>
        public bool IsActive()
        {
            return DelayObject ? DelayObject.activeSelf : false;
        }
    }
    /// <summary>
    /// CheckGroundHit reads OnHitGround, UpdateSpawnChildren reads Periodicity, and
    /// FinishWhenReachLifeLimit and RuningFinally read OnFinalFinish; NoChildren matches none of
    /// these checks.
    /// </summary>
    public enum ESpawnChildMode
    {
        NoChildren,     // 没有子弹
        OnHitGround,    // 碰到地面生成子弹
        Periodicity,    // 周期性地生成子弹
        OnFinalFinish,  // 生命周期结束前，爆炸时生成子弹
    }
    #endregion
    #region References
    /// <summary>
    /// All descendants, for enabling and hiding parts, and direct children only, for 3D aiming;
    /// both are filled once in Awake.
    /// </summary>
    private List<Transform> _childrenRecursive = new List<Transform>();
    private List<Transform> _children = new List<Transform>();
    #endregion
}
