/*
 * Deals trap damage over an interval of each animation loop, using the Collider2D on the
 * animator's object as the hit area; the player layer is always included, and enemy layers are
 * added with CanAttackMonster. The interval trigger reports both entering and leaving [StartTime,
 * EndTime], and each report casts an attack, so a loop attacks at the window's start and again
 * just after its end. Damaged objects are remembered in _attacked until the next state entry, so
 * each is hurt at most once per entry across loops.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapCauseDamageInterval : StateMachineBehaviour
{
    [Header("伤害范围通过所属GameObject的Collider2D判定")]

    [Range(0, 1)]
    public float StartTime;
    [Range(0, 1)]
    public float EndTime = 1.0f;

    public float Damage;

    public int Strength;
    public int HitFxId;

    public bool CanAttackMonster;

    public bool AttackAlignDirection;

    private Collider2D _collider;
    private AnimIntervalTrigger _trigger;
    

    private ContactFilter2D _contactFilter = new ContactFilter2D();
    private RaycastHit2D[] _hitResults = new RaycastHit2D[32];

    private HashSet<GameObject> _attacked = new HashSet<GameObject>();

    void Awake()
    {
        // Start and end are copied here and swapped if reversed; a 0–1 window attacks only once
        // per entry.
        _trigger = new AnimIntervalTrigger(StartTime, EndTime);
        int layerMask = CanAttackMonster ? 
            XUtil.GetGGC().PlayerLayerMask | XUtil.GetGGC().EnemyLayerMask | XUtil.GetGGC().FlyEnemyLayerMask : XUtil.GetGGC().PlayerLayerMask;
        _contactFilter.SetLayerMask(layerMask);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Clearing here lets targets be hit again on each new visit to the state.
        _attacked.Clear();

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
            // Example with 0.2–0.6: attacks on the first update at or past 0.2 and on the first
            // update past 0.6; later loops repeat this but skip objects already damaged.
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
            hitCount = _collider.Cast(Vector2.right, _contactFilter, _hitResults, 0.0625f);
            for(int i = 0; i < hitCount; ++i)
            {
                RaycastHit2D hit = _hitResults[i];
                // The dedupe key is the hit collider's object, so other colliders of the same
                // agent count as separate keys.
                GameObject hitObject = hit.collider.gameObject;
                Vector2 hitPoint = hit.point;

                // 已经攻击过这个角色了
                if(_attacked.Contains(hitObject))
                {
                    continue;
                }

                // 攻击逻辑
                BaseAgent hitAgent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(hitObject);
                if ((bool)hitAgent && !hitAgent.IsMultiPartMode && !hitAgent.IsWeak && !hitAgent.IsDead)
                {
                    bool flag = AttackAlignDirection ? _collider.transform.localScale.x > 0 : hitAgent.CenterPos.x > _collider.transform.position.x;
                    hitAgent.TakeDamage(null, Damage, true, null);
                    hitAgent.ActHit(Strength, flag);
                    hitAgent.StartFlashHit();
                    Singleton<FXManager>.Instance.PlayFx(HitFxId, hitPoint, null, null, new string[] { name, HitFxId.ToString() });
                    // Only damaged objects are recorded, so a target skipped as weak or dead can
                    // still be hit by a later cast in this entry.
                    _attacked.Add(hitObject);
                }

                AgentBodyPart hitAgentPart = Singleton<BattleManager2D>.Instance.GetAgentPartByGameObject(hitObject);
                if ((bool)hitAgentPart && (bool)hitAgentPart.ParentAgent
                    && !hitAgentPart.ParentAgent.IsWeak && !hitAgentPart.ParentAgent.IsDead)
                {
                    bool flag = AttackAlignDirection ? _collider.transform.localScale.x > 0 : hitAgentPart.ParentAgent.CenterPos.x > _collider.transform.position.x;
                    hitAgentPart.ParentAgent.TakeDamage(null, Damage, true, null);
                    hitAgentPart.ParentAgent.ActHit(Strength, flag);
                    hitAgentPart.ParentAgent.StartFlashHit();
                    Singleton<FXManager>.Instance.PlayFx(HitFxId, hitPoint, null, null, new string[] { name, HitFxId.ToString() });
                    _attacked.Add(hitObject);
                }
            }
        }
    }
}
