/*
 * Maps the frame rate reported by PreloadAssetMono to a Spine tick value from the release config.
 * Separate near, mid and far getters each choose among three configured values: SpineTickMax at
 * high frame rates, a 50 variant from 50 fps up, and a 40 variant below that.
 */
using UnityEngine;

/// <summary>
/// 游戏性能优化类 目前包括Spine自适应刷新频率
/// </summary>
public class GameOptimization : Singleton<GameOptimization>
{
    /// <summary>
    /// 1. 根据当前帧率自适应Spine动画播放频率
    /// 2. 逻辑以高帧更新判断 高帧率频率高 动作细腻 反之低帧率降低频率 减少资源消耗 尽量保证最高帧率且动作正常
    /// </summary>
    #region Spine刷新

    public float GetSpineTickNear()
    {
        int fps = MonoBehaviourSingleton<PreloadAssetMono>.Instance.FPS;

        // The near tier switches to SpineTickMax from 55 fps, while mid and far need 60; at 57 fps
        // this returns SpineTickMax but the other two return their 50 values.
        if (fps >= 55)
        {
            return XUtil.GetRealseCfg().SpineTickMax;
        }
        else if ( fps >= 50 )
        {
            return XUtil.GetRealseCfg().SpineTickNear50;
        }
        else
        {
            return XUtil.GetRealseCfg().SpineTickNear40;
        }
    }

    public float GetSpineTickMid()
    {
        int fps = MonoBehaviourSingleton<PreloadAssetMono>.Instance.FPS;

        if (fps >= 60)
        {
            return XUtil.GetRealseCfg().SpineTickMax;
        }
        else if ( fps >= 50 )
        {
            return XUtil.GetRealseCfg().SpineTickMid50;
        }
        else
        {
            return XUtil.GetRealseCfg().SpineTickMid40;
        }
    }

    public float GetSpineTickFar()
    {
        int fps = MonoBehaviourSingleton<PreloadAssetMono>.Instance.FPS;

        if (fps >= 60)
        {
            return XUtil.GetRealseCfg().SpineTickMax;
        }
        else if ( fps >= 50 )
        {
            return XUtil.GetRealseCfg().SpineTickFar50;
        }
        else
        {
            return XUtil.GetRealseCfg().SpineTickFar40;
        }
    }

    #endregion
}
