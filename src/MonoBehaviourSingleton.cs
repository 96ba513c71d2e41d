using UnityEngine;

/// <summary>
/// A component of which one exists: Instance finds it, or makes it on a GameObject of its own, and
/// keeps it across scene loads.
/// </summary>
public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Starts the component's work; called by its user.
    /// </summary>
    public virtual void Initialize()
    {
    }
}
