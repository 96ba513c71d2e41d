/*
 * Spawns random effects from FxList at random positions while the player is inside the trigger.
 * Entering plays one effect at once and starts a timer. Update then spawns another each time a
 * random interval between SpawnIntervalMin and SpawnIntervalMax elapses, and leaving stops
 * spawning. Every played effect id is kept so that OnDisable can stop them all.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class RandomFxTrigger : MonoBehaviour {
    public List<int> FxList = new List<int>();

    [Range(0f,30f)]
    public  float SpawnIntervalMin = 0.5f;

    [Range(0f, 30f)]
    public float SpawnIntervalMax = 1f;

    public Vector3 SpawnDistribute = Vector3.one;
    public Vector3 SpawnOffset;

    private Collider2D _collider;
    private float _spawnTimer;
    private float _nextSpawnInterval;
    private bool _isWorking;

    private HashSet<int> _fxPlayingIds = new HashSet<int>();

    public Collider2D SelfCollider { get { if (!_collider) { _collider = GetComponent<Collider2D>(); } return _collider; } }

    // Use this for initialization
    void Awake()
    {
        gameObject.layer = XUtil.GetGGC().TriggerLayerId;
        SelfCollider.isTrigger = true;

        if(SpawnIntervalMin > SpawnIntervalMax)
        {
            // Ordering the bounds keeps the interval picked by Random.Range within the configured
            // range.
            XMath.Swap(ref SpawnIntervalMin, ref SpawnIntervalMax);
        }
    }

    void OnEnable()
    {
        _fxPlayingIds.Clear();
        _spawnTimer = 0f;
        ChangeNextSpawnInterval();
    }

    void OnDisable()
    {
        _isWorking = false;

        foreach (var i in _fxPlayingIds)
        {
            Singleton<FXManager>.Instance.StopFx(i);
        }

        _fxPlayingIds.Clear();
    }
	
	// Update is called once per frame
	void Update () {
        if (_isWorking)
        {
            _spawnTimer += Time.deltaTime;

            if (_spawnTimer > _nextSpawnInterval)
            {
                // Subtracting keeps the overshoot: with a 0.5 interval and the timer at 0.52, 0.02
                // carries into the next wait.
                _spawnTimer -= _nextSpawnInterval;
                SpawnOneFx();
                ChangeNextSpawnInterval();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
        {
            // Re-entering restarts the timer and spawns immediately.
            _isWorking = true;
            _spawnTimer = 0f;

            SpawnOneFx();

            ChangeNextSpawnInterval();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
        {
            _isWorking = false;
        }
    }

    private void SpawnOneFx()
    {
        int fxId = FxList.GetRandomElement();

        // The random part is picked between Vector3.zero and SpawnDistribute and added to the
        // position plus SpawnOffset.
        Vector3 randomPos = transform.position + SpawnOffset + XMath.RandomVector3(Vector3.zero, SpawnDistribute);

        int inboxFxId = Singleton<FXManager>.Instance.PlayFx(fxId, randomPos);

        _fxPlayingIds.Add(inboxFxId);
    }

    private void ChangeNextSpawnInterval()
    {
        _nextSpawnInterval = Random.Range(SpawnIntervalMin, SpawnIntervalMax);
    }
}
