// Stand-in for the Unity player loop (Unity engine): runs the scripts' messages, coroutines and destroys, one frame per Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The frame loop and the lifecycle bookkeeping of the engine stand-in.</summary>
    public static class Engine
    {
        private const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, Update = 4, LateUpdate = 5, OnDisable = 6, OnDestroy = 7, OnApplicationQuit = 8;
        private static readonly string[] s_names = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnApplicationQuit" };
        private static readonly Dictionary<Type, MethodInfo[]> s_messages = new Dictionary<Type, MethodInfo[]>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<(Object obj, float time)> s_destroys = new List<(Object, float)>();
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static Action s_pendingScene;

        /// <summary>Every exception that a game message, coroutine or event threw; each was logged and the loop went on, as in Unity.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>True once Application.Quit was called; Run ends after that frame.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame: scene load, Start, FixedUpdate and physics, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys.</summary>
        public static void Step()
        {
            Time.Advance();
            if (s_pendingScene != null)
            {
                Action load = s_pendingScene;
                s_pendingScene = null;
                Guard(load);
            }
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                if (!b.m_started && b.isActiveAndEnabled && !b.m_destroyed)
                {
                    b.m_started = true;
                    if (Send(b, Start) is IEnumerator routine && b.isActiveAndEnabled)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            // Exactly one FixedUpdate and one physics step run per frame whenever timeScale is
            // above zero. Unity runs as many fixed steps as the elapsed time needs, so a frame can
            // have none, one or several.
            if (Time.timeScale > 0f)
            {
                SendAll(FixedUpdate);
                Guard(Physics2D.FixedStepInternal);
            }
            SendAll(Update);
            Coroutine.RunPhase(false);
            SendAll(LateUpdate);
            Coroutine.RunPhase(true);
            // Objects whose Destroy delay has passed are only destroyed here, after LateUpdate and
            // after the end-of-frame coroutines. Those coroutines therefore still see them. Unity
            // destroys them after the Update loop and before rendering, which comes ahead of its
            // end-of-frame coroutines.
            for (int i = 0; i < s_destroys.Count; i++)
            {
                if (s_destroys[i].time <= Time.time)
                {
                    Object obj = s_destroys[i].obj;
                    s_destroys.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            Input.EndFrame();
        }

        /// <summary>Steps until Application.Quit was called (that frame ends the run) or maxFrames; returns the frames run.</summary>
        public static int Run(int maxFrames)
        {
            int frames = 0;
            while (frames < maxFrames)
            {
                Step();
                frames++;
                if (QuitRequested)
                {
                    foreach (MonoBehaviour b in s_behaviours.ToArray())
                    {
                        if (!b.m_destroyed && b.m_gameObject.activeInHierarchy)
                        {
                            Send(b, OnApplicationQuit);
                        }
                    }
                    // After OnApplicationQuit the run simply stops, and no OnDisable or OnDestroy
                    // is sent. Unity tears the scene down after quitting and sends OnDisable and
                    // then OnDestroy to the scripts.
                    break;
                }
            }
            return frames;
        }

        /// <summary>For tests: destroys every object at once and clears the quit flag, time, input, pending loads, asset caches and Exceptions, and seeds Random again.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_destroys.Clear();
            s_pendingScene = null;
            Coroutine.Clear();
            AssetLoader.Clear();
            Time.Reset();
            Input.Reset();
            Random.InitState(0);
            QuitRequested = false;
            Exceptions.Clear();
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static object Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        private static object Send(MonoBehaviour b, int message)
        {
            Type type = b.GetType();
            if (!s_messages.TryGetValue(type, out MethodInfo[] methods))
            {
                methods = new MethodInfo[s_names.Length];
                for (int i = 0; i < methods.Length; i++)
                {
                    for (Type t = type; methods[i] == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        methods[i] = t.GetMethod(s_names[i], BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    }
                }
                s_messages[type] = methods;
            }
            return methods[message] == null ? null : Invoke(methods[message], b, null);
        }

        private static void SendAll(int message)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                if (b.m_started && !b.m_destroyed && b.isActiveAndEnabled)
                {
                    Send(b, message);
                }
            }
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            c.m_isAsset = go.m_isAsset;
            go.m_components.Add(c);
            c.OnAddedInternal();
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(go, type);
            }
            AddRequired(go, type);
            Component c = CreateComponent(go, type);
            Serializer.Finish(c);
            if (c is MonoBehaviour b && go.activeInHierarchy)
            {
                Wake(b);
            }
            return c;
        }

        internal static void AddRequired(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.m_type != null && !r.m_type.IsAbstract && go.GetComponent(r.m_type) == null)
                {
                    AddComponent(go, r.m_type);
                }
            }
        }

        /// <summary>Swaps the object's Transform for one of a derived type (RectTransform), keeping its place and values.</summary>
        internal static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_transform;
            if (type.IsInstanceOfType(old))
            {
                return old;
            }
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.m_gameObject = go;
            t.m_isAsset = go.m_isAsset;
            t.m_parent = old.m_parent;
            t.m_localPosition = old.m_localPosition;
            t.m_localRotation = old.m_localRotation;
            t.m_localScale = old.m_localScale;
            t.m_children.AddRange(old.m_children);
            t.m_children.ForEach(c => c.m_parent = t);
            if (t.m_parent != null)
            {
                t.m_parent.m_children[t.m_parent.m_children.IndexOf(old)] = t;
            }
            go.m_components[go.m_components.IndexOf(old)] = t;
            go.m_transform = t;
            old.m_destroyed = true;
            t.OnAddedInternal();
            return t;
        }

        private static void Wake(MonoBehaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                s_behaviours.Add(b);
                Send(b, Awake);
            }
            if (b.m_enabled && !b.m_onEnabled && !b.m_destroyed && b.m_gameObject.activeInHierarchy)
            {
                b.m_onEnabled = true;
                Send(b, OnEnable);
            }
        }

        /// <summary>Sends the activation or deactivation messages if the object's activeInHierarchy changed from was.</summary>
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was)
            {
                Activate(go);
            }
            else if (was && !now)
            {
                Deactivate(go);
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour b && !b.m_destroyed && go.activeInHierarchy)
                {
                    Wake(b);
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                if (child.m_gameObject.activeInHierarchy)
                {
                    Activate(child.m_gameObject);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    Coroutine.StopWhere(co => ReferenceEquals(co.m_owner, b));
                    if (b.m_onEnabled)
                    {
                        b.m_onEnabled = false;
                        Send(b, OnDisable);
                    }
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                if (child.m_gameObject.m_activeSelf)
                {
                    Deactivate(child.m_gameObject);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.m_awoken || b.m_destroyed || !b.m_gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.m_enabled && !b.m_onEnabled)
            {
                b.m_onEnabled = true;
                Send(b, OnEnable);
            }
            else if (!b.m_enabled && b.m_onEnabled)
            {
                b.m_onEnabled = false;
                Send(b, OnDisable);
            }
        }

        /// <summary>Makes a freshly built tree (an Instantiate copy) part of the scene and wakes it if it is active.</summary>
        internal static void GoLive(GameObject root)
        {
            SetLive(root);
            if (root.activeInHierarchy)
            {
                Activate(root);
            }
        }

        private static void SetLive(GameObject go)
        {
            go.m_template = false;
            s_objects.Add(go);
            foreach (Transform child in go.m_transform.m_children)
            {
                SetLive(child.m_gameObject);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!obj)
            {
                return;
            }
            if (obj.m_isAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            s_destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy)
                    {
                        Deactivate(go);
                    }
                    Kill(go);
                    go.m_transform.m_parent?.m_children.Remove(go.m_transform);
                    s_objects.RemoveAll(g => g.m_destroyed);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    if (c is MonoBehaviour b)
                    {
                        Coroutine.StopWhere(co => ReferenceEquals(co.m_owner, b));
                        if (b.m_onEnabled)
                        {
                            b.m_onEnabled = false;
                            Send(b, OnDisable);
                        }
                        if (b.m_awoken)
                        {
                            Send(b, OnDestroy);
                        }
                    }
                    c.m_gameObject.m_components.Remove(c);
                    c.m_destroyed = true;
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }

        private static void Kill(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    Coroutine.StopWhere(co => ReferenceEquals(co.m_owner, b));
                    if (b.m_awoken)
                    {
                        Send(b, OnDestroy);
                    }
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                Kill(child.m_gameObject);
            }
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
        }

        /// <summary>Destroys every scene root not kept with DontDestroyOnLoad (a single-mode scene load).</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_transform.m_parent == null && !go.m_keep)
                {
                    DestroyNow(go);
                }
            }
        }

        internal static List<Object> FindAll(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in s_objects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found;
        }
    }
}
