/*
 * Tracks a charge gauge that fills toward MaxPoint and, once full, can be spent to enter a timed
 * release state. FillPoint adds charge through the clamping CurrentPoint setter. Release empties
 * the gauge, arms the countdown and notifies release listeners with true. Update must be called
 * every frame with the elapsed time: it counts the release down, reports false when it runs out,
 * and pushes the charge and remaining-release fractions to UI listeners.
 */
using System;
using UnityEngine;

/// <summary>
/// 充能型数值
/// </summary>
public class ChargeProp
{
    public float MaxPoint;

    //当前值
    private float _currPoint;

    //释放持续值
    private float _releaseDuration;

    //action
    private System.Action<bool> _onReleaseState;

    //action
    private System.Action<float, float> _onValueUpdateForUI;

    public ChargeProp(float maxPoint, float releaseDuration)
    {
        this.MaxPoint = maxPoint;
        _releaseDuration = releaseDuration;
    }

    //当前值Get&Set
    public float CurrentPoint
    {
        get { return _currPoint; }
        // Clamping keeps the value in [0, MaxPoint]. With MaxPoint 100 and 90 stored, adding 25
        // stores 100, so ChargePercent never exceeds 1.
        set { _currPoint = Mathf.Clamp(value, 0, MaxPoint); }
    }

    public float ChargePercent
    {
        get { return this.CurrentPoint / this.MaxPoint; }
    }

    //是否符合可触发的状态
    public bool IsReadyToRelease
    {
        get
        {
            return this.CurrentPoint >= MaxPoint;
        }
    }

    //剩余状态持续值
    public float RemainReleaseTime { get; private set; }

    //剩余状态持续值
    public float RemainReleaseStatePercent
    {
        // Reads 1 right after Release and falls toward 0 as Update subtracts elapsed time.
        get { return this.RemainReleaseTime / _releaseDuration; }
    }

    //是否处于触发的状态
    public bool IsReleasing
    {
        get
        {
            //判断剩余状态持续值是否合理--使用>代替==(浮点型不能很好判定==)
            return this.RemainReleaseTime > 0;
        }
    }
    
    public void Update(float deltaTime)
    {
        if (IsReleasing)
        {
            //正在释放状态中，计时剩余状态时间
            RemainReleaseTime -= deltaTime;
            // The end notification fires on the tick the countdown drops below zero; from then on
            // IsReleasing is false, so it is not repeated.
            if (RemainReleaseTime < 0 && _onReleaseState != null)
            {
                //结束状态调用
                _onReleaseState(false);
            }
        }

        if (_onValueUpdateForUI != null)
        {
            //同时，每帧更新UI状态 VP
            _onValueUpdateForUI(this.ChargePercent, this.RemainReleaseStatePercent);
        }
    }
    
    public void FillPoint(float fillAmount)
    {
        this.CurrentPoint += fillAmount;
    }

    //If ready to release and call ok 
    public bool Release()
    {
        if (IsReadyToRelease)
        {
            // Charge is zeroed and the timer armed before listeners run, so a listener already
            // sees IsReleasing true and ChargePercent 0.
            this.CurrentPoint = 0;
            this.RemainReleaseTime = _releaseDuration;

            if (_onReleaseState != null)
                _onReleaseState(true);

            return true;
        }

        return false;
    }

    public void Reset()
    {
        // Clears both values without notifying release listeners.
        this.CurrentPoint = 0;
        this.RemainReleaseTime = 0;
    }

    public void AddReleaseStateListoner(System.Action<bool> listoner)
    {
        // Removing first means adding the same delegate twice still leaves only one subscription.
        this._onReleaseState -= listoner;
        this._onReleaseState += listoner;
    }

    public void RemoveReleaseStateListoner(System.Action<bool> listoner)
    {
        this._onReleaseState -= listoner;
    }

    public void AddValuePercentListoner(System.Action<float, float> listoner)
    {
        _onValueUpdateForUI -= listoner;
        _onValueUpdateForUI += listoner;
    }

    public void RemoveValuePercentListoner(System.Action<float, float> listoner)
    {
        _onValueUpdateForUI -= listoner;
    }
}
