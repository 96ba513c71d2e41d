/*
 * Runs a body part's hit detection and how it takes hits, then defines small data holders for
 * forced movement, attack state, attached effects, screen shake and animation-parameter tweens. An
 * attacking part sets its phase with StartPreAttack, StartHit or StopHit. Each Update then sweeps
 * its trigger collider from the position recorded in the last LateUpdate to the current one.
 * Anything the sweep finds is either logged as about to be hit or sent to BattleManager2D as an
 * attack. When a part is struck, TakeAttack settles defence, damage, knockback, effects and combat
 * events for the parent agent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class AgentBodyPart : MonoBehaviour {
    public enum EAttackPhase {   
        None,
        PreAttack,
        Hitting,
    }

    private EAttackPhase _attackPhase;
    /// <summary>
    /// The setter clears both target sets only when the phase really changes. A second StartHit
    /// during Hitting keeps _attackedObject, so targets already struck stay skipped until the phase
    /// leaves Hitting.
    /// </summary>
    public EAttackPhase AttackPhase {
        get { return _attackPhase; }
        private set {
            if(_attackPhase != value) {
                _attackPhase = value;
                _objInPreAttackRange.Clear();
                _attackedObject.Clear();
            }
        }
    }

    /// <summary>
    /// Update does nothing without a parent, and TakeAttack returns Miss. Awake registers the part
    /// with the parent, so the parent must be assigned before the part wakes.
    /// </summary>
    public BaseAgent ParentAgent;
    [Header("进攻部件")]
    public bool CanAttack;
    [Header("受击部件")]
    public bool CanTakeDamage;
    /// <summary>
    /// Added to the parent's Toughness before it is subtracted from the incoming strength, so a
    /// positive value makes this part harder to stagger.
    /// </summary>
    public float ToughnessAdd;

    [Header("Debug")]
    public bool ShowAttackRegion;

    private Rigidbody2D _rigidbody;
    private Collider2D _collider;

    public string PartName = "Body";

    /// <summary>
    /// Scales incoming damage in TakeAttack before the parent applies it. For example, 0.5 halves
    /// the damage taken through this part.
    /// </summary>
    public float TakeDamageFactor = 1f;

    public bool CanHitFlash = true;
    
    public Vector3 CeterPosition { get { return _collider.bounds.center; } }

    /// <summary>
    /// Set in OnEnable and every LateUpdate. AttackCast sweeps from here to the current transform
    /// position, so the sweep covers only movement made since then.
    /// </summary>
    private Vector2 _prevPosition;

    /// <summary>
    /// Rebuilt every PreAttack frame and read by IsObjectGoingTobeAttacked.
    /// </summary>
    private HashSet<GameObject> _objInPreAttackRange = new HashSet<GameObject>();
    /// <summary>
    /// Objects already struck in the current Hitting phase, so each one takes at most one hit per
    /// phase.
    /// </summary>
    private HashSet<GameObject> _attackedObject = new HashSet<GameObject>();

    private ContactFilter2D _contactFilter;
    /// <summary>
    /// Fixed buffer shared by every cast. Hits past the 32nd are dropped, and each new cast
    /// overwrites the earlier results.
    /// </summary>
    private RaycastHit2D[] _castResults = new RaycastHit2D[32];
    private float _damageFactor = 1f, _strength;
    private bool _specifyDistance;
    private float _hitMoveDistance;
    private EAttackType _attackType;
    private int _hitFxId;
    private bool _chaosAttack;
    private bool _reverseAttackDirection;

    /// <summary>
    /// Forcing the body kinematic, gravity-free and a trigger makes the part follow its transform
    /// and find targets through casts rather than physical contact.
    /// </summary>
    void Awake() {
        _rigidbody = GetComponent<Rigidbody2D>();
        _rigidbody.isKinematic = true;
        _rigidbody.gravityScale = 0f;

        _collider = GetComponent<Collider2D>();
        _collider.isTrigger = true;
        if (ParentAgent) ParentAgent.RegistBodyPart(PartName, this);
    }

    /// <summary>
    /// Resetting _prevPosition stops the first sweep after re-enabling from stretching back to
    /// where the part was disabled. The explicit clears cover the case where the phase is already
    /// None and the setter would skip clearing.
    /// </summary>
    public void OnEnable() {
        _prevPosition = transform.position;
        AttackPhase = EAttackPhase.None;
        _objInPreAttackRange.Clear();
        _attackedObject.Clear();
    }

    void Update() {
        if (!ParentAgent) return;

        if (CanAttack) {
            switch (AttackPhase) {
                case EAttackPhase.None: { break; }
                case EAttackPhase.PreAttack: { PreAttackUpdate(); break; }
                case EAttackPhase.Hitting: { AttackHitUpdate(); break; }
                default: break;
            }
        }
    }
    
    /// <summary>
    /// Runs after every Update, so the next Update's cast spans only the displacement since the end
    /// of this frame.
    /// </summary>
    private void LateUpdate()
    {
        _prevPosition = transform.position;
    }

    /// <summary>
    /// Copies the parent's physics layer onto the part so it is found by the same layer masks as
    /// its agent.
    /// </summary>
    public static void OnParentAgentSpawn(AgentBodyPart part) {
        if (part.ParentAgent)
            part.SetupLayer(part.ParentAgent.gameObject.layer);
    }

    public void SetupLayer(int physicsLayer) {
        this.gameObject.layer = physicsLayer;
    }

    /// <summary>
    /// Measures to the axis-aligned bounds, not the exact shape, and returns 0 inside them.
    /// Example: bounds spanning x 0..2 at the point's height, with a point at x=3, give closest x=2
    /// and a result of 1.
    /// </summary>
    public float GetSqrDistanceByColliderBound(Vector2 checkPos) {
        Vector2 closestPoint = _collider.bounds.ClosestPoint(checkPos);
        float sqrDistance = Vector2.SqrMagnitude(checkPos - closestPoint);
        return sqrDistance;
    }

    public void StartPreAttack() {
        if (CanAttack) AttackPhase = EAttackPhase.PreAttack;
    }
    /// <summary>
    /// The arguments are stored only when CanAttack is true. AttackHitUpdate then reuses them every
    /// frame until the phase changes.
    /// </summary>
    public void StartHit(float damageFactor, float strength, bool specifyDistance, float hitMoveDistance, EAttackType atkType, int hitFxId, bool chaosAttack, bool reverseAttackDirection = false) {
        if (CanAttack) {
            AttackPhase = EAttackPhase.Hitting;
            this._damageFactor = damageFactor;
            this._strength = strength;
            this._specifyDistance = specifyDistance;
            this._hitMoveDistance = hitMoveDistance;
            this._attackType = atkType;
            this._hitFxId = hitFxId;
            this._chaosAttack = chaosAttack;
            this._reverseAttackDirection = reverseAttackDirection;
        }
    }
    public void StopHit() {
        if (CanAttack) AttackPhase = EAttackPhase.None;
    }

    /// <summary>
    /// True if the object was found by the latest pre-attack scan while the parent is alive. During
    /// Hitting it casts afresh, refilling _castResults, and matches any collider the sweep finds,
    /// including objects already struck this phase.
    /// </summary>
    public bool IsObjectGoingTobeAttacked(GameObject obj) {
        if (CanAttack && ParentAgent && !ParentAgent.IsDead && _objInPreAttackRange.Contains(obj))
            return true;
        else if (AttackPhase == EAttackPhase.Hitting) {
            int castResultCount = AttackCast();
            for (int i = 0; i < castResultCount; ++i) {
                var castResult = _castResults[i];
                GameObject findObj = castResult.collider.gameObject;
                if (findObj == obj) return true;
            }
        }
        return false;
    }

    public EAttackResult TakeAttack(BaseAgent source, bool attackToRight, float damage, float strength, 
        bool specifyDistance, float hitMoveDistance, EAttackType atkType, float bladeSoulPoint = 0f, int hitFxId = -1, string hitSpriteFxName = "", Vector2? hitPos = null, 
        bool playHurtSound = true, int shieldDamage = 0) {
        // Invincible or dead parents and parts that can't take damage make the whole attack a
        // Miss, with no combat events.
        if (CanTakeDamage && ParentAgent && !ParentAgent.IsInvicible && !ParentAgent.IsDead) {
            bool isWeak = ParentAgent.IsWeak;
            // How far the attack strength beats total toughness. Example: strength 10, Toughness 6
            // and ToughnessAdd 1 give 3, which GetHitPower turns into an integer hit power.
            float outOftoughnessStr = (strength - (ParentAgent.Properties.Toughness +ToughnessAdd));
            int hitFlyPower = Singleton<ManagerRoot>.Instance.GlobalCfg.GetHitPower(outOftoughnessStr);
            if (!isWeak) {   //防御者和当前角色不处于weak状态
                // The XOR is true when the attack travels against the way the parent faces,
                // meaning the blow comes from the front. It counts only while the parent is
                // defending.
                bool defenceSucceed = (attackToRight ^ ParentAgent.IsFacingRight) && /*当前角色防反*/ ParentAgent.IsDefencing;
                if (defenceSucceed && ParentAgent.CouldDefence()) {
                    // A frontal defence below hit power 3 blocks completely. At 3 or more, EP is
                    // drained by 999 and the hit goes on as normal.
                    if (hitFlyPower < 3) {
                        ParentAgent.ActDefence(outOftoughnessStr, source);
                        return EAttackResult.Defenced;
                    } else {
                        ParentAgent.Properties.Consume(ECharPropType.EP, 999);
                    }
                }

                //不管有没有击飞，只要受击，必然扣除体力，产生混沌，碰撞大招技能
                float actualTakeDamage = ParentAgent.TakeDamage(source, damage * TakeDamageFactor, false, hitPos);

                // The damage number appears at the hit point when one is given, otherwise at the
                // collider's centre.
                Singleton<UIBattle>.Instance.CreateFloatingNumberAroundPos(ParentAgent.SideCode == ESideCode.Monster ? EFloatingTextType.DamageNumber_Enemy : EFloatingTextType.DamageNumber_Player
                    , (uint)Mathf.Round(actualTakeDamage)
                    , hitPos.HasValue ? (Vector3)hitPos.Value : _collider.bounds.center, 0.5f);

                // Each hit that lands halves any remaining dizziness.
                if (ParentAgent.DizzyDuration > 0)
                    ParentAgent.DizzyDuration *= 0.5f;

                //源角色对self产生混沌
                ParentAgent.AbilityMgr.ResponseCombatEvent(atkType == EAttackType.Mark ? ECombatEventType.HitByMark : ECombatEventType.BeAttacked, source);

                // Camera shake and knockback only happen when strength exceeds toughness. Power 1
                // gives a weak shake, 2 a normal one, and 3 or more a strong one.
                if (hitFlyPower > 0) {
                    ECameraShake shakeType = hitFlyPower == 1 ? ECameraShake.Weak : hitFlyPower == 2 ? ECameraShake.Normal : ECameraShake.Strong;
                    Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraShake(shakeType);

                    // With a source agent the knockback is directional and uses hit power. Without
                    // one, the overload gets the raw strength cast to int.
                    if (source) {
                        ParentAgent.ActHit(source, attackToRight, hitFlyPower, specifyDistance, hitMoveDistance);
                    } else {
                        ParentAgent.ActHit((int)strength);
                    }
                }
                if(CanHitFlash) ParentAgent.StartFlashHit();

                ParentAgent.HitShake();

                // Shield loss is the per-attack-type amount plus shieldDamage, applied only when
                // the total is positive.
                if (ParentAgent.Properties.HasShield) {
                    int consumeShield = XUtil.GetShieldConsumeByAttackType(atkType);
                    consumeShield += shieldDamage;
                    if(consumeShield > 0) ParentAgent.Properties.Shield.Consume(consumeShield);
                }

                // The hit effect is delayed by 0.05 seconds through a coroutine on this part.
                StartCoroutine(PlayHitFx(hitFxId, hitSpriteFxName, attackToRight, 0.05f, hitPos));
                if(playHurtSound) ParentAgent.PlayHurtSound();

                //全局护盾能量回复 

                Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeEquipedArtifactMana((int)bladeSoulPoint);
            }

            // These attacker events fire for weak targets too, even though the damage block above
            // is skipped for them.
            if(source) {
                var hitEventType = XUtil.GetHitCombatEvent(atkType);
                source.AbilityMgr.ResponseCombatEvent(hitEventType, ParentAgent);
                if (atkType != EAttackType.Mark) {
                    // SpellAtk through SpellAtk5 count as spell hits. Every other non-Mark type
                    // counts as a physical hit. Mark attacks raise only the event from
                    // GetHitCombatEvent.
                    if ( atkType == EAttackType.SpellAtk
                        || atkType == EAttackType.SpellAtk1
                        || atkType == EAttackType.SpellAtk2
                || atkType == EAttackType.SpellAtk3
               || atkType == EAttackType.SpellAtk4

               || atkType == EAttackType.SpellAtk5
                        )
                        source.AbilityMgr.ResponseCombatEvent(ECombatEventType.AnySpellHit, ParentAgent);
                    else
                        source.AbilityMgr.ResponseCombatEvent(ECombatEventType.PhysicsHit, ParentAgent);
                }
            }
            // Weak targets report HitWeakTarget, which tells the caller that no damage was dealt
            // here.
            return isWeak ? EAttackResult.HitWeakTarget : EAttackResult.Hit;
        }
        return EAttackResult.Miss;
    }

    /// <summary>
    /// Only forwards to the parent agent and returns false when there is none.
    /// </summary>
    public bool BeDispel(BaseAgent source, bool ignoreWeakAnim = false, bool? dispelToRight = null) {
        if (ParentAgent) {
            return ParentAgent.BeDispel(source, ignoreWeakAnim, dispelToRight);
        } else return false;
    }

    /// <summary>
    /// The set is rebuilt from scratch each frame, so objects that leave the sweep drop out at
    /// once. Colliders of the parent agent itself are skipped.
    /// </summary>
    private void PreAttackUpdate() {
        _objInPreAttackRange.Clear();
        int castResultCount = AttackCast();
        if (castResultCount > 0) {
            for (int i = 0; i < castResultCount; ++i) {
                var castResult = _castResults[i];
                GameObject findObj = castResult.collider.gameObject;
                var findAgent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(findObj);
                if (ParentAgent == findAgent) continue;
                _objInPreAttackRange.Add(findObj);
            }
        }
    }

    /// <summary>
    /// Sends at most one attack per object per Hitting phase and never targets the parent agent.
    /// </summary>
    private void AttackHitUpdate() {
        int castResultCount = AttackCast();
        if (castResultCount > 0) {
            for (int i = 0; i < castResultCount; ++i) {
                var castResult = _castResults[i];
                Vector2 castPoint = castResult.point;
                GameObject findObj = castResult.collider.gameObject;
                if (_attackedObject.Contains(findObj) || ParentAgent == Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(findObj)) continue;

                var props = ParentAgent.Properties;
                var pAttack = props.Attack;
                switch (_attackType) {
                    case EAttackType.NormalAtk: { pAttack = pAttack * 1f; break; }
                    case EAttackType.FatalAtk: { pAttack = pAttack * props.FatalAttackFactor; break; }
                    case EAttackType.NiceDodgeAtk: { pAttack = pAttack * props.DodgeAttackFactor; break; }
                    case EAttackType.BlockAtk: { pAttack = pAttack * props.BlockAttackFactor; break; }
                    case EAttackType.AirAttack: { pAttack = pAttack * props.AirAttackFactor; break; }
                    case EAttackType.FallAttack: { pAttack = pAttack * props.FallAttackFactor; break; }
                    default: break;
                }
                // The hit direction follows the parent's facing unless the attack asked for it to
                // be reversed.
                var hitToRight = _reverseAttackDirection ? !ParentAgent.IsFacingRight : ParentAgent.IsFacingRight;
                // The strength sent is the agent's own Strength plus the bonus from StartHit. The
                // sweep's contact point becomes the hit position for numbers and effects.
                Singleton<BattleManager2D>.Instance.HandleAttackMessage(ParentAgent, findObj, hitToRight
                    , pAttack * _damageFactor, props.Strength + _strength
                    , _specifyDistance, _hitMoveDistance, _attackType, 0f, _hitFxId, string.Empty, true, true, castPoint);
                _attackedObject.Add(findObj);
            }
        }
    }

    /// <summary>
    /// Sweeps the collider's shape along the frame's displacement. A part that hasn't moved sweeps
    /// a zero-length distance.
    /// </summary>
    private int AttackCast() {
        var castMove = (Vector2)transform.position - _prevPosition;

        int layerMask = 0;
        // Chaos attacks target enemy, flying-enemy and player layers at once. Otherwise a
        // Monster-side parent uses the enemy masks and any other side uses the player mask.
        if (_chaosAttack) {
            layerMask = XUtil.GetGGC().EnemyLayerMask | XUtil.GetGGC().FlyEnemyLayerMask | XUtil.GetGGC().PlayerLayerMask;
        } else {
            layerMask = ParentAgent.SideCode == ESideCode.Monster ? (XUtil.GetGGC().EnemyLayerMask | XUtil.GetGGC().FlyEnemyLayerMask) : XUtil.GetGGC().PlayerLayerMask;
        }
        _contactFilter.SetLayerMask(layerMask);
        int castResultCount = _collider.Cast(castMove, _contactFilter, _castResults, castMove.magnitude);
        return castResultCount;
    }

    /// <summary>
    /// Returns 0 for non-positive damage. Otherwise the damage is scaled by _damageFactor and by
    /// random noise of up to 1%, then floored at 1 before the parent's properties absorb it.
    /// Example: 10 with factor 1 becomes 9.9 to 10.1.
    /// </summary>
    private float TageDamage(BaseAgent source, float damage) {
        if (CanTakeDamage) {

            if (damage <= 0) return 0f;

            float gotDamage = damage * _damageFactor * Random.Range(0.99f, 1.01f);

            float actualTakeDamage = ParentAgent.Properties.TakeDamage(gotDamage < 1f ? 1f : gotDamage);

            // The number's origin is jittered sideways and upward so that numbers from repeated
            // hits don't overlap.
            Vector2 origin = (Vector2)_collider.bounds.center + _collider.offset + new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(0f, 0.5f));

            Singleton<UIBattle>.Instance.CreateFloatingNumber(ParentAgent.SideCode == ESideCode.Monster ? EFloatingTextType.DamageNumber_Enemy : EFloatingTextType.DamageNumber_Player
                , (uint)Mathf.Round(actualTakeDamage), origin);

            if (source) source.OnCauseDamage(actualTakeDamage);
            return actualTakeDamage;
        }
        return 0f;
    }

    /// <summary>
    /// The delay counts scaled deltaTime, so a time scale of 0 holds the effect back until time
    /// resumes.
    /// </summary>
    protected IEnumerator PlayHitFx(int hitFxId, string hitSpriteFxName, bool attackToRight, float delay = 0.05f, Vector2? hitPos = null) {
        float delayTimer = 0;
        while (delayTimer < delay) {
            delayTimer += Time.deltaTime;
            yield return null;
        }

        Vector3 playPos = hitPos.HasValue ? (Vector3)hitPos.Value : _collider.bounds.center;
        // A scale of -1 on x mirrors the effect for attacks moving left.
        Singleton<FXManager>.Instance.PlayFx(hitFxId, playPos
            , new Vector3(attackToRight ? 1 : -1, 1, 1), null, this.name, "play hit fx", hitFxId.ToString());
        Singleton<SpriteFxManager>.Instance.PlaySpriteFx(hitSpriteFxName, playPos, 0f, attackToRight);
        ParentAgent.PlayHurtFx();
    }

     /// <summary>
     /// Draws a unit sphere at the transform rather than the collider's shape: yellow during
     /// PreAttack, red during Hitting.
     /// </summary>
     private void OnDrawGizmos() {
        if (AttackPhase == EAttackPhase.None) return;

        if (AttackPhase == EAttackPhase.PreAttack) Gizmos.color = Color.yellow;
        else if (AttackPhase == EAttackPhase.Hitting) Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, 1);
    }
}

/// <summary>
/// Tracks a timed push whose speed can ease out. The caller advances it through GetVelocityOnUpdate
/// and checks IsOutOfTime.
/// </summary>
public class ForciblyMoveInfo {
    public ForciblyMoveInfo(float speed, bool falloff, float duration, Vector2 moveDirection, bool horiMoveOnly = false) {
        BurstSpeed = speed;
        MoveDuration = duration;
        Falloff = falloff;
        // The direction is normalised, so only BurstSpeed sets the magnitude. A zero vector stays
        // zero.
        MoveDirection = moveDirection.normalized;
        HoriMoveOnly = horiMoveOnly;
        ElapsedTimer = 0f;
    }

    public float BurstSpeed;
    public float MoveDuration;
    public bool Falloff;
    public Vector2 MoveDirection { get; private set; }
    public bool HoriMoveOnly;

    public float ElapsedTimer { get; private set; }
    public bool IsOutOfTime { get { return ElapsedTimer >= MoveDuration; } }

    /// <summary>
    /// Advances the timer before computing. With falloff, speed falls linearly and Lerp clamps it
    /// to 0 after the duration. Example: BurstSpeed 10, duration 0.5 and an elapsed 0.25 give 5.
    /// </summary>
    public Vector2 GetVelocityOnUpdate(float time, bool isFacingRight) {
        ElapsedTimer += time;
        float speed = Falloff ? Mathf.Lerp(BurstSpeed, 0f, ElapsedTimer / MoveDuration) : BurstSpeed;
        return MoveDirection * speed;
    }
}

/// <summary>
/// Holds pre-attack targeting settings. The bool conversion makes "if (info)" mean the object
/// exists and is updating targets.
/// </summary>
public class PreAttackInfo {
    public PreAttackInfo() {
        InRangeObjs = new HashSet<GameObject>();
    }

    public HashSet<GameObject> InRangeObjs { get; private set; }
    public float AttackRange;
    public EAttackShape AttackShape;
    public Vector2 Offset = Vector2.zero;
    public bool IsUpdatingTargets, ChaosAttack;

    public static implicit operator bool(PreAttackInfo v) {
        return v != null && v.IsUpdatingTargets;
    }
}

/// <summary>
/// Holds every parameter of an ongoing attack hit, and AttackedObjs records who has been struck by
/// it.
/// </summary>
public class AttackHitInfo {
    public AttackHitInfo () {
        AttackedObjs = new HashSet<GameObject>();
        IsUpdatingHit = false;
        DamageFactor = 1f; AttackStength = 0f; AttackRange = 0f;
    }

    public bool IsUpdatingHit { get; private set; }
    public HashSet<GameObject> AttackedObjs { get; private set; }
    public EAttackShape AttackShape;
    public float DamageFactor = 1f, AttackStength;
    public bool ReverseHitDirection, SpecifyDisntance;
    public float HitMoveDistance, AttackRange;
    public EAttackType AttackType;
    public float BladeSoulPoint = 1f;
    public Vector2 Offset = Vector2.zero;
    public int HitFxId = -1;
    public string HitSpriteFxName = string.Empty;
    public bool HasFilledMana = false, CanBeBlock = true;
    public int ShieldDamage;
    public bool ChaosAttack;

    /// <summary>
    /// Starting a new hit clears AttackedObjs and HasFilledMana, so earlier targets can be struck
    /// and mana filled again.
    /// </summary>
    public void StartNewHit(EAttackShape attackShape, float damageFactor, float atkStr, bool reverseHitDirection, bool specifyDistance, float hitMoveDistance
        , float atkRange, Vector2 offset, EAttackType atkType, float bladeSoulP, int hitFxId, string hitSpriteName, bool canBeBlock, int shieldDamage, bool chaosAttack) {
        IsUpdatingHit = true;
        AttackShape = attackShape;
        DamageFactor = damageFactor;
        AttackStength = atkStr;
        ReverseHitDirection = reverseHitDirection;
        SpecifyDisntance = specifyDistance;
        HitMoveDistance = hitMoveDistance;
        AttackRange = atkRange;
        Offset = offset;
        AttackType = atkType;
        BladeSoulPoint = bladeSoulP;
        HitFxId = hitFxId;
        HitSpriteFxName = hitSpriteName;
        HasFilledMana = false;
        CanBeBlock = canBeBlock;
        ShieldDamage = shieldDamage;
        ChaosAttack = chaosAttack;
        AttackedObjs.Clear();
    }

    /// <summary>
    /// AttackedObjs is kept after stopping and is cleared only when the next hit starts.
    /// </summary>
    public void StopHit() {
        IsUpdatingHit = false;
    }

    /// <summary>
    /// True only for a non-null hit that is still updating.
    /// </summary>
    public static implicit operator bool(AttackHitInfo v) {
        return v != null && v.IsUpdatingHit;
    }
}

/// <summary>
/// Describes where an effect sits on the body part named BindPartName and whether it mirrors when
/// the agent flips.
/// </summary>
public class AttachedFxInfo {
    public AttachedFxInfo(Vector2 offset, bool followFlip, string partName) {
        Offset = offset;
        FollowFlip = followFlip;
        BindPartName = partName;
    }

    public Vector2 Offset;
    public bool FollowFlip;
    public string BindPartName;
}

public class ShakeInfo2D {
    public float Amount = 0.625f;
    public float Frequence = 32f;
    public float Duration = 0.375f;
    public bool Falloff = true, HoriMoveOnly;

    public bool IsOutOfShakeTime { get { return _timer >= Duration; } }
    /// <summary>
    /// With falloff the amplitude fades linearly to 0. For example, 0.625 falls to about 0.31
    /// halfway through.
    /// </summary>
    public float ValidAmout { get { return IsOutOfShakeTime ? 0f : (Falloff ? Amount * (1f - _timer / Duration) : Amount); } }
    /// <summary>
    /// With falloff the frequency rises from half to full over the shake. With 32 it goes from 16
    /// at the start to 24 halfway.
    /// </summary>
    public float ValidFrequnce { get { return IsOutOfShakeTime ? 0f : (Falloff ? Frequence * (_timer / Duration + 1f) * 0.5f : Frequence); } }

    /// <summary>
    /// The timer starts at Duration, so a new shake stays idle until StartShake.
    /// </summary>
    public ShakeInfo2D() {
        _timer = Duration;
    }

    /// <summary>
    /// Sets the timer to the new duration, so it only configures the shake. StartShake must still
    /// be called to run it.
    /// </summary>
    public void SetupShake(float amount, float frequence, float duration, bool falloff) {
        Amount = amount; Frequence = frequence; Duration = duration; Falloff = falloff;
        _timer = duration;

        _perlinTraval = 0f;
        _prevOffset = Vector2.zero;
        RandomPerlinStartPos();
    }

    public void StartShake() {
        _timer = 0;

        _perlinTraval = 0f;
        _prevOffset = Vector2.zero;
        RandomPerlinStartPos();
    }

    /// <summary>
    /// Returns the change since the previous call, not an absolute offset. Once the timer passes
    /// Duration the amplitude is 0, so the last delta cancels the sum and the object ends where it
    /// started.
    /// </summary>
    public Vector2 UpdateMovement(float elapsedTime) {
        if (IsOutOfShakeTime) return Vector2.zero;

        _timer += elapsedTime;
        _perlinTraval += elapsedTime * ValidFrequnce;
        // Subtracting 0.5 centres the Perlin sample on zero, so the offset swings about both
        // sides, scaled by the current amplitude.
        Vector2 curOffset = new Vector2((Mathf.PerlinNoise(_perlinPos.x + _perlinTraval, 0f) - 0.5f) * ValidAmout,
            HoriMoveOnly ? 0f : (Mathf.PerlinNoise(0f, _perlinPos.y + _perlinTraval) - 0.5f) * ValidAmout);
        Vector2 offset = curOffset - _prevOffset;
        _prevOffset = curOffset;
        return offset;
    }

    /// <summary>
    /// A random start in ±9999 on each axis makes successive shakes follow different noise paths.
    /// </summary>
    private void RandomPerlinStartPos(float range = 9999f) {
        _perlinPos.x = Random.Range(-range, range);
        _perlinPos.y = Random.Range(-range, range);
    }

    private float _timer;
    private float _perlinTraval;
    private Vector2 _perlinPos;
    private Vector2 _prevOffset;
}

/// <summary>
/// Holds an animation parameter's target as an XParamEx. It waits SetDelay seconds before updating
/// it each frame.
/// </summary>
public class AgentAnimParamHandler {
    public AgentAnimParamHandler(string paramName, float destValue, EParamType type, float duration, float setDelay = 0f) {
        ParamName = paramName;
        DestParam = new XParamEx();
        DestParam.SetCurrValue(destValue, type);
        DestParam.SetDuration(duration);

        SetDelay = setDelay;
    }

    public string ParamName;
    public XParamEx DestParam;

    public float SetDelay;
    public float DelayTimer;
    /// <summary>
    /// Uses &lt; while Update uses &gt;, so on a frame where DelayTimer exactly equals SetDelay the
    /// handler is neither delaying nor updating.
    /// </summary>
    public bool IsDelaying { get { return DelayTimer < SetDelay; } }

    public void SetNewDestValue(XParamEx dest) {
        DestParam = dest;
        ResetTimer();
    }

    public void ResetTimer() {
        DestParam.ResetTimer();
        DelayTimer = 0f;
    }

    public void ForceFinish() {
        DestParam.ForceFinish();
    }

    public void Update(float deltaTime) {
        if (DestParam != null) {
            DelayTimer += deltaTime;
            // On the frame the delay runs out, the parameter gets that whole frame's deltaTime,
            // not just the part left over after the delay.
            if (DelayTimer > SetDelay)
                DestParam.Update(deltaTime);
        }
    }
}
