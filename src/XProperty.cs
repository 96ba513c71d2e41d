using System;

/// <summary>
/// 属性代理类（get，set可以理解为其他语言中的delegate作用）
/// </summary>
/// <typeparam name="T"></typeparam>
public class XProperty<T> {
    public bool OnlyAssignWhenDifferent;
    private T _value = default(T);
    private Action<T, T> _onChange;

    public XProperty(T defaultValue = default(T), bool onlyAssignWhenDifferent = false, Action<T, T> changeListoner = null) {
        //初始化默认值
        _value = defaultValue;
        OnlyAssignWhenDifferent = onlyAssignWhenDifferent;
        _onChange = changeListoner;
    }

    /// <summary>
    /// 值属性接口
    /// </summary>
    public T Value {
        get {
            return _value;
        }
        set {
            // A null current or new value is compared without calling a member on it.
            var changed = !object.Equals(_value, value);
            // When OnlyAssignWhenDifferent is false, an equal value is still stored (a different
            // instance may replace the held one), but the listener is not called.
            if (OnlyAssignWhenDifferent && !changed) {
                return;
            }

            T oldValue = _value;
            _value = value;
            // The listener gets the old value and then the new one, only when they differ.
            if (changed && _onChange != null) {
                _onChange(oldValue, value);
            }
        }
    }

    //------基础对象本身bool扩展------

    /// <summary>
    /// 重写bool函数来提供本身bool的判断自定义的条件
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static implicit operator bool(XProperty<T> v) {
        // A value-type T is never null, so for a struct T this is true for any non-null instance.
        return v != null && v._value != null;
    }


    //------面向对象接口能力接口重写------

    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }

        var xProItem = obj as XProperty<T>;
        if (xProItem == null) {
            return false;
        }

        // Compares held values, not identity. Null held values are handled.
        return object.Equals(this._value, xProItem._value);
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    public static bool operator ==(XProperty<T> a, XProperty<T> b) {
        // If both are null, or both are same instance, return true.
        if (System.Object.ReferenceEquals(a, b)) {
            return true;
        }

        // If one is null, but not both, return false.
        if (((object)a == null) || ((object)b == null)) {
            return false;
        }
        // Two different wrappers holding equal values compare equal.
        return object.Equals(a._value, b._value);
    }

    public static bool operator !=(XProperty<T> a, XProperty<T> b) {
        return !(a == b);
    }
}
