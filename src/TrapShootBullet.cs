/*
 * Animator state behaviour that fires a set number of bullets at even steps within a window of the
 * state's normalized time, and repeats the volley on each loop. Every callback works out how many
 * shots should have been fired by now and fires the difference, so shots missed between frames are
 * caught up. Angles are either random within the spread or fanned evenly. The direction is
 * mirrored by the object's x scale, and the bullets are spawned through BattleManager2D.
 */
using System;
using UnityEngine;

public class TrapShootBullet : StateMachineBehaviour
{
	[Range(0f, 1f)]
	public float ShootStart;
	[Range(0f, 1f)]
	public float ShootEnd = 1f;
	[Range(1, 30)]
	public int ShootCount = 1;
	public float ShootAngle;
	public float AngleSpread;
	public bool RandomSpread = true;
	public Vector3 Offset;
	public string BulletPrefab = string.Empty;
	public bool AutoAim;
	public EAttackType AttackType = EAttackType.SpellAtk;
	public float Attack;
	public float Strength;
	public ESideCode SideCode = ESideCode.Monster; // 怪物陷阱，还是玩家陷阱
	public bool SpecifyDistance;
	public float HitMoveDistance;
	[Range(1, 100)]
	public int PenetrateLevel;
	public bool AttackDispel;
	public float ExplodeRadius;
	public float ExplodeAttack;
	public float ExplodeStrength;
	public bool ExplodeDispel;

	private float _shootInterval;
	private int _shootIndex;
	// 平均分配时的相关数据
	private float _evenSpreadStartAngle;
	private float _evenSpreadDeltaAngle;
	private int _validShootCount = 1; // 自动修正后的射击次数

	private void Awake()
	{
		// A count below one is treated as one, and a reversed window is swapped so the interval is
		// never negative.
		_validShootCount = ShootCount < 1 ? 1 : ShootCount;
		if (ShootStart > ShootEnd)
			XMath.Swap(ref ShootStart, ref ShootEnd);
		// For example, a window from 0.2 to 0.6 with 4 shots gives an interval of 0.1.
		_shootInterval = (ShootEnd - ShootStart) / _validShootCount;

		_evenSpreadStartAngle = ShootAngle - AngleSpread * 0.5f;
		// Even spread divides by the count minus one, so the last bullet reaches the far edge; e.g.
		// spread 60 with 3 shots gives -30, 0, 30 around ShootAngle.
		if (_validShootCount > 1)
			_evenSpreadDeltaAngle = AngleSpread / (_validShootCount - 1);

		// 预先加载
		Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel("Prefabs/Bullets/" + BulletPrefab);
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		_shootIndex = 0;
		UpdateShooting(animator, animatorStateInfo.normalizedTime);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		UpdateShooting(animator, animatorStateInfo.normalizedTime);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		// Running the update on exit fires any shots that fell due up to the final time before the
		// state ends.
		UpdateShooting(animator, animatorStateInfo.normalizedTime);
	}

	private void UpdateShooting(Animator animator, float normTime) // 检查是否处于发射时间，并发射
	{
		int currentShouldShootCount = GetTotalShootCountShouldBe(normTime);
		// ShootBullet advances _shootIndex, and that is what ends this loop.
		while (currentShouldShootCount > _shootIndex)
			ShootBullet(animator, _shootIndex);
	}

	private int GetTotalShootCountShouldBe(float normTime) // 返回当前帧，总共应该射出的个数
	{
		// 这一帧处于多少个完整循环
		int fullClipCount = (int)normTime;
		// With the window 0.2 to 0.6 and 4 shots, a normTime of 1.35 gives one full loop (4 shots)
		// and a clip time of 0.15. That adds (int)1.5 + 1 = 2 more shots, for 6 in total.
		float clipNormTime = normTime - fullClipCount - ShootStart; // 当前状态的时间
		// 完整循环总共发射数
		int totalCount = fullClipCount * _validShootCount;
		// 当前循环发射数
		int currCount = 0;
		// A zero-width window fires the whole volley at once as soon as the start time has passed.
		if (_shootInterval == 0)
			currCount = (clipNormTime > 0) ? _validShootCount : 0;
		else
			currCount = (clipNormTime > 0) ? Mathf.Clamp((int)(clipNormTime / _shootInterval) + 1, 0, _validShootCount) : 0;
		return totalCount + currCount;
	}

	private float GetAngleForBullet(int index) // 返回该子弹的射击角度，该角度与陷阱的Up方向形成夹角
	{
		if (RandomSpread)
		{
			float angle = ShootAngle + UnityEngine.Random.Range(-AngleSpread * 0.5f, AngleSpread * 0.5f);
			return angle;
		}
		else
		{
			// Index grows across loops, so it is wrapped by the shot count to repeat the same spread
			// on looping states.
			return _validShootCount == 1 ? ShootAngle : _evenSpreadStartAngle + _evenSpreadDeltaAngle * (index % _validShootCount);
		}
	}

	private void ShootBullet(Animator animator, int index)
	{
		float shootAngle = GetAngleForBullet(index);
		float radianAngle = Mathf.Deg2Rad * shootAngle;
		Vector2 shootDir = new Vector2(Mathf.Cos(radianAngle), Mathf.Sin(radianAngle));
		// A negative x scale, which means the object is mirrored, flips the horizontal direction
		// of the shot.
		shootDir.x *= (animator.transform.localScale.x > 0) ? 1 : -1;
		Vector3 shootPos = animator.transform.position + XMath.MultiplyVec3(Offset, animator.transform.localScale);

		Singleton<BattleManager2D>.Instance.SpawnBullet(BulletPrefab, new OrderInfo_Bullet(shootPos, Offset, shootDir, null,
                   SideCode, AutoAim, AttackType, Attack, Strength, 
				   SpecifyDistance, HitMoveDistance, PenetrateLevel, AttackDispel, 
				   ExplodeRadius, ExplodeAttack, ExplodeStrength, ExplodeDispel));

		++_shootIndex;
	}
}
