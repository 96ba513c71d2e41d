// Stand-in for UnityEngine.Object (Unity engine): names, instance ids, null-when-destroyed comparisons, Destroy, Instantiate, FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        private static int s_nextId;
        private readonly int m_id = ++s_nextId;
        private string m_name;
        internal bool m_destroyed;
        internal bool m_isAsset;

        public Object()
        {
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() => m_name;

        internal virtual void SetName(string value) => m_name = value;

        public int GetInstanceID() => m_id;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;

        public override int GetHashCode() => m_id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static void DestroyObject(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!IsNull(obj) && obj.m_isAsset && !allowDestroyingAssets)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Any GameObject is flagged, child or root, as is the object of any Component, while
            // Unity acts only on root GameObjects or components on them and logs a warning for a
            // child.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.m_keep = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
            => (T)Serializer.Instantiate(original, null, false, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)Serializer.Instantiate(original, parent, false, false, default, default);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Serializer.Instantiate(original, parent, instantiateInWorldSpace, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Serializer.Instantiate(original, null, true, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Serializer.Instantiate(original, parent, true, true, position, rotation);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = Engine.FindAll(typeof(T), false);
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }

        public static Object[] FindObjectsOfType(Type type) => Engine.FindAll(type, false).ToArray();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Engine.FindAll(type, true);
            return found.Count > 0 ? found[0] : null;
        }
    }
}
