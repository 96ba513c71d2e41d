/*
 * An encounter trigger that starts a battle from its spawn points when the player enters and every
 * check passes. OnEnable registers with the stage manager and rebuilds the batch list, skipping
 * hard-only points below Difficulty 2 and noting the first boss batch. Start claims pool space for
 * the largest count of each monster found in any single batch. DoSpawn sets the cooldown and
 * battle rect, tags every SpawnInfo with this instance's id and hands the batches to
 * BattleManager2D.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class SpawnTrigger : MonoBehaviour
{
    #region Serialized Class

    [Serializable]
    public class SpawnBatch
    {
        public List<SpawnPoint> SpawnPoints = new List<SpawnPoint>(); 
    }

    #endregion

    #region Variables
    [Range(0f, 1f)] public float SpawnChance = 1f;
    /// <summary>
    /// Checked with IsSpawnGroupValid and passed to EncounterWithEnemies.
    /// </summary>
    [Range(0, 9)] public int SpawnEnemyGroup;
    /// <summary>
    /// An empty list passes; otherwise any one group passing is enough.
    /// </summary>
    [HideInInspector]public List<GameEventConditionGroup> ConditionGroups = new List<GameEventConditionGroup>();
    [HideInInspector]public List<SpawnBatch> SpawnBatches = new List<SpawnBatch>();
    public BoxCollider2D BattleRectCollider;
    /// <summary>
    /// Seconds that must pass outside battle before the trigger can fire again.
    /// </summary>
    public float CoolDown = 60f;
    /// <summary>
    /// When non-empty, spawning needs the player's ownership of this mark to equal
    /// PlayerHasAbilityMark; false means spawn only if the player lacks it.
    /// </summary>
    public string CheckPlayerAbilityMark = string.Empty;
    public bool PlayerHasAbilityMark = true;

    private float _cdTimer = 0f;
    private Collider2D _collider;
    /// <summary>
    /// One list per batch that produced at least one SpawnInfo. Batches that produce none are
    /// dropped, so indices here can differ from SpawnBatches.
    /// </summary>
    private List<List<SpawnInfo>> _spawnBatchInfos = new List<List<SpawnInfo>>();
    /// <summary>
    /// Cached in Awake and used as the encounter id and as each SpawnInfo's SpawnTriggerId.
    /// </summary>
    private int _instanceId = -1;
    #endregion

    #region Properties

    /// <summary>
    /// Index counted over batches that have any spawn points, including ones whose points were all
    /// skipped; -1 means no boss.
    /// </summary>
    public int HasBossAtBatch { get; private set; }
    public bool HasBoss { get { return HasBossAtBatch >= 0; } }
    public bool IsCooled { get { return _cdTimer <= 0f; } }

    #endregion

    #region Built-in methods

    private void Awake()
    {
        gameObject.layer = Singleton<ManagerRoot>.Instance.GlobalCfg.TriggerLayerId;
        _collider = transform.GetComponent<Collider2D>();
        _collider.isTrigger = true;
        _instanceId = GetInstanceID();
    }

    private void Start()
    {
        PreloadSpawnPoints();
    }

    private void OnEnable()
    {
        if(Singleton<StageManager>.Instance != null)
            Singleton<StageManager>.Instance.RegistSpawnTrigger(this);
        RebuildSpawnBatches();
    }

    #endregion

    /// <summary>
    /// Claims capacity for each monster id equal to its largest count within one batch, not the
    /// sum. For example, 2 of id 5 in one batch and 3 in another claims 3.
    /// </summary>
    private void PreloadSpawnPoints()
    {
        var dictMaxCount = new Dictionary<int, uint>();
        var dictCurrCount = new Dictionary<int, uint>();
        foreach (var batch in SpawnBatches)
        {
            if (batch == null)
                continue;

            // Counts restart for each batch so only per-batch totals feed the maximum.
            dictCurrCount.Clear();
            foreach(var sp in batch.SpawnPoints)
            {
                if (sp == null)
                    continue;
                
                if (!dictCurrCount.ContainsKey(sp.MonsterID))
                    dictCurrCount.Add(sp.MonsterID, 0);
                dictCurrCount[sp.MonsterID] += 1;
            }

            foreach (var pair in dictCurrCount)
            {
                if (!dictMaxCount.ContainsKey(pair.Key))
                    dictMaxCount.Add(pair.Key, 0);
                if (pair.Value > dictMaxCount[pair.Key])
                    dictMaxCount[pair.Key] = pair.Value;
            }
        }
        
        foreach(var pair in dictMaxCount)
        {
            int id = pair.Key;
            uint maxCount = pair.Value;
            
            if (ConfigManager.MonsterConfigs && ConfigManager.MonsterConfigs.ConfigDict.Contains(id))
            {
                var cfg = ConfigManager.MonsterConfigs.ConfigDict[id];
                Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel("Prefabs/Characters/" + cfg.PrefabName, maxCount);

                for (int i = 0; i < cfg.PreloadFxs.Count; i++)
                {
                    int fxId = cfg.PreloadFxs[i];
                    Singleton<FXManager>.Instance.PrepareFx(fxId, false, maxCount);
                }

                for(int i=0;i<cfg.PreloadSpriteFxs.Count;i++)
                {
                    string spriteFxName = cfg.PreloadSpriteFxs[i];
                    Singleton<SpriteFxManager>.Instance.PrepareSpriteFx(spriteFxName, false, maxCount);
                }

                for (int i = 0; i < cfg.PreloadBullets.Count; i++)
                    Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel("Prefabs/Bullets/" + cfg.PreloadBullets[i], maxCount * 2);

                for(int i=0;i<cfg.PreloadMonsters.Count;i++)
                {
                    int monsterId = cfg.PreloadMonsters[i];
                    if(ConfigManager.MonsterConfigs.ConfigDict.Contains(monsterId))
                    {
                        var pCfg = ConfigManager.MonsterConfigs.ConfigDict[monsterId];
                        // Each extra monster a config lists gets one pooled object, whatever
                        // maxCount is.
                        Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel("Prefabs/Characters/" + pCfg.PrefabName, 1);
                    }
                }
            }
        }
    }

    private void RebuildSpawnBatches()
    {
        // Reset on every rebuild because OnEnable can run more than once.
        HasBossAtBatch = -1;
        _spawnBatchInfos.Clear();
        int currLoopIndex = 0;
        foreach(var batch in SpawnBatches)
        {
            if(batch.SpawnPoints.Count > 0)
            {
                List<SpawnInfo> spawnInfos = null;
                foreach(var sp in batch.SpawnPoints)
                {
                    if (sp != null)
                    {
                        // Same threshold as SpawnPoint, which needs Difficulty above 1 for
                        // hard-only points.
                        if(sp.HardOnly && Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty < 2)
                            continue;
                        
                        if(sp.SpawnInformation != null)
                        {
                            if (spawnInfos == null)
                                spawnInfos = new List<SpawnInfo>();

                            spawnInfos.Add(sp.SpawnInformation);
                            // Only the first boss found sets the index.
                            if (sp.SpawnInformation.IsBoss && HasBossAtBatch < 0)
                                HasBossAtBatch = currLoopIndex;
                        }
                    }
                }
                if (spawnInfos != null && spawnInfos.Count > 0)
                    _spawnBatchInfos.Add(spawnInfos);
                currLoopIndex++;
            }
        }
    }

    private void Update()
    {
        // Cooldown does not decrease during battle.
        if(!Singleton<BattleManager2D>.Instance.IsInBattle)
            _cdTimer -= Time.deltaTime;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(IsOkeyToSpawn(collision.gameObject) && !Singleton<UIManager>.Instance.IsInGameEvent)
        {
            DoSpawn();
        }
    }
    
    /// <summary>
    /// Skipped when a batch holds a boss; ForceSpawn has no such check.
    /// </summary>
    public void ForceSpawnByAnimation()
    {
        if(!HasBoss)
            DoSpawn();
    }

    public void ForceSpawn()
    {
        DoSpawn();
    }

    public void SetupBattleRect()
    {
        if(BattleRectCollider)
            Singleton<StageManager>.Instance.SetupBattleRect(BattleRectCollider);
    }

    public bool IsOkeyToSpawn(GameObject enterObject)
    {
        // && short-circuits in this order, so the chance is rolled only after the cooldown, group
        // and player checks pass, and before the condition groups are checked.
        return IsCooled && 
                Singleton<BattleManager2D>.Instance.IsBattleCooled && 
                Singleton<BattleManager2D>.Instance.IsSpawnGroupValid(SpawnEnemyGroup) &&
                Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(enterObject) && 
                XMath.ChanceCheck(SpawnChance) && 
                IsAnyConditionGroupPass();
    }

    public bool IsAnyConditionGroupPass()
    {
        if (ConditionGroups.Count == 0)
            return true;

        for(int i=0;i<ConditionGroups.Count;i++)
        {
            var grp = ConditionGroups[i];
            if (grp.Check())
                return true;
        }
        return false;
    }

    private void DoSpawn()
    {
        // On an ability-mark mismatch or with no batches, nothing happens and the cooldown stays
        // unchanged.
        if (!DosePlayerHasAbilityMark() || _spawnBatchInfos.Count == 0)
            return;

        _cdTimer = CoolDown;
        SetupBattleRect();
        foreach(var bInfos in _spawnBatchInfos)
        {
            foreach(var info in bInfos)
                info.SpawnTriggerId = _instanceId;
        }
        Singleton<BattleManager2D>.Instance.EncounterWithEnemies(_instanceId, _spawnBatchInfos, SpawnEnemyGroup);
    }

    private bool DosePlayerHasAbilityMark()
    {
        if(string.IsNullOrEmpty(CheckPlayerAbilityMark))
            return true;
        
        bool has = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.HasAbilityMark(CheckPlayerAbilityMark);
        return has == PlayerHasAbilityMark;
    }
}
