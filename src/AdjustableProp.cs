/*
 * Holds a float whose current value is rebuilt from a base value and a set of PropAdjust entries.
 * It either adds each entry's total or multiplies by one plus each total, then raises the result
 * to an optional floor. Changing the base or the adjust set triggers a recompute and calls the
 * single change callback. Callers can also force a recompute, since an entry's total can change as
 * its conditions change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdjustableProp
{
    public AdjustableProp(float baseValue, float? minValue = null, bool multiMode = false, Action valueChangeListoner=null)
    {
        BaseValue = baseValue;
        MinValue = minValue;
        MultiplyMode = multiMode;
        // CurrValue is set here because the BaseValue setter skips the recompute when the base
        // equals the default 0; the listener is attached last, so construction never invokes it.
        CurrValue = BaseValue;
        _onValueChanged = valueChangeListoner;
    }
    float _baseValue;
    public float BaseValue
    {
        get { return _baseValue; }
        set
        {
            if (_baseValue != value)
            {
                _baseValue = value;
                UpdateCurrValue();
            }
        }
    }
    public float? MinValue { get; private set; }
    public bool MultiplyMode { get; private set; }
    public float CurrValue { get; private set; }
    HashSet<PropAdjust> _adjusts = new HashSet<PropAdjust>();
    public void AddAdjust(PropAdjust info)
    {
        _adjusts.Add(info);
        UpdateCurrValue();
    }
    public void RemoveAdjust(PropAdjust data)
    {
        _adjusts.Remove(data);
        UpdateCurrValue();
    }

    Action _onValueChanged;
    public void AddValueChangeListoner(Action listoner)
    {
        // Removing before adding keeps the same listener from being registered twice.
        _onValueChanged -= listoner;
        _onValueChanged += listoner;
    }
    public void RemoveValueChangeListoner(Action listoner)
    {
        _onValueChanged -= listoner;
    }

    public void UpdateCurrValue()
    {
        CurrValue = BaseValue;
        if (_adjusts.Count > 0)
        {
            foreach (var adj in _adjusts)
            {
                // Example: base 10 with totals 0.2 and 0.5 gives 10 × 1.2 × 1.5 = 18 in multiply
                // mode and 10.7 in additive mode.
                if (MultiplyMode)
                    CurrValue *= 1 + adj.TotalAdjustValue;
                else
                    CurrValue += adj.TotalAdjustValue;
            }
        }

        if (MinValue != null)
            if (CurrValue < MinValue.Value)
                CurrValue = MinValue.Value;

        if (_onValueChanged != null)
            _onValueChanged();
    }
    public static implicit operator float(AdjustableProp prop)
    {
        // A null prop converts to 0.
        return prop == null ? 0 : prop.CurrValue;
    }
}
