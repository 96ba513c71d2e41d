/*
 * Drives a Spine-animated protagonist's visual effects by forwarding the base agent's outline,
 * flash and dissolve calls to a SpineRendererFx on the same object. On wake-up it finds the
 * SkeletonAnimator and the effect component, then pushes the base agent's flash, spawn and mask
 * settings into the effect component. On start-up it configures SpineOptimization with the render
 * interval and every strategy turned off. Jump, dodge and attack presses flash the character in
 * LackEpColor when EP is empty, before the base agent handles the command.
 */
using UnityEngine;
using Spine.Unity;

[RequireComponent(typeof(SpineOptimization))]
[RequireComponent(typeof(SpineRendererFx))]
[RequireComponent(typeof(SkeletonAnimator))]
public class ProtagnistSpineAgent : ProtagnistAgent
{
    private SkeletonAnimator _spineAnimator;

    private SpineOptimization _spineOptimization;
    
    private SpineRendererFx m_SpineRendererFx;

    /// <summary>
    /// Seconds between skeleton renders handed to SpineOptimization; 0.033 is roughly 30 renders
    /// per second.
    /// </summary>
    public float SpineRenderInterval = 0.033f;

    [Header("受击闪烁")]
    public Color LackEpColor = new Color(1f, 1f, 1f, 0.5f);

    protected override void DoAwake()
    {
        base.DoAwake();
        
        _spineAnimator = GetComponent<SkeletonAnimator>();
        // RequireComponent normally supplies this component, but the fallback below adds one if
        // the lookup still returns nothing.
        m_SpineRendererFx = GetComponent<SpineRendererFx>();
        
        // 角色的fx控制sa
        if (m_SpineRendererFx == null)
        {
            m_SpineRendererFx = gameObject.AddComponent<SpineRendererFx>();
        }
        m_SpineRendererFx.RefreshAnimator(_spineAnimator);
        // Copies the base agent's flash settings so the effect component flashes with the same
        // count, interval, duration and colour.
        m_SpineRendererFx.RefreshFlash(OverriderGlobalFlashSetting, FlashNumber, FlashInterval, FlashDuration, FlashColor, FadeOutlineSpeed);
        m_SpineRendererFx.RefreshSpawn(SpawnColor);
        m_SpineRendererFx.SetActiveMaskNois(MaskNois);
    }

    public override void Reset()
    {
        base.Reset();
        // 确保渲染器打开
        if (_meshRenderer)
        {
            _meshRenderer.enabled = true;
        }
    }

    protected override void DoStart()
    {
        _spineOptimization = GetComponent<SpineOptimization>();
        
        if (_spineOptimization == null)
        {
            _spineOptimization = gameObject.AddComponent<SpineOptimization>();
        }
        // RenderInterval is set before Initialize because the tick and LOD strategies read it in
        // their constructors; with all four flags false the strategy list stays empty.
        _spineOptimization.RenderInterval = SpineRenderInterval;
        _spineOptimization.Initialize(false, false, false, false);
    }

#region input

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.Agent_Jump:
            case EInGameCommand.Agent_Dodge:
            case EInGameCommand.Agent_Attack_Interact:
                // Only the Press state triggers the EP check; other states fall through to the
                // base handler unchanged.
                if (inCmdState.InputState == EInputState.Press)
                {
                    // 无论释放 闪避。操作都会触发ep不足闪烁
                    FlashWhenNotEp();
                }

                break;
        }
        
        // The EP check runs before the base handler, so it sees EP as it was before this command
        // is processed.
        base.HandleInputCommand(inCmdState);
    }

    private void FlashWhenNotEp()
    {
        // EP below 0.0001 counts as empty, which tolerates float rounding near zero.
        if (PlayerProp.Ep.PropValue < 0.0001f && m_SpineRendererFx)
        {
            // An ongoing flash is not restarted, so repeated presses do not reset its timing.
            if (m_SpineRendererFx.IsEffectFlashing == true)
            {
                return;
            }
            // Goes through this class's override, so both the base agent and the effect component
            // start the flash.
            StartFlashEffect(FlashNumber, FlashInterval, FlashDuration, LackEpColor);
        }
    }

#endregion
    
#region VFX

    public override void StartOutline()
    {
        // Each VFX override calls the base first, then mirrors the call on the effect component
        // when it exists.
        base.StartOutline();
        if (m_SpineRendererFx)
        {
            m_SpineRendererFx.StartOutline();
        }
    }

    public override void CloseOutline()
    {
        base.CloseOutline();
        if (m_SpineRendererFx)
        {
            m_SpineRendererFx.CloseOutline();
        }
    }

    public override void SetNewFlashColor(Color newFlashColor)
    {
        base.SetNewFlashColor(newFlashColor);
        if (m_SpineRendererFx)
        {
            m_SpineRendererFx.SetNewFlashColor(newFlashColor);
        }
    }

    public override void ResetFlashColor()
    {
        base.ResetFlashColor();
        if (m_SpineRendererFx)
        {
            m_SpineRendererFx.ResetFlashColor();
        }
    }

    public override void StartFlashHit()
    {
        base.StartFlashHit();
        if (m_SpineRendererFx)
        {
            m_SpineRendererFx.StartFlashHit();
        }
    }

    public override void StartFlashEffect(int flashNumber, float flashInterval, float flashDuration, Color flashColor)
    {
        base.StartFlashEffect(flashNumber, flashInterval, flashDuration, flashColor);
        if (m_SpineRendererFx)
        {
            m_SpineRendererFx.StartFlashEffect(flashNumber, flashInterval, flashDuration, flashColor);
        }
    }

    public override void StartDissolve()
    {
        base.StartDissolve();
        if (m_SpineRendererFx)
        {
            // The dissolve time comes from the global config rather than from a field on this
            // agent.
            m_SpineRendererFx.StartDissolve(XUtil.GetGGC().PlayerSkillDissolveTime);
        }
    }

    public override void ResetDissolve()
    {
        base.ResetDissolve();
        if (m_SpineRendererFx)
        {
            m_SpineRendererFx.ResetDissolve();
        }
    }
#endregion
}
