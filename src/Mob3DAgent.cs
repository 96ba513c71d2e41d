/*
 * Drives a 3D-mesh mob that sends its visual effects to a Renderer3DFx component. Depth is a base
 * PosZ plus offsets that animations register by hash, and the position setters rebuild z from that
 * sum. Living mobs move in FixedUpdate and update control and facing in Update, while dead ones
 * time out into FinishDying. Each effect override runs the base behavior first and then repeats it
 * on the renderer component when one exists.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Renderer3DFx))]
// 怪物节点，z优先级受动作表影响
public class Mob3DAgent : MobAgent {
  public float OriginPosZ;
  public List<SkinnedMeshRenderer> SkinnedMesh;
  public bool ScaleFlip;
  private float _posZ;
  /// <summary>
  /// Animation depth offsets keyed by hash code; a repeated key replaces its value.
  /// </summary>
  protected Dictionary<int, float> _posZOffsets = new Dictionary<int, float>();
  private Renderer3DFx _renderer3DFx;

  public override float PosZ { get { return _posZ; } set {
      _posZ = value;
      transform.position = new Vector3(transform.position.x, transform.position.y, this.GetFinalPosZ());
    }
  }
  /// <summary>
  /// Example: PosZ 1 with a single offset of -0.3 gives a z of 0.7.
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

    // If the component is missing at runtime it is added. It then gets the mesh list, the flash
    // settings and the spawn color.
    _renderer3DFx = GetComponent<Renderer3DFx>();
    if (_renderer3DFx == null) {
      _renderer3DFx = gameObject.AddComponent<Renderer3DFx>();
    }
    _renderer3DFx.RefreshRenderer(SkinnedMesh);
    _renderer3DFx.RefreshFlash(OverriderGlobalFlashSetting,
      FlashNumber, FlashInterval, FlashDuration, FlashColor, FadeOutlineSpeed);
    _renderer3DFx.RefreshSpawn(SpawnColor);
  }

  protected override void DoOnEnable() {
    base.DoOnEnable();
    // Enabling resets the base depth to OriginPosZ, applying the current offsets.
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
    // A dead mob skips the animator, control and facing work and only counts toward FinishDying.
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
    // The offset is only recorded here and reaches the transform on the next position or PosZ set.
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
    // Spawning clears offsets from a previous use and resets the death timer and flash color.
    _posZOffsets.Clear();
    _deadTimer = 0f;
    ResetFlashColor();
  }

  protected override void OnWeak(bool isWeak) {
    base.OnWeak(isWeak);
    if (isWeak) {
      // A weak mob flashes WeakColor; recovering resets the color through the renderer as well.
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
        // With rotation facing, y is set to 100 or -100. The -100 reads back as 260, which counts
        // as facing left.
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

  public override void StartOutline() {
    base.StartOutline();
    if (_renderer3DFx) {
      _renderer3DFx.StartOutline();
    }
  }
  public override void CloseOutline() {
    base.CloseOutline();
    if (_renderer3DFx) {
      _renderer3DFx.CloseOutline();
    }
  }
  public override void SetNewFlashColor(Color newFlashColor) {
    base.SetNewFlashColor(newFlashColor);
    if (_renderer3DFx) {
      _renderer3DFx.SetCustomColor(newFlashColor);
    }
  }
  public override void ResetFlashColor() {
    base.ResetFlashColor();
    if (_renderer3DFx) {
      _renderer3DFx.ResetCustomColor();
    }
  }
  public override void StartFlashHit() {
    base.StartFlashHit();
    if (_renderer3DFx) {
      _renderer3DFx.StartFlashHit();
    }
  }
  public override void StartFlashEffect(int flashNumber, float flashInterval, float flashDuration, Color flashColor) {
    base.StartFlashEffect(flashNumber, flashInterval, flashDuration, flashColor);
    if (_renderer3DFx) {
      // The renderer gets the new flash values together with this mob's override flag and outline
      // fade speed.
      _renderer3DFx.RefreshFlash(OverriderGlobalFlashSetting, flashNumber, flashInterval, flashDuration, flashColor,
        FadeOutlineSpeed);
    }
  }
  public override void StartDissolve() {
    base.StartDissolve();
    if (_renderer3DFx) {
      _renderer3DFx.StartDissolve();
    }
  }
  public override void ResetDissolve() {
    base.ResetDissolve();
    if (_renderer3DFx) {
      _renderer3DFx.ResetDissolve();
    }
  }
}
