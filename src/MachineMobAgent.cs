/*
 * Drives a mob whose depth is a base PosZ plus offsets that animations register by hash code.
 * FeetPos, CenterPos and PosZ setters always place the transform at that summed z. Living mobs
 * update position in FixedUpdate and control and facing in Update, while dead ones advance a timer
 * until FinishDying.
 */
using System.Collections.Generic;
using UnityEngine;

// 怪物节点，z优先级受动作表影响
public class MachineMobAgent : MobAgent {
  public float OriginPosZ;
  public bool ScaleFlip;
  private float _posZ;
  /// <summary>
  /// Offsets are keyed by animation hash; a repeated key overwrites its value and removal drops its
  /// share of z.
  /// </summary>
  protected Dictionary<int, float> _posZOffsets = new Dictionary<int, float>();

  public override float PosZ { get { return _posZ; } set {
      _posZ = value;
      transform.position = new Vector3(transform.position.x, transform.position.y, this.GetFinalPosZ());
    }
  }
  /// <summary>
  /// Example: a base of 0 with offsets 0.25 and 0.5 puts the mob at z 0.75.
  /// </summary>
  public float GetFinalPosZ() {
    float valPosZ = _posZ;
    foreach (var pair in _posZOffsets) {
      valPosZ += pair.Value;
    }
    return valPosZ;
  }
  public override Vector2 FeetPos {
    get { return base.FeetPos; }
    set {
      transform.position = new Vector3(value.x - ValidBoxOffset.x, value.y - _feetOffsetY, this.GetFinalPosZ());
    }
  }
  public override Vector2 CenterPos {
    get { return base.CenterPos; }
    set {
      Vector2 pos = value - ValidBoxOffset;
      transform.position = new Vector3(pos.x, pos.y, this.GetFinalPosZ());
    }
  }

  protected override void DoAwake() {
    base.DoAwake();
  }

  protected override void DoOnEnable() {
    base.DoOnEnable();
    // Each enable puts the base back to OriginPosZ, keeping any offsets present.
    PosZ = OriginPosZ;
  }

  protected override void DoFixedUpdate() {
    base.DoFixedUpdate();
    if (Properties != null && !Properties.IsDead) {
      UpdatePosition(Time.fixedDeltaTime);
    }
  }

  protected override void DoUpdate() {
    base.DoUpdate();
    // Once dead, the mob skips the animator, control and facing updates until FinishDying.
    if (Properties.IsDead) {
      DeadUpdate();
      return;
    }

    AgentAnimator.SetFloat("moveSpeedFactor", Properties.MoveSpeedFactor);
    UpdateCtrlState();
    UpdateFaceDirection();
  }

  public override void OnAnimOffsetPosZ(int hashCode, float offset) {
    base.OnAnimOffsetPosZ(hashCode, offset);
    // Only the dictionary changes here; the transform's z is not moved until a position setter
    // runs.
    _posZOffsets[hashCode] = offset;
  }

  public override void OnAnimRemoveOffsetPosZ(int hashCode) {
    base.OnAnimRemoveOffsetPosZ(hashCode);
    _posZOffsets.Remove(hashCode);
  }

  public override void OnSpawn(CharProperties prop, Vector3 pos, int physicsLayer, int skillCapacity) {
    base.OnSpawn(prop, pos, physicsLayer, skillCapacity);
    // A reused mob starts with no depth offsets, a zero death timer and the default flash color.
    _posZOffsets.Clear();
    _deadTimer = 0f;
    ResetFlashColor();
  }

  protected override void OnWeak(bool isWeak) {
    base.OnWeak(isWeak);
    if (isWeak) {
      SetNewFlashColor(WeakColor);
    } else {
      ResetFlashColor();
    }
  }

  protected override void OnDead() {
    base.OnDead();
    AgentAnimator.SetBool("die", true);
  }

  private void DeadUpdate() {
    _deadTimer += Time.deltaTime;
    if (HasReachedDeadDuration) {
      FinishDying();
    }
  }
}
