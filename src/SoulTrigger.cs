/*
 * A one-time soul pickup. When the stage reports ready, it builds a save-event key from page id,
 * stage object name and its own name, and becomes valid only if that event is still 0. While
 * valid, its effect object drifts around it on Perlin noise and its collider is enabled. When the
 * player touches it, TotalExps is granted as soul points, the event is set to 1, an explosion
 * effect plays and the pickup turns invalid, so later loads keep it hidden.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class SoulTrigger : MonoBehaviour
{
    #region Variables
    public GameObject EffectObject;
    public int ExplodeFxId = 0;
    public int TotalExps = 500;
    public float ShakeSpeed = 0.5f;
    public float FloatRadius = 0.25f;

    /// <summary>
    /// Backing field for IsValid; set only through the property so the effect and collider follow
    /// it.
    /// </summary>
    private bool _isValid = false;
    private int _smallPointCount;
    private int _bigPointCount;
    
    private Collider2D _collider;
    private Vector2 _fractalSampleCoord;
    private string _uniqueEventMark = string.Empty;
    #endregion

    public bool IsValid
    {
        get { return _isValid; }
        // Disabling the collider when invalid stops further trigger events. It uses the collider
        // fetched in Start, and a missing EffectObject only logs an error.
        private set
        {
            _isValid = value;
            if (EffectObject)
                EffectObject.SetActive(_isValid);
            else
                Debug.LogErrorFormat("SoulTrigger: {0} 没有配置EffectObject, Stage {1}: {2}", gameObject.name, Singleton<StageManager>.Instance.CurrPageId, Singleton<StageManager>.Instance.CurrStageName);
            _collider.enabled = _isValid;
        }
    }

    #region Built-in methods

    private void Start()
    {
        _collider = GetComponent<Collider2D>();
        _collider.isTrigger = true;
        gameObject.layer = Singleton<ManagerRoot>.Instance.GlobalCfg.TriggerLayerId;
        // A random start point in the noise field keeps several souls from moving in step.
        _fractalSampleCoord = new Vector2((float)UnityEngine.Random.Range(-9999, 9999), (float)UnityEngine.Random.Range(-9999, 9999));
        // For 500, big = floor(500/300) = 1 and small = ceil(200/50) = 4; for 520, small becomes
        // ceil(220/50) = 5.
        _bigPointCount = Mathf.FloorToInt(TotalExps / 300f);
        _smallPointCount = Mathf.CeilToInt((TotalExps - _bigPointCount * 300f) / 50f);
    }

    private void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable, so a disabled soul gets no
        // stage-ready calls.
        Singleton<StageManager>.Instance.AddStageReadyListoner(OnStageReady);
    }

    private void OnDisable()
    {
        Singleton<StageManager>.Instance.RemoveStageReadyListoner(OnStageReady);
    }

    private void Update()
    {
        if(IsValid && EffectObject)
        {
            _fractalSampleCoord.x += Time.deltaTime * ShakeSpeed;
            _fractalSampleCoord.y += Time.deltaTime * ShakeSpeed;

            // Perlin output lies roughly in 0..1, so each offset ranges from about 0 to
            // FloatRadius, toward +x and +y only. Sampling at the negated point gives y a
            // different value from x.
            float offsetX = (Mathf.PerlinNoise(_fractalSampleCoord.x, _fractalSampleCoord.y)) * FloatRadius;
            float offsetY = (Mathf.PerlinNoise(-_fractalSampleCoord.x, -_fractalSampleCoord.y)) * FloatRadius;
            EffectObject.transform.position = transform.position + new Vector3(offsetX, offsetY);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(IsValid && Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
        {
            Singleton<BattleManager2D>.Instance.GenerateSoulPoints(TotalExps, transform.position);
            // Marks the soul as collected, so CheckMarkValidation returns false on later stage
            // loads.
            Singleton<SaveDataManager>.Instance.SetEventValue(_uniqueEventMark, 1);
            Singleton<FXManager>.Instance.PlayFx(ExplodeFxId, base.transform.position, null, null, new string[]{name, "player enter soul trigger", ExplodeFxId.ToString()});
            IsValid = false;
        }
    }
    #endregion

    private void OnStageReady(bool ready)
    {
        if(ready)
        {
            RefreshUniqueMark();
            IsValid = CheckMarkValidation();
        }
    }

    private void RefreshUniqueMark()
    {
        // When a manager or the game data is missing, the key keeps its previous value.
        if(Singleton<StageManager>.Instance != null && Singleton<SaveDataManager>.Instance != null && Singleton<SaveDataManager>.Instance.CurrGameData != null)
            _uniqueEventMark = Singleton<StageManager>.Instance.CurrPageId + Singleton<StageManager>.Instance.CurrStage.gameObject.name + name;
    }

    private bool CheckMarkValidation()
    {
        if(Singleton<SaveDataManager>.Instance != null)
        {
            // An event value of 0 means not yet collected; with no save manager the soul counts as
            // valid.
            return (Singleton<SaveDataManager>.Instance.GetEventValue(_uniqueEventMark) == 0);
        }
        return true;
    }
}
