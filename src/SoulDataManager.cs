/*
 * Keeps a clamped combat score on its own elapsed-time clock, matches buffs against tiered
 * configurations, and turns accumulated reward value into soul drops. InitCheckOrder builds the
 * per-level config lists once, hooks DoUpdate into the update loop and resets everything when a
 * battle ends. Each tick flags a HUD fade after StartReduceTime and, after CombatCapDuration,
 * clears cached buffs and titles and starts draining the score. CheckReward acts on the first
 * matching config for the current tier and calls GenerateReward once the score passes
 * FullProcessBarNeed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatCapabilityManager : Singleton<CombatCapabilityManager>
{
    public enum ECombatCapLevel
    {
        None = 0,
        Low = 1,
        Mid = 2,
        hight = 3,
    }


    /// <summary>
    /// Clock summed from Time.deltaTime in DoUpdate; the timestamps below are measured on it, and
    /// -1 means unset.
    /// </summary>
    private float _sumDeltaTime = 0;
    float _firstCombatCapTime = -1;
    float _lastCombatCapTime = -1;
    float _lastDamageTime = -1;
    private int _sumRewardSoul = 0;
    /// <summary>
    /// Config lists keyed by level value (1 Low, 2 Mid, 3 hight), each filled in ascending Order
    /// then Id by InitCheckOrder.
    /// </summary>
    Dictionary<int, List<CombatCapabilityConfigure>> _DictCheckOrder_level = new Dictionary<int, List<CombatCapabilityConfigure>>();
    private List<int> _listCacheBuffs = new List<int>();
    private List<int> _listCacheTitle = new List<int>();
    BaseAgent _lastHitAgent = null;
    Vector2? _lastHitPoint = null;
    bool _fadeReducing = false;
    bool _scoreReducing = false;

    bool _bInit = false;
    private float _sumScore = 0;

    #region public methon

    /// <summary>
    /// True when the first capability time is later than the last damage time; after Clear both are
    /// -1, so it is false. E.g. first at 5 s and damage at 3 s gives true.
    /// </summary>
    private bool IsNoDamage
    {
        get
        {
            return _firstCombatCapTime > _lastDamageTime;
        }
    }

    private bool CanCaculateReward
    {
        get
        {
            return SumScore > XUtil.GetRealseCfg().CombatCapLowLimit;
        }
    }

    private bool CanTakeReward
    {
        get
        {
            return SumScore > XUtil.GetRealseCfg().FullProcessBarNeed;
        }
    }

    public float SumScore
    {
        get
        {
            return _sumScore;
        }
        // Clamps to 0..CombatCapScoreMax and pushes the value to the HUD controller when one is
        // available, so every change, decay included, reaches the display.
        set
        {
            _sumScore = Mathf.Clamp( value,0, XUtil.GetRealseCfg().CombatCapScoreMax);
            var hudCtrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
            if (hudCtrl)
            {
                hudCtrl.UpdateCombatCapScore(_sumScore);
            }
        }
    }

    #endregion

    public void TakeDamage()
    {
        _lastDamageTime = _sumDeltaTime;
    }

    internal void SetHitAgent(BaseAgent mobAgent)
    {
        if (mobAgent)
        {
            _lastHitAgent = mobAgent;
            _lastHitPoint = mobAgent.CenterPos;
        }
    }


    public void AddBuff(int buffId)
    {
    }

    /// <summary>
    /// A match on the configured attack buff stops both fade and decay, and adds one to the score
    /// and to the pending reward value.
    /// </summary>
    private bool CheckAttackCombo(int buffId)
    {
        bool isCombo = false;
        if (XUtil.GetRealseCfg().CombatAttackBuff == buffId)
        {
            this._scoreReducing = false;this._fadeReducing = false;
            _sumRewardSoul++;
            SumScore += 1;
            isCombo = true;
        }
        return isCombo;
    }

    /// <summary>
    /// Uses the floored score to choose tiers, tests configs in list order and acts on the first
    /// match only. The pending reward is paid and zeroed only when the score is above
    /// FullProcessBarNeed; otherwise it carries over to later matches.
    /// </summary>
    private void CheckReward(int buffId)
    {
        List<CombatCapabilityConfigure> listShouldChecks = GetLevelConfig(Mathf.FloorToInt(SumScore));
        if (listShouldChecks.Count == 0) return;
        CombatCapabilityConfigure config = null;
        for (int i = 0; i < listShouldChecks.Count; i++)
        {
            config = listShouldChecks[i];
            if (config && IsOkCondition(config, buffId))
            {
                _listCacheTitle.Add(config.Title);
                Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.AddPreBuff(config.Fx_buff);
                _sumRewardSoul += config.Reward_Score;
                if (CanTakeReward)
                {
                    GenerateReward(_sumRewardSoul);
                    _sumRewardSoul = 0;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Selects the last DropSoulSetting entry whose RewardGreater is not above the total, stopping
    /// at the first larger one, so entries are read as ascending. E.g. thresholds 10, 30, 60 with a
    /// total of 45 select the 30 entry; a total under 10 selects none and nothing drops.
    /// </summary>
    private void GenerateReward(int sumRewardSoul)
    {
        ComCapSoulInfo rateInfo = null;
        var dataList = XUtil.GetRealseCfg().DropSoulSetting;
        foreach( var info in dataList)
        {
            if (info.RewardGreater > sumRewardSoul)
                break;
            rateInfo = info;
        }

        if(rateInfo != null)
        {
            // With a hit agent held, the mob spawns the drops itself; an agent that is not a
            // MobAgent yields none.
            if( _lastHitAgent != null)
            {
                MobAgent mob = _lastHitAgent as MobAgent;
                if (mob)
                {
                    mob.GenerateDropReward_CombatCap(rateInfo, sumRewardSoul);
                }
            }
            else
            {
                // Drops spawn at the last hit point, or the origin when none was recorded, and
                // head toward the player's facing side, right by default.
                Vector2 pos = _lastHitPoint == null ? Vector2.zero : (Vector2)_lastHitPoint;
                Vector2 faceRot = Vector2.right;
                if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
                {
                    faceRot = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.IsFacingRight ? Vector2.right : Vector2.left;
                }

                // Each drop carries an equal integer share and the remainder is lost: 27 over 1
                // big, 2 mid and 2 small gives 5 each. The three counts must not sum to zero.
                int rewardValue = sumRewardSoul / (rateInfo.BigCount + rateInfo.MidCount + rateInfo.SmallCount);
                if (rateInfo.BigCount > 0)
                {
                    for (int i = 0; i < rateInfo.BigCount; i++)
                    {
                        Singleton<RewardManager>.Instance.SpawnDropReward_CombatCap(XUtil.GetRealseCfg().BigSoulName, pos, faceRot, rewardValue);
                    }
                }
                if (rateInfo.MidCount > 0)
                {
                    for (int i = 0; i < rateInfo.MidCount; i++)
                    {
                        Singleton<RewardManager>.Instance.SpawnDropReward_CombatCap(XUtil.GetRealseCfg().MidSoulName, pos, faceRot, rewardValue);
                    }
                }
                if (rateInfo.SmallCount > 0)
                {
                    for (int i = 0; i < rateInfo.SmallCount; i++)
                    {
                        Singleton<RewardManager>.Instance.SpawnDropReward_CombatCap(XUtil.GetRealseCfg().SmallSoulName, pos, faceRot, rewardValue);
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Tiers are cumulative and listed highest first. With limits of 10, 20 and 30, a count of 25
    /// yields the Mid configs then the Low ones, and 10 or less yields an empty list. Each level
    /// added needs a dictionary key, or the indexer throws KeyNotFoundException.
    /// </summary>
    private List<CombatCapabilityConfigure> GetLevelConfig(int count)
    {
        List<CombatCapabilityConfigure> listCons = new List<CombatCapabilityConfigure>();
        if (count > XUtil.GetRealseCfg().CombatCapHightLimit)
        {
            listCons.AddRange(_DictCheckOrder_level[(int)ECombatCapLevel.hight]);
            listCons.AddRange(_DictCheckOrder_level[(int)ECombatCapLevel.Mid]);
            listCons.AddRange(_DictCheckOrder_level[(int)ECombatCapLevel.Low]);
        }
        else if( count > XUtil.GetRealseCfg().CombatCapMidLimit)
        {
            listCons.AddRange(_DictCheckOrder_level[(int)ECombatCapLevel.Mid]);
            listCons.AddRange(_DictCheckOrder_level[(int)ECombatCapLevel.Low]);
        }
        else if (count > XUtil.GetRealseCfg().CombatCapLowLimit)
        {
            listCons.AddRange(_DictCheckOrder_level[(int)ECombatCapLevel.Low]);
        }
        
        return listCons;
    }

    /// <summary>
    /// Builds a comma-terminated list, e.g. 3 and 7 give "3,7,".
    /// </summary>
    private string ListString(List<int> listCacheBuffs)
    {
        string lis = string.Empty;
        listCacheBuffs.ForEach(buff => lis += (buff + ","));
        return lis;
    }

    /// <summary>
    /// Passes only if the buff is in Con_Buffs, the no-damage rule holds when Con_NoDamage is 1,
    /// enough distinct required buffs are cached, and every positive required title has been
    /// earned.
    /// </summary>
    private bool IsOkCondition(CombatCapabilityConfigure configure,int CheckbuffId)
    {
        if (!configure.Con_Buffs.Contains(CheckbuffId))
            return false;

        if (configure.Con_NoDamage == 1 && !IsNoDamage)
            return false;

        int sumBuff = 0;
        int sumNeedBuffCount = 0;
        for (int i = 0; i < configure.Con_Buffs.Count; i++)
        {
            int buffId = configure.Con_Buffs[i];
            if(buffId > 0)
            {
                int sum = _listCacheBuffs.FindAll(item=>item.Equals(buffId)).Count;
                if(sum > 0)
                {
                    sumBuff += sum;
                    sumNeedBuffCount++;
                }
            }
        }
        // Distinct positive required ids seen at least once: Con_Buffs 4, 5, 6 with a cache of 4,
        // 4, 6 gives 2, meeting a need of 2.
        if (sumNeedBuffCount < configure.Con_NeedBuffTypeCount)
            return false;

        if(configure.Con_NeedTitle.Count > 0)
        {
            for (int i = 0; i < configure.Con_NeedTitle.Count; i++)
            {
                int conTitle = configure.Con_NeedTitle[i];
                if( conTitle > 0)
                {
                    bool IsHadTitle = _listCacheTitle.Exists( cTitle => cTitle == conTitle );
                    if (!IsHadTitle)
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Runs once. Sorting Order/Id pairs and looking each id up again fills each level's list in
    /// check order. Then registers DoUpdate and the battle-state listener and runs one tick at
    /// once.
    /// </summary>
    private void InitCheckOrder()
    {
        if (_bInit)
            return;
        _bInit = true;

        if (_DictCheckOrder_level.Count == 0)
        {
            List<IntPairOrder> ListOrder = new List<IntPairOrder>();
            var configObj = ConfigManager.CombatCapConfigs;
            CombatCapabilityConfigure config = null;
            foreach (var item in configObj.ConfigDict)
            {
                config = item.Value;
                if (config)
                {
                    ListOrder.Add(new IntPairOrder(config.Order, config.Id));
                }
            }
            // IntPairOrder breaks Order ties by Id, so configs with equal Order sort by Id.
            ListOrder.Sort();
            config = null;
            foreach (var pair in ListOrder)
            {
                config = configObj.Select(pair.GetValue()) as CombatCapabilityConfigure;
                if (config)
                {
                    List<CombatCapabilityConfigure> listConfig = null;
                    if (!_DictCheckOrder_level.TryGetValue(config.Level, out listConfig))
                    {
                        listConfig = new List<CombatCapabilityConfigure>();
                        _DictCheckOrder_level.Add(config.Level, listConfig);
                    }
                    listConfig.Add(config);
                }
            }
            
        }
        ManagerRoot.Instance.GM.AddUpdateListoner(DoUpdate);
        Singleton<BattleManager2D>.Instance.AddBattleStateListoner(OnBattleStateChange);
        DoUpdate();
    }

    /// <summary>
    /// A false state ends combat: caches and timers are cleared, both reduction flags dropped and
    /// the score set to 0.
    /// </summary>
    private void OnBattleStateChange( bool state)
    {
        if (!state)
        {
            Clear();
            _fadeReducing = false;
            _scoreReducing = false;
            SumScore = 0;
        }
    }

    public void DoUpdate()
    {
        _sumDeltaTime += Time.deltaTime;

        // Active only while a last capability time is set; Clear resets it to -1, so the duration
        // branch stays idle until it is set again.
        if (_lastCombatCapTime > 0)
        {
            if (_sumDeltaTime - _lastCombatCapTime > XUtil.GetRealseCfg().StartReduceTime )
            {
                _fadeReducing = true;
            }
            if (_sumDeltaTime - _lastCombatCapTime > XUtil.GetRealseCfg().CombatCapDuration)
            {
                _fadeReducing = false;
                _scoreReducing = true;
                Clear();
            }
        }

        // Drains ReduceScoreSecond points per second, e.g. 2 per second over a 0.5 s frame takes
        // 10 to 9, never below 0.
        if(_scoreReducing)
        {
            SumScore = Mathf.Max(0, _sumScore - XUtil.GetRealseCfg().ReduceScoreSecond * Time.deltaTime);
        }

        UpdateFadeReduceEffect();
    }

    private void UpdateFadeReduceEffect()
    {
        var hudCtrl = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
        if (hudCtrl)
        {
            hudCtrl.SetFadeEffect(_fadeReducing);
        }
    }

    /// <summary>
    /// Resets caches, timestamps, pending reward and hit target, but leaves the score and reduction
    /// flags to the caller.
    /// </summary>
    public void Clear()
    {
        _listCacheTitle.Clear();
        _listCacheBuffs.Clear();
        _lastCombatCapTime = -1;
        _lastDamageTime = -1;
        _firstCombatCapTime = -1;
        _sumRewardSoul = 0;
        _lastHitAgent = null;
        _lastHitPoint = null;
    }
}

/// <summary>
/// Sortable pair that orders configs by key, with value as the tie-breaker.
/// </summary>
class IntPairOrder : IComparable<IntPairOrder>
{
    private int key;
    private int value;

    public IntPairOrder(int key, int value)
    {
        this.key = key;
        this.value = value;
    }

    /// <summary>
    /// Equal keys are compared by value, so ties sort consistently.
    /// Distinct keys compare by subtraction, which can overflow for very distant ints.
    /// </summary>
    public int CompareTo(IntPairOrder other)
    {
        // A null other counts as smaller, so nulls sort first.
        if (other == null)
        {
            return 1;
        }

        if (key == other.key)
        {
            return value.CompareTo(other.value);
        }

        return key - other.key;
    }

    public int GetKey()
    {
        return key;
    }

    public int GetValue()
    {
        return value;
    }
}
