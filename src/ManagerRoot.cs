/*
 * Lazily built hub for global objects. It instantiates the root prefab once, keeps it across scene
 * loads while playing, and hands out the GameManager, object pool and tick manager components
 * found on it. Init runs from the constructor. It creates the root through GM and ObjPool and
 * orders the global config from an asset bundle. OnGlobalConfigReturn stores and initialises that
 * config, marks it ready and notifies listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 全局脚本初始化入口类
/// </summary>
public class ManagerRoot : Singleton<ManagerRoot>
{
    #region Sub Managers
    private GameGlobalConfig _globalConfig;
    private GameReleaseConfig _releaseConfig;
    private bool _validReleaseConfig;
    private GameObject _rootObj;
    private GameManager _gameManager;
    private ObjectPool _objPool;
    private TimeTickManager m_TimeTick;
    #endregion Sub Managers

    public ManagerRoot()
        : base()
    {
        Init();
    }

    public bool IsInited
    {
        get;
        private set;
    }

    public XWeakRef<BaseCameraController> CameraCtrl
    {
        get;
        private set;
    }

    public GameGlobalConfig GlobalCfg
    {
        get
        {
            // Returns null until the config arrives, and every access before then places another
            // order.
            if (_globalConfig == null)
            {
                SimpleABManager.Instance.OrderAsset<GameGlobalConfig>(@"configs", @"GameGlobalConfig", OnGlobalConfigReturn);
            }
            return _globalConfig;
        }
    }

    public GameReleaseConfig ReleaseCfg
    {
        get
        {
            if (!_validReleaseConfig)
            {
                // The flag is set before loading, so a config that cannot be found is not looked
                // up again and stays null.
                _validReleaseConfig = true;
                _releaseConfig = Resources.Load<GameReleaseConfig>(@"GameReleaseConfig");
            }
            return _releaseConfig;
        }
    }

    public bool IsGlobalConfigReady
    {
        get;
        private set;
    }

    public GameObject RootObject
    {
        get
        {
            if (!_rootObj)
            {
                var rootPrefab = Resources.Load<GameObject>(@"Prefabs/Utilities/[ManagerRoot]");
                _rootObj = UnityEngine.Object.Instantiate(rootPrefab) as GameObject;
                if (Application.isPlaying)
                {
                    UnityEngine.Object.DontDestroyOnLoad(_rootObj);
                }
            }

            return _rootObj;
        }
    }

    /// <summary>
    /// 游戏环境管理，包括加载，初始化（进入菜单，开启对战），退出
    /// </summary>
    public GameManager GM
    {
        get
        {
            if (!_gameManager)
            {
                _gameManager = RootObject.GetComponent<GameManager>();
            }

            return _gameManager;
        } 
    }

    public ObjectPool ObjPool
    {
        get
        {
            if (!_objPool)
            {
                _objPool = RootObject.GetComponent<ObjectPool>();
            }

            return _objPool;
        }
    }

    public TimeTickManager TimeTick
    {
        get
        {
            if (!m_TimeTick)
            {
                m_TimeTick = RootObject.GetComponent<TimeTickManager>();
            }

            // Adds the component when the root prefab has none.
            if (!m_TimeTick)
            {
                m_TimeTick = RootObject.AddComponent<TimeTickManager>();
            }

            return m_TimeTick;
        }
    }

    public void Init()
    {
        // Guarded so that only the first call creates the root and places the config order.
        if (!IsInited)
        {
            // 创建Manager GameObject在这里
            var gameMgr = GM;
            var objPool = ObjPool;

            // 全局参数只向一个地址读取
            IsGlobalConfigReady = false;
            SimpleABManager.Instance.OrderAsset<GameGlobalConfig>(@"configs", @"GameGlobalConfig", OnGlobalConfigReturn);
            CameraCtrl = new XWeakRef<BaseCameraController>(null);

            IsInited = true;
        }
    }

    #region CallBacks
    private void OnGlobalConfigReturn(string name, GameGlobalConfig cfg)
    {
        _globalConfig = cfg;
        _globalConfig.Init();

        IsGlobalConfigReady = true;
        // Listeners run after IsGlobalConfigReady turns true and the config has been initialised.
        if (_globalConfigReturn != null)
        {
            _globalConfigReturn();
        }
    }
    #endregion

    #region CallBacks Registers
    private Action _globalConfigReturn;
    public void AddGlobalConfigListoner(Action callback)
    {
        _globalConfigReturn -= callback;
        _globalConfigReturn += callback;
    }
    #endregion
}
