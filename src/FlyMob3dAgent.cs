/*
 * Makes a 3D mob fly. It reports itself as flyable. While weak it falls with a fixed gravity and
 * moves to the ordinary enemy layer. UpdateAnimMove accelerates both axes toward the AI target or
 * along move commands while _animMove is set, and otherwise damps them toward zero.
 */
using UnityEngine;

// 一种可以飞行的mob类的实现
public class FlyMob3dAgent : Mob3DAgent {
  public override bool IsFlyable { get { return true; } }
  protected override float _currGravity {
    get {
      // A weak mob uses the global gravity, but never less than 1. Otherwise it uses its own
      // gravity factor multiplied by the buff factor.
      if (IsWeak)
        return Mathf.Max(1f, Singleton<ManagerRoot>.Instance.GlobalCfg.Gravity);
      return this.OriginGravityFactor * this.GetBuffGravityFactor();
    }
  }

  protected override void OnWeak(bool isWeak) {
    base.OnWeak(isWeak);
    // Only monster-side mobs switch layers: a weak mob goes to the ordinary enemy layer and a
    // recovered one goes back to the flying enemy layer.
    if (this.SideCode == ESideCode.Monster) {
      this.gameObject.layer = isWeak ? Singleton<ManagerRoot>.Instance.GlobalCfg.EnemyLayer : Singleton<ManagerRoot>.Instance.GlobalCfg.FlyEnemyLayer;
    }
  }

  protected override void UpdateAnimMove() {
    if (_animMove) {
      // 按MoveSpeed更新移动速度
      float maxSpeed = this.MonsterProp != null ? MonsterProp.MoveSpeed : 1f;
      AIController aiCtrl = this.CurrentController.Target as AIController;
      if (_flyToTarget && aiCtrl.DT.TargetAgent) { // 朝目标飞行
        // The unit vector to the target sets the push on each axis. For an offset of (3,4) it is
        // (0.6,0.8), and with _validAcc 10 and deltaTime 0.1 the speeds gain 0.6 and 0.8.
        // _flyInverse reverses it to fly away.
        Vector2 moveVec = (aiCtrl.DT.TargetAgent.Target.CenterPos - this.CenterPos);
        moveVec = moveVec.normalized * (_flyInverse ? -1 : 1);
        _horiSpeed += moveVec.x * Time.deltaTime * _validAcc;
        _vertSpeed += moveVec.y * Time.deltaTime * _validAcc;
      } else {
        _horiSpeed += Time.deltaTime * _horiCmd * _validAcc;
        _vertSpeed += Time.deltaTime * _vertCmd * _validAcc;
      }
      // Each axis is clamped on its own, so diagonal speed can reach about 1.41 times MoveSpeed.
      _horiSpeed = Mathf.Clamp(_horiSpeed, -maxSpeed, maxSpeed);
      _vertSpeed = Mathf.Clamp(_vertSpeed, -maxSpeed, maxSpeed);
    }
    // 缓降
    else if (_horiSpeed != 0f || _vertSpeed != 0f) {
      // Each frame the speed is multiplied by 1 - deltaTime*_validDamp, clamped to [0,1]. Once it
      // is below SpeedThreshold it is set to 0, which stops this branch.
      _horiSpeed = Mathf.Abs(_horiSpeed) < Singleton<ManagerRoot>.Instance.GlobalCfg.SpeedThreshold ? 0f : _horiSpeed * Mathf.Clamp01(1f - Time.deltaTime * _validDamp);
      _vertSpeed = Mathf.Abs(_vertSpeed) < Singleton<ManagerRoot>.Instance.GlobalCfg.SpeedThreshold ? 0f : _vertSpeed * Mathf.Clamp01(1f - Time.deltaTime * _validDamp);
    }
  }
}
