/*
 * Counts scaled game time while playing and shows it through XUtil.GetHMS, with MSVisible passed
 * on to choose the format.
 */
using UnityEngine;

public class DemoTimerCtrl : UIBase {
    public XTextMeshUGUI TxtTimer;
    public bool MSVisible;

    private bool _bPlaying;
    private float _time;
    public float RunTime
    {
        get
        {
            return _time;
        }
    }
    public void Start()
    {
        TxtTimer.SetText(XUtil.GetHMS(_time, MSVisible));
    }

    public void Play()
    {
        _bPlaying = true;
    }

    public void Stop()
    {
        _bPlaying = false;
    }

    public void Clear()
    {
        _bPlaying = false;
        _time = 0;
        TxtTimer.SetText(XUtil.GetHMS(_time, MSVisible));
    }

    private void Update()
    {
        if (_bPlaying)
        {
            // With scaled deltaTime, a time scale of 0 freezes the count; Stop keeps the value and
            // Clear zeroes it.
            _time += Time.deltaTime;
            TxtTimer.SetText(XUtil.GetHMS(_time, MSVisible));
        }
    }
}
