/*
 * Spawns enemies in batches, grouped by trigger id. AddBatchInfos stores copies of the non-empty
 * waves and queues the first wave of a new batch. Update passes each queued SpawnInfo to the spawn
 * action that was set up. AI agents move from the in-spawning set to a per-trigger battle set as
 * they spawn. When the last one dies, a coroutine waits for the config interval and then queues
 * that trigger's next wave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class SpawnBatchAssistor
{
    public SpawnBatchAssistor()
    {

    }

    public void Update(float deltaTime)
    {
        // Without a spawn action, queued infos stay in the list until one is set.
        if (_spawnBatchAct != null)
        {
            foreach (SpawnInfo si in _waitingForSpawning)
            {
                _spawnBatchAct(si);
            }

            _waitingForSpawning.Clear();
        }
    }

    public void SetupSpawnAct(Action<SpawnInfo> spawnAct)
    {
        _spawnBatchAct = spawnAct;
    }

    public void ClearAll()
    {
        _remainBatchGroups.Clear();
        _waitingForSpawning.Clear();
        _battlingEnemies.Clear();
    }

    public void AddBatchInfos(int batchId, List<List<SpawnInfo>> batchInfos)
    {
        // Only a batch id seen for the first time spawns a wave at once; waves added to an
        // existing id just wait behind the current ones.
        bool needToSpawnFirst = false;

        LinkedList<List<SpawnInfo>> infos;
        if (!_remainBatchGroups.TryGetValue(batchId, out infos))
        {
            infos = new LinkedList<List<SpawnInfo>>();
            _remainBatchGroups.Add(batchId, infos);

            needToSpawnFirst = true;
        }

        foreach (List<SpawnInfo> si in batchInfos)
        {
            if (si.Count > 0)
            {
                // Each wave is copied, so later changes to the caller's lists do not affect what
                // spawns.
                List<SpawnInfo> newInfos = new List<SpawnInfo>();
                newInfos.AddRange(si);
                infos.AddLast(newInfos);
            }
        }

        if (needToSpawnFirst)
        {
            SpawnOneBatch(batchId);
        }

        // A batch with no non-empty waves, or whose only wave was just queued, is dropped so that
        // HasMoreBatchToSpawn does not count it.
        if (infos.Count == 0)
        {
            _remainBatchGroups.Remove(batchId);
        }
    }

    public void AddSpawnInfoDirectly(SpawnInfo si)
    {
        _waitingForSpawning.Add(si);
    }

    public void AddInSpawningAI(AIController ai)
    {
        _inSpawningAI.Add(ai);
    }

    public void RemoveInSpawningAI(AIController ai)
    {
        _inSpawningAI.Remove(ai);
    }

    /// <summary>
    /// Battling AI are grouped by SpawnTriggerId, and AIDead uses that key to find the batch whose
    /// next wave should spawn.
    /// </summary>
    public void AISpawned(AIController ai)
    {
        RemoveInSpawningAI(ai);

        HashSet<AIController> aiSet;
        if (!_battlingEnemies.TryGetValue(ai.SpawnTriggerId, out aiSet))
        {
            aiSet = new HashSet<AIController>();
            _battlingEnemies.Add(ai.SpawnTriggerId, aiSet);
        }

        aiSet.Add(ai);
    }

    public void AIDead(AIController deadAI)
    {
        HashSet<AIController> battlingEnemies;
        if (_battlingEnemies.TryGetValue(deadAI.SpawnTriggerId, out battlingEnemies))
        {
            battlingEnemies.Remove(deadAI);
            // 一批怪物全灭后
            if (battlingEnemies.Count == 0)
            {
                // 启动一个协程，在控制出批时机的间隔时间过后，刷新下一批怪物
                Singleton<ManagerRoot>.Instance.GM.StartCoroutine(SpawnOnBatchCorotinue(deadAI.SpawnTriggerId));
                // The set is removed after the coroutine starts; the next wave's AI form a new set
                // when they report AISpawned.
                _battlingEnemies.Remove(deadAI.SpawnTriggerId);
            }
        }
    }

    public bool HasEnemiesWaitingToSpawn()
    {
        return _waitingForSpawning.Count > 0;
    }

    public bool HasInSpawningAI()
    {
        return _inSpawningAI.Count > 0;
    }

    public bool HasMoreBatchToSpawn()
    {
        return _remainBatchGroups.Count > 0;
    }

    /// <summary>
    /// Counts queued infos, AI still spawning and waves not yet queued, but not AI already in
    /// battle.
    /// </summary>
    public bool HasMoreEnemies()
    {
        return HasEnemiesWaitingToSpawn() || HasInSpawningAI() || HasMoreBatchToSpawn();
    }

    IEnumerator SpawnOnBatchCorotinue(int batchId)
    {
        // The timer counts down by frame time. For example, an interval of 2 seconds at 60 frames
        // per second waits about 120 frames before SpawnOneBatch runs.
        float intervalTimer = XUtil.GetGGC().EnemyBatchInterval;
        while(intervalTimer > 0)
        {
            intervalTimer -= Time.deltaTime;
            yield return null;
        }

        SpawnOneBatch(batchId);
    }

    void SpawnOneBatch(int batchId)
    {
        LinkedList<List<SpawnInfo>> infos;
        if (_remainBatchGroups.TryGetValue(batchId, out infos))
        {
            if (infos.Count > 0)
            {
                List<SpawnInfo> firstBatch = infos.First.Value;
                if (firstBatch != null)
                {
                    // Queued even without a spawn action; Update spawns it once one is set.
                    _waitingForSpawning.AddRange(firstBatch);
                }
                // The first wave is removed even when it is null, so the following wave still
                // moves to the front.
                infos.RemoveFirst();
            }

            if (infos.Count == 0)
            {
                _remainBatchGroups.Remove(batchId);
            }
        }
    }

    Action<SpawnInfo> _spawnBatchAct;

    Dictionary<int, LinkedList<List<SpawnInfo>>> _remainBatchGroups = new Dictionary<int, LinkedList<List<SpawnInfo>>>();

    List<SpawnInfo> _waitingForSpawning = new List<SpawnInfo>();

    HashSet<AIController> _inSpawningAI = new HashSet<AIController>();

    Dictionary<int, HashSet<AIController>> _battlingEnemies = new Dictionary<int, HashSet<AIController>>();
}
