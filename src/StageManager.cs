/*
 * Loads, tracks and tears down the current stage page. TransferToPage and its variants only record
 * a pending page and entry port; the next DoUpdate calls LoadPage, which starts
 * LoadingStageProgress to recycle the old stage, unload preloaded bundles, store the page config
 * and chapter, swap the stage asset bundle and order the stage prefab. When the prefab returns it
 * becomes CurrStage, boundary listeners and (in normal mode) save data are updated, and
 * StageReturnProcess indexes tagged objects, finds the enter-stage event, fades in, waits for the
 * player agent, saves and finally sets IsReady. Setting IsReady runs the enter or leave hooks, so
 * it is the one switch other systems observe through the stage-ready listeners.
 */
using UnityEngine;


public class StageManager : ManagerSingleton<StageManager>
{
    #region Attribute
    /// <summary>
    /// -1 means no chapter; ClearPage resets it to -1.
    /// </summary>
    private int _currChapterIndex = -1;

    /// <summary>
    /// Port used to pick the entry position. It is not reset after a load, so
    /// GetValidEnterPosition() and the saved PortId keep using the last requested port.
    /// </summary>
    private int _transferDestPort = -1;

    /// <summary>
    /// Pending transfer page; -1 means nothing is pending. DoUpdate consumes it.
    /// </summary>
    private int _transferDestPage = -1;

    private bool _isReady;

    private System.Action<int> _onChapterChange;

    private System.Action<int> _onBeforeChangePage;

    /// <summary>
    /// First GameEventHolder under the stage TriggerRoot whose trigger type is EnterStage, found by
    /// BuildEnterStageEventList and cleared again when the stage is left.
    /// </summary>
    private GameEventHolder _enterStageEvent;

    private System.Action<bool> _onStageReady;

    private System.Action<Rect> _onSceneBoundaryUpdated;

    /// <summary>
    /// Config of the loaded page, set during LoadingStageProgress and cleared by ClearPage.
    /// </summary>
    public XWeakRef<JsonConfig.PageData> CurrPageCfg = new XWeakRef<JsonConfig.PageData>(null);

    /// <summary>
    /// Step sound media per collider; the first registration for a collider wins and later ones are
    /// ignored.
    /// </summary>
    private System.Collections.Generic.Dictionary<Collider2D, StepSoundMedia> _stepMediaDict = new System.Collections.Generic.Dictionary<Collider2D, StepSoundMedia>();

    /// <summary> 当前关卡里的 SpawnInfo </summary>
    private System.Collections.Generic.HashSet<SpawnInfo> _currStageSpawnInfos = new System.Collections.Generic.HashSet<SpawnInfo>();

    /// <summary>当前关卡里被 Animation 引用的 SpawnTriggers</summary>
    private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SpawnTrigger>> _currSpawnTriggers = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SpawnTrigger>>();

    /// <summary>
    /// Objects indexed by GameObject name; several objects can share a name, so each name maps to a
    /// set. Rebuilt by RefreshSpecificTagGameObjects.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<GameObject>> _allNPCs = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<GameObject>>();

    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<GameObject>> _objsWithFxTag = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<GameObject>>();

    /// <summary>
    /// Followers that were unregistered; they stay alive until the stage is left or the game scene
    /// is exited, then they are destroyed.
    /// </summary>
    private System.Collections.Generic.HashSet<FollowerNPC> _stopFollowing = new System.Collections.Generic.HashSet<FollowerNPC>();

    /// <summary>
    /// Bundle name to unload when a different stage bundle is needed; empty when none is recorded.
    /// </summary>
    private string _loadedStageBundle = string.Empty;
    #endregion


    #region Public properties
    /// <summary>
    /// Only a real change does anything: true runs OnEnterStage, false runs OnLeaveStage, and the
    /// stage-ready listeners are called after the hook with the new value.
    /// </summary>
    public bool IsReady
    {
        get { return _isReady; }
        private set
        {
            if (_isReady != value)
            {
                _isReady = value;
                if (_isReady)
                {
                    OnEnterStage();
                }
                else
                {
                    OnLeaveStage();
                }
                if (_onStageReady != null)
                {
                    _onStageReady(_isReady);
                }
            }
        }
    }

    /// <summary>
    /// Set by TransferToRevivePage and stays true until ClearTransferMark is called.
    /// </summary>
    public bool TransferReviveMark { get; private set; }

    /// <summary>
    /// True when the loaded page id equals the global config's ExercisePageId.
    /// </summary>
    public bool IsStageExercise { get; private set; }

    /// <summary>
    /// Updated only when the page being left is marked as traveled in save data, so untraveled
    /// pages never become the "last" page.
    /// </summary>
    public int LastPageId { get; private set; }

    public int CurrPageId { get; private set; }

    /// <summary> 当前Stage的引用 </summary>
    public StageController CurrStage { get; private set; }

    /// <summary> 当前Stage的名称 </summary>
    public string CurrStageName
    {
        get { return CurrStage ? CurrStage.gameObject.name : string.Empty; }
    }

    /// <summary> 当前战斗区域 </summary>
    public MotionRect BattleRect { get; private set; }

    /// <summary>
    /// Assignment and notification are skipped only when both the old and new value are -1; any
    /// other value, even a repeat of the current chapter, notifies the chapter listeners again.
    /// Example: current 3, set 3, listeners get 3; current -1, set -1, nothing happens.
    /// </summary>
    public int CurrChapterIndex
    {
        get
        {
            return _currChapterIndex;
        }
        private set
        {
            if (_currChapterIndex != value || value != -1)
            {
                _currChapterIndex = value;

                if (_onChapterChange != null)
                {
                    _onChapterChange(_currChapterIndex);
                }
            }
        }
    }

    /// <summary>场景中的跟随NPC！！</summary>
    public System.Collections.Generic.HashSet<FollowerNPC> Follwers { get; private set; }
    #endregion


    #region Protected methods
    /// <summary>
    /// CurrPageId starts at -1 (no page), followers start empty, the game-scene phase listener is
    /// installed and per-frame DoUpdate is enabled.
    /// </summary>
    protected override bool InitExecute()
    {
        CurrPageId = -1;
        Follwers = new System.Collections.Generic.HashSet<FollowerNPC>();
        ManagerRoot.Instance.GM.AddEnterGameScenePhaseListoner(OnGameScenePhase);
        IsUpdating = true;

        return true;
    }


    /// <summary>
    /// Loads at most one pending page per frame. Several transfer calls in the same frame overwrite
    /// each other, so only the last requested page is loaded.
    /// </summary>
    public override void DoUpdate()
    {
        if (_transferDestPage != -1)
        {
            LoadPage(_transferDestPage);
            _transferDestPage = -1;
        }
    }
    #endregion


    #region Public accessors
    /// <summary>
    /// Deferred: only records the target; the load happens in the next DoUpdate.
    /// </summary>
    public void TransferToPage(int destPage, int destPort = 0)
    {
        _transferDestPort = destPort;
        _transferDestPage = destPage;
    }

    /// <summary>
    /// Always enters the last page through port 0.
    /// </summary>
    public void TransferToLastPage()
    {
        _transferDestPort = 0;
        _transferDestPage = LastPageId;
    }

    /// <summary>
    /// Uses port 0 when the revive page's shrine is active and port 1 otherwise, and raises
    /// TransferReviveMark for whoever handles the revive.
    /// </summary>
    public void TransferToRevivePage()
    {
        TransferReviveMark = true;

        _transferDestPort = SaveDataManager.Instance.IsPageShrineActived(SaveDataManager.Instance.CurrProtagData.RevivePageId) ? 0 : 1;
        _transferDestPage = SaveDataManager.Instance.CurrProtagData.RevivePageId;
    }

    public void ClearTransferMark()
    {
        TransferReviveMark = false;
    }

    /// <summary>
    /// CurrPageId and IsStageExercise are updated before the page data lookup, and LastPageId takes
    /// the old id first. With a missing page only a warning is logged and no loading coroutine
    /// starts.
    /// </summary>
    public void LoadPage(int pageId)
    {
        if (SaveDataManager.Instance.IsPageBeenTraveled(CurrPageId))
        {
            LastPageId = CurrPageId;
        }
        CurrPageId = pageId;
        IsStageExercise = XUtil.GetGGC().ExercisePageId == CurrPageId;
        var pageData = ConfigManager.PageDatas.GetData(CurrPageId);
        if (pageData)
        {
            // The coroutine runs on the GM object, not on this manager.
            ManagerRoot.Instance.GM.StartCoroutine(LoadingStageProgress(pageData));
        }
        else
        {
            Debug.LogWarning("尝试加载不存在的Page，Id: " + pageId);
        }
    }

    /// <summary>
    /// Recycles the stage, drops the page config, resets the chapter (which notifies only if the
    /// chapter was not already -1) and unloads the recorded stage bundle.
    /// </summary>
    public void ClearPage()
    {
        RecycleCurrentStage();
        CurrPageCfg.SetNewTarget(null);
        CurrChapterIndex = -1;

        SimpleABManager.Instance.UnloadAssetBundle(_loadedStageBundle, true);
        _loadedStageBundle = string.Empty;
    }

    public void LoadStageFromBundle(string abName, string stageName)
    {
        // Asynchronous: the prefab arrives later through OnStagePrefabReturnFromABManager.
        SimpleABManager.Instance.OrderAsset<GameObject>(abName, stageName, OnStagePrefabReturnFromABManager);
    }

    public void SetupLastShrinePage(int pageId)
    {
        SaveDataManager.Instance.CurrProtagData.RevivePageId = pageId;
    }

    /// <summary> 将当前关卡设置为上座位置 </summary>
    public void SetCurrentPageAsLastShrinePage()
    {
        SaveDataManager.Instance.CurrProtagData.RevivePageId = CurrPageId;
    }

    /// <summary>
    /// Uses the port from the most recent transfer request.
    /// </summary>
    public Vector2 GetValidEnterPosition()
    {
        return GetValidEnterPosition(_transferDestPort);
    }

    /// <summary>
    /// Negative ports are treated as port 0; an unknown port falls back to the stage's
    /// FirstPortPosition; with no stage the result is Vector2.zero.
    /// </summary>
    public Vector2 GetValidEnterPosition(int destPortId)
    {
        var pos = Vector2.zero;
        if (destPortId < 0)
        {
            destPortId = 0;
        }
        if (CurrStage && !CurrStage.PortPositions.TryGetValue(destPortId, out pos))
        {
            pos = CurrStage.FirstPortPosition;
        }
        return pos;
    }

    /// <summary>
    /// Clamps a position with the given half width. The battle rect has priority unless ignored,
    /// then the stage bounds; with neither, the input is returned unchanged.
    /// </summary>
    public Vector2 GetValidPositionInCurrentStage(Vector2 inPos, float halfWidth, bool ignoreBattleRect = false)
    {
        if (BattleRect && !ignoreBattleRect)// battleRect存在时优先使用battleRect
        {
            return BattleRect.GetValidPositionInRect(inPos, halfWidth);
        }
        else if (CurrStage)
        {
            return CurrStage.GetValidPositionInStage(inPos, halfWidth);
        }
        return inPos;
    }

    /// <summary>
    /// Returns Vector2.zero when there is no stage or no valid player agent.
    /// </summary>
    public Vector2 GetProtagnistCoordPercentInStage()
    {
        if (CurrStage && BattleManager2D.Instance.IsPlayerAgentValid)
        {
            var currPos = BattleManager2D.Instance.PlayerCtrl.CurrentAgent.FeetPos;
            return CurrStage.GetPositionPercentInStage(currPos);
        }
        return Vector2.zero;
    }

    /// <summary>
    /// A null collider clears the battle rect; either way boundary listeners get the new effective
    /// boundary.
    /// </summary>
    public void SetupBattleRect(BoxCollider2D collider)
    {
        BattleRect = collider ? new MotionRect(collider) : null;
        SceneBoundaryUpdated();
    }

    public void ClearBattleRect()
    {
        // Boundary listeners then receive the stage rect again, or nothing if there is no stage.
        BattleRect = null;
        SceneBoundaryUpdated();
    }
    #endregion


    #region Listeners and delegates
    /// <summary>
    /// Removing before adding keeps a listener from being registered twice and called twice.
    /// </summary>
    public void AddChapterChangedListoner(System.Action<int> act)
    {
        _onChapterChange -= act;
        _onChapterChange += act;
    }

    public void RemoveChapterChangedListoner(System.Action<int> act)
    {
        _onChapterChange -= act;
    }

    public void AddBeforeChangePageListoner(System.Action<int> act)
    {
        _onBeforeChangePage -= act;
        _onBeforeChangePage += act;
    }

    public void RemoveBeforeChangePageListoner(System.Action<int> act)
    {
        _onBeforeChangePage -= act;
    }

    /// <summary>
    /// The new listener is called right away with the current ready state, so late subscribers do
    /// not miss it.
    /// </summary>
    public void AddStageReadyListoner(System.Action<bool> listoner)
    {
        _onStageReady -= listoner;
        _onStageReady += listoner;

        if (listoner != null)
        {
            listoner(IsReady);
        }
    }

    public void RemoveStageReadyListoner(System.Action<bool> listoner)
    {
        _onStageReady -= listoner;
    }

    /// <summary>
    /// Called at once with the full stage rect when a stage exists, even if a battle rect is
    /// active.
    /// </summary>
    public void AddStageBoundaryUpdateListoner(System.Action<Rect> listoner)
    {
        _onSceneBoundaryUpdated -= listoner;
        _onSceneBoundaryUpdated += listoner;

        if (CurrStage)
        {
            listoner(CurrStage.StageRect);
        }
    }

    public void RemoveStageBoundaryUpdateListoner(System.Action<Rect> listoner)
    {
        _onSceneBoundaryUpdated -= listoner;
    }
    #endregion


    #region Followers
    /// <summary>添加跟随NPC！！</summary>
    public void RegistFollower(FollowerNPC npc)
    {
        // Detaching from any parent keeps the follower from being destroyed along with the stage
        // object it was placed under.
        npc.transform.SetParent(null);
        Follwers.Add(npc);
    }

    /// <summary> 取消注册跟随NPC。之后该NPC不会跟着角色转移场景 </summary>
    public void UnregistFollower(FollowerNPC npc)
    {
        // Moved into _stopFollowing, so it is destroyed when IsReady next becomes false or the
        // game scene is left.
        Follwers.Remove(npc);
        _stopFollowing.Add(npc);
    }
    #endregion


    /// <summary>
    /// Clears only the stage-ready and boundary listeners; chapter and before-page listeners
    /// remain.
    /// </summary>
    public void ClearAllListoners()
    {
        _onStageReady = null;
        _onSceneBoundaryUpdated = null;
    }

    /// <summary>
    /// Leaving battle also clears the battle rect, switching the boundary back to the stage bounds.
    /// </summary>
    public void OnBattleStateChanged(bool isInBattle)
    {
        PlayBGMForBattleStateChanged(isInBattle);
        if (!isInBattle)
        {
            ClearBattleRect();
        }
    }

    public void PlayBGMForBattleStateChanged(bool isInBattle)
    {
        if (CurrStage)
        {
            AudioManager.Instance.PlayBGM(isInBattle ? CurrStage.BgmBattle : CurrStage.BgmPeace);
        }
    }


    #region SpawnInfo & Handle
    public void RegistSpawnInfo(SpawnInfo info)
    {
        _currStageSpawnInfos.Add(info);
    }

    public void ClearSpawnInfo()
    {
        _currStageSpawnInfos.Clear();
    }

    /// <summary>
    /// Groups triggers by their SpawnEnemyGroup so ForceSpawnTriggersByAnimation can fire a whole
    /// group at once.
    /// </summary>
    public void RegistSpawnTrigger(SpawnTrigger spawnTrigger)
    {
        var enemyGroupId = spawnTrigger.SpawnEnemyGroup;
        System.Collections.Generic.List<SpawnTrigger> triggers;
        if (_currSpawnTriggers.TryGetValue(enemyGroupId, out triggers))
        {
            triggers.Add(spawnTrigger);
        }
        else
        {
            triggers = new System.Collections.Generic.List<SpawnTrigger>();
            triggers.Add(spawnTrigger);
            _currSpawnTriggers.Add(enemyGroupId, triggers);
        }
    }

    /// <summary>
    /// An unknown group does nothing.
    /// </summary>
    public void ForceSpawnTriggersByAnimation(int group)
    {
        System.Collections.Generic.List<SpawnTrigger> list;
        if (_currSpawnTriggers.TryGetValue(group, out list))
        {
            foreach (var item in list)
            {
                item.ForceSpawnByAnimation();
            }
        }
    }

    public void ClearSpawnTriggers()
    {
        _currSpawnTriggers.Clear();
    }

    /// <summary>
    /// Passes each registered spawn info to EncounterWithEnemy; the set gives no order.
    /// </summary>
    public void SpawnEnemiesFromAllSpawnInfos()
    {
        var e = _currStageSpawnInfos.GetEnumerator();
        while (e.MoveNext())
        {
            BattleManager2D.Instance.EncounterWithEnemy(e.Current);
        }
    }
    #endregion


    /// <summary>
    /// Requires CurrStage. The NPC index is rebuilt from the stage's NPCObjects plus objects tagged
    /// NPC or Follower; an object found twice is stored once because each name maps to a set. The
    /// Fx index is only added to here; it is emptied when the stage is recycled.
    /// FindGameObjectsWithTag returns active objects only.
    /// </summary>
    public void RefreshSpecificTagGameObjects()
    {
        _allNPCs.Clear();
        foreach (var triggerNpc in CurrStage.NPCObjects)
        {
            if (triggerNpc)
            {
                AddNPCGameObject(triggerNpc);
            }
        }
        var findS = GameObject.FindGameObjectsWithTag("NPC");
        foreach (var item in findS)
        {
            AddNPCGameObject(item);
        }

        var findFollower = GameObject.FindGameObjectsWithTag("Follower");
        foreach (var item in findFollower)
        {
            AddNPCGameObject(item);
        }

        var findFx = GameObject.FindGameObjectsWithTag("Fx");
        foreach (var item in findFx)
        {
            AddFxTagGameObject(item);
        }
    }

    /// <summary>
    /// Returns the first live object in the name's set whose tag matches, or null; set order is not
    /// defined, so with several matches any one may be returned.
    /// </summary>
    public GameObject GetNPCGameObject(string objName, string tag)
    {
        System.Collections.Generic.HashSet<GameObject> list;
        if (_allNPCs.TryGetValue(objName, out list))
        {
            foreach (var item in list)
            {
                if (item && item.tag == tag)
                {
                    return item;
                }
            }
        }
        return null;
    }

    private void AddNPCGameObject(GameObject obj)
    {
        System.Collections.Generic.HashSet<GameObject> list;
        if (!_allNPCs.TryGetValue(obj.name, out list))
        {
            list = new System.Collections.Generic.HashSet<GameObject>();
            _allNPCs.Add(obj.name, list);
        }
        list.Add(obj);
    }

    /// <summary>
    /// Returns the internal set itself, or null when the name is unknown.
    /// </summary>
    public System.Collections.Generic.HashSet<GameObject> GetFxTagGameObjects(string objName)
    {
        System.Collections.Generic.HashSet<GameObject> list = null;
        _objsWithFxTag.TryGetValue(objName, out list);
        return list;
    }

    private void AddFxTagGameObject(GameObject obj)
    {
        System.Collections.Generic.HashSet<GameObject> list;
        if (!_objsWithFxTag.TryGetValue(obj.name, out list))
        {
            list = new System.Collections.Generic.HashSet<GameObject>();
            _objsWithFxTag.Add(obj.name, list);
        }
        list.Add(obj);
    }

    private void ClearFxTageGameObjects()
    {
        _objsWithFxTag.Clear();
    }

    public void RegistStepMedia(Collider2D collider, StepSoundMedia ssm)
    {
        StepSoundMedia perSsm = null;
        if (!_stepMediaDict.TryGetValue(collider, out perSsm))
        {
            _stepMediaDict.Add(collider, ssm);
        }
    }

    public StepSoundMedia GetStepMedia(Collider2D collider)
    {
        StepSoundMedia ssm = null;
        _stepMediaDict.TryGetValue(collider, out ssm);
        return ssm;
    }

    public void ForceSpawnTriggersDoSpawning(string triggerName, bool forceSetupBattleRect = false)
    {
        if (CurrStage)
        {
            var triggers = CurrStage.GetSpawnTriggers(triggerName);
            if (triggers != null)
            {
                foreach (var trigger in triggers)
                {
                    if (trigger)
                    {
                        trigger.ForceSpawn();
                        if (forceSetupBattleRect)
                        {
                            trigger.SetupBattleRect();
                        }
                    }
                    else
                    {
                        Debug.LogWarningFormat("Trigger is null: {0}", triggerName);
                    }
                }
            }
        }
    }


    #region Private methods
    private void ClearStepMedias()
    {
        _stepMediaDict.Clear();
    }

    /// <summary>
    /// Drains GameInfo.PreloadVName, unloading every bundle in it; the queue is empty afterwards.
    /// </summary>
    private void ClearUnusedAssets()
    {
        System.Collections.Generic.Queue<string> vNameQueue = GameInfo.Instance.PreloadVName;
        while (vNameQueue.Count > 0)
        {
            string bundleName = vNameQueue.Dequeue();
            SimpleABManager.Instance.UnloadAssetBundle(bundleName, true);
        }
    }

    /// <summary>
    /// IsReady is cleared first so OnLeaveStage and the ready listeners run while the stage still
    /// exists. Clearing the battle rect then broadcasts the old stage rect before the stage object
    /// is destroyed and CurrStage becomes null.
    /// </summary>
    private void RecycleCurrentStage()
    {
        IsReady = false;
        ClearSpawnInfo();
        ClearSpawnTriggers();
        ClearStepMedias();

        ClearBattleRect();

        ClearFxTageGameObjects();

        if (CurrStage)
        {
            Object.Destroy(CurrStage.gameObject);
            CurrStage = null;
            ManagerRoot.Instance.GM.ClearUnsuedAssets();
        }
    }

    /// <summary>
    /// Runs the enter-stage event, then places every registered follower at the entry position of
    /// the current transfer port.
    /// </summary>
    private void OnEnterStage()
    {
        if (_enterStageEvent)
        {
            _enterStageEvent.OnEnterStage(true);
        }
        TeleportAllFollowersToPos(GetValidEnterPosition());
    }

    /// <summary>
    /// Forgets the enter-stage event and destroys the followers that were unregistered while on
    /// this stage.
    /// </summary>
    private void OnLeaveStage()
    {
        _enterStageEvent = null;
        DestoryAllStopFollowingNPC();
    }
    #endregion


    #region Coroutine, enumerators
    /// <summary>
    /// Spreads the switch over four frames: notify UI and before-page listeners and recycle the old
    /// stage; unload preloaded bundles; store config and chapter and swap bundles; order the
    /// prefab. Before-page listeners receive the new page id, since LoadPage has already set
    /// CurrPageId.
    /// </summary>
    private System.Collections.IEnumerator LoadingStageProgress(JsonConfig.PageData data)
    {
        Singleton<UIManager>.Instance.WhenLoadPage();
        if (_onBeforeChangePage != null)
        {
            _onBeforeChangePage(CurrPageId);
        }
        RecycleCurrentStage();

        yield return null;
        ClearUnusedAssets();

        yield return null;
        CurrPageCfg.SetNewTarget(data);
        CurrChapterIndex = data.ChapterId;

        // The recorded bundle is unloaded only when the new bundle differs and is none of the four
        // special bundles from ReleaseCfg. Example: "A" loaded, next page uses a special bundle:
        // "A" stays loaded and stays recorded, so returning to an "A" page unloads nothing.
        if ((_loadedStageBundle != data.BundleName)
            && Singleton<ManagerRoot>.Instance.ReleaseCfg.LYC_ChallengeStageBundle != data.BundleName
            && Singleton<ManagerRoot>.Instance.ReleaseCfg.XHX_ChallengeStageBundle != data.BundleName
            && Singleton<ManagerRoot>.Instance.ReleaseCfg.TA_StageBundle != data.BundleName
            && Singleton<ManagerRoot>.Instance.ReleaseCfg.Practice_StageBundle != data.BundleName)
        {
            SimpleABManager.Instance.UnloadAssetBundle(_loadedStageBundle, true);
            _loadedStageBundle = data.BundleName;
        }

        yield return null;
        LoadStageFromBundle(data.BundleName, data.GetValidStagePrefabName());
    }
    #endregion


    #region Others
    /// <summary>SimpleABManager加载完Stage Prefab后的回调</summary>
    private void OnStagePrefabReturnFromABManager(string stageName, GameObject stagePrefab)
    {
        if (stagePrefab)
        {
            var obj = GameObject.Instantiate(stagePrefab) as GameObject;
            OnStageObjectOrderReturn(obj, null);
        }
    }

    /// <summary>
    /// 加载完 StageObject 的回调
    /// </summary>
    /// <param name="obj"> Stage 对象 </param>
    /// <param name="info">类别信息</param>
    public void OnStageObjectOrderReturn(GameObject obj, OrderInfo info)
    {
        if (ManagerRoot.Instance.CameraCtrl.Target)// 若视角强制目标存在，则取消
        {
            ManagerRoot.Instance.CameraCtrl.Target.StopForceFocus();
            ManagerRoot.Instance.CameraCtrl.Target.StopZoom();
        }

        CurrStage = obj.GetComponent<StageController>();
        obj.SetActive(true);
        SceneBoundaryUpdated();

        if (Singleton<GameInfo>.Instance.IsNormalMode)
        {
            SaveDataManager.Instance.SetCurrentChapterIndex(CurrChapterIndex);
            SaveDataManager.Instance.CurrProtagData.PageId = CurrPageId;
            SaveDataManager.Instance.CurrProtagData.PortId = _transferDestPort;
            SaveDataManager.Instance.AddTraveledPage(CurrPageId);
        }

        Singleton<GameInfo>.Instance.CanSkipBattleStage = true;

        ManagerRoot.Instance.GM.StartCoroutine(StageReturnProcess());
    }

    /// <summary>
    /// Order: one frame, index tagged objects; one frame, find the enter event; play peace BGM;
    /// wait 0.125 s of real time (unaffected by time scale); start a 0.25 s fade out of the black
    /// cover; wait for a valid player agent; save data, then settings a frame later; then mark
    /// ready.
    /// </summary>
    private System.Collections.IEnumerator StageReturnProcess()
    {
        yield return null;
        RefreshSpecificTagGameObjects();

        yield return null;
        BuildEnterStageEventList();

        AudioManager.Instance.PlayBGM(CurrStage.BgmPeace);
        yield return new WaitForSecondsRealtime(0.125f);
        var blackCover = Singleton<UIManager>.Instance.GetUI<BlackCoverCtrl>(EMenuType.BlackCoverCtrl);
        if (blackCover)
        {
            blackCover.Fade(false, 0.25f);
        }
        while (!BattleManager2D.Instance.IsPlayerAgentValid)
        {
            yield return null;
        }

        SaveDataManager.Instance.SaveCurrentData();
        yield return null;
        SaveDataManager.Instance.SaveGameSettings();
        IsReady = true;
    }

    /// <summary>
    /// The battle rect takes priority over the stage rect; if neither exists listeners are not
    /// called.
    /// </summary>
    private void SceneBoundaryUpdated()
    {
        if (_onSceneBoundaryUpdated != null)
        {
            if (BattleRect)
            {
                _onSceneBoundaryUpdated(BattleRect.ValidRect);
            }
            else if (CurrStage)
            {
                _onSceneBoundaryUpdated(CurrStage.StageRect);
            }
        }
    }

    /// <summary>
    /// The Vector2 entry position arrives here with z = 0.
    /// </summary>
    private void TeleportAllFollowersToPos(Vector3 pos)
    {
        foreach (var npc in Follwers)
        {
            npc.transform.position = pos;
        }
    }

    private void DestoryAllFollowers()
    {
        foreach (var npc in Follwers)
        {
            if (npc && npc.gameObject)
            {
                GameObject.Destroy(npc.gameObject);
            }
        }
        Follwers.Clear();
    }

    private void DestoryAllStopFollowingNPC()
    {
        foreach (var npc in _stopFollowing)
        {
            if (npc && npc.gameObject)
            {
                GameObject.Destroy(npc.gameObject);
            }
        }
        _stopFollowing.Clear();
    }

    /// <summary>
    /// A pooled object without FollowerNPC is logged and returned to the pool. Otherwise it is
    /// activated, "(Clone)" is stripped so name lookups match, and it is set to follow at the entry
    /// position.
    /// </summary>
    private void OnFollowerNPCReturn(GameObject obj, OrderInfo info)
    {
        FollowerNPC npc = obj.GetComponent<FollowerNPC>();
        if (!npc)
        {
            Debug.LogError(obj.name + " don't have FollwerNPC Component");
            Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
            return;
        }
        obj.SetActive(true);
        obj.name = obj.name.Replace("(Clone)", string.Empty);

        npc.IsFollowing = true;
        npc.transform.position = GetValidEnterPosition();
    }

    /// <summary>
    /// On entering the game scene, orders each saved following NPC prefab from the object pool; on
    /// leaving, destroys both registered and unregistered followers.
    /// </summary>
    void OnGameScenePhase(bool enter)
    {
        if (enter)
        {
            System.Collections.Generic.HashSet<string> followingNPCs = SaveDataManager.Instance.CurrProtagData.FollowingNPCPrefabPath;
            foreach (string name in followingNPCs)
            {
                ManagerRoot.Instance.ObjPool.OrderObject(name, OnFollowerNPCReturn);
            }
        }
        else // 离开当前游戏场景。此时归还所有已注册的 NPC
        {
            DestoryAllFollowers();
            DestoryAllStopFollowingNPC();
        }
    }
    #endregion


    #region Enter Stage Event
    /// <summary>
    /// 构建进入 Stage 的 EventList
    /// </summary>
    private void BuildEnterStageEventList()
    {
        if (CurrStage.TriggerRoot)
        {
            var events = CurrStage.TriggerRoot.GetComponentsInChildren<GameEventHolder>();
            for (int i = 0; i < events.Length; i++)
            {
                if (events[i].TriggerBy == GameEventHolder.ETriggerType.EnterStage)
                {
                    _enterStageEvent = events[i];
                    return;
                }
            }
        }
    }
    #endregion
}
