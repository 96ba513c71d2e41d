/*
 * Runs countdowns on real time. AddCountdown stores an end time of now plus the given seconds;
 * each Update calls every callback with the remaining seconds, clamped at zero, and drops a
 * countdown after the call that reports zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeTickManager : MonoBehaviour
{
    private List<TimeCountdown> m_TimeTickS = new List<TimeCountdown>();

    private class TimeCountdown
    {
        public float EndTime;

        public System.Action<float> TickCall;
    }

    public void AddCountdown(int remainSecond, System.Action<float> tickCall)
    {
        m_TimeTickS.Add(new TimeCountdown() { EndTime = Time.realtimeSinceStartup + remainSecond, TickCall = tickCall });
    }

    private void Update()
    {
        if (m_TimeTickS.Count > 0) { UpdateCowndown(); }
    }

    private void UpdateCowndown()
    {
        var currRealTime = Time.realtimeSinceStartup;// 当前时间
        var remianTime = 0f;// 剩余时间
        // Iterates a copy so countdowns can be removed, or added by callbacks, without breaking
        // the loop.
        new List<TimeCountdown>(m_TimeTickS).ForEach(tickV =>
        {
            remianTime = Mathf.Max(0, tickV.EndTime - currRealTime);
            if (tickV.TickCall != null) { tickV.TickCall(remianTime); }


            if (remianTime < 0.00001f)
            {
                m_TimeTickS.Remove(tickV);
            }
        });
    }
}
