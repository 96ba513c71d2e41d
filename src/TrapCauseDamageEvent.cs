/*
 * Deals a trap hit when the state reaches AttackTime in each animation loop, using the Collider2D
 * on the animator's object as the hit area. Awake builds a layer filter from CanAttackMonster and
 * IgnorePlayer, and state entry finds the collider and resets the trigger. Each shot sweeps the
 * collider a short distance and damages, knocks back and plays an effect for every live, non-weak
 * agent or body-part owner it touches.
 */
using UnityEngine;

public class TrapCauseDamageEvent : StateMachineBehaviour
{
    [Header("伤害范围通过所属GameObject的Collider2D判定")]

    [Range(0, 1)]
    public float AttackTime;

    public float Damage;

    public int Strength;
    public int HitFxId;

    public bool CanAttackMonster;

    public bool IgnorePlayer;

    public bool AttackAlignDirection;

    private Collider2D _collider;
    private ContactFilter2D _contactFilter = new ContactFilter2D();
    private RaycastHit2D[] _hitResults = new RaycastHit2D[32];

    private AnimOneShotTrigger _trigger;

    void Awake()
    {
        // Default looping trigger: one attack per loop, not only per entry.
        _trigger = new AnimOneShotTrigger(AttackTime);

        int layerMask = 0;
        if (CanAttackMonster)
        {
            layerMask = XUtil.GetGGC().EnemyLayerMask | XUtil.GetGGC().FlyEnemyLayerMask;
        }

        if (!IgnorePlayer)
        {
            layerMask = layerMask | XUtil.GetGGC().PlayerLayerMask;
        }

        // Each flag adds a group of layers; with CanAttackMonster off and IgnorePlayer on, the
        // mask is 0 and no layer matches.
        _contactFilter.SetLayerMask(layerMask);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!(bool)_collider)
        {
            _collider = animator.GetComponent<Collider2D>();
        }

        if ((bool)_collider)
        {
            _trigger.Reset();
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                CastAttack();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if ((bool)_collider)
        {            
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                CastAttack();
            }
        }
    }

    void CastAttack()
    {
        if ((bool)_collider)
        {
            int hitCount = 0;
            // Sweeps the collider 0.0625 units to the right to collect touching targets, keeping
            // at most 32 hits in the reused buffer. Hits are not de-duplicated, so a target seen
            // by several colliders is struck once per hit.
            hitCount = _collider.Cast(Vector2.right, _contactFilter, _hitResults, 0.0625f);
            for (int i = 0; i < hitCount; ++i)
            {
                RaycastHit2D hit = _hitResults[i];
                GameObject hitObject = hit.collider.gameObject;
                Vector2 hitPoint = hit.point;

                // 攻击逻辑
                BaseAgent hitAgent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(hitObject);
                // Multi-part agents are skipped here and damaged through their body parts below.
                if ((bool)hitAgent && !hitAgent.IsMultiPartMode && !hitAgent.IsWeak && !hitAgent.IsDead)
                {
                    // Knockback side: with AttackAlignDirection, a positive x scale on the trap
                    // means true; otherwise it is true when the target is to the right of the
                    // trap.
                    bool flag = AttackAlignDirection ? _collider.transform.localScale.x > 0 : hitAgent.CenterPos.x > _collider.transform.position.x;
                    hitAgent.TakeDamage(null, Damage, true, null);
                    hitAgent.ActHit(Strength, flag);
                    Singleton<FXManager>.Instance.PlayFx(HitFxId, hitPoint, null, null, new string[] { name, HitFxId.ToString() });
                }

                AgentBodyPart hitAgentPart = Singleton<BattleManager2D>.Instance.GetAgentPartByGameObject(hitObject);
                if ((bool)hitAgentPart && (bool)hitAgentPart.ParentAgent
                    && !hitAgentPart.ParentAgent.IsWeak && !hitAgentPart.ParentAgent.IsDead)
                {
                    bool flag = AttackAlignDirection ? _collider.transform.localScale.x > 0 : hitAgentPart.ParentAgent.CenterPos.x > _collider.transform.position.x;
                    hitAgentPart.ParentAgent.TakeDamage(null, Damage, true, null);
                    hitAgentPart.ParentAgent.ActHit(Strength, flag);
                    Singleton<FXManager>.Instance.PlayFx(HitFxId, hitPoint, null, null, new string[] { name, HitFxId.ToString() });
                }
            }
        }
    }
}
