using System;

/// <summary>
/// 一个弱引用的封装，<para />
///	1、实现弱引用Bool检查<para />
///	2、实现去除引用后的判空<para />
/// </summary>
/// <typeparam name="T"></typeparam>
public class XWeakRef<T> where T : class {
    /// <summary>
    /// 内部指向的弱引用
    /// </summary>
    private WeakReference _wRef;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="target">任意对象（可以啥也不传，就认为是一个空对象不会指向任何对象）</param>
    public XWeakRef(T target = null) {
        // A null target leaves _wRef null, so IsAlive is false and Target is null.
        SetNewTarget(target);
    }

    /// <summary>
    /// 是否为一个有效的引用
    /// </summary>
    public bool IsAlive {
        get { return _wRef != null ? _wRef.IsAlive : false; }
    }

    /// <summary>
    /// 尝试获取内部任意对象
    /// </summary>
    public T Target {
        get { return _wRef != null ? _wRef.Target as T : null; }
    }

    /// <summary>
    /// 重新设置弱引用，<para />
    /// 如果该引用之前指向null则生效，清空这引用内部对象则只能创建新弱引用。
    /// </summary>
    /// <param name="target"></param>
    public void SetNewTarget(T target) {
        //如果原来该引用本身没什么或则指向null
        if (_wRef == null || _wRef.Target == null) {
            //如果新设置的目标还是个null，则不做操作
            if (target == null) {
                // Null is ignored only while nothing live is held. If a live target is held,
                // passing null replaces it with an empty weak reference.
                return;
            }
        }

        //设置新的引用
        _wRef = new WeakReference(target);
    }

    //------基础对象本身能力扩展------

    /// <summary>
    /// 重写bool函数来提供本身bool弱引用自定义的条件，如果应该外面判断弱引用，强度转换成bool。
    /// </summary>
    /// <param name="exists"></param>
    /// <returns></returns>
    public static implicit operator bool(XWeakRef<T> exists) {
        //解析:
        //1、如果这个强度转换为bool的对象本身为null，则返回false
        //2、如果这个对象不为null，则告知他弱引用是否为空，是则返回false
        return exists != null && exists.IsAlive && exists.Target != null;
    }


    //------面向对象接口能力接口重写------

    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }

        var rrObj = obj as XWeakRef<T>;
        if (rrObj == null) {
            return false;
        }

        // Compares the current targets by reference. Two wrappers whose targets have both been
        // collected compare equal, because null == null.
        return this.Target == rrObj.Target;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    public static bool operator ==(XWeakRef<T> a, XWeakRef<T> b) {
        // If both are null, or both are same instance, return true.
        if (System.Object.ReferenceEquals(a, b)) {
            return true;
        }

        // If one is null, but not both, return false.
        if (((object)a == null) || ((object)b == null)) {
            return false;
        }

        // Same rule as Equals: two wrappers whose targets are both gone compare equal.
        return a.Target == b.Target;
    }

    public static bool operator !=(XWeakRef<T> a, XWeakRef<T> b) {
        return !(a == b);
    }
}
