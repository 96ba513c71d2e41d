/*
 * Stores animation parameters in two forms: generic typed wrappers, and float-backed values tagged
 * with an EParamType. XParamEx<T> reads back its default once a reset time has passed since the
 * last write, checking Time.time on each read. XParamEx instead drives a BaseTimer that the caller
 * advances with Update, and it notifies a single listener when the duration elapses. In both timed
 * types, writing the current value restarts the clock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 动画参数配置
/// </summary>
/// <typeparam name="T">int，float，bool值类型</typeparam>
public class XParam<T> : IParameter where T : struct {
    /// <summary>
    /// This goes through the virtual ParamValue setter, so a subclass override runs here, before
    /// the subclass constructor body.
    /// </summary>
    public XParam(T defValue) {
        //配置参数的初始化值
        this.ParamValue = defValue;
    }

    /// <summary>
    /// 动画类型（参数类型）
    /// </summary>
    public virtual T ParamValue { get; set; }

    public virtual void SetValue(T v) {
        ParamValue = v;
    }

    public virtual bool SetValue(IParameter param) {
        // Only a parameter of the same generic type is accepted; an XParamEx<T> passes because it
        // derives from XParam<T>. An XParam<int> given to an XParam<float> returns false and
        // leaves the value unchanged.
        var item = param as XParam<T>;
        if (item != null) {
            ParamValue = item.ParamValue;
            return true;
        }
        return false;
    }

    //--------IParameter--------
    public T1? GetValue<T1>() where T1 : struct {
        // Null when T1 is not this parameter's type.
        return IsParamType<T1>() ? (T1)(object)ParamValue : (T1?)null;
    }

    /// <summary>
    /// The type match is exact, so int and float do not match even though one converts to the
    /// other.
    /// </summary>
    public bool IsParamType<T1>() {
        return typeof(T) == typeof(T1);
    }

    public Type GetValueType() {
        return typeof(T);
    }

    public override string ToString() {
        return ParamValue.ToString();
    }
}


/// <summary>
/// 具有自动重置时间的动画参数（一般用于动画条件判定）
/// </summary>
/// <typeparam name="T"></typeparam>
public class XParamEx<T> : XParam<T> where T : struct {
    /// <summary>
    /// if AutoResetTime >0, ParamValue will be equals to DefValue after AutoResetTime, or it equals _paramValue;
    /// </summary>
    public float AutoResetTime;
    public T DefValue;

    private T _paramValue;

    public XParamEx(T defValue, float autoResetTime = 0f) : base(defValue) {
        //配置参数的初始化默认值
        DefValue = defValue;
        AutoResetTime = autoResetTime;
        RefreshTimeMark();
    }

    /// <summary>
    /// 时间标记
    /// </summary>
    public float TimeMark { get; private set; }
    public bool IsOverResetTime {
        // The check is a strict greater-than on Time.time. With AutoResetTime 2 and a write at
        // time 10, reads at 12 still return the written value, and reads after 12 return DefValue.
        // A reset time of 0 or less never resets.
        get { return AutoResetTime > 0f && (Time.time - TimeMark) > AutoResetTime; }
    }

    /// <summary>
    /// 动画参数值
    /// </summary>
    public override T ParamValue {
        get {
            // The written value is kept. The default is only substituted on read, so nothing has
            // to run each frame.
            return IsOverResetTime ? DefValue : _paramValue;
        }
        set {
            _paramValue = value;
            // Every write restarts the reset window, even when the same value is written again.
            RefreshTimeMark();
        }
    }

    public void RefreshTimeMark() {
        TimeMark = Time.time;
    }

    /// <summary>
    /// The conversion reads through the getter, so an expired parameter converts to DefValue.
    /// </summary>
    public static implicit operator T(XParamEx<T> v) {
        return v.ParamValue;
    }
}

/// <summary>
/// xx 命令
/// </summary>
public class XParam {
    /// <summary>
    /// xx 类型
    /// </summary>
    public EParamType ParamType;
    /// <summary>
    /// xx 值
    /// </summary>
    public float ParamValue;

    /// <summary>
    /// xx 参数
    /// </summary>
    public XParam() {
    }

    /// <summary>
    /// Every type is stored in one float, and ParamType records how to read it back.
    /// </summary>
    public XParam(int v) {
        ParamType = EParamType.Integer;
        ParamValue = v;
    }

    public XParam(float v) {
        ParamType = EParamType.Scalar;
        ParamValue = v;
    }

    public XParam(bool v) {
        ParamType = EParamType.Bool;
        // Bools are stored as 1 or 0, and GetBool treats any nonzero value as true.
        ParamValue = v ? 1 : 0;
    }

    /// <summary>
    /// 获取整型参数
    /// </summary>
    /// <returns></returns>
    public int GetInt() {
        // The cast truncates toward zero: 2.9 gives 2, and -2.9 gives -2.
        return (int)ParamValue;
    }

    /// <summary>
    /// 设置整型参数
    /// </summary>
    public void SetInt(int v) {
        ParamValue = v;
        ParamType = EParamType.Integer;
    }

    public float GetFloat() {
        return ParamValue;
    }

    public void SetFloat(float v) {
        ParamValue = v;
        ParamType = EParamType.Scalar;
    }

    //--------bool参数--------

    public bool GetBool() {
        return ParamValue != 0;
    }
    public void SetBool(bool v) {
        ParamValue = v ? 1 : 0;
        ParamType = EParamType.Bool;
    }
}

/// <summary>
/// 支持定时功能的xx路命令。<para/>
/// （程序员自己判断忘记参数把这个当做参数用，最后定时时间过了会恢复DefValue这个值；而比较对象我们可以主动调用CurrValue的值）
/// </summary>
public class XParamEx {
    public float DefValue;

    private float _currValue = 0;
    public EParamType ParamType = EParamType.Bool;

    /// <summary>
    /// Each instance owns its own timer, which advances only through this object's Update.
    /// </summary>
    private BaseTimer _timer = new BaseTimer();

    private Action<XParamEx> _onOutOfTime;//XParamEx信息的事件监听

    /// <summary>
    /// No duration is set here, so the timer limit stays 0 until SetDuration is called, and the
    /// first Update already reports out of time.
    /// </summary>
    public XParamEx() {
        this._timer.AddReachedTimeLimitListoner(OnReachTimeLimit);
    }

    public XParamEx(int defValue, float duration) {
        DefValue = defValue;
        CurrValue = DefValue;
        ParamType = EParamType.Integer;
        this._timer.AddReachedTimeLimitListoner(OnReachTimeLimit);
        // CurrValue has just reset the clock to 0, so this clamps the duration to at least 0.01
        // and does not fire.
        this._timer.TimeLimit = duration;
    }

    public XParamEx(float defValue, float duration) {
        DefValue = defValue;
        CurrValue = DefValue;
        ParamType = EParamType.Scalar;
        this._timer.AddReachedTimeLimitListoner(OnReachTimeLimit);
        this._timer.TimeLimit = duration;
    }

    public XParamEx(bool defValue, float duration) {
        DefValue = defValue ? 1 : 0;
        CurrValue = DefValue;
        ParamType = EParamType.Bool;
        this._timer.AddReachedTimeLimitListoner(OnReachTimeLimit);
        this._timer.TimeLimit = duration;
    }

    //---属性---

    public float CurrValue {
        get { return this._currValue; }
        set {
            this._currValue = value;
            // Any write restarts the countdown, so expiry measures time since the last write,
            // whether or not the value changed.
            this._timer.ResetTimer();
        }
    }

    public bool IsOutOfTime {
        // This reports the timer state only. Nothing here replaces CurrValue with DefValue when
        // time runs out.
        get { return this._timer.IsOutOfTime; }
    }

    //---DefValue相关接口---

    public void SetDefValue(float value, EParamType type) {
        // Trigger is stored as Bool, with a value of 1 or 0. A type not listed here leaves
        // DefValue and ParamType unchanged.
        switch (type) {
            case (EParamType.Scalar):
                this.SetDefValue(value);
                break;
            case (EParamType.Integer):
                // The cast truncates, so 2.7 is stored as 2.
                this.SetDefValue((int)value);
                break;
            case (EParamType.Bool):
            case (EParamType.Trigger):
                this.SetDefValue((value != 0) ? true : false);
                break;
        }
    }

    /// <summary>
    /// Changing the default does not touch the timer, unlike the CurrValue setters.
    /// </summary>
    public void SetDefValue(int v) {
        this.DefValue = v;
        this.ParamType = EParamType.Integer;
    }

    public void SetDefValue(float v) {
        this.DefValue = v;
        this.ParamType = EParamType.Scalar;
    }

    public void SetDefValue(bool v) {
        this.DefValue = (v == true) ? 1 : 0;
        this.ParamType = EParamType.Bool;
    }

    //CurrValue相关接口
    public void SetCurrValue(float value, EParamType type) {
        // Every branch writes through CurrValue, so each one restarts the timer, and Trigger is
        // stored as Bool.
        switch (type) {
            case (EParamType.Scalar):
                this.SetCurrValue(value);
                break;
            case (EParamType.Integer):
                this.SetCurrValue((int)value);
                break;
            case (EParamType.Bool):
            case (EParamType.Trigger):
                this.SetCurrValue((value != 0) ? true : false);
                break;
        }
    }

    public void SetCurrValue(int v) {
        this.CurrValue = v;
        this.ParamType = EParamType.Integer;
    }

    public void SetCurrValue(float v) {
        this.CurrValue = v;
        this.ParamType = EParamType.Scalar;
    }

    public void SetCurrValue(bool v) {
        this.CurrValue = (v == true) ? 1 : 0;
        this.ParamType = EParamType.Bool;
    }
    //--------整型参数--------

    public int GetDefInt() {
        return (int)this.DefValue;
    }

    public int GetCurrInt() {
        return (int)this.CurrValue;
    }

    //--------浮点参数--------

    public float GetDefFloat() {
        return DefValue;
    }

    public float GetCurrFloat() {
        return this.CurrValue;
    }

    //--------bool参数--------

    public bool GetDefBool() {
        return DefValue != 0;
    }
    public bool GetCurrBool() {
        return this.CurrValue != 0;
    }

    //--------函数接口--------

    public void Update(float deltaTime) {
        // Call this with the frame's elapsed time. The listener fires inside this call when the
        // accumulated time first reaches the duration.
        this._timer.Update(deltaTime);
    }

    public void SetDuration(float duration) {
        // This re-arms the event. If the elapsed time already meets the new duration, the timer
        // restarts from 0 and the listener fires immediately.
        this._timer.TimeLimit = duration;
    }

    public void ResetTimer() {
        this._timer.ResetTimer();
    }

    public void ForceFinish() {
        // The listener fires only if it has not fired since the last reset, and the stored value
        // stays unchanged.
        this._timer.CurrTime = this._timer.TimeLimit;
    }

    private void OnReachTimeLimit() {
        if (this._onOutOfTime != null) {
            this._onOutOfTime(this);
        }
    }

    public void SetOutOfTimeListoner(Action<XParamEx> lisonter) {
        // This replaces any previous listener instead of adding to it, and passing null removes
        // it.
        this._onOutOfTime = lisonter;
    }
}
