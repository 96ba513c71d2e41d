/*
 * Loads shared asset bundles and caches their contents for the rest of the game: readiness flags
 * for startup bundles, tutorial video clips, controller sprite assets, artifact windows, parsed
 * condition groups and pooled map prefabs per chapter. Most loads are asynchronous, so requests
 * that arrive early are queued and replayed once the matching completion callback sets its loaded
 * flag. Initialize must run before InitializeStep2, which starts the heavier loads and subscribes
 * to chapter changes. The Unity Update drains map channel orders each frame and recomputes FPS.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

public class PreloadAssetMono : MonoBehaviourSingleton<PreloadAssetMono>
{
    private bool IsReadyVideo;
    /// <summary>
    /// One entry per bundle whose asynchronous load gates IsReadyPreload.
    /// </summary>
    private List<PreloadAsset> m_PreloadAssetS = new List<PreloadAsset>();
    /// <summary>
    /// True only once every tracked bundle has reported loaded. With an empty list it is true, and
    /// it can turn false again when InitializeStep2 adds bundles after Initialize.
    /// </summary>
    public bool IsReadyPreload
    {
        get
        {
            for (int iIndex = 0; iIndex < m_PreloadAssetS.Count; ++iIndex)
            {
                if (!m_PreloadAssetS[iIndex].IsReady)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Starts loading the named bundle as soon as it is constructed. IsReady flips to true inside
    /// the load callback, which also logs the real time since startup.
    /// </summary>
    public class PreloadAsset
    {
        public bool IsReady;
        string m_ABName;

        public PreloadAsset(string abName)
        {
            m_ABName = abName;
            SimpleABManager.Instance.StartLoadAssetBundleAsync(m_ABName, (string ab) =>
            {
                Debug.Log(ab + " =>" + Time.realtimeSinceStartup);
                this.IsReady = true;
            });
      }
    }
    #region 教学触发
    /// <summary>
    /// Set once the whole tutor bundle has loaded; before that, tutor requests are parked in
    /// _tutorLoadList.
    /// </summary>
    bool _bTutorLoaded = false;
    /// <summary>
    /// Clips from the tutor bundle keyed by clip name; the first clip with a given name wins.
    /// </summary>
    private Dictionary<string, VideoClip> _tutorClipDict = new Dictionary<string, VideoClip>();
    private List<LoadTutorInfo> _tutorLoadList = new List<LoadTutorInfo>();
    /// <summary>
    /// A tutor video request held until the bundle finishes loading.
    /// </summary>
    public class LoadTutorInfo
    {
        public string videoName;
        public System.Action<string,VideoClip> TutorCall;

        public LoadTutorInfo(string videoName, System.Action<string,VideoClip> completeAct)
        {
            this.videoName = videoName;
            this.TutorCall = completeAct;
        }
    }
    #endregion

    #region 预载地图场景
    /// <summary>
    /// Pools instances of one map prefab. Orders added before the prefab arrives wait in
    /// _objOrders, and Update serves them once CompleteCall marks the channel valid.
    /// </summary>
    public class PreloadMapChannel
    {
        public GameObject PrefabObj;

        public string PrefabName;

        bool _valid = false;

        public List<GameObject> InstanObjs = new List<GameObject>();

        /// <summary>
        /// Wraps the callback that receives the prefab and the instance built for one order.
        /// </summary>
        public class PreloadMapOrder
        {
            public System.Action<GameObject, GameObject> _orderAct;

            public PreloadMapOrder(System.Action<GameObject, GameObject> act)
            {
                this._orderAct = act;
            }
        }
        /// <summary>
        /// Instances handed out and not yet recycled; Recycle checks membership here.
        /// </summary>
        LinkedList<GameObject> _spawnedList = new LinkedList<GameObject>();
        /// <summary>
        /// Deactivated, unparented instances waiting for Update to reuse them.
        /// </summary>
        LinkedList<GameObject> _recycleList = new LinkedList<GameObject>();
        LinkedList<PreloadMapOrder> _objOrders = new LinkedList<PreloadMapOrder>();

        /// <summary>
        /// Requests the prefab from the prefabui bundle immediately, so loading starts when the
        /// channel is created.
        /// </summary>
        public PreloadMapChannel(string prefabName)
        {
            PrefabName = prefabName;
            SimpleABManager.Instance.OrderAsset<GameObject>("prefabui", PrefabName, CompleteCall);
        }

        public void AddOrder(System.Action<GameObject, GameObject> act)
        {
            _objOrders.AddLast(new PreloadMapOrder(act));
        }

        /// <summary>
        /// Only objects this channel handed out are parked for reuse; any other object passed in is
        /// destroyed.
        /// </summary>
        public void Recycle(GameObject recycleObj)
        {
            if (_spawnedList.Remove(recycleObj))
            {
                // Unparenting means a parked instance is no longer destroyed along with its former
                // parent.
                recycleObj.transform.parent = null;
                recycleObj.SetActive(false);
                _recycleList.AddLast(recycleObj);
            }
            else
            {
                GameObject.Destroy(recycleObj);
            }
        }
        /// <summary>
        /// Runs when the prefab load completes; from then on Update may instantiate.
        /// </summary>
        private void CompleteCall(string name, GameObject prefab)
        {
            _valid = true;
            PrefabObj = prefab;
        }

        /// <summary>
        /// Does nothing until the prefab is loaded. After that it serves every pending order in the
        /// order they were added, all within one frame.
        /// </summary>
        public void Update()
        {
            if (_valid)
            {
                while (_objOrders.Count > 0)
                {
                    var order = _objOrders.First.Value;
                    _objOrders.RemoveFirst();
                    // Parked instances from _recycleList are reused first; otherwise a fresh
                    // instance is created.
                    GameObject instanObj = null;
                    // A parked object destroyed elsewhere compares equal to null in Unity, so the
                    // loop drops it and tries the next one.
                    while (instanObj == null && _recycleList.Count > 0)
                    {
                        instanObj = _recycleList.First.Value;
                        _recycleList.RemoveFirst();
                    }
                    if (instanObj == null)
                    {
                        instanObj = GameObject.Instantiate(PrefabObj) as GameObject;
                    }
                    instanObj.name = PrefabName.ToString();
                    // Each instance is handed over inactive and registered as spawned before the
                    // callback runs. The caller decides when to show it and can return it through
                    // Recycle.
                    instanObj.SetActive(false);
                    _spawnedList.AddLast(instanObj);
                    if (order._orderAct != null)
                    {
                        order._orderAct(PrefabObj, instanObj);
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Frames per second measured over windows of _frameTick seconds; it reads 60 until the first
    /// window closes.
    /// </summary>
    public int FPS = 60;
    private float _frameTick = 0.2f;
    #region TMPS
    /// <summary>
    /// OrderTMPSA gives None the Xbox normal asset.
    /// </summary>
    public enum ETMPSAType
    {
        None, PS4Nomal, PS4Command, PS4PlayerCtrl, XBOXNormal, XBOXCommand, XBOXPlayerCtrl
    }
    /// <summary>
    /// A sprite asset request queued until the device bundle has been scanned.
    /// </summary>
    public class OrderTMPSP
    {
        public ETMPSAType Type;
        public System.Action<TMPro.TMP_SpriteAsset> TmpSAAct;

        public OrderTMPSP(ETMPSAType type, System.Action<TMPro.TMP_SpriteAsset> tmpSA)
        {
            Type = type;
            TmpSAAct = tmpSA;
        }
    }
    TMPro.TMP_SpriteAsset _tmpSAPs4Normal;
    TMPro.TMP_SpriteAsset _tmpSAPs4Command;
    TMPro.TMP_SpriteAsset _tmpSAPs4Ctrl;
    TMPro.TMP_SpriteAsset _tmpSAXboxNormal;
    TMPro.TMP_SpriteAsset _tmpSAXboxCommand;
    TMPro.TMP_SpriteAsset _tmpSAXboxCtrl;

    private List<OrderTMPSP> _orderTMPSps = new List<OrderTMPSP>();

    /// <summary>
    /// Becomes true once the device bundle callback has filled the sprite asset fields; until then
    /// OrderTMPSA queues requests.
    /// </summary>
    private bool _bInitTMPSA = false;
    #endregion
    /// <summary>
    /// Starts the device and font bundles that IsReadyPreload waits on.
    /// </summary>
    public override void Initialize()
    {
        m_PreloadAssetS.Add(new PreloadAsset("device"));
        m_PreloadAssetS.Add(new PreloadAsset("font"));
    }

    /// <summary>
    /// Adds two more tracked bundles and starts the sprite asset scan. The UI sprite, tutor,
    /// character audio and artifact preloads run only outside simulation mode. It also subscribes
    /// to chapter changes so map prefabs load ahead of use.
    /// </summary>
    public void InitializeStep2()
    {
        m_PreloadAssetS.Add(new PreloadAsset("audios"));
        m_PreloadAssetS.Add(new PreloadAsset("spinedatas_environment"));
        PreloadTMPSpriteAsset();

        if (!SimpleABManager.Instance.GetSimulationMode())
        {
            Singleton<UIPool>.Instance.PreloadSprite();
            PreloadTutor();
            SimpleABManager.Instance.OrderAllAssets("audios_characters", (Object[] ab) =>
            {
                Debug.Log(" audios_characters=>" + Time.realtimeSinceStartup);
            });
            PreloadAllUIArtifacts();
        }

        Singleton<StageManager>.Instance.AddChapterChangedListoner(OnChapterChange);
    }
    /// <summary>
    /// Registers the bundle name with GameInfo before ordering the clip; the loaded clip is not
    /// kept here.
    /// </summary>
    public void PreloadAssetVideo(string bundleName, string videoName)
    {
        Singleton<GameInfo>.Instance.AddPreadName(bundleName);
        SimpleABManager.Instance.OrderAsset<VideoClip>(bundleName,videoName , this.CompletePreload);
    }

    private void CompletePreload(string name, VideoClip clip)
    {

    }

    public void LoadAssetVideoFromBundle(string bundleName, string videoName, System.Action<string, VideoClip> completeAct)
    {
        // The bundle name is lowercased and the asset name is passed unchanged.
        SimpleABManager.Instance.OrderAsset<VideoClip>(bundleName.ToLower(), videoName, completeAct);
    }

    public void loadAssetVideo(string videoName, System.Action<string, VideoClip> completeAct)
    {
        // Uses the lowercased video name as the bundle name: "Intro" loads asset "Intro" from
        // bundle "intro".
        SimpleABManager.Instance.OrderAsset<VideoClip>(videoName.ToLower(), videoName, completeAct);
    }

    public string GetVideoUrl(string videoName)
    {
        // For "intro" this returns the streaming assets path followed by "/VideoClips/intro.mp4";
        // it does not check that the file exists.
        return Application.streamingAssetsPath + "/VideoClips/"+ videoName + ".mp4";
    }

    private void PreloadTutor()
    {
        SimpleABManager.Instance.OrderAllAssets("tutor", OnCompleteLoadTutor);
    }

    /// <summary>
    /// Rebuilds the clip map from every VideoClip in the bundle, skipping other asset types and
    /// later duplicates by name, then answers the requests that arrived while loading.
    /// </summary>
    private void OnCompleteLoadTutor(Object[] obj)
    {
        Debug.Log("tutor =>" + Time.realtimeSinceStartup);
        _bTutorLoaded = true;
        _tutorClipDict.Clear();
        string name = string.Empty;
        VideoClip value = null;
        for (int i = 0; i < obj.Length; i++)
        {
            VideoClip dialogData = obj[i] as VideoClip;
            if (dialogData)
            {
                name = dialogData.name;
                if (!_tutorClipDict.TryGetValue(name, out value))
                {
                    _tutorClipDict.Add(name, dialogData);
                }
            }
        }
        ReturnTutorCall();

    }

    /// <summary>
    /// Answers at once when the bundle is loaded, passing a null clip if the name is unknown;
    /// otherwise it queues the request. The ReturnTutorCall here returns immediately because the
    /// flag is still false.
    /// </summary>
    public void LoadTutorVideoFromBundle(string videoName, System.Action<string, VideoClip> completeAct)
    {
        if (_bTutorLoaded)
        {
            VideoClip outClip = null;
            _tutorClipDict.TryGetValue(videoName, out outClip);
            if (completeAct != null)
            {
                completeAct(videoName, outClip);
            }
        }
        else
        {
            _tutorLoadList.Add(new LoadTutorInfo(videoName, completeAct));
            ReturnTutorCall();
        }
    }

    /// <summary>
    /// 当视频资源没准备好的时候，回掉再次执行 
    /// </summary>
    private void ReturnTutorCall()
    {
        if (!_bTutorLoaded)
        {
            return;
        }
        VideoClip outClip = null;
        LoadTutorInfo tutorInfo = null;
        // Each queued request gets its clip or null. The list is cleared afterwards so no callback
        // fires twice.
        for (int i = 0; i < _tutorLoadList.Count; i++)
        {
            tutorInfo = _tutorLoadList[i];
            if (tutorInfo != null)
            {
                _tutorClipDict.TryGetValue(tutorInfo.videoName, out outClip);

                if (tutorInfo.TutorCall != null)
                {
                    tutorInfo.TutorCall(tutorInfo.videoName, outClip);
                }

            }
        }
        _tutorLoadList.Clear();

    }

    /// <summary>
    /// Map prefab channels keyed by prefab name. They are created on demand and kept for the life
    /// of this object.
    /// </summary>
    private Dictionary<string, PreloadMapChannel> _chapterChannel = new Dictionary<string, PreloadMapChannel>();

    //每帧更新并分发地图通道的资源
    private void UpteChapterChannnel()
    {
        foreach (KeyValuePair<string, PreloadMapChannel> kvp in _chapterChannel)
        {
            kvp.Value.Update();
        }
    }

    /// <summary>
    /// On a chapter change, the map prefab for the current character and that chapter gets a
    /// channel, which starts loading it before any instance is requested.
    /// </summary>
    private void OnChapterChange(int chapterIndex)
    {
        ProtagRuntimeData currSaveData = Singleton<SaveDataManager>.Instance.CurrProtagData;
        if (currSaveData != null)
        {
            EnsureChapterChannel(XUtil.GetMapABNameByCurrentChapter(currSaveData.CharacterEnum, chapterIndex));
        }
    }

    /// <summary>
    /// Always returns a channel, creating and registering it on first use.
    /// </summary>
    private PreloadMapChannel EnsureChapterChannel(string prefabName)
    {
        PreloadMapChannel info = null;
        if (!_chapterChannel.TryGetValue(prefabName, out info))
        {
            info = new PreloadMapChannel(prefabName);
            _chapterChannel.Add(prefabName, info);
        }
        return info;
    }

    /// <summary>
    /// The callback runs in a later Update, after the prefab has loaded, and receives the prefab
    /// and an inactive instance.
    /// </summary>
    public void GetMapObj(string prefabName, System.Action<GameObject, GameObject> act)
    {
        PreloadMapChannel info = EnsureChapterChannel(prefabName);
        if (info != null)
        {
            info.AddOrder(act);
        }
    }

    /// <summary>
    /// Objects this channel did not hand out are destroyed rather than pooled.
    /// </summary>
    public void RecycleMapObj(string prefabName, GameObject obj)
    {
        PreloadMapChannel info = EnsureChapterChannel(prefabName);
        if (info != null)
        {
            info.Recycle(obj);
        }
    }

    private void Update()
    {
        UpteChapterChannnel();
        UpdateFrame();
    }

    private int _frames = 0;

    private float _deltaTime = 0f;

    /// <summary>
    /// Counts frames and unscaled time. Once at least 0.2 seconds have passed, FPS becomes frames
    /// divided by 0.2, so 12 frames gives 60. The leftover time carries into the next window.
    /// </summary>
    private void UpdateFrame()
    {
        this._frames++;
        this._deltaTime += Time.unscaledDeltaTime;
        if (this._deltaTime >= _frameTick)
        {
            this._deltaTime %= _frameTick;
            this.FPS = Mathf.FloorToInt((float)(this._frames / (_frameTick)) );
            this._frames = 0;
        }
    }

    /// <summary>
    /// Warms pools from the release config: plain FX ids with capacity 2, plain paths with a null
    /// capacity, and the ML lists with their own capacities. Every path channel is marked to be
    /// kept.
    /// </summary>
    public void PreloadAndDontDestroyFx()
    {
        List<int> fxids = Singleton<ManagerRoot>.Instance.ReleaseCfg.PreloadFxIds;
        for (var i = 0; i < fxids.Count; i++)
        {
            Singleton<FXManager>.Instance.PrepareFx(fxids[i], true, 2);
        }

        List<string> preloadPaths = Singleton<ManagerRoot>.Instance.ReleaseCfg.PreloadPaths;
        for (int i = 0; i < preloadPaths.Count; i++)
        {
            Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel(preloadPaths[i], null);
            Singleton<ManagerRoot>.Instance.ObjPool.SetChannelKeep(preloadPaths[i], true);
        }

        List<PreloadFxId> mlfxids = Singleton<ManagerRoot>.Instance.ReleaseCfg.PreloadMLFxIds;
        for (var i = 0; i < mlfxids.Count; i++)
        {
            Singleton<FXManager>.Instance.PrepareFx(mlfxids[i].fxid, true, mlfxids[i].capacity);
        }

        List<PreloadFxPath> mlPreloadPaths = Singleton<ManagerRoot>.Instance.ReleaseCfg.PreloadMLPaths;
        for (int i = 0; i < mlPreloadPaths.Count; i++)
        {
            Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel(mlPreloadPaths[i].fxPath, mlPreloadPaths[i].capacity);
            Singleton<ManagerRoot>.Instance.ObjPool.SetChannelKeep(mlPreloadPaths[i].fxPath, true);
        }
    }

    /// <summary>
    /// Scans every asset in the device bundle and keeps sprite assets whose names match exactly; a
    /// name with no match leaves its field null. Pending requests are served only after all fields
    /// are set.
    /// </summary>
    private void PreloadTMPSpriteAsset()
    {
        SimpleABManager.Instance.OrderAllAssets("device", (Object[] ab) =>
        {
            if (ab != null)
            {
                for (int i = 0; i < ab.Length; i++)
                {
                    TMPro.TMP_SpriteAsset tmpSA = ab[i] as TMPro.TMP_SpriteAsset;
                    if (tmpSA)
                    {
                        if (tmpSA.name.Equals("ps4", System.StringComparison.Ordinal))
                        {
                            _tmpSAPs4Normal = tmpSA;
                        }
                        else if (tmpSA.name.Equals("ps4Command", System.StringComparison.Ordinal))
                        {
                            _tmpSAPs4Command = tmpSA;
                        }
                        else if (tmpSA.name.Equals("ps4_ctrl", System.StringComparison.Ordinal))
                        {
                            _tmpSAPs4Ctrl = tmpSA;
                        }
                        else if (tmpSA.name.Equals("xbox", System.StringComparison.Ordinal))
                        {
                            _tmpSAXboxNormal = tmpSA;
                        }
                        else if (tmpSA.name.Equals("xboxCommand", System.StringComparison.Ordinal))
                        {
                            _tmpSAXboxCommand = tmpSA;
                        }
                        else if (tmpSA.name.Equals("xbox_ctrl", System.StringComparison.Ordinal))
                        {
                            _tmpSAXboxCtrl = tmpSA;
                        }
                    }
                }
            }
            _bInitTMPSA = true;
            CallBackTMPAS();
        });
    }

    /// <summary>
    /// A null callback is accepted and ignored. Any value without its own case gets the Xbox normal
    /// asset.
    /// </summary>
    public void OrderTMPSA(ETMPSAType type, System.Action<TMPro.TMP_SpriteAsset> orderAct)
    {
        if (_bInitTMPSA)
        {
            switch (type)
            {
                case ETMPSAType.PS4Command:
                    if (orderAct != null)
                        orderAct(_tmpSAPs4Command);
                    break;
                case ETMPSAType.PS4Nomal:
                    if (orderAct != null)
                        orderAct(_tmpSAPs4Normal);
                    break;
                case ETMPSAType.PS4PlayerCtrl:
                    if (orderAct != null)
                        orderAct(_tmpSAPs4Ctrl);
                    break;
                case ETMPSAType.XBOXCommand:
                    if (orderAct != null)
                        orderAct(_tmpSAXboxCommand);
                    break;
                case ETMPSAType.XBOXNormal:
                    if (orderAct != null)
                        orderAct(_tmpSAXboxNormal);
                    break;
                case ETMPSAType.XBOXPlayerCtrl:
                    if (orderAct != null)
                        orderAct(_tmpSAXboxCtrl);
                    break;
                default:
                    if (orderAct != null)
                        orderAct(_tmpSAXboxNormal);
                    break;
            }
        }
        else
        {
            _orderTMPSps.Add(new OrderTMPSP(type, orderAct));
        }
    }
    private void CallBackTMPAS()
    {
        if (_bInitTMPSA)
        {
            OrderTMPSP orderTmp = null;
            for (int i = 0; i < _orderTMPSps.Count; i++)
            {
                orderTmp = _orderTMPSps[i];
                if (orderTmp != null)
                {
                    // Served as OrderTMPSA serves a request once the assets are loaded.
                    OrderTMPSA(orderTmp.Type, orderTmp.TmpSAAct);
                }
            }
            // Cleared after the replay so each queued callback runs once.
            _orderTMPSps.Clear();
        }
    }

    /// <summary>
    /// Inactive, scene-persistent artifact window instances keyed by the name they were loaded
    /// under.
    /// </summary>
    public Dictionary<string, GameObject> _dictArtifact_name = new Dictionary<string, GameObject>();

    /// <summary>
    /// On a miss, tries to load and instantiate the window from Resources; returns null when no
    /// such prefab exists.
    /// </summary>
    public GameObject TryGetArtifactObj(string name)
    {
        GameObject artifactWindow = null;
        _dictArtifact_name.TryGetValue(name, out artifactWindow);
        if (artifactWindow == null)
        {
            AddArtifactDict(name);
            _dictArtifact_name.TryGetValue(name, out artifactWindow);
        }
        return artifactWindow;
    }
    /// <summary>
    /// Runs the configured preload list only while the dictionary is still empty.
    /// </summary>
    public void PreloadAllUIArtifacts()
    {
        if (_dictArtifact_name.Count == 0)
        {
            string[] arrays = XUtil.GetRealseCfg().PreloadArtifactWindow;
            for (int i = 0; i < arrays.Length; i++)
            {
                AddArtifactDict(arrays[i]);
            }
        }
    }
    /// <summary>
    /// Loads Prefabs/ArtifactSkill/ plus the name from Resources, instantiates it, keeps it across
    /// scene loads and hides it. Empty names and missing prefabs add nothing.
    /// </summary>
    private void AddArtifactDict(string artifactName)
    {
        if (string.IsNullOrEmpty(artifactName))
        {
            return;
        }
        GameObject prefab = Resources.Load("Prefabs/ArtifactSkill/" + artifactName) as GameObject;
        if (prefab != null)
        {
            GameObject ui = GameObject.Instantiate(prefab) as GameObject;
            DontDestroyOnLoad(ui);
            ui.SetActive(false);
            if (!_dictArtifact_name.ContainsKey(artifactName))
            {
                _dictArtifact_name.Add(artifactName, ui);
            }
        }
    }

    /// <summary>
    /// Parsed condition groups keyed by the exact JSON text they came from.
    /// </summary>
    private Dictionary<string, AbilityConditionGroup> _cache_ConditionDataJson_Group = new Dictionary<string, AbilityConditionGroup>(ConditionGroupComparer.Instance);

    /// <summary>
    /// Treats two keys as equal only when they match as ordinal strings.
    /// </summary>
    class ConditionGroupComparer : IEqualityComparer<string>
    {
        public static readonly ConditionGroupComparer Instance = new ConditionGroupComparer();

        public bool Equals(string x, string y)
        {
            return string.Equals(x, y, System.StringComparison.Ordinal);
        }

        public int GetHashCode(string obj)
        {
            return 0;
        }
    }

    //用一个字典缓存每个字符串对应的ConditionGroup对象
    public AbilityConditionGroup GetConditionGroup(string name)
    {
        // Parses the JSON once per distinct string; later calls with the same text return the same
        // cached object.
        AbilityConditionGroup result = null;
        if (!_cache_ConditionDataJson_Group.TryGetValue(name, out result))
        {
            result = JsonDataItem.FromJsonString<AbilityConditionGroup>(name);
            _cache_ConditionDataJson_Group.Add(name, result);
        }
        return result;
    }
}
