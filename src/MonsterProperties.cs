/*
 * Builds a monster's combat stats from its configuration, scaled by the saved difficulty, the
 * saved Worlds count and, in normal mode, the chapter index. It also runs the monster's weak,
 * recover and death cycle each frame. When Hp reaches zero the monster turns weak. If it stays in
 * the weak animation loop for RecoveryCD seconds, it recovers once with full Hp and stronger
 * stats; a second knockdown, the NoDispleToDie flag or a dispel ends in death instead.
 * RecoverCount, capped at 1, feeds Attack, Strength, Toughness, damage taken and the experience
 * reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterProperties : CharProperties
{
    /// <summary>
    /// One possible drop: a prefab name and its chance. The chance stays 1 when the configuration
    /// gives none.
    /// </summary>
    public class DropRewardInfo
    {
        public string RewardPrefabName = string.Empty;

        /// <summary>
        /// 几率，[0,1]
        /// </summary>
        public float RewardChance = 1;
    }

    /// <summary>
    /// 警惕状态持续次数，此值影响到攻击力、受到的伤害、力量和韧性，第0次是普通状态，第1次是警惕状态
    /// </summary>
    private int _recoverCount;

    private float _expBase;
    private System.Action<int> _onRecover;
    private bool _isDead;

    /// <summary>
    /// Update only advances the recover timer while this holds, so recovery time counts only while
    /// the weak animation loops.
    /// </summary>
    public CountBool IsInWeakAnimLoop = new CountBool();

    //cache data from monsterCfg
    public MonsterProperties(MonsterConfigure monsterCfg, bool isBoss, bool ignoreGameEnvAdjust = false)
    {
        this.ConfigData = monsterCfg;
        this.IsBoss = isBoss;

        // On hard difficulty the recover cooldown shrinks to 35 percent, with a floor of 1 second.
        // A configured 10 becomes 3.5, and 2 becomes 1.
        this.RecoveryCD = Mathf.Max(1, Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Hard
            ? ConfigData.RecoverCD * 0.35f
            : ConfigData.RecoverCD);
        // The Hp listener turns the monster weak instead of killing it. It is registered before
        // RefreshProp fills Hp.
        this.Hp.AddBecomingZeroListoner(this.OnHpBecomingZero);
        this.Hp.PropFollowDelay = 0.625f;
        this.Hp.PropFollowRate = 0.75f;
        
        this.ToughnessBase = this.ConfigData.Toughness;

        _expBase = ConfigData.ExpBonus;
        float sumFactor = 1;
        // Experience grows 1.35 times per Worlds step above 1, then by the chapter bonus. ExpBonus
        // 100 with Worlds 3 gives 100 × 1.8225 = 182.25; in normal mode, chapter 0, a regular
        // monster then multiplies that by 1.96, about 357.
        if (Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds > 1)
        {
            sumFactor = (float)Math.Pow(1.35f, Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds - 1);
        }
        _expBase *= sumFactor;
        _expBase = _expBase * (1 + this.ExpByChapter_MultipleWorld(isBoss));
        // Each monster draws a fixed speed spread between 0.9 and 1.1 once, and MoveSpeed reuses
        // it.
        MoveSpeedRandomFactor = UnityEngine.Random.Range(0.9f, 1.1f);

        RefreshProp(isBoss, ignoreGameEnvAdjust);

        BuildupRewardList();
    }
    
    public MonsterConfigure ConfigData { get; private set; }

    public bool IsBoss { get; private set; }

    /// <summary>
    /// 恢复次数
    /// </summary>
    public int RecoverCount
    {
        get { return _recoverCount; }
        protected set
        {
            // 警惕次数只有1次
            if (_recoverCount != value)
            {
                // The count is clamped to 0 or 1, and listeners receive the clamped value. 1 marks
                // the single recovery a monster can make.
                _recoverCount = Mathf.Clamp(value, 0, 1);
                if (_onRecover != null)
                    _onRecover(_recoverCount);
            }
        }
    }

    /// <summary>
    /// 击败后给于玩家的经验奖励
    /// </summary>
    public int Experence
    {
        // Scales by the global recover bonus. With _expBase 200, one recovery and a bonus of 0.5,
        // the reward is (int)(200 × 1.5) = 300.
        get { return (int)(_expBase * (1 + RecoverCount * Singleton<ManagerRoot>.Instance.GlobalCfg.MonsterRecoverExpBonus)); }
    }

    public override int SoulReward
    {
        get { return this.Experence; }
    }

    public float MoveSpeedRandomFactor { get; private set; }

    /// <summary>
    /// 根据 当前状态+浮动系数计算=
    /// </summary>
    public override float MoveSpeed
    {
        get { return ConfigData.MoveSpeed * MoveSpeedFactor * MoveSpeedRandomFactor; }
    }

    /// <summary>
    /// 怪物警惕状态的恢复时间
    /// </summary>
    public float RecoveryCD { get; private set; }

    /// <summary>
    /// 怪物警惕状态时计时恢复(Hp)
    /// </summary>
    public float RecoverTimer { get; private set; }

    /// <summary>
    /// 角色警惕状态的 %
    /// </summary>
    public float RecoverPercent { get { return Mathf.Clamp01(this.RecoverTimer / this.RecoveryCD); } }

    public override bool IsDead { get { return _isDead; } }

    public override bool IsWeak { get { return Hp.PropValue == 0; } }

    public override float TakeDamageFactor
    {
        // After one recovery the monster takes half the damage (1 / 2). With no recovery the base
        // factor applies unchanged.
        get { return base.TakeDamageFactor * ( 1f / (1 + this.RecoverCount)); }
    }

    public override float Attack
    {
        get
        {
            // One recovery raises attack by 60 percent, so a base of 50 becomes 80.
            return base.Attack * (1+ RecoverCount * 0.6f);
        }
    }

    public override float Strength
    {
        get
        {
            // Strength and Toughness each gain a flat 3 after a recovery.
            return base.Strength + RecoverCount * 3;
        }
    }

    public override float Toughness
    {
        get
        {
            return base.Toughness + RecoverCount * 3;
        }
    }

    public bool NoDispleToDie
    {
        // Any nonzero configuration value counts as set.
        get { return !(ConfigData.NoDispelToDie == 0); }
    }

    public bool NoRecycleOnDead
    {
        get { return !(ConfigData.NoRescycleOnDead == 0); }
    }

    public List<DropRewardInfo> DropRewardInfos { get; private set; }

    private void BuildupRewardList()
    {
        DropRewardInfos = new List<DropRewardInfo>();

        for (int i = 0; i < ConfigData.DropRewardPrefab.Count; i++)
        {
            string rewardName = ConfigData.DropRewardPrefab[i];
            float chance = 1;
            // A chance list shorter than the prefab list leaves the extra rewards at chance 1.
            // Prefabs A, B and C with chances [0.5] give 0.5, 1 and 1.
            if (ConfigData.DropRewardChance.Count > i)
            {
                chance = ConfigData.DropRewardChance[i];
            }
            DropRewardInfo info = new DropRewardInfo()
            {
                RewardPrefabName = rewardName,
                RewardChance = chance,
            };

            DropRewardInfos.Add(info);
        }
    }

    public void SetupShield(System.Action onShieldBreak, System.Action onShieldFinishRebuild)
    {
        // Without a positive configured capacity, nothing is created.
        if (ConfigData.Shield_Capacity > 0)
        {
            Shield = new ShieldProperty();
            // Difficulties other than the three listed keep a factor of 1.
            float shieldFactor = 1f;
            if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Easy)
            {
                shieldFactor = XUtil.GetGGC().EasyEnemyShieldFactor;
            }
            else if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Normal)
            {
                shieldFactor = XUtil.GetGGC().NormalEnemyShieldFactor;
            }
            else if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Hard)
            {
                shieldFactor = XUtil.GetGGC().HardEnemyShieldFactor;
            }
            // Capacity is truncated to int after scaling, so 151 × 0.5 = 75.5 becomes 75. Timing
            // values of zero in the configuration fall back to 9, 50, 5 and 5.
            Shield.Init((int)(ConfigData.Shield_Capacity * shieldFactor), 
                ConfigData.Shield_BreakDuration == 0 ? 9f : ConfigData.Shield_BreakDuration,
                ConfigData.Shield_RebuildSpeed == 0 ? 50f : ConfigData.Shield_RebuildSpeed,
                ConfigData.Shield_RecoverDelay == 0 ? 5f : ConfigData.Shield_RecoverDelay,
                ConfigData.Shield_Recovery == 0 ? 5f : ConfigData.Shield_Recovery);
            Shield.AddBreakListoner(onShieldBreak);
            Shield.AddFinishRebuildingListoner(onShieldFinishRebuild);
        }
    }

    //--  此为 MonsterProperties类中的方法
    public override void Update()
    {
		
		base.Update();
		
		
        if (IsWeak)
        {
            // A monster that has already recovered once, or is flagged NoDispleToDie, dies as soon
            // as it is weak instead of recovering.
            if (RecoverCount >= 1 || NoDispleToDie)
            {
                this.OnDead();
            }
            else
            {
                if (IsInWeakAnimLoop)
                {
                    RecoverTimer += Time.deltaTime;
                    // RecoverPercent is clamped to 1, so this holds as soon as RecoverTimer
                    // reaches RecoveryCD. Hp is then refilled and the weak state left. The timer
                    // itself is only reset by OnHpBecomingZero.
                    if (RecoverPercent == 1)
                    {
                        ++RecoverCount;

                        this.Hp.PropValue = this.Hp.PropCap;
                        this.OnWeak(false);
                    }
                }
            }
        }
        else
        {
            // The shield only ticks while the monster is not weak.
            if (this.Shield != null)
                this.Shield.Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// 根据游戏难度和周目刷新怪物的Hp和攻击力
    /// </summary>
    public void RefreshProp(bool isBoss, bool ignoreGameEnvAdjust = false)
    {
        //计算游戏难度对怪物属性的影响
        float hpFactor = 1f;
        // ignoreGameEnvAdjust leaves all four factors at 1, so Hp and attack come straight from
        // the configuration.
        if (!ignoreGameEnvAdjust)
        {
            if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Easy)
            {
                hpFactor = XUtil.GetGGC().EasyEnemyHpFactor;
            }
            else if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Normal)
            {
                hpFactor = XUtil.GetGGC().NormalEnemyHpFactor;
            }
            else if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Hard)
            {
                hpFactor = XUtil.GetGGC().HardEnemyHpFactor;
            }
        }
        //各个周目下的数值
        float hpFactor2 = 1f;
        if (!ignoreGameEnvAdjust)
        {
            if (Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds > 1)
            {
                // World scaling is added to the chapter bonus rather than multiplied. In normal
                // mode with Worlds 2 in chapter 1, a regular monster gets 1.2 + 0.2 = 1.4, so a
                // configured Hp of 1000 with a difficulty factor of 1 becomes 1400.
                float temp = (float)Math.Pow(1.2f, Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds - 1);
                hpFactor2 = temp + this.HpFactorByChapter_MultipleWorld(isBoss);
            }
        }

        this.Hp.PropCapBase = this.ConfigData.Hp * hpFactor * hpFactor2;
        // Hp is refilled to the new cap, so calling this mid-fight also heals the monster.
        this.Hp.PropValue = this.Hp.PropCap;

        //计算难度对角色属性的影响
        float atkFactor = 1f;
        if (!ignoreGameEnvAdjust)
        {
            if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Easy)
            {
                atkFactor = XUtil.GetGGC().EasyEnemyAtkFactor;
            }
            else if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Normal)
            {
                atkFactor = XUtil.GetGGC().NormalEnemyAtkFactor;
            }
            else if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == XEnum.DifficultyBalanceLevelConfig.Level_Hard)
            {
                atkFactor = XUtil.GetGGC().HardEnemyAtkFactor;
            }
        }
        //各个周目下的数值
        float atkFactor2 = 1f;
        if (!ignoreGameEnvAdjust)
        {
            if (Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds > 1)
            {
                // Attack uses 1.15 per Worlds step plus the chapter attack bonus, added in the
                // same way as for Hp.
                float temp = (float)Math.Pow(1.15f, Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds - 1);
                atkFactor2 = temp + this.AttackFactorByChapter_MultipleWorld(isBoss);
            }
        }

        this.AttackBase = this.ConfigData.Attack * atkFactor * atkFactor2;
    }

    /// <summary>
    /// 普通模式下，各章节Hp增加的倍数
    /// </summary>
    public float HpFactorByChapter_MultipleWorld(bool isBoss)
    {
        // Outside normal mode, and for chapter indices above 3, the bonus is 0. Bosses get smaller
        // bonuses than regular monsters.
        if(Singleton<GameInfo>.Instance.IsNormalMode)
        {
            switch (Singleton<SaveDataManager>.Instance.CurrProtagData.ChapterIndex)
            {
                case 0:
                    return isBoss ? 0.3f : 0.4f;
                case 1:
                    return isBoss ? 0.15f : 0.2f;
                case 2:
                    return isBoss ? 0.1f : 0.12f;
                case 3:
                    return isBoss ? 0.05f : 0.08f;
                default:
                    return 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// 普通模式下，各章节Atk增加的倍数
    /// </summary>
    public float AttackFactorByChapter_MultipleWorld(bool isBoss)
    {
        if (Singleton<GameInfo>.Instance.IsNormalMode)
        {
            switch (Singleton<SaveDataManager>.Instance.CurrProtagData.ChapterIndex)
            {
                case 0:
                    return isBoss ? 0.4f : 0.56f;
                case 1:
                    return isBoss ? 0.25f : 0.32f;
                case 2:
                    return isBoss ? 0.16f : 0.2f;
                case 3:
                    return isBoss ? 0.1f : 0.15f;
                default:
                    return 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// 普通模式下，各章节Exp增加的倍数
    /// </summary>
    public float ExpByChapter_MultipleWorld(bool isBoss)
    {
        if (Singleton<GameInfo>.Instance.IsNormalMode)
        {
            switch (Singleton<SaveDataManager>.Instance.CurrProtagData.ChapterIndex)
            {
                case 0:
                    return isBoss ? 0.7f : 0.96f;
                case 1:
                    return isBoss ? 0.4f : 0.52f;
                case 2:
                    return isBoss ? 0.26f : 0.32f;
                case 3:
                    return isBoss ? 0.15f : 0.23f;
                default:
                    return 0;
            }
        }
        return 0;
    }

    public void AddRecoverListoner(Action<int> listoner)
    {
        _onRecover -= listoner;
        _onRecover += listoner;

        // A new listener is called at once with the current count, so it can sync without waiting
        // for a change.
        if(listoner != null) //立即调用一次，获取当前次数
            listoner(_recoverCount);
    }

    public void RemoveRecoverListoner(Action<int> listoner)
    {
        _onRecover -= listoner;
    }

    public override void OnDead()
    {
        // _isDead is set before the base handler runs, so IsDead already reads true inside it.
        _isDead = true;
        base.OnDead();
    }

    private void OnHpBecomingZero()
    {
        // The recover timer restarts on each knockdown, so every recovery needs a full RecoveryCD
        // of weak-loop time.
        RecoverTimer = 0;
        this.OnWeak(true);
    }

    public override bool TakeDispel(bool ignoreWeakAnim = false)
    {
        // A dispel kills only a weak monster. NoDispleToDie monsters are excluded here; Update
        // already kills them once they are weak.
        if (IsWeak && !NoDispleToDie)
        {
            this.OnDead();
            return true;
        }
        return false;
    }
}
