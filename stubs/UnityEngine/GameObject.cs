// Stand-in for UnityEngine.GameObject and SendMessageOptions (Unity engine): hierarchy node holding components, active state, tag and layer.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Whether SendMessage logs an error when no component has the method.</summary>
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    /// <summary>An object in the scene (or in a loaded prefab template) that holds components.</summary>
    public sealed class GameObject : Object
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_template;
        internal bool m_keep;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_template = template;
            m_transform = (Transform)Engine.CreateComponent(this, typeof(Transform));
            if (!template)
            {
                Engine.s_objects.Add(this);
            }
        }

        public Transform transform => m_transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted here, and CompareTag simply compares strings; Unity rejects a tag
        /// that is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        /// <summary>
        /// This always gives the active scene, unlike Unity, where it is the scene the object
        /// actually belongs to.
        /// </summary>
        public Scene scene => SceneManager.GetActiveScene();

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => !m_template && !m_destroyed && ActiveChain;

        internal bool ActiveChain
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() => Collect<T>(false, false).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = Collect<T>(true, includeInactive);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(true, includeInactive).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (t.m_gameObject.ActiveChain && t.m_gameObject.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return default;
        }

        private List<T> Collect<T>(bool children, bool includeInactive)
        {
            List<T> list = new List<T>();
            if (!children || includeInactive || ActiveChain)
            {
                Collect(this, list, children, includeInactive);
            }
            return list;
        }

        private static void Collect<T>(GameObject go, List<T> list, bool children, bool includeInactive)
        {
            foreach (Component c in go.m_components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            if (!children)
            {
                return;
            }
            foreach (Transform child in go.m_transform.m_children)
            {
                if (includeInactive || child.m_gameObject.m_activeSelf)
                {
                    Collect(child.m_gameObject, list, true, includeInactive);
                }
            }
        }

        /// <summary>Calls the named method (any visibility, no argument or one) on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in m_components.ToArray())
                {
                    if (c is MonoBehaviour b && !b.m_destroyed && FindMessage(c.GetType(), methodName) is MethodInfo m)
                    {
                        received = true;
                        Engine.Invoke(m, b, m.GetParameters().Length == 0 ? null : new[] { value });
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            if (!s_messages.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_messages[(type, name)] = found;
            }
            return found;
        }

        public static GameObject Find(string name)
        {
            if (name.IndexOf('/') >= 0)
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (GameObject root in Engine.s_objects)
                {
                    if (root.m_transform.m_parent == null && root.name == parts[0] && root.activeInHierarchy)
                    {
                        Transform t = parts.Length > 1 ? root.m_transform.Find(parts[1]) : root.m_transform;
                        if (t != null && t.m_gameObject.activeInHierarchy)
                        {
                            return t.m_gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in Engine.s_objects)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// An unknown tag gives an empty array in this stub; Unity throws instead when the tag is
        /// not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.s_objects)
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }
}
