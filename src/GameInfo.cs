/*
 * Holds session-wide game state: the level mode and its effect on buffs and artifacts, queued
 * mission notices, monster guide data built from config, per-frame skill input, instance time, a
 * damage meter, and pass-through checks of "new" markers in the protagonist's save data. Mission
 * ids queue up and are shown one at a time once the stage-change callback reports false. Input
 * sets a skill slot during the frame, and LateUpdate publishes it and resets it to -1, so input
 * handling must come before LateUpdate for a press to count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Artifact;

public class GameInfo : Singleton<GameInfo>
{
    public EGameStartType CurrentGameStart;
    public bool CanSkipBattleStage;
    public bool RecordMode;

    public int CompareFrame = 50;
    /// <summary>
    /// Listeners get the slot chosen this frame, or -1, once per LateUpdate; AddUseSkillAct removes
    /// before adding, so a listener never sits twice in the delegate.
    /// </summary>
    private Action<int> _useSkillAct;

    /// <summary>
    /// 常规游戏类型
    /// </summary>
    private ELevelMode _levelMode = ELevelMode.None;

    /// <summary>
    /// 副本关卡配置表
    /// </summary>
    private InstanceLevelConfigure _instanceConfig = null;

    /// <summary>
    /// 杀死角色ID
    /// </summary>
    public int KillPlayerEnemyId = 0;

    public bool GameStarted
    {
        get;
        private set;
    }

    public void Clear()
    {
        KillPlayerEnemyId = 0;
        ClearInstace();
        ClearMission();
    }

    /// <summary>
    /// Hooks the stage-change callback, without which the mission queues are never drained.
    /// </summary>
    public void Initialize()
    {
        GameStarted = true;
        Singleton<UIManager>.Instance.AddGameEventStateChangeListoner(OnGameEventStageChanged);
    }

    public void LateUpdate()
    {
        LateUpdateUseSkill();
    }

    // PreloadVideos
    private Queue<string> PreloadVideoName = new Queue<string>();

    /// <summary>
    /// Returns the same queue object that AddPreadName fills in order.
    /// </summary>
    public Queue<string> PreloadVName
    {
        get
        {
            return PreloadVideoName;
        }
    }

    public void AddPreadName(string abName)
    {
        PreloadVideoName.Enqueue(abName);
    }


    /// <summary>
    /// Pending ids for added and finished mission notices; each list is consumed from the front.
    /// </summary>
    private LinkedList<int> _addMission = new LinkedList<int>();
    private LinkedList<int> _removeMission = new LinkedList<int>();
    public void ClearMission()
    {
        _addMission.Clear();
        _removeMission.Clear();
    }

    public void AddMission(int missionId)
    {
        _addMission.AddLast(missionId);
    }

    public void RemoveMission(int missionId)
    {
        _removeMission.AddLast(missionId);
    }

    /// <summary>
    /// Both queues drain only when the stage reports false, one entry at a time.
    /// </summary>
    private void OnGameEventStageChanged(bool valid)
    {
        if (!valid)
        {
            UpdateAddMissionLink();
            UpdateRemoveMissionLink();
        }
    }

    private void UpdateRemoveMissionLink()
    {
        if (_removeMission.Count > 0)
        {
            // The removed node still holds its value for the closure; the popup's hide act calls
            // this method again, so ids show one after another in the order added.
            LinkedListNode<int> removeMissionNode = _removeMission.First;
            _removeMission.RemoveFirst();
            Singleton<UIManager>.Instance.ShowUI<FinishMissionHUDCtrl>(EMenuType.FinishMissionHUD, (finish, info) =>
            {
                finish.AddHideAct(UpdateRemoveMissionLink);
                finish.ShowConent(removeMissionNode.Value);
            });
        }
    }

    private void UpdateAddMissionLink()
    {
        if (_addMission.Count > 0)
        {
            LinkedListNode<int> addMissionNode = _addMission.First;
            _addMission.RemoveFirst();
            // Passes this method itself as the last argument, so the chain continues only when
            // ShowMissionTip calls it back.
            Singleton<UIManager>.Instance.ShowMissionTip(addMissionNode.Value, null, null, UpdateAddMissionLink);
        }
    }

    private Dictionary<int, MonsterGuideInfo> _monsterGuideMap = new Dictionary<int, MonsterGuideInfo>();
    /// <summary>
    /// Builds the guide map on first access while it is empty.
    /// </summary>
    public Dictionary<int, MonsterGuideInfo> MonsterGuideMap
    {
        get
        {
            InitMonsterInfos();
            return _monsterGuideMap;
        }
    }

    public string GetMonsterIconName(int monsterNid)
    {
        InitMonsterInfos();
        MonsterGuideInfo info = null;
        _monsterGuideMap.TryGetValue(monsterNid, out info);
        if (info != null)
        {
            return info.iconName;
        }
        return string.Empty;
    }
    /// <summary>
    /// Keys entries by name language id, so configs sharing a name merge into one entry, and skips
    /// ids -1 and 0. The first non-empty icon wins: configs A and B both named 5, A without an icon
    /// and B with "x", give entry 5 with icon "x". If nothing is added, the next call tries again.
    /// </summary>
    private void InitMonsterInfos()
    {
        if (_monsterGuideMap.Count == 0)
        {
            MonsterConfigureObj monsterConfigs = ConfigManager.MonsterConfigs;
            if (monsterConfigs != null)
            {
                MonsterGuideInfo guideInfo = null;
                foreach (var cfg in monsterConfigs.ConfigDict)
                {
                    MonsterConfigure monsterCfg = cfg.Value;
                    if (monsterCfg.Name == -1 || monsterCfg.Name == 0)
                    {
                        continue;
                    }

                    if (!_monsterGuideMap.TryGetValue(monsterCfg.Name, out guideInfo))
                    {
                        guideInfo = new MonsterGuideInfo();
                        guideInfo.nameMLId = monsterCfg.Name;
                        guideInfo.iconName = monsterCfg.IconName;
                        _monsterGuideMap.Add(monsterCfg.Name, guideInfo);
                    }
                    else if (string.IsNullOrEmpty(guideInfo.iconName) && !string.IsNullOrEmpty(monsterCfg.IconName))
                    {
                        guideInfo.iconName = monsterCfg.IconName;
                    }
                }
            }
        }
    }

    /// <summary>
    /// -1 means no slot; the second field keeps last frame's slot so a release can be detected.
    /// </summary>
    private int _useSkillSlot = -1;
    private int _lastSkillSlot = -1;

    public void AddUseSkillAct(Action<int> addAct)
    {
        _useSkillAct -= addAct;
        _useSkillAct += addAct;
    }

    private void LateUpdateUseSkill()
    {
        if (_useSkillAct != null)
        {
            _useSkillAct(_useSkillSlot);
        }

        // Fires on the first frame after a slot stops being held: slot 1 held for several frames,
        // then -1, selects artifact slot 1 with a sound unless it is already current.
        if (_lastSkillSlot > -1 && _useSkillSlot == -1)
        {
            if (Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactCurrentSlot != _lastSkillSlot)
            {
                Singleton<AudioManager>.Instance.PlayUISound(EUISound.WearEquip);
                Singleton<SaveDataManager>.Instance.CurrProtagData.SelectArtifactSlot(_lastSkillSlot);
            }
        }
        _lastSkillSlot = _useSkillSlot;
        // Input must set the slot again every frame for it to count as still held.
        _useSkillSlot = -1;
    }

    public void HandleInputCommands(InputCommandState inCmdState)
    {
        //训练场 禁用
        if (Singleton<GameInfo>.Instance.HasExerciseArtifact)
        {
            return;
        }

        switch (inCmdState.InputCommand)
        {
            // Only Press and Hold set a slot, so a Release frame leaves -1 and LateUpdate sees the
            // release.
            case EInGameCommand.Game_UseSkill1:
                if (inCmdState.InputState == EInputState.Press || inCmdState.InputState == EInputState.Hold)
                {
                    _useSkillSlot = 0;
                }
                break;
            case EInGameCommand.Game_UseSkill2:
                if (inCmdState.InputState == EInputState.Press || inCmdState.InputState == EInputState.Hold)
                {
                    _useSkillSlot = 1;
                }
                break;
            case EInGameCommand.Game_UseSkill3:
                if (inCmdState.InputState == EInputState.Press || inCmdState.InputState == EInputState.Hold)
                {
                    _useSkillSlot = 2;
                }
                break;
            case EInGameCommand.Game_UseSkill4:
                if (inCmdState.InputState == EInputState.Press || inCmdState.InputState == EInputState.Hold)
                {
                    _useSkillSlot = 3;
                }
                break;
        }
    }

    /// <summary>
    /// Grows only by what UpdateInstaceTime is given; Clear and ClearInstace reset it to zero.
    /// </summary>
    public float InstaceTime { get; private set; }

    public void ClearInstace()
    {
        InstaceTime = 0;
    }

    public void UpdateInstaceTime(float deltaTime)
    {
        InstaceTime += deltaTime;
    }

    /// <summary>
    /// 是否是时限副本
    /// </summary>
    public bool IsTimeInstance
    {
        get
        {
            // Any of the three timeouts above zero makes the instance timed; with no config it is
            // not timed.
            if (_instanceConfig != null)
            {
                return _instanceConfig.TimeOut > 0 || _instanceConfig.TimeOutS > 0 || _instanceConfig.TimeOutT > 0;
            }
            return false;
        }
    }

    public void SetInstanceConfig(int pageId)
    {
        _instanceConfig = ConfigManager.Instance.GetInstanceLevelConfig(pageId);
    }

    /// <summary>
    /// 此处代表一些playerCtrl 是否有操作空间
    /// </summary>
    /// <param name="mode"></param>
    public void SetLevelMode(ELevelMode mode)
    {
        // On a real change, buffs and worn artifacts come off before the mode is stored;
        // afterwards the current slot is reselected and DisableWearArt is turned off, which puts
        // stories back if it was on. Setting the same mode only stores it again.
        bool changeMode = _levelMode != mode;
        if (changeMode)
        {
            if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
            {
                BaseAgent curAgent = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
                curAgent.AbilityMgr.ClearAllBuffs();
            }
            if(Singleton<SaveDataManager>.Instance.CurrProtagData != null)
            {
                Singleton<SaveDataManager>.Instance.CurrProtagData.TakeOffArtifact();
            }
            ExerciseArtifact = null;
        }
        _levelMode = mode;
        if (changeMode)
        {
            if (Singleton<SaveDataManager>.Instance.CurrProtagData != null)
            {
                Singleton<SaveDataManager>.Instance.CurrProtagData.SelectArtifactSlot(Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactCurrentSlot);
            }
            
            DisableWearArt = false;

            // The instance config survives only into instance mode; any other mode drops it, and
            // IsTimeInstance then reports false.
            if (!IsInstanceMode)
            {
                _instanceConfig = null;
            }
        }
    }

    public ELevelMode GetCurrentLevelMode()
    {
        return _levelMode;
    }

    public bool IsExerciseMode
    {
        get
        {
            return _levelMode == ELevelMode.Exercise;
        }
    }

    public bool IsNormalMode
    {
        get
        {
            return _levelMode == ELevelMode.Normal;
        }
    }

    public bool IsInstanceMode
    {
        get
        {
            return _levelMode == ELevelMode.Instance;
        }
    }

    public bool IsTAMode
    {
        get
        {
            return _levelMode == ELevelMode.TimaAttack;
        }
    }

    public float DamageSum
    {
        get;
        private set;
    }
    public float DamageSecond
    {
        get;
        private set;
    }
    public float DamageMinute
    {
        get;
        private set;
    }

    /// <summary>
    /// Damage meter state: time of the last hit, time covered since the last reset, and a flag for
    /// the first hit after a reset.
    /// </summary>
    private float _timestamp;
    private float _deltaTimeSum;
    private bool _bRefresh;
    /// <summary>
    /// personal.命中（子弹/直接）计算
    /// </summary>
    /// <param name="damage"></param>
    public void UpdateAgentDamage(float damage)
    {
        // With the 5 s interval, a hit of 10 after a 6 s gap resets and gives 10 per second and
        // 600 per minute; a hit of 20 one second later gives 30 over 1 s, so 30 per second. The
        // first call measures from zero, so it resets once more than 5 s have passed since
        // startup.
        float deltaTime = Time.realtimeSinceStartup - _timestamp;
        _timestamp = Time.realtimeSinceStartup;
        if (deltaTime > _refreshDaInterval)
        {
            DamageSum = _deltaTimeSum = 0;
            _bRefresh = true;
        }
        DamageSum += damage;
        if (_bRefresh)
        {
            _bRefresh = false;
            DamageSecond = damage;
            DamageMinute = DamageSecond * 60f;
            return;
        }
        _deltaTimeSum += deltaTime;
        DamageSecond = DamageSum / _deltaTimeSum;
        DamageMinute = DamageSecond * 60f;
    }

    private float _refreshDaInterval = 5f;

    /// <summary>
    /// Instance and monster "new" markers are module entries keyed by id in the protagonist's save
    /// data.
    /// </summary>
    public void AddNewInstance(int instanceId)
    {
        Singleton<GameInfo>.Instance.AddNewModule(ENewModule.Instance, instanceId);
    }

    public void RemoveNewInstance(int instanceId)
    {
        Singleton<GameInfo>.Instance.RemoveModule(ENewModule.Instance, instanceId);
    }

    public bool IsNewInstance(int instanceId)
    {
        return CheckValidModule(ENewModule.Instance, instanceId);
    }

    public void RemoveNewMonster(int nameId)
    {
        Singleton<GameInfo>.Instance.RemoveModule(ENewModule.MonsterGuide, nameId);
    }

    public bool IsNewMonster(int nameId)
    {
        return CheckValidModule(ENewModule.MonsterGuide, nameId);
    }

    /// <summary>
    /// Both overloads read CurrProtagData directly, so a protagonist must be loaded first.
    /// </summary>
    public bool CheckValidModule(ENewModule module)
    {
        return Singleton<SaveDataManager>.Instance.CurrProtagData.CheckValidModule(module);
    }
    public bool CheckValidModule(ENewModule module, int id)
    {
        return Singleton<SaveDataManager>.Instance.CurrProtagData.CheckValidModule(module, id);
    }

    public void AddNewModule(ENewModule module, int id = -1)
    {
        Singleton<SaveDataManager>.Instance.CurrProtagData.AddNewModule(module, id);
    }

    public void RemoveModule(ENewModule module, int id = -1)
    {
        Singleton<SaveDataManager>.Instance.CurrProtagData.RemoveModule(module, id);
    }

    //训练场所用 模拟装备 提供给IHudAbilityController 改变HUD技能按钮显隐
    public Artifact.Artifact ExerciseArtifact;

    /// <summary>
    /// While set, HandleInputCommands ignores all skill input.
    /// </summary>
    public bool HasExerciseArtifact
    {
        get
        {
            return ExerciseArtifact != null;
        }
    }

    //训练场 模拟装备 IconName
    public bool IsSimulateArtifact(string name)
    {
        // Names match with ordinal comparison that ignores case.
        return HasExerciseArtifact && string.Equals(ExerciseArtifact.UniqueName,name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Prefers an artifact the protagonist already owns, else builds a temporary one from config by
    /// name; if neither exists, ExerciseArtifact ends null.
    /// </summary>
    public void TakeOnArtifact_Simulate(string name)
    {
        if (Singleton<SaveDataManager>.Instance.CurrProtagData != null)
        {
            //已经拥有 直接拿出 SimutateArtifact 改卡槽装备情况
            ExerciseArtifact = Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(name);

            //没有则配置一个临时变量
            if (ExerciseArtifact == null)
            {
                ArtifactData tmpData = ConfigManager.ArtifactConfigs.Select(name) as ArtifactData;
                if (tmpData)
                {
                    ExerciseArtifact = new Artifact.Artifact(tmpData);
                }
            }

            Singleton<SaveDataManager>.Instance.CurrProtagData.TakeOnArtifact_Simulate(ExerciseArtifact);
        }
    }

    //不可装备/转化伤害
    private bool _disableWearArt;
    public bool DisableWearArt
    {
        get
        {
            return _disableWearArt;
        }
        set
        {
            // Acts only on a real change: turning it on takes off every story slot one by one, and
            // turning it off puts all stories back.
            if (_disableWearArt != value)
            {
                _disableWearArt = value;
                if (_disableWearArt)
                {
                    int[] tmpArr = Singleton<SaveDataManager>.Instance.CurrProtagData.StorySlots;
                    for (int i = 0; i < tmpArr.Length; i++)
                    {
                        Singleton<SaveDataManager>.Instance.CurrProtagData.TakeOffStory_Simulate(tmpArr[i]);
                    }
                }
                else
                {
                    Singleton<SaveDataManager>.Instance.CurrProtagData.TakeOnAllStory();
                }
            }
        }
    }
    public void DisableWearArtifact()
    {
        DisableWearArt = true;
    }

    /// <summary>
    /// StartTALevel sets this to 1 and each NextTALevel adds one, so two advances give 3.
    /// </summary>
    public int TALevel;
    public void NextTALevel()
    {
        TALevel++;
    }

    public void StartTALevel()
    {
        TALevel = 1;
    }
}
