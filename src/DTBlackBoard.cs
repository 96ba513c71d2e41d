/*
 * Stores named, typed values for a decision tree in one dictionary keyed by parameter name.
 * Callers register each key once with AddParam, then overwrite it with SetParam and read it with
 * GetParam, where the generic type must exactly match the type used at registration. Missing keys,
 * duplicate registrations and type mismatches are reported through Unity error logs instead of
 * exceptions, and typed reads then return null.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


public class DTBlackBoard
{
    /// <summary>
    /// Key strings shared by the tree and its conditions; the dictionary uses the default string
    /// comparer, so keys are case-sensitive.
    /// </summary>
    public const string PN_HasTarget = "HasTarget";
    public const string PN_ForbidenDecision = "ForbidenDecision";
    public const string PN_Pos = "position";
    public const string PN_HP = "HP";
    public const string PN_HPPercent = "HPPercent";
    public const string PN_IsSkillCooled01 = "skillCooled01";
    public const string PN_IsSkillCooled02 = "skillCooled02";
    public const string PN_IsSkillCooled03 = "skillCooled03";
    public const string PN_IsGoingToBeAttacked = "underAttacking";
    public const string PN_TargetPos = "targetPosition";
    public const string PN_TargetHP = "targetHP";
    public const string PN_TargetHPPercent = "targetHPPercent";
    public const string PN_IsShieldValid = "shieldValid";
    public const string PN_HoriPos = "HoriPos";

    private Dictionary<String, IParameter> _parameters = new Dictionary<string, IParameter>();

    public DTBlackBoard()
    { }

    public void Clear()
    {
        this._parameters.Clear();
    }

    public bool HasParam(String name)
    {
        IParameter pm;
        return this._parameters.TryGetValue(name, out pm);
    }

    /// <summary>
    /// A duplicate name logs an error and leaves the existing value and its type untouched; the new
    /// value is dropped.
    /// </summary>
    public void AddParam<T>(String name, T v) where T : struct
    {
        if (this.HasParam(name))
        {
            this.LogParamExist(name);
            return;
        }

        XParam<T> param = new XParam<T>(v);
        this._parameters.Add(name, param);
    }

    public void RemoveParam(String name)
    {
        this._parameters.Remove(name);
    }

    /// <summary>
    /// The stored object must be exactly XParam&lt;T&gt;; with an inferred T, SetParam(PN_HP, 5)
    /// picks int, fails the cast against the float parameter registered for PN_HP, and only logs a
    /// type error.
    /// </summary>
    public void SetParam<T>(String name, T v) where T : struct
    {
        IParameter pm;
        if (this._parameters.TryGetValue(name, out pm))
        {
            var xp = pm as XParam<T>;
            if (xp != null)
            {
                xp.ParamValue = v;
            }
            else
            {
                this.LogParamTypeWrong(name, typeof(T));
            }
        }
        else
        {
            this.LogParamNotFound(name);
        }
    }

    /// <summary>
    /// Copying is handed to the stored parameter's SetValue; a false result is reported with the
    /// incoming parameter's value type.
    /// </summary>
    public void SetParam(String name, IParameter param)
    {
        IParameter pm;
        if (this._parameters.TryGetValue(name, out pm))
        {
            if (!pm.SetValue(param))
            {
                this.LogParamTypeWrong(name, param.GetValueType());
            }
        }
        else
        {
            this.LogParamNotFound(name);
        }
    }

    /// <summary>
    /// Returns null both for an unknown name and for a type mismatch, so callers that need to tell
    /// these apart must check HasParam first.
    /// </summary>
    public T? GetParam<T>(String name) where T : struct
    {
        IParameter pm;
        if (this._parameters.TryGetValue(name, out pm))
        {
            var xp = pm as XParam<T>;
            if (xp != null)
            {
                return xp.ParamValue;
            }
            else
            {
                this.LogParamTypeWrong(name, typeof(T));
                return null;
            }
        }
        else
        {
            this.LogParamNotFound(name);
            return null;
        }
    }

    /// <summary>
    /// Builds one string with a line per parameter and logs it in a single call; line order follows
    /// dictionary enumeration.
    /// </summary>
    public void LogAllParams()
    {
        String allParamStr = String.Empty;
        var enu = this._parameters.GetEnumerator();
        while (enu.MoveNext())
        {
            allParamStr += enu.Current.Key + " : " + enu.Current.Value.ToString() + "\n";
        }
        Debug.Log(allParamStr);
    }

    private void LogParamExist(String name)
    {
        Debug.LogError("[DT BlackBoard] parameter already exist: " + name);
    }

    private void LogParamNotFound(String name)
    {
        Debug.LogError("[DT BlackBoard] parameter not found: " + name);
    }

    private void LogParamTypeWrong(String name, Type type)
    {
        Debug.LogError("[DT BlackBoard] parameter \"" + name + "\" is not " + type);
    }
}
