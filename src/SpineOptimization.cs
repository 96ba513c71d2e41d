/*
 * Throttles a Spine SkeletonRenderer by setting its ValidUpdate flag each frame from a list of
 * strategy objects. Initialize builds the list once the game has started: an optional off-screen
 * strategy, plus either a distance LOD or a fixed-tick strategy. In Update each strategy's timer
 * is asked in turn, and the first false answer decides. In LateUpdate each strategy recomputes its
 * Interval for the following frames. With OptimizationUpdate off, the skeleton gets one update and
 * is then held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spine动画优化方案
/// 1.LOD
/// </summary>
public class SpineOptimization : MonoBehaviour
{ 
    [HideInInspector]
    public float RenderInterval = 0.016667f;

    private Spine.Unity.SkeletonRenderer _spineRenderer;
    private MeshRenderer _meshRenderer;
    /// <summary>
    /// Frames that must update before any strategy is consulted; starting at 1, the first frame
    /// always updates.
    /// </summary>
    private uint PreRenderNumber = 1;

    public bool OptimizationUpdate = true;
    public List<OptimizationComponent> ValidOptimization = new List<OptimizationComponent>();
    
    public void Initialize(bool activeVisibleScreen, bool activeRenderTick = false, bool activeLOD = false, bool autoIntervalLOD = false)
    {
        // 没游戏开始前就不优化了。不调用
        if (!Singleton<GameInfo>.Instance.GameStarted)
        {
            // Returning here leaves _spineRenderer unset, so Update and LateUpdate do nothing for
            // this object.
            return;
        }
        
        _spineRenderer = GetComponent<Spine.Unity.SkeletonRenderer>();
        _meshRenderer = GetComponent<MeshRenderer>();
        
        // Clearing makes repeated calls replace the strategies instead of adding duplicates.
        ValidOptimization.Clear();

        // 添加屏幕外的优化
        if (activeVisibleScreen)
        {
            ValidOptimization.Add(new OptimizationVisibleScreen(_meshRenderer));
        }
        // LOD渲染优化 【替代渲染是优化】
        if (activeLOD)
        {
            // LOD takes precedence; the fixed tick is added only when LOD is off.
            ValidOptimization.Add(new OptimizationRenderLOD(_meshRenderer, RenderInterval, autoIntervalLOD));
        }
        else if (activeRenderTick)// 固定渲染优化
        {
            ValidOptimization.Add(new OptimizationRenderTick(_meshRenderer, RenderInterval)); 
        }
    }

    void OnEnable()
    {
        
    }

    void OnDisable()
    {
        
    }

    public void Update()
    {
        // 跳过优化
        if (!OptimizationUpdate && _spineRenderer && _spineRenderer.valid)
        {
            // Trace: the first frame finds PreRenderNumber 1, sets ValidUpdate true and lowers the
            // count to 0; every later frame sets false, and LateUpdate in this mode also writes
            // false.
            bool finalOptimize = true;
            
            if (PreRenderNumber == 0)
            {
                finalOptimize = false;
            }
            if (PreRenderNumber>0)
            {
                PreRenderNumber--;
            }
            _spineRenderer.ValidUpdate = finalOptimize;
            return;
        }

        if (_spineRenderer && _spineRenderer.valid && ValidOptimization.Count>0)
        {
            bool finalOptimize = true;
            foreach (OptimizationComponent optimizationComponent in ValidOptimization)
            {
                // During the warm-up frame no strategy is asked, so no timer advances, and each
                // strategy's LateUpdate can set its Interval before the first UpdateValid.
                if (PreRenderNumber==0)
                {
                    finalOptimize = optimizationComponent.UpdateValid();
                    
                    if (!finalOptimize)
                    {
                        // Breaking on the first false skips the remaining strategies, so their
                        // timers do not advance this frame.
                        break;
                    }
                }
            }
            
            if (PreRenderNumber>0)
            {
                PreRenderNumber--;
            }
            _spineRenderer.ValidUpdate = finalOptimize;
        }
    }
    
    public void LateUpdate()
    {
        // 跳过优化
        if (!OptimizationUpdate && _spineRenderer && _spineRenderer.valid)
        {
            _spineRenderer.ValidUpdate = false;
            return;
        }

        if (_spineRenderer && _spineRenderer.valid && ValidOptimization.Count>0)
        {
            foreach (OptimizationComponent optimizationComponent in ValidOptimization)
            {
                // Runs after Update, so the intervals computed here apply from the next frame.
                optimizationComponent.LateUpdate();
            }
        }
    }
}

/// <summary>
/// 优化策略组
/// </summary>
[Serializable]
public class OptimizationComponent
{
    /// <summary>
    /// Strategy kind, set by each derived constructor.
    /// </summary>
    public ESpineOptimization optimization;

    // 计算是否有效
    public virtual bool UpdateValid()
    {
        return Valid;
    }
    
    public virtual void LateUpdate()
    {
    }

    /// <summary>
    /// Result of the last UpdateValid call.
    /// </summary>
    public bool Valid;
    // 间隔
    public float Interval;
}

/// <summary>
/// 屏幕外优化组件
/// </summary>
[Serializable]
public class OptimizationVisibleScreen : OptimizationComponent
{
    private float _deltaTime;
    private MeshRenderer meshRenderer;
    
    public OptimizationVisibleScreen(MeshRenderer renderer)
    {
        optimization = ESpineOptimization.VisibleScreen;
        meshRenderer = renderer;
    }

    public override bool UpdateValid()
    {
        // Unscaled time, so throttling ignores Time.timeScale.
        _deltaTime += Time.unscaledDeltaTime;
        
        if (_deltaTime >= Interval)
        {
            // While visible, Interval is float.MinValue, so the test always passes, and the
            // remainder against that huge divisor leaves _deltaTime unchanged.
            _deltaTime %= Interval;
            Valid = true;
        }
        else
        {
            Valid = false;
        }

        return Valid;
    }

    private void UpdateVisibleScreen()
    {
        // outline有同样的处理 这里复用  疼痛重复计算的方差大
        if (meshRenderer)
        {
            // A zero-size bounds is treated as visible and keeps updating.
            if (meshRenderer.bounds.size!=Vector3.zero)
            {
                // 看不见就取消更新
                if (XUtil.VisibleInScreen(meshRenderer.bounds))
                {
                    // 强制起用更新
                    Interval = float.MinValue;
                }
                else
                {
                    // Off screen, the skeleton updates about once per second of unscaled time.
                    Interval = 1.0f;
                }
            }
            else
            {
                Interval = float.MinValue;
            }
        }
        else
        {
            Interval = float.MinValue;
        }
    }

    public override void LateUpdate()
    {
        UpdateVisibleScreen();
    }
}

/// <summary>
/// 渲染打拍优化组件
/// </summary>
[Serializable]
public class OptimizationRenderTick : OptimizationComponent
{
    private float _deltaTime;
    private MeshRenderer _spineMRenderer;
    private Transform _spineTransform;
    public OptimizationRenderTick(MeshRenderer renderer, float interval)
    {
        optimization = ESpineOptimization.RenderTick;
        _spineMRenderer = renderer;
        _spineTransform = renderer.transform;
        Interval = interval;
    }

    public override bool UpdateValid()
    {
        _deltaTime += Time.unscaledDeltaTime;
        
        if (_deltaTime >= Interval)
        {
            // Keeps the overshoot: with Interval 0.033 and 0.02 s frames, the second frame reaches
            // 0.04, returns true and carries 0.007.
            _deltaTime %= Interval;
            Valid = true;
        }
        else
        {
            Valid = false;
        }

        return Valid;
    }

    private void UpdateRenderTick()
    {
        // Interval is recomputed only while the player agent is valid; otherwise the last value
        // remains.
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
        {
            Vector2 playerPos = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.CenterPos;
            if (_spineMRenderer)
    
            {
                // Uses the renderer's bounds when it exists, and the transform position stored at
                // construction otherwise.
                Interval = XUtil.CalculateSpineSkelUpdateInterval(_spineMRenderer.bounds, playerPos);	

            }
            else
            {
                Interval = XUtil.CalculateSpineSkelUpdateInterval(_spineTransform.position, playerPos);
            }
        }
        
    }

    public override void LateUpdate()
    {
        UpdateRenderTick();
    }
}

/// <summary>
/// 渲染LOD优化组件
/// </summary>
[Serializable]
public class OptimizationRenderLOD : OptimizationComponent
{
    private float _deltaTime;
    private MeshRenderer _spineMRenderer;
    private Transform _spineTransform;
    private bool _bValidAutoInterval;
    private float _autoInterval = 1;

    public OptimizationRenderLOD(MeshRenderer renderer, float interval, bool autoIntervalLOD = false)
    {
        optimization = ESpineOptimization.RenderLOD;
        _spineMRenderer = renderer;
        _spineTransform = renderer.transform;
        Interval = interval;
        _bValidAutoInterval = autoIntervalLOD;
    }

    public override bool UpdateValid()
    {
        _deltaTime += Time.unscaledDeltaTime;
        
        if (_deltaTime >= Interval)
        {
            _deltaTime %= Interval;
            Valid = true;
        }
        else
        {
            Valid = false;
        }

        return Valid;
    }
    
    private void UpdateRenderTick()
    {
        if (Singleton<ManagerRoot>.Instance.CameraCtrl)
        {

            // Distance is measured to the camera's target rather than to the player agent.
            Vector3 targetPos = Singleton<ManagerRoot>.Instance.CameraCtrl.Target.transform.position;
		
            if (_spineMRenderer)
    
            {
                Interval = XUtil.CalculateSpineSkelUpdateInterval(_spineMRenderer.bounds, targetPos);
            }
            else
            {
                // 计算下一帧的间隔
                Interval = XUtil.CalculateSpineSkelUpdateInterval(_spineTransform.position, targetPos);
            }
        }
    }

    public override void LateUpdate()
    {
        UpdateRenderTick();
    }
}
