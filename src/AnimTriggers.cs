/*
 * Turns an Animator state's normalizedTime, whose integer part counts finished loops and whose
 * fraction is progress in the current loop, into discrete events. Callers Reset a trigger on state
 * entry and then pass it normalizedTime on every update. AnimOneShotTrigger answers true once at a
 * point in the loop, and AnimIntervalTrigger answers true on entering a window and false on
 * leaving it; null means nothing happened.
 */
using UnityEngine;

public abstract class AnimTrigger
{
    public abstract bool? Update(float normalizedTime);

    public abstract void Reset();

    public static float GetAnimPercent(AnimatorStateInfo info)
    {
        return info.normalizedTime - GetAnimLoopCount(info);
    }

    public static float GetAnimPercent(float normalizedTime)
    {
        return normalizedTime - GetAnimLoopCount(normalizedTime);
    }

    public static int GetAnimLoopCount(AnimatorStateInfo info)
    {
        return Mathf.FloorToInt(info.normalizedTime);
    }

    public static int GetAnimLoopCount(float normalizedTime)
    {
        return Mathf.FloorToInt(normalizedTime);
    }
}

public class AnimOneShotTrigger : AnimTrigger
{
    private float _shootTime;
    public float ShootTime
    {
        get { return _shootTime; }
        set { _shootTime = Mathf.Clamp01(value); }
    }

    public bool Triggered { get; private set; }

    int _triggerCount;

    /// <summary>
    /// 接受循环shoot
    /// </summary>
    public bool LoopShooting = true;
    
    public AnimOneShotTrigger(float shootTime, bool loopShooting = true)
    {
        ShootTime = shootTime;
        LoopShooting = loopShooting;
        Triggered = false;
    }

    /// <summary>
    /// Returns true or null, never false. With ShootTime 0.3 and looping on: 0.35 fires (count 1),
    /// 0.9 is blocked because count 1 &gt; floor 0, and 1.4 fires again. Entering at 2.5 fires on
    /// three successive calls, one loop caught up per call, until count 3 exceeds floor 2.
    /// </summary>
    public override bool? Update(float normalizedTime)
    {
        bool? ret = null;
        // 上次循环的进度记录
        float lastLoopProgress = (float)_triggerCount + ShootTime;
        // 是否已经在当前的循环进度中触发过
        if (LoopShooting)
        {
            Triggered = _triggerCount > GetAnimLoopCount(normalizedTime);
        }
        else
        {
            // Without looping, one shot blocks every later shot until Reset.
            Triggered = _triggerCount == 1;
        }
        

        if ((!Triggered) && (normalizedTime >= lastLoopProgress))
        {
            _triggerCount++;
            ret = true;
        }
        return ret;
    }

    public override void Reset()
    {
        Triggered = false;
        _triggerCount = 0;
    }
}

public class AnimIntervalTrigger : AnimTrigger
{
    private float _startTime;
    public float StartTime
    {
        get { return _startTime; }
        set { _startTime = Mathf.Clamp01(value); }
    }

    private float _endTime;
    public float EndTime
    {
        get { return _endTime; }
        set { _endTime = Mathf.Clamp01(value); }
    }

    public bool Triggered { get; private set; }
    
    int _triggerCount = 0;

    public AnimIntervalTrigger(float start, float end)
    {
        if (start > end)
        {
            XMath.Swap(ref start, ref end);
        }
        StartTime = start;
        EndTime = end;

        Triggered = false;
    }

    /// <summary>
    /// With a 0.2–0.6 window: 0.3 gives true (count 1), 0.5 gives null, 0.7 gives false, then 1.3
    /// gives true against start 1.2, and the end becomes 1.6.
    /// </summary>
    public override bool? Update(float normalizedTime)
    {
        // 标注范围是整个区间
        if (StartTime == 0f && EndTime == 1f)
        {
            // A full 0–1 window answers true once and never false, so Triggered stays set until
            // Reset.
            if (!Triggered)
            {
                Triggered = true;
                return true;
            }
                
            return null;
        }

        float lastStart = StartTime + _triggerCount;
        float lastEnd = EndTime + (_triggerCount == 0 ? 0 : _triggerCount - 1);

        if (normalizedTime >= lastStart && (!Triggered))
        {
            Triggered = true;
            _triggerCount++;
            return true;
        }
        else if (normalizedTime > lastEnd || normalizedTime + 1 < lastStart)
        {
            if (Triggered)
            {
                Triggered = false;
                return false;
            }
        }
        return null;
    }

    public override void Reset()
    {
        Triggered = false;
        _triggerCount = 0;
    }
}
