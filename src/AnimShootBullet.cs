/*
 * Spawns bullets through BattleManager2D, spreading ShootCount shots between ShootStart and
 * ShootEnd of normalized time and repeating that schedule on every loop of the state. Awake
 * normalizes the settings and precomputes the shot interval and the even-spread angles. Enter
 * zeroes the shot index. Enter, Update and Exit all call UpdateShooting, which fires until the
 * fired count matches the count due by the current time. Each shot's angle, origin and damage come
 * from the agent's facing, scale, body parts and Properties.
 */
using UnityEngine;

public class AnimShootBullet : StateMachineBehaviour
{
    [Range(0, 1)]
    public float ShootStart = 0.4f;
    [Range(0, 1)]
    public float ShootEnd = 0.6f;

    [Range(1, 30)]
    public int ShootCount = 1;
    public string FromPart;
    public bool AlignOnPartForward;
    public float ShootAngle;
    public float AngleSpread;
    public bool RandomSpread = true;
    public string BulletPrefab = string.Empty;
    public Vector2 Offset;
    public float DistanceOffset;
    public float ZOffset;
    public EAttackType AttackType = EAttackType.SpellAtk;
    public bool AutoAim;

    public float BaseAttack;
    [Range(0, 10)]
    public float AttackFactor;
    public float BaseStrength;
    [Range(0, 10)]
    public float StrengthFactor;
    public bool SpecifyDistance;
    public float HitMoveDistance;

    [Range(0, 100)]
    public int PenetrateLevel;
    public bool AttackDispel = false;
    public float ExplodeRadius;

    public float BaseExplodeAttack;
    [Range(0, 10)]
    public float ExplodeAttackFactor;
    public float BaseExplodeStrength;
    [Range(0, 10)]
    public float ExplodeStrengthFactor;
    public bool ExplodeDispel;

    // 最后的射击总数
    private int _validShootCount = 1;
    // 发弹时间间隔
    private float _shootInterval;
    // 当前的发弹索引
    private int _shootIndex;

    /// <summary>
    /// First angle and step between angles, used when RandomSpread is off.
    /// </summary>
    private float _evenSpreadStartAngle;
    private float _evenSpreadDeltaAngle;

    private bool _hasPlayedWarning;

    private BaseAgent _agent;

    private void Awake()
    {
        // 校验射击总数
        _validShootCount = ShootCount < 1 ? 1 : ShootCount;

        // Swapping keeps the interval non-negative, so a start of 0.6 and an end of 0.4 behave as
        // 0.4 to 0.6.
        if (ShootStart > ShootEnd)
            XMath.Swap(ref ShootStart, ref ShootEnd);

        // Example: 0.4 to 0.6 with 4 shots gives 0.05, so shots fall just after 0.4, 0.45, 0.5 and
        // 0.55 of each loop. Equal start and end give 0, which fires all shots together.
        _shootInterval = (ShootEnd - ShootStart) / _validShootCount;

        _evenSpreadStartAngle = ShootAngle - AngleSpread * 0.5f;
        if (_validShootCount > 1)
        {
            // Divides by the count minus one, so e.g. a spread of 90 with 3 shots
            // around angle 0 gives -45, 0 and 45.
            _evenSpreadDeltaAngle = AngleSpread / (_validShootCount - 1);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _hasPlayedWarning = false;

        if (!_agent)
            _agent = animator.GetComponent<BaseAgent>();

        if (_agent)
        {
            // The index counts shots since entering the state, across all loops, matching the
            // cumulative total from GetTotalShootCountShouldBe.
            _shootIndex = 0;
            UpdateShooting(animatorStateInfo.normalizedTime);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            UpdateShooting(animatorStateInfo.normalizedTime);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            // Exit catches up once more, so shots due by the last frame's normalized time still
            // fire.
            UpdateShooting(animatorStateInfo.normalizedTime);
        }
    }

    //===================================================================
    // private routine
    //===================================================================

    private void UpdateShooting(float normTime)
    {
        // Damage needs Properties, and a spawn needs a prefab name.
        if (_agent.Properties == null || string.IsNullOrEmpty(BulletPrefab))
            return;

        int totalCountShouldBe = this.GetTotalShootCountShouldBe(normTime);
        // ShootBullet increments _shootIndex, so every shot that fell due during one long frame is
        // fired in this loop.
        while (totalCountShouldBe > _shootIndex)
        {
            this.ShootBullet(_shootIndex);
        }
    }

    /// <summary>
    /// Returns the cumulative count due since entering. Example with 4 shots from 0.4 to 0.6:
    /// normTime 1.47 gives loop 1, activeTime 0.07, 4 earlier shots and (int)(0.07 / 0.05) + 1 = 2
    /// current shots, for a total of 6.
    /// </summary>
    private int GetTotalShootCountShouldBe(float normTime)
    {
        // get which loop
        int loop = (int)(normTime);

        // get start time
        float activeTime = normTime - loop - ShootStart;

        // the bullet have shot before the current loop
        int preLoopsShootCount = loop * this._validShootCount;

        // default to no bullet should shoot for current loop
        int bulletCountForCurrentLoop = 0;

        // Both branches need activeTime strictly above zero, so a time exactly at ShootStart fires
        // nothing yet.
        if (this._shootInterval == 0)
        {
            // no interval, shoot all in one invoke
            bulletCountForCurrentLoop = activeTime > 0 ? this._validShootCount : 0;
        }
        else
        {
            // calculate how many bullet should have shot for current loop
            bulletCountForCurrentLoop =
                activeTime > 0 ?
                    Mathf.Clamp(
                        (int)(activeTime / this._shootInterval) + 1, // because (int)(0.001) + 1 = 1, need shoot 1 bullet at least
                        0,
                        this._validShootCount) : // don't exceed the valid count
                    0;
        }

        return preLoopsShootCount + bulletCountForCurrentLoop;
    }

    /// <summary>
    /// Random spread draws within half of AngleSpread on each side of ShootAngle. Even spread takes
    /// the index modulo the count, so every loop repeats the same fan; for example, index 4 of 3
    /// shots uses slot 1.
    /// </summary>
    private float GetAngleForBullet(int index)
    {
        if (this.RandomSpread)
        {
            return this.ShootAngle + UnityEngine.Random.Range(-this.AngleSpread * 0.5f, this.AngleSpread * 0.5f);
        }
        else
        {
            return
                _validShootCount == 1 ?
                    this.ShootAngle :
                    this._evenSpreadStartAngle +
                    this._evenSpreadDeltaAngle * (index % this._validShootCount);
        }
    }

    private void ShootBullet(int index)
    {
        if (_agent.Properties == null)
            return;

        float angle = this.GetAngleForBullet(index);
        float radian = Mathf.Deg2Rad * angle;
        Vector2 direction = new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));

        // Angles are authored facing right, and facing left mirrors them, so 30 degrees becomes
        // 150.
        direction.x *= _agent.IsFacingRight ? 1 : -1;

        Vector3 fixedOffsetVec = XMath.MultiplyVec3(new Vector3(Offset.x, Offset.y, ZOffset), _agent.transform.localScale);
        Vector3 partPos;
        Vector3 partZDir;
        this.GetValidBasePosition(out partPos, out partZDir);
        // The part's forward replaces both the angle and the facing flip; assigning it to a
        // Vector2 keeps only x and y.
        if (this.AlignOnPartForward)
            direction = partZDir;

        Vector3 initPos = partPos + fixedOffsetVec;
        initPos += (Vector3)(direction.normalized * this.DistanceOffset);

        // Damage grows with the agent's stats: BaseAttack 10, AttackFactor 1.5 and Attack 20 give
        // 40. Explosion values follow the same rule.
        float realBaseAttack = this.BaseAttack + this.AttackFactor * _agent.Properties.Attack;
        float realBaseStrength = this.BaseStrength + this.StrengthFactor * _agent.Properties.Strength;

        float realExplodeBaseAttack = this.BaseExplodeAttack + this.ExplodeAttackFactor * _agent.Properties.Attack;
        float realExplodeBaseStrength = this.BaseExplodeStrength + this.ExplodeStrengthFactor * _agent.Properties.Strength;

        Singleton<BattleManager2D>.Instance.SpawnBullet(this.BulletPrefab,
            new OrderInfo_Bullet(initPos,
                this.Offset,
                direction,
                this._agent,
                this._agent.SideCode,
                this.AutoAim,
                this.AttackType,
                realBaseAttack,
                realBaseStrength,
                this.SpecifyDistance,
                this.HitMoveDistance,
                this.PenetrateLevel,
                this.AttackDispel,
                this.ExplodeRadius,
                realExplodeBaseAttack,
                realExplodeBaseStrength,
                this.ExplodeDispel,
                null,
                EBulletCarriorTrigger.None));

        _shootIndex++;
    }

    /// <summary>
    /// Uses the first transform of the named body part. Otherwise it falls back to the agent's
    /// feet, with a horizontal forward matching the agent's facing.
    /// </summary>
    private bool GetValidBasePosition(out Vector3 bodyPartPos, out Vector3 partZDirection)
    {
        if (!string.IsNullOrEmpty(FromPart))
        {
            var parts = _agent.GetBodyPart(FromPart);
            if (parts != null && parts.Count > 0)
            {
                Transform bpt = parts[0].transform;
                bodyPartPos = bpt.position;
                partZDirection = bpt.forward;
                return true;
            }
        }

        bodyPartPos = (Vector3)_agent.FeetPos;
        partZDirection = _agent.IsFacingRight ? Vector3.right : Vector3.left;
        return false;
    }
}
