/*
 * Tracks a battle style reward level through a LevelSystem with three score thresholds taken from
 * the game config. From that level it derives a soul multiplier, a progress bar color and a
 * rounded reward. The event, update and reset entry points have empty bodies here, so only the
 * constructor and the derived properties do any work.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleStyleRewardAssistor
{
    public enum EEvent
    {
        MultiDispel,
        Skill,
        FatalAttack,
        SlaughterAtk,
        PerfectEvade,
        PerfectEvadeStrike,
        Block,
        BlockStrike,
        BeAttacked,
    }

    public BattleStyleRewardAssistor()
    {
        _lvSys = new LevelSystem(true, 3, true);
        _lvSys.SetLevelScore(1, XUtil.GetGGC().Style_ScoreRequestLv1);
        _lvSys.SetLevelScore(2, XUtil.GetGGC().Style_ScoreRequestLv2);
        _lvSys.SetLevelScore(3, XUtil.GetGGC().Style_ScoreRequestLv3);

        // OnRewardLevelChanged is subscribed to level changes, but its body is empty.
        _lvSys.AddLevelChangeListoner(OnRewardLevelChanged);
    }

    public int BaseTotalSouls
    {
        get
        {
            return _baseTotalSouls;
        }
        set
        {
            // 无需设置！
        }
    }

    public int CurrentRewardLevel
    {
        get
        {
            return _lvSys.CurrentLevel;
        }
    }

    /// <summary>
    /// Only levels 1 to 3 have a config factor; level 0 or any other value gives 0, so there is no
    /// reward.
    /// </summary>
    public float CurrentRewardFactor
    {
        get
        {
            if (CurrentRewardLevel == 1)
                return XUtil.GetGGC().Style_SoulFactorLv1;
            else if (CurrentRewardLevel == 2)
                return XUtil.GetGGC().Style_SoulFactorLv2;
            else if (CurrentRewardLevel == 3)
                return XUtil.GetGGC().Style_SoulFactorLv3;
            return 0f;
        }
    }

    /// <summary>
    /// The color lags one step behind the level: level 0 uses color 1 and level 2 uses color 3. Any
    /// other level is shown in white.
    /// </summary>
    public Color CurrentProgressBarColor
    {
        get
        {
            if (CurrentRewardLevel == 0)
                return XUtil.GetGGC().Style_ProgressBarColor1;
            else if (CurrentRewardLevel == 1)
                return XUtil.GetGGC().Style_ProgressBarColor2;
            else if (CurrentRewardLevel == 2)
                return XUtil.GetGGC().Style_ProgressBarColor3;
            return Color.white;
        }
    }

    public int CurrentValidReward
    {
        get
        {
            // The result is the base souls times the factor, rounded. For example, 100 souls with
            // a factor of 1.5 give 150, and at level 0 the result is 0.
            int valueInFloat = Mathf.RoundToInt(_baseTotalSouls * CurrentRewardFactor);
            return valueInFloat;
        }
    }

    public void Update(float deltaTime)
    {
    }

    private void DoClear()
    {
    }

    public void Reset()
    {
    }

    public void ClearAccount()
    {
    }

    public void BattleStyleEvent(EEvent e)
    {
    }

    void OnRewardLevelChanged(int level)
    {

    }

    LevelSystem _lvSys;
    int _baseTotalSouls = 0;
    bool _reseted = false;

    bool _waitingForClear = false;
    float _clearAccountDelayTimer = 0;

    Dictionary<int, int> _battleStyleEvents = new Dictionary<int, int>();  // 由 战斗事件类型，到 这种事件完成的积分的维度
}
