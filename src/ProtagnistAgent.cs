/*
 * Drives the player-controlled character on top of BaseAgent. HandleInputCommand turns input into
 * command flags, and some of these are buffered XParamEx values. Each frame, UpdateCtrlState
 * copies those flags and several cooldown and charge timers into animator parameters. Animation
 * callbacks (OnAnimState, OnAnimFrame, OnAnimInterval, OnAnimJump) then reset the timers, consume
 * the buffered commands and change EP recovery. The code also opens and checks a perfect-dodge
 * window, places and fades a pooled feet shadow, and counts dispels that land close together for
 * style and achievement rewards.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public abstract class ProtagnistAgent : BaseAgent
{
    /// <summary>
    /// Buffered commands: input sets them, and UpdateCtrlState reads them through their implicit
    /// bool form. Animation events or ResetAllCommands clear the jump, attack and some other flags.
    /// </summary>
    protected XParamEx<bool> _jumpCmd;
    protected XParamEx<bool> _dodgeCmd;
    /// <summary>
    /// Plain flags hold their value until a release input or a reset arrives.
    /// </summary>
    protected bool _defenceCmd;
    protected bool _chargeCmd;
    protected XParamEx<bool> _atkCmd;
    protected XParamEx<bool> _blockCmd;
    protected XParamEx<bool> _dispelCmd;
    protected XParamEx<bool> _releaseBladeCmd;
    protected XParamEx<bool> _drawWeapon;
    protected XParamEx<bool> _stopByEvent;
    /// <summary>
    /// Grows by deltaTime while the attack input is held and goes back to 0 on release, on a hit,
    /// or on the "clearCharge" animation event.
    /// </summary>
    protected float _chargeTimer;
    /// <summary>
    /// The dodge, block and air-attack timers count up every control update and are set to 0 by the
    /// matching "...CD" animation events. Each action is only offered to the animator once its
    /// timer reaches the cooldown in GlobalCfg.
    /// </summary>
    protected float _dodgeCDTimer;
    protected float _blockCDTimer;
    protected float _airAtkCDTimer;
    protected float _dodgeAtkTimer;
    /// <summary>
    /// Perfect-dodge window: set on "startDodge" and counted down in UpdateCloseCall.
    /// _hasPerfectDodged allows only one close call per window.
    /// </summary>
    protected float _perfectDodgeTimer;
    protected bool _hasPerfectDodged;
    protected int _idleLoopCount;

    // the _mda would monitor dispel action and deal multi dispel reward
    private MultiDispelAssist _mda = new MultiDispelAssist();

    /// <summary>
    /// Comes from the object pool through the OnFeetShadowObjReturn callback, so it stays null
    /// until the pool delivers it.
    /// </summary>
    private FeetShadow _feetShadow;
    /// <summary>
    /// Each fade area multiplies the shadow alpha by its own value. The set keeps an area from
    /// counting twice.
    /// </summary>
    private HashSet<FeetShadowFadeArea> _feetShadowFadeAreas = new HashSet<FeetShadowFadeArea>();

    public PlayerProperties PlayerProp { get; private set; }

    /// <summary>
    /// The setter only accepts PlayerProperties. Any other CharProperties type becomes null through
    /// the cast. The weak and dead listeners move from the old object to the new one, so only the
    /// current properties call OnWeak and OnDead.
    /// </summary>
    public override CharProperties Properties
    {
        get { return PlayerProp; }

        set
        {
            var prop = value as PlayerProperties;
            if (PlayerProp != prop)
            {
                if (PlayerProp != null)
                {
                    PlayerProp.RemoveWeakListoner(OnWeak);
                    PlayerProp.RemoveDeadListoner(OnDead);
                }

                PlayerProp = prop;

                if (PlayerProp != null)
                {
                    PlayerProp.AddWeakListoner(OnWeak);
                    PlayerProp.AddDeadListoner(OnDead);
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 while no player properties are assigned.
    /// </summary>
    public override int CharacterId { get { return PlayerProp == null ? -1 : PlayerProp.ConfigData.HeroId; } }

    public override bool IsInBattleStance { get { return AgentAnimator.GetBool("inBattleStance"); } }

    /// <summary>
    /// Movement acceleration: the ground or air value from GlobalCfg, scaled by MoveSpeedFactor
    /// when properties exist.
    /// </summary>
    protected float _validAcc
    {
        get
        {
            if (Properties != null)
                return Properties.MoveSpeedFactor * (IsGrounded ?
                    Singleton<ManagerRoot>.Instance.GlobalCfg.GroundAcc :
                    Singleton<ManagerRoot>.Instance.GlobalCfg.AirAcc);
            else
                return IsGrounded ? Singleton<ManagerRoot>.Instance.GlobalCfg.GroundAcc : Singleton<ManagerRoot>.Instance.GlobalCfg.AirAcc;
        }
    }

    /// <summary>
    /// At the start of a jump _vertSpeed holds the jump burst, so air damping applies even while
    /// IsGrounded is still true.
    /// </summary>
    protected float _validDamp
    {
        get
        {
            if (Properties != null)
                return Properties.MoveSpeedFactor * (IsGrounded && _vertSpeed < 0.1f ? //damp while jumping is to small
                    Singleton<ManagerRoot>.Instance.GlobalCfg.GroundDamp :
                    Singleton<ManagerRoot>.Instance.GlobalCfg.AirDamp);
            else
                return IsGrounded && _vertSpeed < 0.1f ? Singleton<ManagerRoot>.Instance.GlobalCfg.GroundDamp : Singleton<ManagerRoot>.Instance.GlobalCfg.AirDamp;
        }
    }

    public override bool IsSwitchingStance { get { return AgentAnimator.GetBool("isSwitchingStance"); } }

    /// <summary>
    /// The dodge buffer is 0.15, jump 0.25, attack and block 0.2, and dispel and release-blade
    /// 0.125. The draw-weapon value comes from AutoHideWeaponDelay.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();

        _dodgeCmd = new XParamEx<bool>(false, 0.15f);
        _jumpCmd = new XParamEx<bool>(false, 0.25f);
        _atkCmd = new XParamEx<bool>(false, 0.2f);
        _blockCmd = new XParamEx<bool>(false, 0.2f);
        _dispelCmd = new XParamEx<bool>(false, 0.125f);
        _releaseBladeCmd = new XParamEx<bool>(false, 0.125f);
        _drawWeapon = new XParamEx<bool>(false, XUtil.GetGGC().AutoHideWeaponDelay);
        _stopByEvent = new XParamEx<bool>(false, 0.25f);

        // When the dispel streak times out with more than one dispel, the assist calls
        // OnMultiDispelRewardCheck.
        _mda.AddTimeOutListoner(OnMultiDispelRewardCheck);
    }

    protected override void DoFixedUpdate()
    {
        base.DoFixedUpdate();
        UpdatePosition(Time.fixedDeltaTime);
    }

    /// <summary>
    /// The perfect-dodge check runs before UpdateCtrlState, so a close call found this frame is
    /// handled before the new animator parameters are written.
    /// </summary>
    protected override void DoUpdate()
    {
        base.DoUpdate();

        AgentAnimator.SetFloat("moveSpeedFactor", Properties.MoveSpeedFactor);
        UpdateCloseCall(Time.deltaTime);
        UpdateCtrlState();
        UpdateFaceDirection();
        // Gives shaders a global _PlayerPos that follows the character's center every frame.
        Shader.SetGlobalVector("_PlayerPos", CenterPos);

        // mda timer update
        _mda.Update(Time.deltaTime);
    }

    /// <summary>
    /// While a game event controls the agent, input is not sent to the animator and the cooldown
    /// timers stop advancing, unless forceUpdate is set.
    /// </summary>
    protected override void UpdateCtrlState(bool forceUpdate = false)
    {
        if (IsUnderGameEventControl && !forceUpdate)
            return;
        if (IsDead) // player force on death state, not dying
            SetAnimatorParamOnDead();

        // Holding left and right together cancels out to 0, and the same holds for up and down.
        _horiCmd = (_leftCmd ? -1 : 0) + (_rightCmd ? 1 : 0);
        _vertCmd = (_upCmd ? 1 : 0) + (_downCmd ? -1 : 0);
        _dodgeCDTimer += Time.deltaTime;
        _blockCDTimer += Time.deltaTime;
        _airAtkCDTimer += Time.deltaTime;

        AgentAnimator.SetFloat("EP", PlayerProp.Ep.PropValue);
        AgentAnimator.SetInteger("move", _horiCmd);
        AgentAnimator.SetInteger("upDown", _vertCmd);
        // Jump plus down while standing on a floor drops through that floor. The jump buffer is
        // cleared first, so the animator never sees a jump for this input.
        bool isJumpDownFloor = _jumpCmd && IsOnFloor && (_vertCmd < 0);
        if (isJumpDownFloor)
        {
            _jumpCmd.ParamValue = false;
            JumpOffCurrentFloor();
        }
        else
        {
            AgentAnimator.SetBool("jump", _jumpCmd);
            // A real jump clears the list of floors being ignored after a drop-through, so the
            // agent can land on them again.
            if (_jumpCmd.ParamValue)
                ClearIgnoringFloors();
        }
        // A dodge only reaches the animator once DodgeCD has passed since the last "dodgeCD"
        // event. Until then the press waits in the buffer.
        bool isDodge = _dodgeCmd && _dodgeCDTimer >= Singleton<ManagerRoot>.Instance.GlobalCfg.DodgeCD;
        AgentAnimator.SetBool("dodge", isDodge);
        _dodgeAtkTimer += Time.deltaTime;
        AgentAnimator.SetFloat("dodgeAtkTimer", _dodgeAtkTimer);
        AgentAnimator.SetBool("block", _blockCmd && _blockCDTimer >= Singleton<ManagerRoot>.Instance.GlobalCfg.BlockCD);
        AgentAnimator.SetBool("dispel", _dispelCmd);
        AgentAnimator.SetBool("releaseBlade", _releaseBladeCmd);

        // move break
        bool isBreak = _horiSpeed != 0f && (_horiCmd == 0 || (_horiCmd > 0 ^ IsFacingRight));
        AgentAnimator.SetBool("break", isBreak);
        // charge skill
        if (_chargeCmd)
            _chargeTimer += Time.deltaTime;
        else
            _chargeTimer = 0f;
        AgentAnimator.SetFloat("chargeTimer", _chargeTimer);
        // common attack
        AgentAnimator.SetBool("attack", IsGrounded ? _atkCmd : _atkCmd && _airAtkCDTimer >= Singleton<ManagerRoot>.Instance.GlobalCfg.AirAtkCD);
        // defence
        AgentAnimator.SetBool("defence", _defenceCmd);
        AgentAnimator.SetBool("releasingBlade", IsBladeSoulReleasing);
        AgentAnimator.SetBool("drawWeapon", _drawWeapon);
        AgentAnimator.SetBool("stopByEvent", _stopByEvent);
        AgentAnimator.SetBool("standOnEdge", GetAnimMotionState(EMotionType.StandOnEdge));
    }

    /// <summary>
    /// The shadow arrives later through OnFeetShadowObjReturn. SetChannelKeep marks the shadow
    /// channel to be kept in the pool.
    /// </summary>
    public override void OnSpawn(CharProperties prop, Vector3 pos, int physicsLayer, int skillCapacity)
    {
        base.OnSpawn(prop, pos, physicsLayer, skillCapacity);

        // load shadow
        Singleton<ManagerRoot>.Instance.ObjPool.OrderObject("Prefabs/Misc/FeetShadow", OnFeetShadowObjReturn);
        Singleton<ManagerRoot>.Instance.ObjPool.SetChannelKeep("Prefabs/Misc/FeetShadow", true);
    }

    /// <summary>
    /// Gives the shadow back to the pool and drops the reference, so UpdateFeetShadow stops
    /// touching it.
    /// </summary>
    public override void OnRecycle()
    {
        base.OnRecycle();

        // recycle shadow
        if (_feetShadow)
        {
            Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(_feetShadow.gameObject);
            _feetShadow = null;
        }
    }

    /// <summary>
    /// Events not handled here go to BaseAgent. The "consume" events clear buffered commands once
    /// the animation has used them, so one press does not fire twice.
    /// </summary>
    public override void OnAnimState(string eventName, EAnimState animState)
    {
        switch (eventName)
        {
            case "dodgeCD":
                _dodgeCDTimer = 0f;
                break;

            case "blockCD":
                _blockCDTimer = 0f;
                break;

            case "airAtkCD":
                _airAtkCDTimer = 0f;
                break;

            case "charging":
                // Charging changes EP recovery: 0.2 on FadeIn, back to 1 on FadeOut, and 0 for any
                // other state.
                float epRecFactor = 0f;
                switch (animState)
                {
                    case EAnimState.FadeIn: epRecFactor = 0.2f; break;

                    case EAnimState.FadeOut: epRecFactor = 1f; break;

                    default: break;
                }
                PlayerProp.Ep.RecoverFactor.BaseValue = epRecFactor;
                break;

            case "clearCharge":
                _chargeTimer = 0f;
                break;

            case "consumeAtkCmd":
                _atkCmd.ParamValue = false;
                break;

            case "consumeJumpCmd":
                _jumpCmd.ParamValue = false;
                break;

            default:
                base.OnAnimState(eventName, animState);
                break;
        }
    }

    /// <summary>
    /// EP recovers at a third of the normal rate while the Defencing interval is valid and goes
    /// back to 1 when the interval ends.
    /// </summary>
    public override void OnAnimInterval(EMotionType motion, bool valid)
    {
        base.OnAnimInterval(motion, valid);

        // defence recover factor control
        if (motion == EMotionType.Defencing)
            PlayerProp.Ep.RecoverFactor.BaseValue = valid ? 0.33f : 1f;
    }

    /// <summary>
    /// With horizontal speed and input in the same direction, the speed gets an extra 5 toward the
    /// facing side. When they point opposite ways, the speed snaps to 5 in the input direction; for
    /// example, speed -3 with input 1 becomes 5. With no speed or no input, the speed is left
    /// alone.
    /// </summary>
    public override void OnAnimJump(float groundBurst, float airBurst, float horiBurst = 0f)
    {
        _vertSpeed = IsGrounded ? groundBurst : airBurst;
        if ((_horiSpeed > 0f && _horiCmd > 0) || (_horiSpeed < 0f && _horiCmd < 0))
            _horiSpeed += IsFacingRight ? 5 : -5;
        else if ((_horiSpeed < 0f && _horiCmd > 0) || (_horiSpeed > 0f && _horiCmd < 0))
            _horiSpeed = _horiCmd * 5;
    }

    public override void OnAnimFrame(string eventName)
    {
        switch (eventName)
        {
            // Opens the perfect-dodge window. UpdateCloseCall then checks each frame for an attack
            // or a bullet until the window runs out.
            case "startDodge":
                AbilityMgr.ResponseCombatEvent(ECombatEventType.NormalDodge);

                // perfect dodge check
                _perfectDodgeTimer = XUtil.GetGGC().PerfectDodgeDuration;
                _hasPerfectDodged = false;
                break;

            case "dodgeAtkStart":
                _dodgeAtkTimer = 0f;
                break;

            case "dispel":
                DoDispel();
                break;

            default:
                base.OnAnimFrame(eventName);
                break;
        }
    }

    public override void OnAnimForceMove(float startSpeed, bool falloff, float duration, bool moveToRight)
    {
        NewForciblyMove(startSpeed, falloff, duration, moveToRight);
    }

    /// <summary>
    /// While the animation allows movement, the agent accelerates toward the input and reverses
    /// 1.5x faster. For example, with acc 20, dt 0.02, input -1 and speed 3, the new speed is 3 -
    /// 0.6 = 2.4. The result is clamped to ±MoveSpeed.
    /// </summary>
    protected override void UpdateAnimMove()
    {
        if (_animMove)
        {
            bool isBreak = false;
            // move break
            if (_horiCmd != 0)
                isBreak = (_horiCmd > 0 && _horiSpeed < 0f) || (_horiCmd < 0 && _horiSpeed > 0f);

            _horiSpeed += Time.deltaTime * _horiCmd * _validAcc * (isBreak ? 1.5f : 1f);
            _horiSpeed = Mathf.Clamp(_horiSpeed, -Properties.MoveSpeed, Properties.MoveSpeed);
        }
        else if (_horiSpeed != 0f)
        {
            // Without animation movement, speed moves toward 0 by Lerp. It drops to exactly 0
            // below SpeedThreshold, so tiny speeds do not linger. Lerp clamps its factor, so when
            // deltaTime*damp ≥ 1 the speed reaches 0 at once.
            _horiSpeed = Mathf.Abs(_horiSpeed) < Singleton<ManagerRoot>.Instance.GlobalCfg.SpeedThreshold ?
                0f : Mathf.Lerp(_horiSpeed, 0f, Time.deltaTime * _validDamp);
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.None:
                break;

            case EInGameCommand.Agent_Left:
                // Direction flags stay on for Press and Hold and turn off only on Release.
                _leftCmd = !(inCmdState.InputState == EInputState.Release);
                break;

            case EInGameCommand.Agent_Right:
                _rightCmd = !(inCmdState.InputState == EInputState.Release);
                break;

            case EInGameCommand.Agent_Up:
                _upCmd = !(inCmdState.InputState == EInputState.Release);
                break;

            case EInGameCommand.Agent_Down:
                _downCmd = !(inCmdState.InputState == EInputState.Release);

                // start diving
                if (_downCmd && !IsForciblyMoving())
                    _isDiving = true;
                break;

            case EInGameCommand.Agent_Jump:
                // Only a Press sets jump and diving. A Hold or Release input for jump clears both.
                _jumpCmd.ParamValue = inCmdState.InputState == EInputState.Press;
                _isDiving = inCmdState.InputState == EInputState.Press;
                break;

            case EInGameCommand.Agent_Dodge:
                if (inCmdState.InputState == EInputState.Press)
                    _dodgeCmd.ParamValue = true;
                break;

            // Press buffers an attack, restarts the charge at 0 and draws the weapon. Hold keeps
            // charging, and Release stops charging and clears the timer.
            case EInGameCommand.Agent_Attack_Interact:
                switch (inCmdState.InputState)
                {
                    case EInputState.Release:
                        _chargeCmd = false;
                        _chargeTimer = 0f;
                        break;
                    case EInputState.Press:
                        _atkCmd.ParamValue = true;
                        _chargeCmd = true;
                        _chargeTimer = 0f;
                        _drawWeapon.SetValue(true);
                        break;
                    case EInputState.Hold:
                        _chargeCmd = true;
                        break;
                    default:
                        break;
                }
                break;

            case EInGameCommand.Agent_UsePotion:
                break;

            case EInGameCommand.Agent_Defence:
                _defenceCmd = !(inCmdState.InputState == EInputState.Release);
                break;

            case EInGameCommand.Agent_Block:
                if (inCmdState.InputState == EInputState.Press)
                    _blockCmd.ParamValue = true;
                break;

            case EInGameCommand.Agent_ReleaseBlade:
                if (inCmdState.InputState == EInputState.Press)
                {
                    _releaseBladeCmd.ParamValue = true;
                    AbilityMgr.ResponseCombatEvent(ECombatEventType.PlayerCast);
                }
                break;

            case EInGameCommand.Agent_Dispel:
                // Dispel presses outside battle stance are dropped rather than buffered.
                if (IsInBattleStance && inCmdState.InputState == EInputState.Press)
                    _dispelCmd.ParamValue = true;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Clears movement, buffered commands and charge. It does not touch _drawWeapon, _stopByEvent
    /// or the cooldown timers.
    /// </summary>
    public override void ResetAllCommands()
    {
        _horiCmd = 0;
        _vertCmd = 0;
        _leftCmd = false;
        _rightCmd = false;
        _upCmd = false;
        _downCmd = false;
        _jumpCmd.ParamValue = false;
        _dodgeCmd.ParamValue = false;
        _defenceCmd = false;
        _chargeCmd = false;
        _chargeTimer = 0f;
        _atkCmd.ParamValue = false;
        _blockCmd.ParamValue = false;
        _dispelCmd.ParamValue = false;
        _releaseBladeCmd.ParamValue = false;
        base.ResetAllCommands();
    }

    public override void RegistFeetShadowFadeArea(FeetShadowFadeArea area)
    {
        base.RegistFeetShadowFadeArea(area);

        if (!_feetShadowFadeAreas.Contains(area))
            _feetShadowFadeAreas.Add(area);
    }

    public override void UnRegistFeetShadowFadeArea(FeetShadowFadeArea area)
    {
        base.UnRegistFeetShadowFadeArea(area);

        _feetShadowFadeAreas.Remove(area);
    }

    public override void ClearFeetShadowFadeAreas()
    {
        base.ClearFeetShadowFadeAreas();

        _feetShadowFadeAreas.Clear();
    }

    /// <summary>
    /// Multiplies the alpha of every live fade area at the feet's x position. For example, 0.5 and
    /// 0.4 give 0.2. An empty set gives 1, and destroyed areas fail the Unity bool check and are
    /// skipped.
    /// </summary>
    private float GetFeetShadowFadeAreaAlpha()
    {
        float alpha = 1f;

        foreach (var area in _feetShadowFadeAreas)
        {
            if (area)
                alpha *= area.GetAlpha(FeetPos.x);
        }

        return alpha;
    }

    /// <summary>
    /// Stores the edge state as a motion state. UpdateCtrlState reads it back into the
    /// "standOnEdge" parameter.
    /// </summary>
    public void StandOnEdge(bool isOnEdge)
    {
        SetAnimMotionState(EMotionType.StandOnEdge, isOnEdge);
    }

    /// <summary>
    /// Both ActHit overloads cancel charging, so a hit always interrupts a charge skill.
    /// </summary>
    public override void ActHit(BaseAgent source, bool hitDir, int hitPower, bool specifyDistance, float hitMoveDistance)
    {
        base.ActHit(source, hitDir, hitPower, specifyDistance, hitMoveDistance);

        _chargeCmd = false;
        _chargeTimer = 0f;
    }

    public override void ActHit(int hitStrength, bool? atkToRight = null)
    {
        base.ActHit(hitStrength, atkToRight);

        _chargeCmd = false;
        _chargeTimer = 0f;
    }

    /// <summary>
    /// Writes the animator parameter directly as well as the buffered flag, so the weapon is put
    /// away without waiting for the next UpdateCtrlState.
    /// </summary>
    public override void Disarm()
    {
        _drawWeapon.SetValue(false);
        AgentAnimator.SetBool("drawWeapon", false);
    }

    public override void StopAnimationByEvent(float stopTime)
    {
        // The stop duration is set before the flag is raised, so the new time is in place when the
        // value turns true.
        _stopByEvent.AutoResetTime = stopTime;
        _stopByEvent.ParamValue = true;
        RemoveForcilbyMove();
        base.StopAnimationByEvent(stopTime);
    }

    /// <summary>
    /// On death caused by a monster whose config Name is above 0, the killer's config Id is stored
    /// in GameInfo and added to the save data's death records.
    /// </summary>
    public override float TakeDamage(BaseAgent srcAgent, float damage, bool createFloatingNumber = true, Vector2? hitPos = null)
    {
        float takenDamage = base.TakeDamage(srcAgent, damage, createFloatingNumber, hitPos);
        if (IsDead)
        {
            MobAgent ma = srcAgent as MobAgent;
            if (ma && ma.Properties != null && ma.MonsterProp.ConfigData.Name > 0)
            {
                Singleton<GameInfo>.Instance.KillPlayerEnemyId = ma.MonsterProp.ConfigData.Id;
                Singleton<SaveDataManager>.Instance.CurrProtagData.AddDeathRecord(ma.MonsterProp.ConfigData.Id);
            }
        }

        return takenDamage;
    }

    /// <summary>
    /// Revive also resets all skill cooldowns, refills EP, leaves the edge state and removes the
    /// "atk5Success" parameter handler.
    /// </summary>
    public override void Revive()
    {
        base.Revive();

        AbilityMgr.CooldownAllSkills();

        SetEpPercent(1f);
        RemoveAnimMotionState(EMotionType.StandOnEdge);
        RemoveAnimParamHandler("atk5Success");
    }

    /// <summary>
    /// The floating number shows the absolute amount truncated to uint, so -12.7 shows 12 as an EP
    /// reduction. A zero amount counts as a reduction.
    /// </summary>
    public override void ChangeEp(float amount)
    {
        PlayerProp.Ep.PropValue += amount;
        Singleton<UIBattle>.Instance.CreateFloatingNumber(amount > 0f ?
            EFloatingTextType.EpRecover : EFloatingTextType.EpReduce, (uint)Mathf.Abs(amount), CenterPos);
    }

    public override void ChangeEpByPercent(float percent)
    {
        base.ChangeEpByPercent(percent);

        // The percentage applies to the EP cap. For example, a cap of 100 and 0.25 add 25 through
        // ChangeEp, which also shows the floating number.
        float amount = PlayerProp.Ep.PropCap * percent;
        ChangeEp(amount);
    }

    public override void SetEpPercent(float percent)
    {
        base.SetEpPercent(percent);

        PlayerProp.Ep.PropValue = PlayerProp.Ep.PropCap * percent;
    }

    public override void HandleAttackResult(BaseAgent target, EAttackResult atkRes)
    {
        base.HandleAttackResult(target, atkRes);

        // A hit freezes both the player's and the target's animators for HitFreeze, which gives
        // the impact pause.
        if (atkRes == EAttackResult.Hit)
        {
            FreezeAnimator(HitFreeze);
            target.FreezeAnimator(HitFreeze);
        }
    }

    public override void OnDispelSuccess(int soulReward = 0)
    {
        base.OnDispelSuccess(soulReward);

        Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraShake(ECameraShake.Weak);
        // Each successful dispel feeds the streak counter. Dispels within MultiDispelInterval of
        // each other count as one multi-dispel.
        _mda.AddDispel(soulReward);
    }

    /// <summary>
    /// Every collider inside the round dispel area goes to BattleManager2D. The controller vibrates
    /// for player one depending on the flag after the loop. With no hits the loop does not run and
    /// there is no vibration.
    /// </summary>
    protected void DoDispel()
    {
        AbilityMgr.ResponseCombatEvent(ECombatEventType.Dispel);

        RaycastHit2D[] hits = AttackCast(Singleton<ManagerRoot>.Instance.GlobalCfg.PlayerDispelRange, Vector2.zero, EAttackShape.Round);
        bool dispelFinish = false;
        for (int i = 0; i < hits.Length; ++i)
        {
            var rh = hits[i];
            dispelFinish = Singleton<BattleManager2D>.Instance.HandleDispelMessage(this, rh.collider.gameObject);
        }

        if (dispelFinish)
            Singleton<UIManager>.Instance.UIInputSystem.XInteraction.SetVibration(0.3f, 0.3f, 0.3f, EPlayerIndex.One);
    }

    public override void OnBattleStateChange(bool isInBattle)
    {
        AgentAnimator.SetBool("battle", isInBattle);

        // Leaving battle clears debuffs and starts putting the weapon away.
        if (!isInBattle)
        {
            // battle is over
            AbilityMgr.ClearDebuffs();
            _drawWeapon.SetValue(false);
        }
    }

    /// <summary>
    /// Defence is allowed while any EP remains.
    /// </summary>
    public override bool CouldDefence()
    {
        return PlayerProp.Ep.PropValue > 0f;
    }

    public override void ActDefence(float validStr, BaseAgent attacker)
    {
        base.ActDefence(validStr, attacker);

        // Each defence costs at least 1 EP. For example, a computed cost of 0.4 is charged as 1.
        float epCost = Singleton<ManagerRoot>.Instance.GlobalCfg.GetEpConsume(validStr);
        PlayerProp.Consume(ECharPropType.EP, epCost < 1f ? 1f : epCost);
        Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraShake(ECameraShake.Weak);
    }

    /// <summary>
    /// Runs while a dodge window is open and no close call has happened yet. It counts as a close
    /// call if the agent is about to be attacked, or if an enemy bullet is inside a box 1.7x wider
    /// and 1.8x taller than the agent, centered on it.
    /// </summary>
    protected void UpdateCloseCall(float deltaTime)
    {
        if (_perfectDodgeTimer > 0f && !_hasPerfectDodged)
        {
            _perfectDodgeTimer -= deltaTime;
            bool isAgentGoingToAttacked = Singleton<BattleManager2D>.Instance.IsAgentGoingToBeAttacked(this);
            // check if there is bullet flying away nearby
            bool isBulletNearbyEffect = Singleton<BattleManager2D>.Instance.IsAnyEnemyBulletAt(CenterPos,
                XMath.MultiplyVec2(ValidBoxSize, new Vector2(1.7f, 1.8f)), SideCode);
            if (isAgentGoingToAttacked || isBulletNearbyEffect)
            {
                _perfectDodgeTimer = 0f;
                _hasPerfectDodged = true;
                CloseCall();
            }
        }
    }

    // perfect dodge
    protected void CloseCall()
    {
        // The close-call timer is set to 1, and the dodge event, blade-soul mana, evade stat,
        // near-death record and style reward follow. Every event of this kind brings all of these.
        _closeCallTimer = 1f;

        AbilityMgr.ResponseCombatEvent(ECombatEventType.DodgeSuccess);
        Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeEquipedArtifactMana(XUtil.GetGGC().CloseCallBladeSoul);
        Singleton<PlatformManager>.Instance.IncreaseStat(EStat.NumEvades, 1);
        if (Properties.IsNearDeath)
            Singleton<BattleManager2D>.Instance.IncreaseBattleRecord(EBattleRecord.DyingEvade, 1);
        Singleton<BattleManager2D>.Instance.BattleStyleReward.BattleStyleEvent(BattleStyleRewardAssistor.EEvent.PerfectEvade);

        // EProtagnist.None and any unlisted character leave the effect id at 0, and it is still
        // passed to PlayFx.
        int closeCallFx = 0;
        switch (Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum)
        {
            case EProtagnist.None:
                break;

            case EProtagnist.LuYunChuan:
                closeCallFx = XUtil.GetGGC().LYCDodgeFX;
                break;

            case EProtagnist.XiaHouXue:
                closeCallFx = XUtil.GetGGC().XHXDodgeFX;
                break;

            default:
                break;
        }
        Singleton<FXManager>.Instance.PlayFx(closeCallFx, CenterPos);
    }

    protected override void PlayDefenceFx(Vector2 playPos)
    {
        base.PlayDefenceFx(playPos);

        Singleton<FXManager>.Instance.PlayFx(PlayerProp.ConfigData.DefenceFxId, playPos, ValidScale, null, name, "play defence fx", PlayerProp.ConfigData.DefenceFxId.ToString());
    }

    public override void PlayHurtFx()
    {
        base.PlayHurtFx();

        int count = PlayerProp.ConfigData.HurtFxIds.Count;
        if (count > 0)
        {
            // Random.Range with ints excludes the upper bound, so the index always falls within
            // the list.
            int rand = Random.Range(0, count);
            int fx = PlayerProp.ConfigData.HurtFxIds[rand];
            Singleton<FXManager>.Instance.PlayFx(fx, CenterPos, null, null, name, "play hurt fx", fx.ToString());
        }
    }

    public override void PlayHurtSound()
    {
        base.PlayHurtSound();

        Singleton<AudioManager>.Instance.PlaySoundClip(PlayerProp.ConfigData.HurtSound, XUtil.GetAudioABNameByCharacter());
    }

    public override void OnAnimConsumeEP(float cost)
    {
        base.OnAnimConsumeEP(cost);
        // The warning plays only when EP is exactly 0 after the base consumption.
        if (PlayerProp.Ep.PropValue == 0f)
            Singleton<AudioManager>.Instance.PlayUISound(EUISound.OutOfEp);
    }

    protected override void GroundCheck()
    {
        base.GroundCheck();

        UpdateFeetShadow();

        // height to floor
        int layer = XUtil.GetGGC().GroundLayerMask | XUtil.GetGGC().FloorLayerMask | XUtil.GetGGC().SolidFloorLayerMask;
        RaycastHit2D rh = Physics2D.Raycast(FeetPos, Vector2.down * 999f, 999f, layer);
        if (rh.collider != null)
        {
            float height = FeetPos.y - rh.point.y;
            AgentAnimator.SetFloat("heightToGround", height);
        }
        else
            AgentAnimator.SetFloat("heightToGround", 999f);
    }

    /// <summary>
    /// Called only when a streak with more than one dispel ends. Two or more dispels give the style
    /// reward, and three or more also unlock the achievement.
    /// </summary>
    private void OnMultiDispelRewardCheck()
    {
        if (_mda.DispelCount > 1)
            Singleton<BattleManager2D>.Instance.BattleStyleReward.BattleStyleEvent(BattleStyleRewardAssistor.EEvent.MultiDispel);
        if (_mda.DispelCount > 2)
            Singleton<PlatformManager>.Instance.SetAchievement(EAchievement.Dispel3EnemiesOrMoreAtOnce);
    }

    private void OnFeetShadowObjReturn(GameObject obj, OrderInfo info)
    {
        // If the pooled object has no FeetShadow, it goes back to the pool and _feetShadow stays
        // null.
        if (obj)
        {
            _feetShadow = obj.GetComponent<FeetShadow>();
            if (_feetShadow)
                _feetShadow.gameObject.SetActive(true);
            else
                Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
        }
    }

    private void UpdateFeetShadow()
    {
        if (_feetShadow)
        {
            // Defaults to the feet with the full maximum distance, so a ray that hits nothing ends
            // with alpha 0.
            Vector2 genesis = FeetPos;
            float distance = XUtil.GetGGC().FeetShadowMaxDistance;
            int groundLayerMask = XUtil.GetGGC().GroundLayerMask | XUtil.GetGGC().FloorLayerMask | XUtil.GetGGC().SolidFloorLayerMask;
            _contactFilter.SetLayerMask(groundLayerMask);
            // The ray starts at the center, but distance is measured from the ground hit to the
            // feet.
            int hits = Physics2D.Raycast(CenterPos, Vector2.down, _contactFilter, _raycastHits, XUtil.GetGGC().FeetShadowMaxDistance);
            if (hits > 0)
            {
                RaycastHit2D rh = _raycastHits[0];
                genesis = rh.point;
                distance = Vector2.Distance(genesis, FeetPos);
            }

            // On the ground the shadow sits at the feet. In the air it sits where the ray hit the
            // ground.
            _feetShadow.transform.position = IsGrounded ? FeetPos : genesis;
            if (hits == 0 || distance >= XUtil.GetGGC().FeetShadowMaxDistance)
                _feetShadow.Alpha = 0f;
            else
            {
                // Distance from 0 to FeetShadowMaxDistance maps to alpha from FeetShadowMaxAlpha
                // down to 0, and the fade-area product then scales the result.
                float calculatedAlpha = XMath.Rescale(distance, 0f, XUtil.GetGGC().FeetShadowMaxDistance,
                    XUtil.GetGGC().FeetShadowMaxAlpha, 0f);
                _feetShadow.Alpha = calculatedAlpha * GetFeetShadowFadeAreaAlpha();
            }
        }
    }

    /// <summary>
    /// Deliberately empty for the player agent, as the inline note says.
    /// </summary>
    protected override void RecoredDead()
    {
        // do nothing because this is player
    }

    /// <summary>
    /// Counts dispels that land close together. Each dispel restarts the timer. When the timer
    /// passes MultiDispelInterval, the reward listener fires if there were more than one dispel,
    /// and the counts go back to 0.
    /// </summary>
    private class MultiDispelAssist
    {
        private float _timer;
        private event System.Action _onReward;

        public MultiDispelAssist()
        {
            DispelCount = 0;
        }

        public int DispelCount { get; private set; }

        public int TotalSouls { get; private set; }

        /// <summary>
        /// For example, 30 souls over 3 dispels with factor 0.5 give 30 × 2 × 0.5 = 30. A single
        /// dispel gives 0.
        /// </summary>
        public int CurrReward { get { return (int)(TotalSouls * (DispelCount - 1) * XUtil.GetGGC().MultiDispelRewardFactor); } }

        public void Update(float deltaTime)
        {
            _timer += deltaTime;
            // The timer is not reset after the interval, so the counts are cleared every frame
            // until the next dispel. The listener does not fire again because the count is already
            // 0.
            if (_timer > XUtil.GetGGC().MultiDispelInterval)
            {
                if (DispelCount > 1 && _onReward != null)
                    _onReward();
                DispelCount = 0;
                TotalSouls = 0;
            }
        }

        public void AddDispel(int soul)
        {
            DispelCount++;
            TotalSouls += soul;
            _timer = 0f;
        }

        public void AddTimeOutListoner(System.Action listoner)
        {
            // Removing first means a second registration of the same listener does not make it
            // fire twice.
            _onReward -= listoner;
            _onReward += listoner;
        }

        public void RemoveTimeOutListoner(System.Action listoner)
        {
            _onReward -= listoner;
        }
    }
}
