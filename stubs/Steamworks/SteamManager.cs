// Stand-in for SteamManager, Steamworks.NET's companion MonoBehaviour: starts the Steam API in Awake and lives across scenes.
using Steamworks;
using UnityEngine;

/// <summary>
/// Keeps one live Steam API object; Initialized is true once SteamAPI.Init has succeeded in its Awake.
/// </summary>
public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool m_bInitialized;

    public static bool Initialized
    {
        get { return s_instance != null && s_instance.m_bInitialized; }
    }

    private void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
    }
}
