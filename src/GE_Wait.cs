/*
 * Blocks until the update time added up since Active exceeds WaitTime, and finishes on that
 * update.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_Wait : GameEvent
{
    public float WaitTime;   //等待时间

    float _timer = 0;

    public override void Active()
    {
        base.Active();
        _timer = 0;
    }

    protected override void  DoUpdate(float deltaTime)
    {
        base.DoUpdate(deltaTime);

        _timer += deltaTime;
        if (_timer > WaitTime)
        {
            OnFinish();
        }
    }

}
