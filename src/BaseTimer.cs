/*
 * Counts elapsed time toward a limit and calls the registered listeners once the count reaches it.
 * Time advances through Update, which goes through the CurrTime setter. That setter and the
 * TimeLimit setter are the only places the event fires. _firedOutOfTimeEvent limits it to one
 * firing until ResetTimer or a new TimeLimit clears the flag.
 */
using System;
using UnityEngine;

public class BaseTimer {

	//最小的更新间隔
	public const float MinInterval = 0.01f;
    
	private float _timeLimit = 0f;
	private float _currTime = 0f;
    private bool _firedOutOfTimeEvent = false;

	//事件事件
	private Action _onReachedTimeLimit;

	public BaseTimer() {
	}

    public float TimeLimit {
        get {
            return this._timeLimit;
        }
        set {
            // Limits below 0.01 are raised to 0.01, so a duration of 0 or less still needs at
            // least one small step to expire.
            this._timeLimit = (value < MinInterval) ? MinInterval : value;

            //使其满足更新条件
            this._firedOutOfTimeEvent = false;

            // If the elapsed time already meets the new limit, the event fires now and counting
            // restarts from 0. For example, CurrTime 3 with a new limit of 2 fires once and starts
            // a fresh period.
            if (this.IsOutOfTime) {
                //让最近的消息，能触发
                this._currTime = 0;

                //处理
                this.OnReachedTimeLimit();
            }
        }
    }

    /// <summary>
    /// 当前时间，用来判断IsOutOfTime
    /// </summary>
    public float CurrTime {
        get {
            return _currTime;
        }
        set {
            // Negative values are clamped to 0. Only the first set that reaches the limit fires;
            // later sets while still over it do nothing.
            _currTime = (value < 0f) ? 0f : value;

            //如果当前时间刚过了时间范围，需要通知
            if (this.IsOutOfTime && (!this._firedOutOfTimeEvent)) {
                this.OnReachedTimeLimit();
            }
        }
    }

    public bool IsOutOfTime {
        //后处理模式
        get {
            // The comparison is inclusive: with a limit of 1, CurrTime exactly 1 already counts as
            // out of time.
            return this.CurrTime >= this.TimeLimit;
        }
    }

    /// <summary>
    /// 触发时间到了 消息
    /// </summary>
    private void OnReachedTimeLimit() {
        // The flag is set before listeners run, so a listener that advances CurrTime does not fire
        // the event a second time.
        this._firedOutOfTimeEvent = true;

        //通知监听者
        if (this._onReachedTimeLimit != null) {
            this._onReachedTimeLimit();
        }
   }

    //---外部写这个类的实例化对象---

    public void Update(float deltaTime) {
        // Until TimeLimit is assigned, the limit field is 0, so the first Update of a new timer
        // already fires.
        this.CurrTime += deltaTime;
    }

    /// <summary>
    /// Resets the timer.
    /// </summary>
    public void ResetTimer() {
        // Once a limit of at least 0.01 is set, time 0 cannot fire. The flag is cleared afterwards
        // to arm the next crossing.
        this.CurrTime = 0f;
        this._firedOutOfTimeEvent = false;
    }

    public void ForceReachTimeLimit() {
        // This fires the event only if it has not fired since the last reset.
        this.CurrTime = this.TimeLimit;
    }

    // 添加重载时间到监听者
    public void AddReachedTimeLimitListoner(Action listoner) {
        // Removing the listener before adding it keeps one listener from being registered twice.
        this._onReachedTimeLimit -= listoner;//防止重复注册
        this._onReachedTimeLimit += listoner;
    }

    // 移除重载时间到监听者
    public void RemoveReachedTimeLimitListoner(Action listoner) {
        this._onReachedTimeLimit -= listoner;
    }
}
