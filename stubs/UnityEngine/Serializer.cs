// Stand-in for Unity's object serialization (Unity engine): the field copy behind Instantiate and the defaults Unity gives unset serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies and completes serialized fields. Game types: public and [SerializeField] fields of serializable types.
    /// Stand-in types: every instance field not marked [NonSerialized] holding a value, an Object, an array, a List or a Dictionary.
    /// </summary>
    internal static class Serializer
    {
        /// <summary>
        /// Past seven nested levels a class-like value is no longer copied or completed: the clone
        /// shares the original's object, and Finish leaves a null field null. Unity's own
        /// serialization depth limit is ten levels.
        /// </summary>
        private const int MaxDepth = 7;
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Assembly s_engine = typeof(Object).Assembly;
        private static readonly HashSet<Type> s_core = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(ScriptableObject)
        };
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsDictionary(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>);

        private static bool IsClassLike(Type t)
            => t.IsClass && !t.IsAbstract && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
               && (t.Assembly == s_engine || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));

        private static bool IsElement(Type t)
            => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsClassLike(t)
               || t.IsValueType && (t.Assembly == s_engine || t.IsDefined(typeof(SerializableAttribute), false));

        private static bool IsSerializable(Type t)
            => t.IsArray ? t.GetArrayRank() == 1 && IsElement(t.GetElementType()) : IsList(t) ? IsElement(t.GetGenericArguments()[0]) : IsElement(t);

        /// <summary>The fields that Instantiate copies and the loader may fill, for the given type.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (!s_fields.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (s_core.Contains(t))
                    {
                        continue;
                    }
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        bool copied = t.Assembly == s_engine
                            ? IsSerializable(f.FieldType) || f.FieldType.IsValueType || f.FieldType.IsArray || IsList(f.FieldType) || IsDictionary(f.FieldType)
                            : !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType);
                        if (copied && !f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            list.Add(f);
                        }
                    }
                }
                s_fields[type] = fields = list.ToArray();
            }
            return fields;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            if (from is ISerializationCallbackReceiver receiver)
            {
                receiver.OnBeforeSerialize();
            }
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a when a.Rank == 1:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    }
                    return array;
            }
            Type t = value.GetType();
            if (IsList(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth));
                }
                return list;
            }
            if (IsDictionary(t))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    dictionary.Add(CopyValue(e.Key, map, depth), CopyValue(e.Value, map, depth));
                }
                return dictionary;
            }
            if (depth < MaxDepth && IsClassLike(t))
            {
                object copy = New(t);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        /// <summary>Gives null serialized fields of a game type Unity's defaults ("" / empty / new instance), then calls OnAfterDeserialize.</summary>
        internal static void Finish(object target) => Finish(target, 0);

        private static void Finish(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == s_engine)
                {
                    continue;
                }
                object value = f.GetValue(target);
                if (value == null)
                {
                    f.SetValue(target, Default(f.FieldType, depth));
                }
                else if (value is IList list && (f.FieldType.IsArray || IsList(f.FieldType)))
                {
                    Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i] = list[i] == null ? Default(element, depth) : FinishValue(list[i], depth);
                    }
                }
                else
                {
                    FinishValue(value, depth);
                }
            }
            if (target is ISerializationCallbackReceiver receiver)
            {
                try
                {
                    receiver.OnAfterDeserialize();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }

        private static object FinishValue(object value, int depth)
        {
            if (depth < MaxDepth && IsClassLike(value.GetType()) && value.GetType().Assembly != s_engine)
            {
                Finish(value, depth + 1);
            }
            return value;
        }

        private static object Default(Type t, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (IsList(t))
            {
                return Activator.CreateInstance(t);
            }
            if (depth < MaxDepth && IsClassLike(t))
            {
                object value = New(t);
                FinishValue(value, depth);
                return value;
            }
            return null;
        }

        /// <summary>Instantiate: a GameObject (or a component's GameObject) is copied with its tree; any other object is cloned.</summary>
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.m_gameObject;
            if (source == null)
            {
                Object copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                Finish(copy);
                return copy;
            }
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root = CopyTree(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to, map, 0);
                if (from is Behaviour behaviour)
                {
                    ((Behaviour)to).m_enabled = behaviour.m_enabled;
                }
            }
            foreach ((Component _, Component to) in pairs)
            {
                Finish(to);
            }
            Transform t = root.m_transform;
            if (source.m_transform.m_parent != null)
            {
                t.m_localPosition = source.m_transform.position;
                t.m_localRotation = source.m_transform.rotation;
            }
            if (parent != null)
            {
                t.SetParent(parent, worldStays);
            }
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            Engine.GoLive(root);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(source.name, true);
            go.m_activeSelf = source.m_activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            foreach (Component c in source.m_components)
            {
                Component copy;
                if (c is Transform from)
                {
                    Transform to = Engine.ReplaceTransform(go, c.GetType());
                    to.m_localPosition = from.m_localPosition;
                    to.m_localRotation = from.m_localRotation;
                    to.m_localScale = from.m_localScale;
                    copy = to;
                }
                else
                {
                    copy = Engine.CreateComponent(go, c.GetType());
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            if (parent != null)
            {
                go.m_transform.m_parent = parent;
                parent.m_children.Add(go.m_transform);
            }
            foreach (Transform child in source.m_transform.m_children)
            {
                CopyTree(child.m_gameObject, go.m_transform, map, pairs);
            }
            return go;
        }
    }
}
