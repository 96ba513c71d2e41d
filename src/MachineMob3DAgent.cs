/*
 * Drives a 3D-mesh mob whose depth is a base PosZ plus offsets that animations add and remove
 * under a hash key. Position setters always rebuild z from that sum. Living mobs move in
 * FixedUpdate and update control and facing in Update, while dead ones count toward FinishDying.
 * Show and Hide toggle the listed skinned meshes. Facing uses either the scale sign or a y
 * rotation, depending on ScaleFlip.
 */
using System.Collections.Generic;
using UnityEngine;

// 怪物节点，z优先级受动作表影响
public class MachineMob3DAgent : MobAgent {
  public float OriginPosZ;
  public List<SkinnedMeshRenderer> SkinnedMesh;
  public bool ScaleFlip;
  private float _posZ;
  /// <summary>
  /// Keyed by the animation's hash code; setting the same key again replaces its offset instead of
  /// adding to it.
  /// </summary>
  protected Dictionary<int, float> _posZOffsets = new Dictionary<int, float>();

  public override float PosZ { get { return _posZ; } set {
      _posZ = value;
      transform.position = new Vector3(transform.position.x, transform.position.y, this.GetFinalPosZ());
    }
  }
  /// <summary>
  /// Example: PosZ 2 with offsets 0.5 and -1 gives a z of 1.5.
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
    // Enabling sets the base depth back to OriginPosZ and reapplies the current offsets.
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
    // A dead mob only counts down to FinishDying and skips animator, control and facing updates.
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
    // This override only records the offset. The transform picks it up the next time PosZ, FeetPos
    // or CenterPos is set.
    _posZOffsets[hashCode] = offset;
  }

  public override void OnAnimRemoveOffsetPosZ(int hashCode) {
    base.OnAnimRemoveOffsetPosZ(hashCode);
    _posZOffsets.Remove(hashCode);
  }

  public override void Show() {
    IsShowing = true;
    if (SkinnedMesh != null) {
      SkinnedMesh.ForEach((render) => { render.enabled = true; });
    }
  }

  public override void Hide() {
    IsShowing = false;
    if (SkinnedMesh != null) {
      SkinnedMesh.ForEach((render) => { render.enabled = false; });
    }
  }

  public override void OnSpawn(CharProperties prop, Vector3 pos, int physicsLayer, int skillCapacity) {
    base.OnSpawn(prop, pos, physicsLayer, skillCapacity);
    // Offsets left over from a previous life are cleared, and the death timer and flash color are
    // reset.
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

  public override bool IsFacingRight {
    get {
      if (ScaleFlip) {
        return transform.localScale.x > 0f;
      } else {
        // SetFaceToRight writes y as 100 or -100. Unity reads -100 back as 260, which is at least
        // 180, so the mob faces left.
        return transform.eulerAngles.y < 180f;
      }
    }
  }

  public override void SetFaceToRight(bool right) {
    if (ScaleFlip) {
      base.SetFaceToRight(right);
    } else {
      transform.eulerAngles = new Vector3(0, right ? 100 : -100, 0);
    }
  }
}
