/// <summary>
/// Profiler sections and Spine optimization modes, each defaulting to None (0).
/// </summary>
public enum ECPUProfiler
{
    None,
    SimpleABManager,
    SkeletonAnimator,
    SkeletonAnimation,
    SpineOptimization,
    SkeletonRenderer
}

public enum ESpineOptimization
{
    None,
    VisibleScreen,
    RenderTick,
    RenderLOD
}
