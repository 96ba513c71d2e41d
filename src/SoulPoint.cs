/*
 * Defines the spawn parameters for a soul pickup and the pooled pickup itself. After Init, the
 * unit flies off at a random speed and slows down; once SuctionDelay has passed, it accelerates
 * toward the player agent. Once within the collider radius of the current player agent, it grants
 * souls and refills skills, then counts down RecycleDelay before flagging itself for recycling.
 * OnRecycle clears it for reuse, and ForceFinish grants any unclaimed reward at once.
 */
using UnityEngine;

#region 本地魂数据结构
/// <summary>
/// 生成魂点的参数
/// </summary>
public class OrderInfo_SoulPoint : OrderInfo
{
    /// <summary>
    /// 魂量
    /// </summary>
    public int SoulAmount;
    /// <summary>
    /// 出生方向
    /// </summary>
    public Vector2 StartDir;

    /// <param name="soulAmount">魂量</param>
    /// <param name="startDir">出生方向</param>
    public OrderInfo_SoulPoint(int soulAmount, Vector2 startDir)
    {
        this.SoulAmount = soulAmount;
        this.StartDir = startDir;
    }
}
#endregion

[RequireComponent(typeof(CircleCollider2D))]
public class SoulPointUnit : MonoBehaviour
{
    private CircleCollider2D _collider;
    public bool IsWaitingForRecycle { get; private set; }

    private int _soulAmount;
    private Vector2 _velocity;
    private float _lifeTimer;
    /// <summary>
    /// Null while flying; set to RecycleDelay on pickup, which stops movement and marks the reward
    /// as granted.
    /// </summary>
    private float? _recycleCountDown;

    [Range(0, 50)]
    public float MinStartSpeed = 10;
    [Range(0, 50)]
    public float MaxStartSpeed = 20;
    [Range(0, 10)]
    public float Damp = 0.1f;
    [Range(0, 3)]
    public float SuctionDelay = 1.0f;
    [Range(0, 80)]
    public float SuctionForce = 40;
    [Range(0, 50)]
    public float TopSpeed = 15;
    public int FinishFxId = -1;
    [Range(0, 4)]
    public float RecycleDelay = 1;
    [Range(0, 10)]
    public float SkillCoolDown = .5f;

    /// <summary>
    /// Held as an XWeakRef and tested for truth before each pull toward the agent.
    /// </summary>
    private XWeakRef<BaseAgent> _playerAgent = new XWeakRef<BaseAgent>(null);

    private void Awake()
    {
        _collider = GetComponent<CircleCollider2D>();
        // Pickup is detected by distance in Update, so the collider supplies its trigger flag and
        // its radius.
        _collider.isTrigger = true;
    }

    private void Update()
    {
        if (IsWaitingForRecycle)
            return;
        if (_recycleCountDown.HasValue)
        {
            _recycleCountDown -= Time.deltaTime;
            if (_recycleCountDown.Value < 0)
                IsWaitingForRecycle = true;
            return;
        }

        // Clamped before moving, so suction added at the end of a frame can exceed TopSpeed only
        // until the next frame.
        _velocity = Vector2.ClampMagnitude(_velocity, TopSpeed);
        _lifeTimer += Time.deltaTime;
        transform.position += (Vector3)_velocity * Time.deltaTime;
        // Frame-rate tolerant damping: with Damp 0.1 and a 0.02 s frame, the velocity is
        // multiplied by 1/1.002.
        _velocity *= 1 / (1 + Damp * Time.deltaTime);
        if (_playerAgent && _lifeTimer > SuctionDelay)
        {
            var dir = _playerAgent.Target.CenterPos - (Vector2)transform.position;
            var attactSpeed = dir.normalized * SuctionForce;
            _velocity += attactSpeed * Time.deltaTime;
        }
        // Compares squared distance with the squared collider radius, avoiding a square root.
        if (_lifeTimer > SuctionDelay && (((Vector2)transform.position - Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.CenterPos).sqrMagnitude < _collider.radius * _collider.radius))
        {
            Singleton<AudioManager>.Instance.PlayUISound(EUISound.GetSoul);
            Singleton<UIBattle>.Instance.CreateFloatingNumber(EFloatingTextType.SoulReward, (uint)_soulAmount, XUtil.GetRandomPositionAround2D(transform.position, 0.25f));
            Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(_soulAmount);
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.FillAllSkills(SkillCoolDown);
            // Setting the countdown sends every later Update into the early branch, so the reward
            // is granted only once per Init.
            _recycleCountDown = RecycleDelay;
            if (FinishFxId != -1)
                Singleton<FXManager>.Instance.PlayFx(
                    FinishFxId,
                    transform.position,
                    null, null,
                    name, FinishFxId.ToString()
                    );
        }
    }

    public void Init(int soulAmount, Vector2 startDir, BaseAgent playerAgent)
    {
        IsWaitingForRecycle = false;
        _soulAmount = soulAmount;
        // A zero startDir normalizes to zero, so the unit then starts at rest.
        _velocity = startDir.normalized * UnityEngine.Random.Range(MinStartSpeed, MaxStartSpeed);
        _lifeTimer = 0;
        _recycleCountDown = null;
        _playerAgent.SetNewTarget(playerAgent);
    }

    public void OnRecycle()
    {
        IsWaitingForRecycle = true;
        _recycleCountDown = null;
        _soulAmount = 0;
        _velocity = Vector2.zero;
        _playerAgent.SetNewTarget(null);
    }

    public void ForceFinish()
    {
        // A unit already collected or recycled pays nothing here, so the reward is not granted
        // twice.
        if (!_recycleCountDown.HasValue && !IsWaitingForRecycle)
        {
            Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(_soulAmount);
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.FillAllSkills(SkillCoolDown);
        }
        IsWaitingForRecycle = true;
        _recycleCountDown = null;
    }
}
