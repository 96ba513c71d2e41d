/*
 * Spawns a physics-driven reward pickup that pops out with a random or hit-directed velocity,
 * falls, and is granted once the player touches it. Each FixedUpdate does three things in order:
 * it pulls the pickup toward a nearby player, keeps it inside the current stage, and casts its
 * collider against the player layer. A hit on that cast calls DoReward. The lifetime timer and
 * ground contact decide when the drop becomes collectible. With AlwaysGet, the reward is also
 * granted when the lifetime runs out or the stage stops being ready. OnEnable resets all state, so
 * an instance can be enabled again and reward again.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(CircleCollider2D))]
public class DropRewardTrigger : MonoBehaviour
{
    public int Soul = 0;

    public bool HasItem = false;
    public int ItemId = 0;
    public int ItemCount = 1;

    public bool HasBuff;
    public int BuffId;
    public float BuffDuration = 3f;
    public int BuffCount = 1;

    /// <summary>
    /// Seconds of scaled time after which the drop stops being collectible; with AlwaysGet, this is
    /// also when the reward is granted automatically.
    /// </summary>
    [Range(3f,120f)]
    public float LifeLimit = 10f;

    public int RewardFxId = -1;

    public string HitGroundSound;

    public bool SimulateHit = false;
    /// <summary>
    /// Min (x) and max (y) of the random horizontal speed used by SimulateVelocity; the sign comes
    /// from Direction.
    /// </summary>
    public Vector2 SimulateHitVelocityX = new Vector2(3f, 5f);
    public Vector2 SimulateHitVelocityY = new Vector2(3f, 5f);


    /// <summary>
    /// When set, the reward is granted without a pickup once LifeLimit passes or the stage stops
    /// being ready.
    /// </summary>
    public bool AlwaysGet = false;

    /// <summary>
    /// 是否准备获取奖励
    /// </summary>
    public bool IsReadyToBeObtained { get { return !IsWaitingForRecycle && ( _lifeTimer > XUtil.GetGGC().DropRewardObtainDelay || _hasTouchedGround) ; } }

    /// <summary>
    /// 是否等待回收
    /// </summary>
    public bool IsWaitingForRecycle { get { return _hasFinished || _lifeTimer > LifeLimit; } } 

    private Collider2D _collider;
    private Rigidbody2D _rigidBody;

    private float _lifeTimer;
    private Vector2 _direction;

    private bool _hasFinished;
    private bool _hasTouchedGround;

    private ContactFilter2D _contactFilter = new ContactFilter2D();
    private RaycastHit2D[] _raycastHits = new RaycastHit2D[4];

    public Vector2 Direction
    {
        get { return _direction; }
        set
        {
            _direction = value;

            // Only a non-zero direction re-rolls the velocity; setting Vector2.zero just stores
            // it.
            if (value != Vector2.zero)
            {
                SimulateVelocity();
            }
        }
    }

    void Awake()
    {
        gameObject.layer = XUtil.GetGGC().RigidRewardLayer;

        _collider = GetComponent<Collider2D>();
        // Kept solid rather than a trigger so the drop lands and bounces on ground and raises
        // OnCollisionEnter2D.
        _collider.isTrigger = false;

        _rigidBody = GetComponent<Rigidbody2D>();
        _rigidBody.drag = 0f;

        // Restricts the Cast in FixedUpdate to colliders on the player layers.
        _contactFilter.SetLayerMask(XUtil.GetGGC().PlayerLayerMask);
    }

    void OnEnable()
    {
        Singleton<StageManager>.Instance.AddStageReadyListoner(OnStageReadyChanged);

        // Resetting here lets a re-enabled instance reward again, since DoReward only runs while
        // _hasFinished is false.
        _hasFinished = false;
        _hasTouchedGround = false;
        _lifeTimer = 0f;
        _rigidBody.gravityScale = 1f;

        RandomizeOriginVelocity();
    }

    void OnDisable()
    {
        Singleton<StageManager>.Instance.RemoveStageReadyListoner(OnStageReadyChanged);
    }

    void FixedUpdate()
    {
        BeSuckedToPlayer();

        if (Singleton<StageManager>.Instance.CurrStage)
        {
            // Clamped before the pickup test, so the Cast runs from the in-stage position.
            transform.position = Singleton<StageManager>.Instance.CurrStage.GetValidPositionInStage(transform.position);
        }

        // Casting only the default contact offset upward acts as a touch test; up to four hits are
        // stored, and only the first hit point places the floating number.
        if (IsReadyToBeObtained && Singleton<BattleManager2D>.Instance.IsPlayerAgentValid && _collider.Cast(Vector2.up, _contactFilter, _raycastHits, Physics2D.defaultContactOffset) > 0)
        {
            var point = _raycastHits[0].point;

            Singleton<UIBattle>.Instance.CreateFloatingNumber(EFloatingTextType.SoulReward, (uint)Soul, XUtil.GetRandomPositionAround2D(point, 0.25f));
            DoReward();
        }
    }

    void Update()
    {
        // Uses scaled time, so the lifetime does not advance while the time scale is zero.
        _lifeTimer += Time.deltaTime;

        if (_lifeTimer > LifeLimit && AlwaysGet && !_hasFinished)
        {
            DoReward();
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer == XUtil.GetGGC().GroundLayerId)
        {
            // Touching ground makes the drop collectible at once, without waiting for
            // DropRewardObtainDelay; the sound plays on every ground collision, so each bounce is
            // heard.
            _hasTouchedGround = true;

            Singleton<AudioManager>.Instance.PlaySouldClip3D(HitGroundSound, XUtil.GetAudioABNameByCharacter(), transform.position, false);
        }
    }

    private void DoReward()
    {
        // This guard fires the reward once per enable, even though the touch, lifetime and
        // stage-ready paths can all reach it.
        if (!_hasFinished)
        {
            _hasFinished = true;

            var agent = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;

            // Only positive Soul values are added.
            if (Soul > 0)
            {
                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(Soul);
            }

            //任务道具奖励逻辑
            if (HasItem)
            {
                Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(ItemId, ItemCount);
            }

            if (HasBuff)
            {
                agent.AbilityMgr.AddPreBuff(BuffId, BuffDuration, BuffCount, false);
            }

            Singleton<FXManager>.Instance.PlayFx(RewardFxId, transform.position, null, null, name, "do reward", RewardFxId.ToString());
        }
    }

    private void RandomizeOriginVelocity()
    {
        // Hit-simulated drops skip this and get their velocity later from the Direction setter.
        if (SimulateHit)
            return;

        // The int overloads of Random.Range exclude the max, so horizontal speed is 1 to 4 with a
        // random sign and vertical speed is 3 or 4.
        _rigidBody.velocity = new Vector2(Random.Range(1, 5) * (XMath.ChanceCheck(0.5f) ? 1 : -1), Random.Range(3, 5));
    }

    public void SimulateVelocity()
    {
        if (SimulateHit && Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
        {
            // Only exactly Vector2.right counts as right; any other non-zero direction sends the
            // drop left.
            var IsRight = (Direction == Vector2.right);

            _rigidBody.velocity = new Vector2(Random.Range(SimulateHitVelocityX.x, SimulateHitVelocityX.y) * (IsRight ? 1 : -1), Random.Range(SimulateHitVelocityY.x, SimulateHitVelocityY.y));
        }
        
    }

    private void BeSuckedToPlayer()
    {
        if (IsReadyToBeObtained && Singleton<BattleManager2D>.Instance.IsPlayerAgentValid )
        {
            Vector2 agentCenter = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.CenterPos;
            Vector2 deltaPos = agentCenter - (Vector2)transform.position;
            // Comparing squared range with squared distance avoids a square root; with a range of
            // 2, a drop 1.5 away (2.25 < 4) is pulled with a constant force of 10 each physics
            // step.
            float minDis = XUtil.GetGGC().DropRewardSuckionRange*XUtil.GetGGC().DropRewardSuckionRange;

            if ( Vector2.SqrMagnitude(deltaPos) < minDis)
            {
                _rigidBody.AddForce(deltaPos.normalized * 10f);
            }
        }
    }

    private void OnStageReadyChanged(bool ready)
    {
        // Leaving a stage grants any AlwaysGet reward that was not collected.
        if (!ready && AlwaysGet && !_hasFinished)
        {
            DoReward();
        }
    }
}
