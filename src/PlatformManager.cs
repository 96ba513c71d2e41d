/*
 * Wraps Steam user stats and achievements, through Steamworks.NET, behind a manager singleton
 * keyed by the EAchievement and EStat enums. InitExecute adds a SteamManager component to a lazily
 * created GameObject, and it reports success only when Steam has initialized and the subscription
 * check passes. The interface methods check SteamManager.Initialized before calling Steam and
 * return false otherwise. Enum values are passed by their ToString names, so each member name must
 * match the API name configured for the app. Writes are stored immediately through StoreStats.
 */
using UnityEngine;
using System;
using Steamworks;

[Serializable]
public enum EAchievement
{
    /// <summary>
    /// The member names are sent to Steam as achievement API names, and
    /// ResetAllStatsAndAchievements clears every name listed here, so renaming a member changes
    /// which achievement it drives.
    /// </summary>
    LYC_BOSS_XueLingJuYuan,
    LYC_BOSS_RenMianYu,
    LYC_BOSS_QingMianNingGui,
    LYC_BOSS_EXiuLuo,
    LYC_BOSS_ChuShi,
    LYC_BOSS_SanMianLuoCha,
    LYC_BOSS_YuanLingShuYao,
    LYC_BOSS_QianZhiZhangMo,
    LYC_BOSS_LongShen,
    LYC_BOSS_YinXiaoWei,
    LYC_BOSS_XiWuHou,
    LYC_BOSS_BaiDuFuRen,
    LYC_BOSS_XiaoWang,
    LYC_BOSS_ZhangHuaiZhou,
    XHX_BOSS_MangYeCha,
    XHX_BOSS_MiLuLiShi,
    XHX_BOSS_QuanYao,
    XHX_BOSS_HeiJiangJun,
    XHX_BOSS_TangMing,
    XHX_BOSS_HaiGuLuoHan,
    XHX_BOSS_YeChaGuiJiang,
    XHX_BOSS_WuTouXiaoWei,
    XHX_BOSS_GuiFo,
    XHX_BOSS_XueYiKuiLei,
    XHX_BOSS_FuZiKuiLei,
    XHX_BOSS_XueMo,
    XHX_BOSS_HunDun,
    EvadeDuringDying,
    BlockDuringDying,
    BlockBulletMultipleTimes,
    Dispel3EnemiesOrMoreAtOnce,
    TopLevel_LYC,
    TopLevel_XHX,
    LYC_All_Hard_Challenges,
    XHX_All_Hard_Challenges,
    Clear_LYC,
    ClearWithoutUpgrade,
    ClearWithLimitedHeal,
    ClearWithoutExSupply,
    Clear_XHX,
}

public sealed class PlatformManager : ManagerSingleton<PlatformManager>
{
    private const uint SteamAppIdPlaceholder = 0u;

    private GameObject _obj;
    protected override bool InitExecute()
    {

        // SteamManager must exist on a GameObject before SteamManager.Initialized is read on the
        // next lines.
        PlatformManagerObject.AddComponent<SteamManager>();

        var isInit = false;
        if (SteamManager.Initialized)
        {
            var steamAppId = SteamUtils.GetAppID();
            //isInit validate
            if (SteamApps.BIsSubscribedApp(new AppId_t(SteamAppIdPlaceholder)))
            {
                // IsUpdating is switched on only on this successful path.
                isInit = true;
                IsUpdating = true;
            }
        }
        return isInit;
    }

    public GameObject PlatformManagerObject
    {
        get
        {
            // Unity's null check is also true for a destroyed object, so a new holder is created
            // after the old one is destroyed.
            if (_obj == null)
            {
                _obj = new GameObject("PlatformManagerObject");
            }
            return _obj;
        }

    }

    #region interface func

    public bool GetAchievement(EAchievement ach, out bool unlocked)
    {
        unlocked = false;
        if (SteamManager.Initialized)
        {
            // unlocked keeps false whenever this returns false without calling Steam.
            var ret = SteamUserStats.GetAchievement(ach.ToString(), out unlocked);
            return ret;
        }
        return false;
    }
    public bool SetAchievement(EAchievement ach)
    {
        // StoreStats is called only when Steam accepts the achievement.
        if (SteamManager.Initialized && SteamUserStats.SetAchievement(ach.ToString()))
        {
            SteamUserStats.StoreStats();
            return true;
        }
        return false;
    }
    public bool ClearAchievement(EAchievement ach)
    {
        if (SteamManager.Initialized && SteamUserStats.ClearAchievement(ach.ToString()))
        {
            SteamUserStats.StoreStats();
            return true;
        }
        return false;
    }
    public bool SetStat(EStat stat, int iValue)
    {
        if (SteamManager.Initialized)
        {
            var ret = SteamUserStats.SetStat(stat.ToString(), iValue);
            // Unlike the achievement setters, this calls StoreStats even when SetStat reports
            // failure.
            SteamUserStats.StoreStats();
            return ret;
        }
        return false;
    }
    public bool SetStat(EStat stat, float fValue)
    {
        if (SteamManager.Initialized)
        {
            var ret = SteamUserStats.SetStat(stat.ToString(), fValue);
            SteamUserStats.StoreStats();
            return ret;
        }
        return false;
    }

    public bool GetStat(EStat stat, out int iValue)
    {
        iValue = 0;
        if (SteamManager.Initialized)
        {
            var ret = SteamUserStats.GetStat(stat.ToString(), out iValue);
            return ret;
        }
        return false;
    }
    public bool GetStat(EStat stat, out float fValue)
    {
        fValue = 0;
        if (SteamManager.Initialized)
        {
            var ret = SteamUserStats.GetStat(stat.ToString(), out fValue);
            return ret;
        }
        return false;
    }

    public bool IncreaseStat(EStat stat, int amount = 1)
    {
        int iValue= 0;

        // Reads, adds and writes back; for example, a stored 4 with amount 1 is written as 5, and
        // a failed read writes nothing.
        if (SteamManager.Initialized && GetStat(stat, out iValue))
        {
            iValue += amount;
            return SetStat(stat, iValue);
        }
        return false;
    }

    public bool IncreaseStat(EStat stat, float amount)
    {
        float fValue = 0.0f;

        // Calls the float overload of GetStat, so the stat must be a float stat on the Steam side.
        if (SteamManager.Initialized && GetStat(stat, out fValue))
        {
            fValue += amount;
            return SetStat(stat, fValue);
        }
        return false;
    }

    public bool ResetAllStatsAndAchievements()
    {
        // The true argument asks Steam to reset achievements as well; the method returns true
        // whatever the Steam calls report.
        SteamUserStats.ResetAllStats(true);
        foreach (var item in Enum.GetNames(typeof(EAchievement)))
            SteamUserStats.ClearAchievement(item);
        return true;
    }
    #endregion
}
