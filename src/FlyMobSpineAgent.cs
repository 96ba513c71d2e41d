/*
 * Makes a Spine mob fly, using the same movement as the 3D flying mob. It reports itself as
 * flyable and swaps between the flying and ordinary enemy layers when it turns weak or recovers.
 * UpdateAnimMove adds acceleration toward the AI target or along move commands while _animMove is
 * set, then clamps it, and otherwise decays both speeds toward zero.
 */
using UnityEngine;

// 一种可以飞行的mob类的实现
public class FlyMobSpineAgent : MobSpineAgent {
  public override bool IsFlyable { get { return true; } }
  protected override float _currGravity { get {
      // The mob falls with the global gravity (at least 1) when it is weak, or when it has a
      // shield that is no longer valid. A mob without Properties or without a shield keeps
      // GravityFactor scaled by buffs.
      if (this.IsWeak || (this.Properties != null && this.Properties.HasShield && !this.Properties.IsShieldValid))
        return Mathf.Max(1f, Singleton<ManagerRoot>.Instance.GlobalCfg.Gravity);
      return this.GravityFactor * this.GetBuffGravityFactor();
    } }

  protected override void OnWeak(bool isWeak) {
    base.OnWeak(isWeak);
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
        // Example: a target offset of (0,-5) normalizes to (0,-1), so only the vertical speed
        // drops, by deltaTime*_validAcc per frame. Setting _flyInverse makes it rise instead.
        Vector2 moveVec = (aiCtrl.DT.TargetAgent.Target.CenterPos - this.CenterPos);
        moveVec = moveVec.normalized * (_flyInverse ? -1 : 1);
        _horiSpeed += moveVec.x * Time.deltaTime * _validAcc;
        _vertSpeed += moveVec.y * Time.deltaTime * _validAcc;
      } else {
        _horiSpeed += Time.deltaTime * _horiCmd * _validAcc;
        _vertSpeed += Time.deltaTime * _vertCmd * _validAcc;
      }
      // Each axis is clamped on its own to ±MoveSpeed, or ±1 when MonsterProp is null.
      _horiSpeed = Mathf.Clamp(_horiSpeed, -maxSpeed, maxSpeed);
      _vertSpeed = Mathf.Clamp(_vertSpeed, -maxSpeed, maxSpeed);
    }
    // 缓降
    else if (_horiSpeed != 0f || _vertSpeed != 0f) {
      // Damping multiplies each axis by 1 - deltaTime*_validDamp, clamped to [0,1]. Any speed
      // below SpeedThreshold is set to 0.
      _horiSpeed = Mathf.Abs(_horiSpeed) < Singleton<ManagerRoot>.Instance.GlobalCfg.SpeedThreshold ? 0f : _horiSpeed * Mathf.Clamp01(1f - Time.deltaTime * _validDamp);
      _vertSpeed = Mathf.Abs(_vertSpeed) < Singleton<ManagerRoot>.Instance.GlobalCfg.SpeedThreshold ? 0f : _vertSpeed * Mathf.Clamp01(1f - Time.deltaTime * _validDamp);
    }
  }
}
