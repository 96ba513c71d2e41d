/*
 * Models a bounded resource such as HP. It has a current value, a trailing follow value that
 * drains toward it after a delay, and a capacity built from a base, a multiplier and an additive
 * amount. Capacity changes rescale the value to the fraction recorded at its last change. Update
 * must run each frame: it refreshes the factor and recovery props, adds recovery after a delay,
 * and lowers the follow value. Listeners get each part's new value tagged with the prop type, and
 * a separate listener fires when the value reaches zero.
 */
using System;
using UnityEngine;

/// <summary>
/// 有最大及最小值的數值 ex. HP EP
/// </summary>
public class CapacityProp
{
    #region property

    float _propValue;
    float _propFollow;
    float _propFollowRate;
    float _propFollowDelay;

    float _propCapBase;
    #endregion

    public ECharPropType PropValueType { get; private set; }
    public float PropValue
    {
        get { return _propValue; }
        set
        {
            if (_propValue != value)
            {
                var oldValue = _propValue;
                // Clamped to 0..PropCap; the fraction stored next is used to rescale the value
                // when capacity changes.
                _propValue = Mathf.Clamp(value, 0, PropCap);
                _prevPercent = _propValue / PropCap;
                if (_onPropChange != null && PropValueType != ECharPropType.None)
                    _onPropChange(PropValueType, ECharPropPart.Value, _propValue);
                // Follow never sits below the value: a rise pulls it up at once, and a drop from a
                // point where follow equalled the old value restarts the follow delay.
                if (_propValue > PropFollow)
                    PropFollow = _propValue;
                else if (oldValue == PropFollow)
                    FollowTimer = 0;

                // Fires only on the transition to zero from a nonzero value.
                if (_onBecomingZero != null && _propValue == 0 && oldValue != 0)
                    _onBecomingZero();
            }
        }
    }
    public float PropFollow
    {
        get { return _propFollow; }
        set
        {
            if (_propFollow != value)
            {
                // Clamped between the current value and capacity, so follow can only trail above
                // the value.
                _propFollow = Mathf.Clamp(value, PropValue, PropCap);
                if (_onPropChange != null && PropValueType != ECharPropType.None)
                    _onPropChange(PropValueType, ECharPropPart.Follow, _propFollow);
            }
        }
    }
    public float PropFollowRate { get { return _propFollowRate; } set { _propFollowRate = Mathf.Clamp(value, 0, 10); } }//表示一秒能降後車格數值幾比%全部血量
    /// <summary>
    /// Example: cap 200 and rate 0.5 drain follow by 100 per second.
    /// </summary>
    public float PropFollowSpeed { get { return PropCap * PropFollowRate; } }
    public float PropFollowDelay { get { return _propFollowDelay; } set { _propFollowDelay = value < 0 ? 0 : value; } }

    /// <summary> 選定能力的baseValue </summary>
    public float PropCapBase
    {
        get { return _propCapBase; }
        set
        {
            if (_propCapBase != value)
            {
                // A negative base is stored as 0.
                _propCapBase = value < 0 ? 0 : value;
                PropBaseChanged();
                PropCapChanged();
            }
        }
    }
    void PropBaseChanged(){
        if (_onPropChange != null && PropValueType != ECharPropType.None)
            _onPropChange(PropValueType, ECharPropPart.Base, PropCapBase);
    }
    /// <summary> 上限附加值 </summary>
    public AdjustableProp PropCapAdd { get; private set; }
    /// <summary> 上限倍率 </summary>
    public AdjustableProp PropCapFactor { get; private set; }
    public float PropCap
    {
        get
        {
            // Both AdjustableProps convert implicitly to their current values; base 100, factor
            // 1.2 and add 20 give 140. The factor has a floor of 0.1.
            return PropCapBase * PropCapFactor + PropCapAdd;
        }
    }
    void PropCapChanged()
    {
        if (_onPropChange != null && PropValueType != ECharPropType.None)
            _onPropChange(PropValueType, ECharPropPart.Capacity, PropCap);

        // Reapplies the last recorded fraction under the new capacity; 50 of 100 is 0.5, so a cap
        // of 200 gives 100.
        PropPercent = _prevPercent;
    }

    public bool StopRecover{
        get { return _stopRecover; }
        set {
            _stopRecover = value;
            // Stopping recovery also restarts the recovery delay.
            if (_stopRecover)
                RecoverTimer = 0;
        }
    }
    bool _stopRecover;
    /// <summary> 攻擊後，delay後才會回復 </summary>
    public float RecoverDelay;
    public AdjustableProp Recovery;
    /// <summary> 回復速度倍率  </summary>
    public AdjustableProp RecoverFactor { get; private set; }
    /// <summary> 每秒實際回復量 </summary>
    public float ValidRecovery
    {
        get
        {
            // Both operands convert to their current values; recovery 5 with factor 2 restores 10
            // per second.
            return Recovery * RecoverFactor;
        }
    }

    public float PropPercent{
        get{
            return PropValue / PropCap;
        }
        set{
            var clampedPercent = Mathf.Clamp01(value);
            if (PropPercent != clampedPercent)
                PropValue = PropCap * clampedPercent;
        }
    }

    float FollowTimer;
    float RecoverTimer;
    float _prevPercent = 1;
    Action<ECharPropType, ECharPropPart, float> _onPropChange;

    Action _onBecomingZero;

    public CapacityProp(ECharPropType propType,
            float defaultCap, float defaultValue, float defFollowRate, float defFollowDelay,
            float defRecovery = 0, float defRecoverDelay = 0) {
        // The cap props call PropCapChanged, so adjust changes notify capacity listeners and
        // rescale the value; _prevPercent starts at 1.
        PropCapAdd = new AdjustableProp(0, null, false, PropCapChanged);
        PropCapFactor = new AdjustableProp(1, 0.1f, true, PropCapChanged);

        Recovery = new AdjustableProp(defRecovery, 0, false);
        RecoverFactor = new AdjustableProp(1, 0, false);

        PropValueType = propType;
        PropCapBase = defaultCap;
        PropValue = defaultValue;//接受PropCapBase的改動，因此塞在後面
        // Follow starts equal to the value, so no trailing bar shows at first.
        PropFollow = PropValue;
        PropFollowRate = defFollowRate;
        PropFollowDelay = defFollowDelay;

        RecoverDelay = defRecoverDelay;
    }

    public void Consume(float cost)
    {
        PropValue -= cost;
        // Any consumption restarts the recovery delay.
        RecoverTimer = 0;
    }

    public void ConsumByPercent(float percent)
    {
        // A fraction of capacity; 0.1 of cap 200 costs 20.
        float realCost = PropCap * percent;
        Consume(realCost);
    }

    public float AdjustByPercent(float percent)
    {
        float realAdjust = percent * PropCap;
        PropValue += realAdjust;
        // Returns the requested amount, not what was applied after clamping.
        return realAdjust;
    }

    public void Update() {
        // Refreshed each frame because adjust totals depend on conditions that can change without
        // adds or removes.
        PropCapFactor.UpdateCurrValue();
        Recovery.UpdateCurrValue();
        RecoverFactor.UpdateCurrValue();

        //recover
        if (StopRecover == false && ValidRecovery > 0) {
            RecoverTimer += Time.deltaTime;
            // At zero value the delay is multiplied by a factor from the global config.
            if (RecoverTimer > (PropValue == 0 ? 
                RecoverDelay * Singleton<ManagerRoot>.Instance.GlobalCfg.DefaultZeroEPRecoverDelayFactor : 
                RecoverDelay)) {
                PropValue += ValidRecovery * Time.deltaTime;
            }
        }

        //follow
        if (PropFollowRate > 0 && PropFollow > PropValue) {
            // The follow timer counts toward PropFollowDelay and is reset when the value drops
            // from where follow equalled it.
            FollowTimer += Time.deltaTime;
            if (FollowTimer > PropFollowDelay) {
                PropFollow -= PropFollowSpeed * Time.deltaTime;
            }
        }
    }

    public void OnPropChange()
    {
        if (_onPropChange != null)
        {
            // Sends all four parts at once; it runs whenever a listener registers.
            _onPropChange(PropValueType, ECharPropPart.Base, PropCapBase);
            _onPropChange(PropValueType, ECharPropPart.Capacity, PropCap);
            _onPropChange(PropValueType, ECharPropPart.Value, PropValue);
            _onPropChange(PropValueType, ECharPropPart.Follow, PropFollow);
        }
    }

    public void AddPropChangeListoner(Action<ECharPropType,ECharPropPart,float> listoner){
        // Removing before adding keeps a listener from being registered twice.
        _onPropChange -= listoner;
        _onPropChange += listoner;
        OnPropChange();
    }

    public void RemovePropChangeListoner(Action<ECharPropType, ECharPropPart, float> listoner)
    {
        _onPropChange -= listoner;
    }

    public void AddBecomingZeroListoner(Action listoner){
        _onBecomingZero -= listoner;
        _onBecomingZero += listoner;
    }

    public void RemoveBecomingZeroListoner(Action listoner)
    {
        _onBecomingZero -= listoner;
    }

    public void SetZeroImmediately()
    {
        // The value is set first, because follow is clamped to at least the value and could not
        // reach 0 before it.
        PropValue = 0;
        PropFollow = 0;
    }
}
