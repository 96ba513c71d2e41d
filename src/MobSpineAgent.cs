/********************************************************************************** 
* 文 件 名 ：MobSpineAgent.cs  
* 文件注释： MobAgent的子类，角色的实现方式之一，运用的是Spine系统
*
***********************************************************************************/
using UnityEngine;
using System;
using System.Collections;
/// <summary>
/// 对象池优化，用于控制当前角色在当前场景是否可见，不可见时禁用渲染，攻击/接收伤害等逻辑
/// </summary>
[RequireComponent(typeof(SpineOptimization))]
[RequireComponent(typeof(SpineRendererFx))]
[RequireComponent(typeof(Spine.Unity.SkeletonAnimator))]
public class MobSpineAgent : MobAgent
{
    /// <summary>
    /// Fetched lazily through SpineAnimator.
    /// </summary>
    private Spine.Unity.SkeletonAnimator _spineAnimator;  // 控制spine动画播放    
    private SpineOptimization _spineOptimization = null;
    //特效类
    private SpineRendererFx m_SpineRendererFx = null;
    [Header("渲染优化")]
    public bool VisibleInScreen = true;  //是否在屏幕可见，用于对象池优化

    public Spine.Unity.SkeletonAnimator SpineAnimator
    {
        get
        {
            // The Unity null check also treats a destroyed component as missing, so it is fetched
            // again.
            if (!_spineAnimator)
            {
                _spineAnimator = GetComponent<Spine.Unity.SkeletonAnimator>();
            }
            return _spineAnimator;
        }
    }
    public SpineOptimization SpineOptimizationComp
    {
        get
        {
            if (!_spineOptimization)
            {
                _spineOptimization = GetComponent<SpineOptimization>();
                if (_spineOptimization == null)
                {
                    // Adds the component when it is missing, so callers always receive one.
                    _spineOptimization = gameObject.AddComponent<SpineOptimization>();
                }
            }
            return _spineOptimization;
        }
    }
    /// <summary>
    /// After base setup, gets or adds the renderer effects and hands it the Spine animator. It then
    /// pushes global flash, spawn and mask settings, and last initializes visibility optimization
    /// from VisibleInScreen.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        m_SpineRendererFx = GetComponent<SpineRendererFx>();
        if (m_SpineRendererFx == null)
        {
            m_SpineRendererFx = gameObject.AddComponent<SpineRendererFx>();
        }
        m_SpineRendererFx.RefreshAnimator(SpineAnimator);
        //这里只处理全局的数值，特效的流程会直接发送特效从列表中取出data资源，进行刷新。
        m_SpineRendererFx.RefreshFlash(OverriderGlobalFlashSetting, FlashNumber, FlashInterval, FlashDuration, FlashColor, FadeOutlineSpeed);
        m_SpineRendererFx.RefreshSpawn(SpawnColor);
        m_SpineRendererFx.SetActiveMaskNois(MaskNois);
        SpineOptimizationComp.Initialize(VisibleInScreen);
    }

    /// <summary>
    /// Starts the outline for each mark whose name matches the configured outline name ignoring
    /// case; RemoveBuffMark closes it the same way. A null buff is ignored.
    /// </summary>
    public void CheckBuffMark(Buff buff) {
        if (buff != null) {
            foreach (AbilityMarkData data in buff.MarkDatas) {
                if (data.MarkName.Equals(XUtil.GetRealseCfg().BuffEffectOutline,StringComparison.InvariantCultureIgnoreCase)) {
                    StartOutline();
                }
            }
        }
    }
    public void RemoveBuffMark(Buff buff) {
        if (buff != null)
        {
            foreach (AbilityMarkData data in buff.MarkDatas)
            {
                if (data.MarkName.Equals(XUtil.GetRealseCfg().BuffEffectOutline, StringComparison.InvariantCultureIgnoreCase))
                {
                    CloseOutline();
                }
            }
        }
    }

    protected override void DoOnEnable()
    {
        base.DoOnEnable();  // 这一步可能会触发对象死亡，死亡会设置active==false，难点。死亡不能在此触发。
        // Restarts the Spine animator over the following frames after the object is enabled again.
        StartCoroutine(ReEnableAnimator());
    }

    #region 改变相关
    public override void StartOutline()
    {
        base.StartOutline();
        // Renderer effect overrides forward to base first, then to m_SpineRendererFx when it has
        // been set up in DoAwake.
        if (m_SpineRendererFx != null)
        {
            m_SpineRendererFx.StartOutline();
        }
    }
    public override void CloseOutline()
    {
        base.CloseOutline();
        if (m_SpineRendererFx != null)
        {
            m_SpineRendererFx.CloseOutline();
        }
    }

    public override void SetNewFlashColor(Color newFlashColor)
    {
        base.SetNewFlashColor(newFlashColor);
        if (m_SpineRendererFx != null)
        {
            m_SpineRendererFx.SetNewFlashColor(newFlashColor);
        }
    }

    public override void ResetFlashColor()
    {
        base.ResetFlashColor();
        if (m_SpineRendererFx != null)
        {
            m_SpineRendererFx.ResetFlashColor();
        }
    }


    public override void StartFlashHit()
    {
        base.StartFlashHit();
        if (m_SpineRendererFx != null)
        {
            m_SpineRendererFx.StartFlashHit();
        }
    }
    public override void StartFlashEffect(int flashNumber, float flashInterval, float flashDuration, Color flashColor)
    {
        base.StartFlashEffect(flashNumber, flashInterval, flashDuration, flashColor);
        if (m_SpineRendererFx != null)
        {
            m_SpineRendererFx.StartFlashEffect(flashNumber, flashInterval, flashDuration, flashColor);
        }
    }
    #endregion

    protected override void DoFixedUpdate()
    {
        base.DoFixedUpdate();
        // Position updates only while properties exist and the agent is alive.
        if (Properties != null && !Properties.IsDead)
            UpdatePosition(Time.fixedDeltaTime);
    }
    protected override void DoUpdate()
    {
        base.DoUpdate();
        // While dead, only the death timer advances, and movement, commands and facing are
        // skipped.
        if (Properties.IsDead)
        {
            DeadUpdate();
            return;
        }
        // 根据速度大小设置动画倍速，注意动作状态才设置
        AgentAnimator.SetFloat("moveSpeedFactor", Properties.MoveSpeedFactor);
        // 控制状态转换，这些状态都算动画状态
        UpdateCtrlState();
        // 皮肤方向更新
        UpdateFaceDirection();
    }
    public override void OnSpawn(CharProperties prop, Vector3 pos, int physicsLayer, int skillCapacity)
    {
        base.OnSpawn(prop, pos, physicsLayer, skillCapacity);
        // Resets the death timer and flash tint so a reused agent starts clean.
        _deadTimer = 0f;
        ResetFlashColor();
    }

    protected override void OnWeak(bool isWeak)
    {
        base.OnWeak(isWeak);
        // Weakness is shown by switching the flash color to WeakColor, and the normal color comes
        // back when it ends.
        if (isWeak)
            SetNewFlashColor(WeakColor);
        else
            ResetFlashColor();

    }

    protected override void OnDead()
    {
        // MobAgent.OnDead runs first, including its early return once the dead duration has
        // passed, but die is set either way.
        base.OnDead();
        // 动画中断
        AgentAnimator.SetBool("die", true);
    }

    private void DeadUpdate()
    {
        _deadTimer += Time.deltaTime;
        // From the frame the timer exceeds MonsterDeadDuration, FinishDying is called.
        if (HasReachedDeadDuration)
            FinishDying();
    }

    IEnumerator ReEnableAnimator()
    {
        // Waits a frame, clears the Spine animator state, then disables and re-enables it one
        // frame apart so it starts fresh.
        yield return null;
        if (SpineAnimator)
        {
            SpineAnimator.ClearState();
            yield return null;
            SpineAnimator.enabled = false;
            yield return null;
            SpineAnimator.enabled = true;
        }
    }
}
