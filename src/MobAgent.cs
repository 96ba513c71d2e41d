/********************************************************************************** 
* 文 件 名 ：MobAgent.cs  
* 文件注释： Agent的基类，负责功能：
* 1. 响应输入指令并直接控制移动方向
* 2. 响应动画事件实行动画逻辑 
*
***********************************************************************************/
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Abstract monster agent that turns held and one-shot command flags into animator parameters each
/// frame. It integrates horizontal speed from acceleration and damping, and keeps weak and dead
/// listeners bound to its MonsterProperties. On death it plays effects and spawns souls and drops.
/// Subclasses drive UpdateCtrlState and advance _deadTimer.
/// </summary>
public abstract class MobAgent : BaseAgent
{
    /// <summary>
    /// Same object the Properties getter returns; assigning this field directly skips the listener
    /// rebinding done by the Properties setter.
    /// </summary>
    public MonsterProperties MonsterProp; // 外部访问
    /// <summary>
    /// Command flags are written by HandleInputCommand, read each frame by UpdateCtrlState and
    /// cleared together by ResetAllCommands.
    /// </summary>
    protected bool _jumpCmd = false;
    protected bool _dodgeCmd = false;
    protected bool _defenceCmd = false;
    protected bool _atkCmd = false;
    protected bool _skillCmd = false;
    protected bool _blockCmd = false;
    protected bool _dispelCmd = false;
    /// <summary>
    /// While true, the dodge cooldown timer is held at 0 and only starts counting once dodging
    /// ends.
    /// </summary>
    protected bool _isDodging = false;
    protected float _dodgeCDTimer = 0;
    /// <summary>
    /// Seconds spent dead; reset when properties change or on spawn, and compared against
    /// MonsterDeadDuration by HasReachedDeadDuration.
    /// </summary>
    protected float _deadTimer = 0;
    public Color WeakColor = new Color(0, 0, 0, 0.75f);

    public override CharProperties Properties    // 通用角色数值
    {
        get { return MonsterProp; }
        // Any value that is not a MonsterProperties becomes null through the as cast, which
        // unbinds and leaves MonsterProp null. Assigning the same object does nothing, so
        // listeners are never added twice. Old listeners are removed before switching, so a reused
        // agent stops reacting to the previous properties.
        set
        {
            MonsterProperties e = value as MonsterProperties;
            if (MonsterProp != e)
            {
                _deadTimer = 0f;
                if (MonsterProp != null)
                {
                    MonsterProp.RemoveWeakListoner(OnWeak);
                    MonsterProp.RemoveDeadListoner(OnDead);
                }
                MonsterProp = e;
                if (MonsterProp != null)
                {
                    MonsterProp.AddWeakListoner(OnWeak);
                    MonsterProp.AddDeadListoner(OnDead);
                }
            }
        }
    }
    public override int CharacterId
    {
        get
        {
            // Returns -1 when no properties are bound.
            return MonsterProp != null ? MonsterProp.ConfigData.Id : -1;
        }
    }
    public override bool CanBeForceblyMoved
    {
        get
        {
            // True only when the config flag is exactly 0; any other value blocks forced movement.
            return MonsterProp.ConfigData.CanNotBeForceMove == 0;
        }
    }
    /// <summary>
    /// Strict comparison: with a duration of 2, this turns true on the first frame the accumulated
    /// time exceeds 2.
    /// </summary>
    public bool HasReachedDeadDuration { get { return _deadTimer > Singleton<ManagerRoot>.Instance.GlobalCfg.MonsterDeadDuration; } }
    /// <summary>
    /// Horizontal acceleration is 4×MoveSpeed on the ground and 2×MoveSpeed in the air. For
    /// example, MoveSpeed 3 gives 12 on the ground and 6 in the air, and with no properties the
    /// values are 1 and 0.5.
    /// </summary>
    protected float _validAcc
    {
        get
        {
            if (MonsterProp != null)
            {
                return IsGrounded ? MonsterProp.MoveSpeed * 4f : MonsterProp.MoveSpeed * 2f;
            }
            else
                return IsGrounded ? 1f : 0.5f;
        }
    }
    /// <summary>
    /// Ground damping applies only when grounded and vertical speed is below 0.1, which includes
    /// falling values. Otherwise air damping is used, and either one is scaled by MoveSpeedFactor.
    /// </summary>
    protected float _validDamp
    {
        get
        {
            return (Properties != null ? Properties.MoveSpeedFactor : 1f) *
                (IsGrounded && _vertSpeed < 0.1f ? Singleton<ManagerRoot>.Instance.GlobalCfg.GroundDamp : Singleton<ManagerRoot>.Instance.GlobalCfg.AirDamp);
        }
    }
    protected override void UpdateCtrlState(bool forceUpdate = false)
    {
        // Under game event control, command-driven animation is frozen unless the caller forces
        // the update.
        if (IsUnderGameEventControl && !forceUpdate) return;
        // 根据死亡状态设置死亡动画
        if (IsDead)
            SetAnimatorParamOnDead();
        // 闪避冷却
        _dodgeCDTimer = _isDodging ? 0 : _dodgeCDTimer + Time.deltaTime;
        // 方向
        _horiCmd = (_leftCmd ? -1 : 0) + (_rightCmd ? 1 : 0);
        // Opposite keys cancel out: left and right held together give 0.
        _vertCmd = (_upCmd ? 1 : 0) + (_downCmd ? -1 : 0);
        // 移动动画参数
        AgentAnimator.SetInteger("move", _horiCmd);
        AgentAnimator.SetInteger("upDown", _vertCmd);
        // Braking means moving while there is no horizontal input, or while the input opposes the
        // facing. For example, facing right with _horiCmd -1 gives false ^ true = true.
        bool isBreaking = _horiSpeed != 0 && (_horiCmd == 0 || ((_horiCmd > 0) ^ IsFacingRight));
        AgentAnimator.SetBool("break", isBreaking);
        // 动作动画参数
        AgentAnimator.SetBool("attack", _atkCmd);
        // Jump is suppressed while standing on a floor with down held, because that combination
        // drops through the floor below instead.
        AgentAnimator.SetBool("jump", _jumpCmd && (!IsOnFloor || !(_vertCmd < 0)));
        // 跳下当前平台
        if (_jumpCmd && IsOnFloor && _vertCmd < 0)
            JumpOffCurrentFloor();
        // 闪避动画参数
        AgentAnimator.SetBool("dodge", _dodgeCmd);
        // 防御动画参数
        AgentAnimator.SetBool("defence", _defenceCmd);
        // 技能动画参数
        AgentAnimator.SetBool("skill", _skillCmd);
        // 格挡动画参数
        AgentAnimator.SetBool("block", _blockCmd);
        // 驱散动画参数
        AgentAnimator.SetBool("dispel", _dispelCmd);
        // 朝向动画更新
        AgentAnimator.SetBool("faceRight", IsFacingRight);
    }
    /// <summary>
    /// Weak-animation interval results are appended to the properties' IsInWeakAnimLoop; every
    /// other motion goes to the base handler.
    /// </summary>
    public override void OnAnimInterval(EMotionType motion, bool valid)
    {
        switch (motion)
        {
            case EMotionType.Weaking:
                MonsterProp.IsInWeakAnimLoop.Add(valid);
                break;
            default:
                base.OnAnimInterval(motion, valid);
                break;
        }
    }
    /// <summary>
    /// While _animMove is set, speed grows by deltaTime×_horiCmd×_validAcc and is clamped to
    /// ±MoveSpeed. For example, with MoveSpeed 3 on the ground and dt 0.02, it gains 0.24 per
    /// frame. Otherwise, speed below SpeedThreshold snaps to 0, and above it is scaled by
    /// clamp01(1−dt×damp). With damp 10 and dt 0.02 that is ×0.8 per frame, and it stops in one
    /// frame once dt×damp ≥ 1.
    /// </summary>
    protected override void UpdateAnimMove()
    {
        if (_animMove)
        {
            _horiSpeed += Time.deltaTime * _horiCmd * _validAcc;
            float range = MonsterProp != null ? MonsterProp.MoveSpeed : 1f;
            _horiSpeed = Mathf.Clamp(_horiSpeed, -range, range);
        }
        else if (_horiSpeed != 0)
        {
            // 摩擦速度
            _horiSpeed = Mathf.Abs(_horiSpeed) < Singleton<ManagerRoot>.Instance.GlobalCfg.SpeedThreshold ? 0 :
                _horiSpeed * Mathf.Clamp01(1f - Time.deltaTime * _validDamp);
        }
    }
    /// <summary>
    /// Directions, defence, block and dispel stay true for any state except Release. Jump, dodge,
    /// attack and skill are true only on Press, so any later state clears them. Agent_UsePotion
    /// drives _skillCmd.
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.Agent_Left:
                _leftCmd = inCmdState.InputState != EInputState.Release;
                break;
            case EInGameCommand.Agent_Right:
                _rightCmd = inCmdState.InputState != EInputState.Release;
                break;
            case EInGameCommand.Agent_Up:
                _upCmd = inCmdState.InputState != EInputState.Release;
                break;
            case EInGameCommand.Agent_Down:
                _downCmd = inCmdState.InputState != EInputState.Release;
                // 下落加速触发
                if (inCmdState.InputState == EInputState.Press) _isDiving = true;
                break;
            case EInGameCommand.Agent_Jump:
                _jumpCmd = inCmdState.InputState == EInputState.Press;
                break;
            case EInGameCommand.Agent_Dodge:
                _dodgeCmd = inCmdState.InputState == EInputState.Press;
                break;
            case EInGameCommand.Agent_Attack_Interact:
                _atkCmd = inCmdState.InputState == EInputState.Press;
                break;
            case EInGameCommand.Agent_UsePotion:
                _skillCmd = inCmdState.InputState == EInputState.Press;
                break;
            case EInGameCommand.Agent_Defence:
                _defenceCmd = inCmdState.InputState != EInputState.Release;
                break;
            case EInGameCommand.Agent_Block:
                _blockCmd = inCmdState.InputState != EInputState.Release;
                break;
            case EInGameCommand.Agent_Dispel:
                _dispelCmd = inCmdState.InputState != EInputState.Release;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Clears the combined direction values too, so the next UpdateCtrlState pushes neutral
    /// animator parameters.
    /// </summary>
    public override void ResetAllCommands()
    {
        _horiCmd = 0;
        _vertCmd = 0;
        _leftCmd = false;
        _rightCmd = false;
        _upCmd = false;
        _downCmd = false;
        _jumpCmd = false;
        _dodgeCmd = false;
        _defenceCmd = false;
        _atkCmd = false;
        _skillCmd = false;
        _blockCmd = false;
        _dispelCmd = false;
        _isDodging = false;
        base.ResetAllCommands();
    }

    /// <summary>
    /// When the damage came from a player agent, it is also recorded for combat capability, game
    /// info and platform stats. The stat truncates to an int, so 12.7 counts as 12.
    /// </summary>
    public override float TakeDamage(BaseAgent srcAgent, float damage, bool createFloatingNumber = true, Vector2? hitPos=null)
    {
        float totalDamge = base.TakeDamage(srcAgent, damage, createFloatingNumber,hitPos);
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgent(srcAgent))
        {
            Singleton<CombatCapabilityManager>.Instance.SetHitAgent(this);
            Singleton<GameInfo>.Instance.UpdateAgentDamage(totalDamge);
            Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumTotalDamage, (int)totalDamge);
        }
        return totalDamge;
    }

    /// <summary>
    /// Does anything only when TakeDispel succeeds. A present source gets the DispelSuccess event
    /// and a soul reward. The reward is 0 when CurrentController.Target.IsBoss is true and
    /// Properties.SoulReward otherwise. With ignoreWeakAnim and a given direction, the hit reaction
    /// is also applied.
    /// </summary>
    public override bool BeDispel(BaseAgent source, bool ignoreWeakAnim = false, bool? dispelToRight=null)
    {
        if (Properties.TakeDispel(ignoreWeakAnim))
        {
            // 来源者触发驱散成功
            if (source)
            {
                if (ignoreWeakAnim && dispelToRight != null)
                    ActHit(source, dispelToRight.Value, 2, false, 0f);
                source.AbilityMgr.ResponseCombatEvent(ECombatEventType.DispelSuccess, this);
                source.OnDispelSuccess(CurrentController.Target.IsBoss? 0 : Properties.SoulReward);
            }
            return true;
        }
        return false;
    }

    public override void Show()
    {
        base.Show();
        // The mesh renderer is toggled on top of the base visibility, and only if one exists.
        if (_meshRenderer)
            _meshRenderer.enabled = true;
    }
    public override void Hide()
    {
        base.Hide();
        if (_meshRenderer)
            _meshRenderer.enabled = false;
    }

    protected override void OnDead()
    {
        // Once the dead duration has passed, a late dead event does nothing.
        if (HasReachedDeadDuration) return;
        base.OnDead();
        AbilityMgr.ResponseCombatEvent(ECombatEventType.Dead, null);
        // 爆炸触发位置
        Singleton<FXManager>.Instance.PlayFx(Singleton<ManagerRoot>.Instance.GlobalCfg.SoulPointExplodeFxId,
            CenterPos, null, null, name, "dead", Singleton<ManagerRoot>.Instance.GlobalCfg.SoulPointExplodeFxId.ToString());

        PlayCollapseFx();
        // Soul points spawn only in normal mode, and are added to the battle reward total only
        // while a battle is running.
        if (Singleton<GameInfo>.Instance.IsNormalMode) {
            Singleton<BattleManager2D>.Instance.GenerateSoulPoints(MonsterProp.Experence, CenterPos);
            if (Singleton<BattleManager2D>.Instance.IsInBattle)
                Singleton<BattleManager2D>.Instance.BattleStyleReward.BaseTotalSouls += MonsterProp.Experence;
        }

        SpawnReward();
    }
    // 独立为一个方法，加入了随机概率的判断
    private void SpawnReward()
    {
        // Each drop entry is rolled independently, so several can drop at once or none at all.
        foreach (var info in MonsterProp.DropRewardInfos)
        {
            if (XMath.ChanceCheck(info.RewardChance))
                Singleton<RewardManager>.Instance.SpawnDropReward(info.RewardPrefabName, this.CenterPos);
        }
    }
    public void GenerateDropReward_CombatCap(ComCapSoulInfo validInfo,int sumRewardSoul) {
        // Coroutines cannot start on an inactive object, so an inactive agent drops nothing.
        if (this.gameObject.activeSelf) {
            StartCoroutine(DelayDropRewardSoul(validInfo,sumRewardSoul));
        }
    }
    IEnumerator DelayDropRewardSoul(ComCapSoulInfo validInfo,int sumRewardSoul) {
        yield return new WaitForSeconds(XUtil.GetRealseCfg().DelaySpawnDropSoul);
        // Position is read after the delay, so souls appear where the agent is when the wait ends.
        Vector2 spwanPoint = this.CenterPos;
        Vector2 direction = Vector2.right;
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
        {
            // Souls are pushed toward the player's facing direction, or right when there is no
            // valid player agent.
            direction = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.IsFacingRight ? Vector2.right : Vector2.left;
        }
        // Every piece carries the same integer share whatever its size. For example, 100 souls
        // over 1 big, 2 mid and 3 small pieces gives 100/6 = 16 each.
        int soulUnit = sumRewardSoul / (validInfo.BigCount + validInfo.MidCount+validInfo.SmallCount);
        if (validInfo.BigCount > 0)
        {
            for (int i = 0; i < validInfo.BigCount; i++)
            {
                Singleton<RewardManager>.Instance.SpawnDropReward_CombatCap(XUtil.GetRealseCfg().BigSoulName, spwanPoint, direction, soulUnit);
            }
        }
        if (validInfo.MidCount > 0)
        {
            for (int i = 0; i < validInfo.MidCount; i++)
            {
                Singleton<RewardManager>.Instance.SpawnDropReward_CombatCap(XUtil.GetRealseCfg().MidSoulName, spwanPoint, direction, soulUnit);
            }
        }
        if (validInfo.SmallCount > 0)
        {
            for (int i = 0; i < validInfo.SmallCount; i++)
            {
                Singleton<RewardManager>.Instance.SpawnDropReward_CombatCap(XUtil.GetRealseCfg().SmallSoulName, spwanPoint, direction, soulUnit);
            }
        }
    }
    protected override void PlayDefenceFx(Vector2 playPos)
    {
        base.PlayDefenceFx(playPos);
        Singleton<FXManager>.Instance
            .PlayFx(MonsterProp.ConfigData.DefenceFxId, playPos, ValidScale, null, name, "play defence fx", MonsterProp.ConfigData.DefenceFxId.ToString());
    }

    public override void PlayHurtFx()
    {
        base.PlayHurtFx();
        // Picks one hurt effect at random, since the int overload of Random.Range excludes count.
        // An empty list plays nothing.
        int count = MonsterProp.ConfigData.HurtFxIds.Count;
        if (count > 0)
        {
            int selectIndex = UnityEngine.Random.Range(0, count);
            int hurtFxID = MonsterProp.ConfigData.HurtFxIds[selectIndex];
            Singleton<FXManager>.Instance.PlayFx(hurtFxID, CenterPos, null, null, name, "play hurt fx", hurtFxID.ToString());
        }
    }

    public override void PlayHurtSound()
    {
        base.PlayHurtSound();
        Singleton<AudioManager>.Instance.PlaySoundClip(MonsterProp.ConfigData.HurtSound, XUtil.GetAudioABNameByCharacter());
    }

    protected override void FinishDying()
    {
        // Deferred to a coroutine so the animator can see the final flags before the agent is
        // handed back.
        StartCoroutine(AfterFinishDying());
    }

    System.Collections.IEnumerator AfterFinishDying()
    {
        // 动画中断
        AgentAnimator.SetBool("weak", false);
        AgentAnimator.SetBool("die", true);
        // Waits one frame so weak off and die on reach the animator before BattleManager2D
        // finishes the death.
        yield return null;
        Singleton<BattleManager2D>.Instance.AgentFinishDead(this, MonsterProp.NoRecycleOnDead);
    }

    private void PlayCollapseFx()
    {
        Vector3 scale = transform.localScale;
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
        {
            // Keeps the monster's scale magnitude but mirrors the collapse effect to match the
            // player's facing.
            scale.x = Mathf.Abs(scale.x) * (Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.IsFacingRight ? 1 : -1);
        }
        Singleton<FXManager>.Instance.PlayFx(MonsterProp.ConfigData.CollapseFxId, CenterPos, scale, null, name, "player collapse fx", MonsterProp.ConfigData.CollapseFxId.ToString());
    }
}
