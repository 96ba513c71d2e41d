/*
 * Static helpers for a Unity game: checksum checks on 18-character identity numbers, lookups into
 * the global and release configs through singletons, names for asset bundles, events and
 * localisation ids, mapping of attack types to combat events and shield costs, world-to-UI
 * projection, and data file reading and writing. Most methods keep no state and read live game
 * state through Singleton<T>.Instance, so the managers and the current protagonist save data must
 * already exist. The only cached state is the aspect stored on the first successful read of
 * GameAspect, which ResolutionAspect, WorldToUIPos and CanRenderSpine build on. Resource
 * preparation can recurse, because a monster's skills can summon monsters; the object-pool channel
 * claimed first ends the repetition. Saved JSON data goes through Rijndael encryption in
 * SaveJDIToFile and comes back through DecryptStringFromBytes in ReadJDIFromFile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Text;
using UnityEngine;

/// <summary>
/// 工具类，提供各种游戏中常用的工具方法
/// </summary>
public static class XUtil
{
    #region 身份证相关

    /// <summary>
    /// 校验身份证是否合法
    /// </summary>
    /// <param name="cardNumber"></param>
    /// <returns></returns>
    public static bool IsIdCardNumberValid(string cardNumber)
    {
        // Null or empty input is rejected before any indexing, so cardNumber[17] below can never
        // be out of range.
        if(!string.IsNullOrEmpty(cardNumber))
        {
            if(cardNumber.Length == 18)
            {
                // Each of the first 17 characters must be a decimal digit and is multiplied by the
                // weight at the same position; the 18th character is the check character compared
                // below.
                int[] Wi = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
                int sum = 0;
                for(int i=0; i<Wi.Length; i++)
                {
                    int current = 0;
                    // Parsing one character at a time means a sign or letter in the first 17
                    // positions fails TryParse and returns false at once.
                    if(int.TryParse(cardNumber.Substring(i,1), out current))
                    {
                        sum += current * Wi[i];
                    }
                    else
                    {
                        return false;
                    }
                }

                // The weighted sum modulo 11 picks the expected check character. Example:
                // seventeen '1' digits sum to the total of the weights, 100, and 100 % 11 = 1
                // selects '0', so "111111111111111110" passes.
                int index = sum % 11;
                char[] uniqueReference = { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };
                char validCharacter = uniqueReference[index];
                // The comparison is case-sensitive against uppercase 'X', so a lowercase 'x' check
                // character is rejected.
                return cardNumber[17] == validCharacter;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    #endregion

    #region Get Something Helper
    /// <summary>
    /// Returns the global config held by ManagerRoot; most config getters below go through this, so
    /// ManagerRoot must exist before they are called.
    /// </summary>
    public static GameGlobalConfig GetGGC()
    {
        return Singleton<ManagerRoot>.Instance.GlobalCfg;
    }

    public static GameReleaseConfig GetRealseCfg()
    {
        return Singleton<ManagerRoot>.Instance.ReleaseCfg;
    }

    /// <summary>
    /// Copies the release config's language names one by one into a new array, so callers can
    /// change the result without touching the config. A null MultipleLanguageName throws at its
    /// Length.
    /// </summary>
    public static string[] GetMultipLanguage()
    {
        List<string> nameList = new List<string>();
        GameReleaseConfig releaseCfg = GetRealseCfg();
        string[] langArray = releaseCfg.MultipleLanguageName;
        string name = "";
        for (int i = 0; i < langArray.Length; i++)
        {
            name = langArray[i];
            nameList.Add(name);
        }
        return nameList.ToArray();
    }
    #endregion
    #region 游戏配置相关
    #region 平台类型

    /// <summary>
    /// 当前平台是否为PS4
    /// </summary>
    /// <returns></returns>
    public static bool IsPlatformPS4()
    {
        // Also true on PSM and PSP2, not only on PS4.
        return Application.platform == RuntimePlatform.PS4
            || Application.platform == RuntimePlatform.PSM
            || Application.platform == RuntimePlatform.PSP2;
    }

    /// <summary>
    /// Returns false when no protagonist save data is loaded, instead of throwing.
    /// </summary>
    public static bool IsSaveMultiWorld()
    {
        bool result = false;
        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        if (data != null)
        {
            result = data.IsInMultiWorlds;
        }
        return result;
    }
    #endregion

    #region 时间相关

    public static string GetHMS(float time, bool bMs = false)
    {
        // Whole seconds are split into hours, minutes and seconds. Example: 3725.5 gives 1, 2 and
        // 5, and with bMs the fraction .5 gives 500, so the result is "01:02:05.500". D2 is only a
        // minimum width, so 100 hours or more print with three digits.
        int sec = Mathf.FloorToInt(time);
        int hours = (int)sec / 3600;
        int mins = (int)(sec - hours * 3600) / 60;
        int secs = sec - (int)hours * 3600 - (int)mins * 60;
        if (!bMs)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, mins, secs);
        }

        int ms = Mathf.FloorToInt((time - sec) * 1000);
        return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", hours, mins, secs, ms);
    }
    #endregion

    #region 摄像机屏幕占比
    /// <summary>
    /// 计算出适配16:9的游戏画面摄像机Rect
    /// </summary>
    /// <param name="width">当前分辨率宽度</param>
    /// <param name="height">当前分辨率高度</param>
    /// <returns></returns>
    public static Rect GetCameraValidRectByFullSrceenResolution(float width, float height)
    {
        // realAspect is the 16:9 target divided by the screen aspect: below 1 the screen is wider
        // than 16:9, above 1 it is narrower.
        float aspect = width / height;
        float target = 16 / 9f;
        float realAspect = target / aspect;
        if (XMath.GapInRange(realAspect, 1.0f, 0.01f))
        {
            // When XMath.GapInRange(realAspect, 1, 0.01) holds, the whole viewport is used.
            return new Rect(0f, 0f, 1f, 1f);
        }
        else if (realAspect < 1f)
        {
            // Wider screen, so bars go left and right. Example: 2560x1080 gives an aspect of about
            // 2.37, realAspect 0.75 and gap 0.125, so the camera covers x from 0.125 to 0.875 at
            // full height.
            float gap = (1f - realAspect) * 0.5f;
            return new Rect(gap, 0f, realAspect, 1f);
        }
        else if (realAspect > 1f)
        {
            // Narrower screen: the inverse is the height fraction. Example: 1600x1200 gives
            // realAspect 1.333, inverted to 0.75, gap 0.125, so the camera covers y from 0.125 to
            // 0.875 at full width.
            realAspect = 1f / realAspect;
            float gap = (1f - realAspect) * 0.5f;
            return new Rect(0f, gap, 1f, realAspect);
        }

        // Fallback for values that match none of the branches above, such as NaN when width and
        // height are both zero.
        return new Rect(0f, 0f, 1f, 1f);
    }
    #endregion

    #region Prefab相关
    /// <summary>
    /// Both separator styles are searched, so paths written with either slash are split.
    /// </summary>
    private static char[] s_SearchMark = { '/', '\\' };

    public static string GetPrefabName(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }
        // Example: "Prefabs/Characters/Boss" gives "Boss"; a path with no separator returns an
        // empty string, not the path itself.
        var index = path.LastIndexOfAny(s_SearchMark);
        return index == -1 ? string.Empty : path.Substring(index + 1);
    }
    #endregion

    #region 事件名称
    public static string EVENT_ChapterEventName = "章节编号";
    public static string GetChapterIndexEventName(EProtagnist protagnist)
    {
        // Any protagonist other than the two listed gets an empty event name; GetClearEventName
        // does the same.
        switch (protagnist)
        {
            case EProtagnist.LuYunChuan:
                return "LYC_章节编号";
            case EProtagnist.XiaHouXue:
                return "XHX_章节编号";
        }
        return string.Empty;
    }

    public static string GetClearEventName(EProtagnist protagnist)
    {
        switch (protagnist)
        {
            case EProtagnist.LuYunChuan:
                return "LYC_通关";
            case EProtagnist.XiaHouXue:
                return "XHX_通关";
        }
        return string.Empty;
    }

    public static string EVENT_LYC_InstancePrefix = "LYC_instance";
    public static string EVENT_XHX_InstancePrefix = "XHX_instance";
    #endregion

    #region 音频AssetBundle名称获取

    public static string GetBaseAudioABName()
    {
        return GetGGC().BaseAudioABName;
    }

    public static string GetUIAudioABName()
    {
        return GetGGC().UIAudioABName;
    }

    public static string GetAudioABNameByCharacter()
    {
        return GetGGC().CharacterAudioABName;
    }

    /// <summary>
    /// The chapter index is appended with no range check, e.g. (LuYunChuan, 2) gives
    /// "MapChapter_lyc2".
    /// </summary>
    public static string GetMapABNameByCurrentChapter(EProtagnist protagnist, int chapterIndex)
    {
        switch (protagnist)
        {
            case EProtagnist.LuYunChuan:
                return string.Format("MapChapter_lyc{0}", chapterIndex);
            case EProtagnist.XiaHouXue:
                return string.Format("MapChapter_xhx{0}", chapterIndex);
        }
        return string.Empty;
    }

    public static string GetAudioABNameByCurrentChapter()
    {
        // A chapter index of -1 returns an empty name before the save data is consulted.
        if (Singleton<StageManager>.Instance.CurrChapterIndex == -1)
        {
            return string.Empty;
        }

        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        if(data != null)
        {
            switch (data.CharacterEnum)
            {
                case EProtagnist.LuYunChuan:
                    {
                        // Only chapters 0 to 3 have an audio bundle name; other indices, other
                        // protagonists and missing save data all end with an empty string.
                        switch(Singleton<StageManager>.Instance.CurrChapterIndex)
                        {
                            case 0:
                                return "audios_lyc_ch0";
                            case 1:
                                return "audios_lyc_ch1";
                            case 2:
                                return "audios_lyc_ch2";
                            case 3:
                                return "audios_lyc_ch3";
                        }
                        return string.Empty;
                    }
                case EProtagnist.XiaHouXue:
                    {
                        switch (Singleton<StageManager>.Instance.CurrChapterIndex)
                        {
                            case 0:
                                return "audios_xhx_ch0";
                            case 1:
                                return "audios_xhx_ch1";
                            case 2:
                                return "audios_xhx_ch2";
                            case 3:
                                return "audios_xhx_ch3";
                        }
                        return string.Empty;
                    }
            }
        }
        return string.Empty;
    }
    #endregion

    #region 限时挑战模式

    public static int GetTimeAttackModeCodeBySetting(EProtagnist protag, ETimeAttackMode TAMode)
    {
        // The code is a plain sum, and PickProtagCodeAndTAMode_By_TimeAttackModeCode can recover
        // both parts only when the protagonist value is a multiple of 1000 and the mode value lies
        // in 0 to 999. Example: 2000 + 3 = 2003.
        return (int)protag + (int)TAMode;
    }
    #endregion

    #region 战斗逻辑相关
    /// <summary>
    /// 按当前难度的，攻击力系数
    /// </summary>
    /// <returns></returns>
    public static float GetAttackFactorByDifficulty()
    {
        // Difficulty 0 and 2 use the easy and hard factors from the global config; every other
        // value, including 1, gives a factor of 1. CurrProtagData must be non-null here, or a
        // NullReferenceException is thrown.
        if(Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == 0)
        {
            return GetGGC().EasyEnemyAtkFactor;
        }

        if (Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty == 2)
        {
            return GetGGC().HardEnemyAtkFactor;
        }

        return 1;
    }

    /// <summary>
    /// 拆出EProtag & ETimeAttackMode
    /// </summary>
    /// <param name="TAModeCode"></param>
    /// <param name="protag"></param>
    /// <param name="TAMode"></param>
    public static void PickProtagCodeAndTAMode_By_TimeAttackModeCode(int TAModeCode, out EProtagnist protag, out ETimeAttackMode TAMode)
    {
        // Integer division followed by multiplication keeps only the thousands, e.g. 2003 / 1000 *
        // 1000 = 2000, and the remainder 3 becomes the mode; negative codes truncate toward zero.
        protag = (EProtagnist)(TAModeCode / 1000 * 1000);
        TAMode = (ETimeAttackMode)(TAModeCode - (int)protag);
    }
    #endregion
    #region 游戏数值计算
    /// <summary>
    /// 计算当前等级下的成长属性值
    /// </summary>
    public static float CalculateGrowedValue(int level, float baseValue, float linearGrow, float powerGrow)
    {
        // Level 1 and below use offset 0, so they return baseValue unchanged.
        int levelOffet = (level - 1) < 0 ? 0 : (level - 1);
        // Exponential growth on the base plus linear growth on top. Example: level 3, base 10,
        // linearGrow 2 and powerGrow 1.1 give offset 2 and 10 * 1.21 + 2 * 2 = 16.1.
        return (float)(baseValue * Math.Pow(powerGrow, levelOffet) + linearGrow * levelOffet);
    }

    public static float CalculateEP(int level)
    {
        // Returns 100 whatever the level.
        return 100;
    }

    /// <summary>
    /// 计算当前等级拥有的技能点总数量
    /// </summary>
    /// <param name="level">等级</param>
    /// <returns></returns>
    public static int CalculateSkillPointCountAtLevel(int level)
    {
        // Example: level 1 gives 6 points.
        return level + 5;
    }
    #endregion

    #region 游戏进度数据
    public static int GetCurrentProtagnistLevel()
    {
        return Singleton<SaveDataManager>.Instance.CurrProtagData.Level;
    }
    #endregion
    #region 角色相关
    /// <summary>
    /// 根据移动距离和移动时间计算初速度
    /// </summary>
    /// <param name="fallOff">如果勾选该项，假定为先快后慢的带衰减移动</param>
    public static float CalculateForceMoveStartSpeed(float moveDistance, float moveDuration = 0.2f, bool fallOff = true)
    {
        // Durations under 0.01 s are raised to 0.01 s, so the division below cannot divide by zero
        // or blow up.
        moveDuration = Mathf.Max(0.01f, moveDuration);
        // For a speed that falls linearly to zero the average is half the start speed, so the
        // start speed is doubled. Example: 1 unit in 0.2 s gives 5 without falloff and 10 with it.
        return moveDistance / moveDuration * (fallOff ? 2 : 1);
    }
    #endregion
    #region 数值类型转换
    /// <summary>
    /// 将float值转换成特定格式的百分比字符串
    /// </summary>
    public static string GetPercentStringFromValue(float value, string paddingMode = "0.0")
    {
        // Formats with the pattern "0.0", so 0.256 becomes "25.6%".
        return (value * 100).ToString("0.0") + "%";
    }
    #endregion
    #region 翻译相关
    public static int GetEquipmentNameLanguageId(int equipId)
    {
        // Ids are spaced 10 apart per entry, so a name (offset 0) and its description (offset 1)
        // share a slot; e.g. equipment 12 gives 100120 and 100121. The item, skill, mission and
        // buff getters below follow the same layout with their own base.
        return 100000 + equipId * 10;
    }

    public static int GetEquipmentDescriptionLanguageId(int equipId)
    {
        return 100001 + equipId * 10;
    }

    public static int GetItemNameLanguageId(int itemId)
    {
        return 200000 + itemId * 10;
    }

    public static int GetItemDescriptionLanguageId(int itemId)
    {
        return 200001 + itemId * 10;
    }

    public static int GetPageNameLanguageId(int pageId)
    {
        // Pages use no multiplier, so page 5 gives 300005.
        return 300000 + pageId;
    }

    public static int GetSkillNameLanguageId(int skillId)
    {
        return 2000000 + skillId * 10;
    }

    public static int GetSkillDescriptionLanguageId(int skillId)
    {
        return 2000001 + skillId * 10;
    }

    public static int GetMissionNameLanguageId(int missionId)
    {
        return 700000 + missionId * 10;
    }

    public static int GetMissionDescriptionLanguageId(int missionId)
    {
        return 700001 + missionId * 10;
    }

    public static int GetBuffNameLanguageId(int buffId)
    {
        return 6000000 + buffId * 10;
    }

    public static int GetBuffDescriptionLanguageId(int buffId)
    {
        return 6000001 + buffId * 10;
    }

    public static int GetMonsterDesc(int monsterId)
    {
        // Monster description and guide ids use the same ×10 layout with no base: monster 7 gives
        // 70 and 71.
        return monsterId * 10;
    }

    public static int GetMonsterGuide(int monsterId)
    {
        return monsterId * 10 + 1;
    }

    public static string GetMonsterIconName(int monsterNameId)
    {
        return Singleton<GameInfo>.Instance.GetMonsterIconName(monsterNameId);
    }
    #endregion
    #region 阵营相关
    public static bool AreOppositeSide(ESideCode code1, ESideCode code2)
    {
        // Any two different side codes count as opposed; there is no neutral case.
        return code1 != code2;
    }
    #endregion
    #region 特效相关
    public static int GetFxId(string fxPath)
    {
        // Scans every effect configuration and returns the id of the first one, in the
        // dictionary's enumeration order, whose non-empty PrefabName occurs anywhere in fxPath; -1
        // means no match. Because matching is by substring, a short prefab name can also match a
        // longer path.
        EffectConfigureObj.EffectConfigureDict dict = ConfigManager.FxConfigs.ConfigDict as EffectConfigureObj.EffectConfigureDict;
        foreach (KeyValuePair<int, EffectConfigure> kvp in dict)
        {
            if (!string.IsNullOrEmpty(kvp.Value.PrefabName) && fxPath.Contains(kvp.Value.PrefabName))
            {
                return kvp.Value.FXId;
            }
        }
        return -1;
    }
    #endregion
    #region 难易相关
    public static int GetDifficultyMLId(EDifficultyType difficulty)
    {
        // Easy and Normal map to 1304 and 1305; any other value, including Hard, maps to 1306.
        return difficulty == EDifficultyType.Easy ? 1304 : difficulty == EDifficultyType.Normal ? 1305 : 1306;
    }

    public static int NextDifficulty(EDifficultyType difficulty, bool increase)
    {
        int difficultyInt = (int)difficulty;
        int nextDifficulty = difficultyInt + (increase ? 1 : -1);
        // The step is clamped to 0 to 2, so raising from 2 stays at 2 and lowering from 0 stays at
        // 0; the result is returned as an int, not as the enum.
        return Mathf.Clamp(nextDifficulty, 0, 2);
    }
    #endregion

    #region 阵营
    public static ESideCode GetOppositeSideCode(ESideCode code)
    {
        // Any code other than Player, not only Monster, maps to Player.
        return code == ESideCode.Player ? ESideCode.Monster : ESideCode.Player;
    }
    #endregion

    #region 战斗相关

    /// <summary>
    /// 根据攻击类型获得触发的战斗事件类型
    /// </summary>
    public static ECombatEventType GetAttackCombatEvent(EAttackType atkType)
    {
        // Attack types with no case here, such as the spell types and Mark, fall back to the plain
        // Attack event.
        switch (atkType)
        {
            case EAttackType.NormalAtk:
                return ECombatEventType.Attack;
            case EAttackType.FatalAtk:
                return ECombatEventType.FatalAttack;
            case EAttackType.DodgeAtk:
                return ECombatEventType.NormalDodgeAttack;
            case EAttackType.BlockAtk:
                return ECombatEventType.BlockAttack;
            case EAttackType.SlaughterAtk:
                return ECombatEventType.SlaughterAttack;
            case EAttackType.AirAttack:
                return ECombatEventType.AirAttack;
            case EAttackType.FallAttack:
                return ECombatEventType.FallAttack;
            case EAttackType.NiceDodgeAtk://完美闪避反击
                return ECombatEventType.NiceDodgeAttack;
        }
        return ECombatEventType.Attack;
    }

    /// <summary>
    /// 根据攻击类型获得触发的被击战斗事件类型
    /// </summary>
    public static ECombatEventType GetHitCombatEvent(EAttackType atkType)
    {
        // Types with no case here fall back to AttackHit.
        switch (atkType)
        {
            case EAttackType.NormalAtk:
                return ECombatEventType.AttackHit;
            case EAttackType.FatalAtk:
                return ECombatEventType.FatalAttackHit;
            case EAttackType.DodgeAtk:
                return ECombatEventType.NormalDodgeAttackHit;
            case EAttackType.BlockAtk:
                return ECombatEventType.BlockAttackHit;
            case EAttackType.SpellAtk:
                return ECombatEventType.SpellHit;
            case EAttackType.SpellAtk1:
                return ECombatEventType.SpellHit1;
            case EAttackType.SpellAtk2:
                return ECombatEventType.SpellHit2;
            case EAttackType.SpellAtk3:
                return ECombatEventType.SpellHit3;
            case EAttackType.SpellAtk4:
                return ECombatEventType.SpellHit4;
            case EAttackType.SpellAtk5:
                return ECombatEventType.SpellHit5;
            case EAttackType.SlaughterAtk:
                return ECombatEventType.SlaughterAttackHit;
            case EAttackType.AirAttack:
                return ECombatEventType.AirAttackHit;
            case EAttackType.FallAttack:
                return ECombatEventType.FallAttackHit;
            case EAttackType.NiceDodgeAtk://完美闪避反击
                return ECombatEventType.NiceDodgeAttackHit;
            case EAttackType.Mark://无视无敌命中，仅供客户端行为动作强制设定，不可配于被气功、怪物技能AbilityData
                return ECombatEventType.MarkHit;
        }
        return ECombatEventType.AttackHit;
    }

    /// <summary>
    /// 计算当前护盾的耐久损耗
    /// </summary>
    public static int GetShieldConsumeByAttackType(EAttackType attackType)
    {
        // For XiaHouXue every shield cost is scaled by the XHX factor from the global config;
        // other protagonists use 1. CurrProtagData must be loaded.
        float factor = Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum == EProtagnist.XiaHouXue ? GetGGC().XHX_ShieldDamageFactor : 1;
        float damage = 0;
        switch (attackType)
        {
            case EAttackType.NormalAtk:
            case EAttackType.DodgeAtk:
            case EAttackType.AirAttack:
                damage = GetGGC().Shield_NormalAttackDamage * factor;
                break;
            case EAttackType.FatalAtk:
                damage = GetGGC().Shield_FatalAttackDamage * factor;
                break;
            case EAttackType.SlaughterAtk:
                damage = GetGGC().Shield_SplitDamage * factor;
                break;
            case EAttackType.NiceDodgeAtk:
                damage = GetGGC().Shield_NiceDodgeAttackDamage * factor;
                break;
            case EAttackType.BlockAtk:
                damage = GetGGC().Shield_BlockAttackDamage * factor;
                break;
            case EAttackType.FallAttack:
                damage = GetGGC().Shield_JumpSplitDamage * factor;
                break;
            case EAttackType.SpellAtk:
            case EAttackType.SpellAtk1:
            case EAttackType.SpellAtk2:
            case EAttackType.SpellAtk3:
            case EAttackType.SpellAtk4:
            case EAttackType.SpellAtk5:
                damage = GetGGC().Shield_SpellDamage * factor;
                break;
            // Attack types with no shield cost in this switch, such as Mark, consume nothing.
            default:
                return 0;
        }
        // The cast truncates toward zero, e.g. a cost of 10 with factor 0.75 gives 7.5 and then 7.
        return (int)damage;
    }
    #endregion
    #endregion

    #region 颜色操作
    /// <summary>
    /// Extension method that returns a new Color with only alpha changed; Color is a value type, so
    /// the caller's value is untouched.
    /// </summary>
    public static Color SetColorAlpha(this Color c, float a)
    {
        return new Color(c.r, c.g, c.b, a);
    }
    #endregion
    #region 游戏世界相关
    public static Vector2 GetRandomPositionAround2D(Vector2 originPos, float randomRadius)
    {
        // Offsets are drawn independently on each axis, so points fall in a square of side 2 *
        // randomRadius, not a circle; its corners lie up to randomRadius times √2 from the origin.
        return originPos + new Vector2(UnityEngine.Random.Range(-randomRadius, randomRadius), UnityEngine.Random.Range(-randomRadius, randomRadius));
    }

    public static Vector3 GetRandomPositionAround3D(Vector3 originPos, float randomRadius)
    {
        return originPos + new Vector3(UnityEngine.Random.Range(-randomRadius, randomRadius), UnityEngine.Random.Range(-randomRadius, randomRadius), UnityEngine.Random.Range(-randomRadius, randomRadius));
    }
    #endregion
    #region 屏幕相关
    /// <summary>
    /// Cache behind GameAspect; Vector2.zero means it has not been computed yet.
    /// </summary>
    private static Vector2 _gameAspect = Vector2.zero;
    public static Vector2 GameAspect
    {
        get
        {
            // Computed on the first read once the UI camera exists; until then the getter returns
            // zero and tries again on each read. Once set it is never recomputed, so later
            // resolution changes are not reflected.
            if (_gameAspect == Vector2.zero)
            {
                Camera uiCamera = Singleton<UIManager>.Instance.UICamera;
                if (uiCamera)
                {
                    _gameAspect = GetAspect(uiCamera.aspect);
                }
            }
            return _gameAspect;
        }
    }
    public static Vector2 ResolutionAspect
    {
        get
        {
            // Scales the canvas reference resolution so that its aspect matches the game's.
            // Example: a 1920x1080 reference (16:9) on a 21:9 screen is scaled by (21/16, 9/9),
            // giving 2520x1080.
            Vector2 resolution = Singleton<UIManager>.Instance.UICanvasScaler.referenceResolution;
            Vector2 aspect = GetAspect(resolution.x / resolution.y);
            resolution.Scale(new Vector2(GameAspect.x / aspect.x, GameAspect.y / aspect.y));
            return resolution;
        }
    }

    public static Vector2 GetAspect(float aspect)
    {
        // Ratios snap down to the nearest supported class: 2.33 and above is 21:9, 1.77 up to that
        // is 16:9, 1.6 up to that is 5:3, and anything narrower, such as 1.5, is 4:3. Example:
        // 16:10 (1.6) becomes 5:3.
        if (aspect >= 2.33f)
        {
            return new Vector2(21, 9);
        }
        else if (aspect >= 1.77f)
        {
            return new Vector2(16, 9);
        }
        else if (aspect >= 1.6f)
        {
            return new Vector2(5, 3);
        }
        else
        {
            return new Vector2(4, 3);
        }
    }

    public static bool CanRenderSpine(Vector3 worldPos)
    {
        // WorldToUIPos puts the screen centre at 0, so an on-screen point lies within half the
        // resolution on each axis; the 0.55 factor adds a 5% margin past each edge. The limit uses
        // the raw reference resolution, while the position is scaled by ResolutionAspect.
        Vector3 spineUIPos = WorldToUIPos(worldPos);
        Vector2 screenAdjustResolution = Singleton<UIManager>.Instance.UICanvasScaler.referenceResolution * .55f;
        return Mathf.Abs(spineUIPos.x) < screenAdjustResolution.x && Mathf.Abs(spineUIPos.y) < screenAdjustResolution.y;
    }

    public static Vector3 WorldToUIPos(Vector3 worldPos)
    {
        // Viewport coordinates run from 0 to 1 across the camera of the camera controller's
        // target.
        Vector3 relativeScreenPoint = Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraComp.WorldToViewportPoint(worldPos);
        // Subtracting 0.5 puts the screen centre at the origin; z is only doubled and is not
        // scaled afterwards. Example: viewport x 0.75 with a ResolutionAspect 1920 wide gives 0.25
        // * 1920 = 480.
        relativeScreenPoint = new Vector3(relativeScreenPoint.x - 0.5f, relativeScreenPoint.y - 0.5f, relativeScreenPoint.z * 2);
        relativeScreenPoint.Scale(new Vector3(ResolutionAspect.x, ResolutionAspect.y, 1f));
        return relativeScreenPoint;
    }

    //测试存在于镜头中
    public static bool VisibleInScreen(Bounds bounds)
    {
        // Without a camera controller everything counts as visible, so callers keep drawing
        // instead of culling.
        if(Singleton<ManagerRoot>.Instance.CameraCtrl)
        {
            return GeometryUtility.TestPlanesAABB(Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraPlanes, bounds);
        }

        return true;
    }

    public static void CaculateArrowInRect2D(Vector2 targetPosition, Vector2 maxRect, Vector2 minRect, ref Vector3 arrowPosition, ref Quaternion arrowRotation)
    {
        // The target is clamped into the rectangle between minRect and maxRect, and the arrow's
        // direction is then measured from the origin.
        arrowPosition = Vector2.Min(maxRect, Vector2.Max(minRect, targetPosition));
        // Vector2.Angle is unsigned, 0 to 180 degrees from up; the dot product with right below
        // supplies the side.
        float angle = Vector2.Angle(Vector2.up, arrowPosition);

        float dotResult = Vector2.Dot(Vector2.right, arrowPosition.normalized);
        // Points to the right get a negative z rotation, i.e. clockwise. Example: a clamped
        // position of (1, 1) gives 45 degrees and a positive dot, so -45 degrees.
        arrowRotation = Quaternion.Euler(Vector3.forward * (dotResult >= 0 ? -angle : angle));
    }
    #endregion
    #region Game Optimization Part
    //计算骨骼动画LOD
    public static float CalculateSpineSkelUpdateInterval(Bounds bouns, Vector2 position)
    {
        //如果在包围盒里，特殊处理，以玩家为中心
        if (position.x > bouns.min.x && position.x < bouns.max.x && position.y > bouns.min.y && position.y < bouns.max.y)
        {
            // Inside the bounds on x and y the nearest tick rate is used at once; z is not
            // checked.
            return Singleton<GameOptimization>.Instance.GetSpineTickNear();
        }

        // The 2D position becomes a Vector3 with z 0 for Bounds.ClosestPoint, and the z of the
        // result is dropped when it is passed back as a Vector2.
        Vector3 localPoint = bouns.ClosestPoint(position);
        return CalculateSpineSkelUpdateInterval(localPoint, position);
    }

    //计算骨骼动画LOD
    public static float CalculateSpineSkelUpdateInterval(Vector2 localPos, Vector2 position)
    {
        Vector2 distanceV2 = localPos - position;
        // Squared lengths are compared with squared thresholds to avoid a square root. Example:
        // with near 5 and mid 15, a distance of 10 gives 100, not under 25 but under 225, so the
        // mid tick rate is returned.
        float sqrMag = distanceV2.sqrMagnitude;
        if (sqrMag < (Singleton<ManagerRoot>.Instance.ReleaseCfg.SpineLODDistanceNear * Singleton<ManagerRoot>.Instance.ReleaseCfg.SpineLODDistanceNear))
        {
            return Singleton<GameOptimization>.Instance.GetSpineTickNear();
        }

        if (sqrMag < (Singleton<ManagerRoot>.Instance.ReleaseCfg.SpineLODDistanceMid * Singleton<ManagerRoot>.Instance.ReleaseCfg.SpineLODDistanceMid))
        {
            return Singleton<GameOptimization>.Instance.GetSpineTickMid();
        }

        return Singleton<GameOptimization>.Instance.GetSpineTickFar();
    }

    /// <summary>
    /// 按怪物ID获得怪物配置，并预先准备获取所需资源
    /// </summary>
    public static bool PrepareResourcesForMonster(int monsterId)
    {
        // Returns false, preparing nothing, when the monster configs are not loaded or the id is
        // unknown.
        if (ConfigManager.MonsterConfigs && ConfigManager.MonsterConfigs.ConfigDict.Contains(monsterId))
        {
            MonsterConfigure monsterCon = ConfigManager.MonsterConfigs.ConfigDict[monsterId];
            string prefabName = "Prefabs/Characters/" + monsterCon.PrefabName;
            // The pool channel for the monster prefab is the marker that this monster has been
            // prepared.
            if (Singleton<ManagerRoot>.Instance.ObjPool.HasChannel(prefabName))
            {
                //已经有新建池，说明真实预加载执行完毕
                return true;
            }
            else
            {
                // The channel is claimed before the effects, bullets and skills are prepared, so a
                // skill that summons this same monster hits the HasChannel check above and stops
                // instead of recursing forever.
                Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel(prefabName);//预先新建一个池
                bool isSprite = false;
                for (int i = 0; i < monsterCon.PreloadFxs.Count; i++)
                {
                    Singleton<FXManager>.Instance.PrepareFx(monsterCon.PreloadFxs[i], isSprite);
                }
                for (int i = 0; i < monsterCon.PreloadSpriteFxs.Count; i++)
                {
                    Singleton<SpriteFxManager>.Instance.PrepareSpriteFx(monsterCon.PreloadSpriteFxs[i], isSprite);
                }
                for (int i = 0; i < monsterCon.PreloadBullets.Count; i++)
                {
                    // Monster bullets are claimed directly as pool channels under
                    // "Prefabs/Bullets/", while bullets from abilities go through
                    // BattleManager2D.PrepareBullet below.
                    Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel("Prefabs/Bullets/" + monsterCon.PreloadBullets[i], 2u);
                }

                //附属技能预加载
                PrepareFxsAndBulletsForSkill(monsterCon.Shield_SkillId);
                // The shield skill is prepared first, then each listed skill, all through the same
                // ability walk.
                foreach (int type in monsterCon.SkillIds)
                {
                    PrepareFxsAndBulletsForSkill(type);
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 按技能ID获得技能配置，并预先准备获取所需资源
    /// </summary>
    public static void PrepareFxsAndBulletsForSkill(int id)
    {
        // A missing id or an entry that is not a SkillData gives null and nothing is prepared;
        // PrepareFxsAndBulletsForBuff does the same with BuffDatas.
        SkillData jdi = ConfigManager.SkillDatas.GetData(id) as SkillData;
        if (jdi)
        {
            PrepareFxAndBulletForAbilities(jdi.AbilityDatas);
        }
    }

    /// <summary>
    /// 按标状态ID获得标状态配置，并预先准备获取所需资源
    /// </summary>
    public static void PrepareFxsAndBulletsForBuff(int id)
    {
        BuffData jdi = ConfigManager.BuffDatas.GetData(id) as BuffData;
        if (jdi)
        {
            PrepareFxAndBulletForAbilities(jdi.AbilityDatas);
        }
    }

    /// <summary>
    /// 根据技能、Buff相关的AbilityData，Prepare其中特效和子弹
    /// </summary>
    /// <param name="abilityDatas"></param>
    public static void PrepareFxAndBulletForAbilities(List<AbilityData> abilityDatas)
    {
        foreach (AbilityData jdi in abilityDatas)
        {
            // Only effect, bullet and summon abilities need resources; every other ability type is
            // skipped. Summons call back into PrepareResourcesForMonster and rely on its
            // pool-channel check to end the recursion.
            if (jdi is AData_PlayFx)
            {
                AData_PlayFx data = jdi as AData_PlayFx;
                // Sprite effects and particle effects are prepared by different managers, keyed by
                // name and by id respectively.
                if (data.IsSpriteFx)
                {
                    Singleton<SpriteFxManager>.Instance.PrepareSpriteFx(data.SpriteFxName, false);
                }
                else
                {
                    Singleton<FXManager>.Instance.PrepareFx(data.ParcicleFxId, false);
                }
            }
            else if (jdi is AData_ShootBullet)
            {
                AData_ShootBullet data = jdi as AData_ShootBullet;
                Singleton<BattleManager2D>.Instance.PrepareBullet(data.BulletName, false);
            }
            else if (jdi is AData_SummonAgent)
            {
                AData_SummonAgent data = jdi as AData_SummonAgent;
                PrepareResourcesForMonster(data.MonsterId);
            }
        }
    }

    public static bool IsChineseCharacter(char ch)
    {
        // Tests the range U+4E00 to U+9FBB inside the CJK Unified Ideographs block; ideographs in
        // other blocks and full-width punctuation return false.
        return ch >= 0x4e00 && ch <= 0x9FBB;
    }
    #endregion
    #region 转码相关

    public static string Mp4FixReplace = "cn";
    #endregion
    #region File Helper
    public static void MakeSureDirectory(string directoryPath)
    {
        // Directory.CreateDirectory also creates any missing parent directories; an empty path
        // makes it throw ArgumentException.
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
    }

    //先查出最后"\\"出现的位置，然后截取
    public static string GetDirectoryPath(string fullPath)
    {
        // Only Path.DirectorySeparatorChar is searched, which is '/' rather than '\\' on
        // non-Windows players; with no separator the index is clamped to 0 and the result is
        // empty. Example: "save/slot1.dat" on such a player gives "save".
        int lastIndex = fullPath.LastIndexOf(Path.DirectorySeparatorChar);
        lastIndex = Math.Max(lastIndex, 0);
        string directoryPath = fullPath.Substring(0, lastIndex);
        return directoryPath;
    }

    public static string ReadStringFromFile(string path)
    {
        // StreamReader defaults to UTF-8 and detects a byte-order mark.
        StreamReader sr = new StreamReader(path);
        string result = sr.ReadToEnd();
        sr.Close();
        return result;
    }

    public static void SaveStringToFile(string path, string content)
    {
        // Replaces any existing file and writes UTF-8 without a byte-order mark.
        StreamWriter sw = new StreamWriter(path);
        sw.Write(content);
        sw.Flush();
        sw.Close();
    }

    /// <summary>
    /// Only the low byte of this int affects EncryptByte, because each XOR result is cast back to a
    /// byte.
    /// </summary>
    private static int _videoKey = 20210428;

    public static byte[] Object2Bytes(object obj)
    {
        // The buffer is sized to the marshalled size of obj, so obj's type must have a layout that
        // Marshal.SizeOf accepts, such as a struct.
        byte[] buff = new byte[Marshal.SizeOf(obj)];
        IntPtr recvPtr = Marshal.UnsafeAddrOfPinnedArrayElement(buff, 0);
        Marshal.StructureToPtr(obj, recvPtr, true);
        return buff;
    }

    public static object Bytes2Object(byte[] buff, Type typ)
    {
        // buff must hold at least Marshal.SizeOf(typ) bytes; the structure is read from its start.
        IntPtr recvPtr = Marshal.UnsafeAddrOfPinnedArrayElement(buff, 0);
        return Marshal.PtrToStructure(recvPtr, typ);
    }

    public static bool ExistsFile(string path)
    {
        return File.Exists(path);
    }

    public static byte[] EncryptByte(byte[] baTarget)
    {
        byte[] baResult = new byte[baTarget.Length];
        for (int i = 0; i < baTarget.Length; i++)
        {
            // XOR with the same key undoes itself, so running EncryptByte on its own output
            // restores the input; the output has the input's length.
            baResult[i] = (byte)(baTarget[i] ^ _videoKey);
        }
        return baResult;
    }

    public static byte[] File2Bytes(string path)
    {
        // A missing file returns null, which File2Object passes on.
        if (!File.Exists(path))
            return null;
        FileInfo fi = new FileInfo(path);
        byte[] buff = new byte[fi.Length];

        FileStream fs = fi.OpenRead();
        // The whole file is read in one call into a buffer of its length; Convert.ToInt32 throws
        // for files larger than int.MaxValue bytes.
        fs.Read(buff, 0, Convert.ToInt32(fs.Length));
        fs.Close();
        return buff;
    }

    public static void Bytes2File(byte[] buff, string savepath)
    {
        // Any old file is deleted first, because FileMode.CreateNew throws if the file exists.
        if (File.Exists(savepath))
        {
            File.Delete(savepath);
        }

        FileStream fs = new FileStream(savepath, FileMode.CreateNew);
        BinaryWriter bw = new BinaryWriter(fs);
        bw.Write(buff, 0, buff.Length);
        bw.Close();
        fs.Close();
    }

    /// <summary>
    /// Null when the file is missing; otherwise the bytes are read back as typ, which must match
    /// the type written by Object2File.
    /// </summary>
    public static object File2Object(string path, Type typ)
    {
        byte[] buff = File2Bytes(path);
        if (buff == null)
        {
            return null;
        }
        return Bytes2Object(buff, typ);
    }

    public static void Object2File(object obj, string path)
    {
        byte[] buff = Object2Bytes(obj);
        Bytes2File(buff, path);
    }

    #region Json Data Item
    /// <summary>
    /// The directory comes from GetDirectoryPath, so path must contain the platform separator.
    /// Serialized text that is empty makes EncryptStringToBytes throw, and File.WriteAllBytes
    /// replaces any existing file.
    /// </summary>
    public static void SaveJDIToFile<T>(string path, T jdi) where T : JsonDataItem
    {
        //1、先保证路径合法
        XUtil.MakeSureDirectory(XUtil.GetDirectoryPath(path));
        //2、先序列化为string
        string serializedString = JsonDataItem.ToJsonString(jdi);
        //3、加密
        byte[] encryptedBytes = EncryptStringToBytes(serializedString);
        //4、写入磁盘
        File.WriteAllBytes(path, encryptedBytes);
    }


    /// <summary>
    /// Three outcomes: a missing file returns null with exception false; an empty file or a failed
    /// decryption returns null with exception true; otherwise the decrypted JSON is deserialized.
    /// Errors thrown by FromJsonString are not caught here.
    /// </summary>
    public static T ReadJDIFromFile<T>(string path, out bool exception) where T : JsonDataItem
    {
        exception = false;
        //1、读取byte流
        if (File.Exists(path))
        {
            byte[] encryptedBytes = File.ReadAllBytes(path);
            string serializedString = XUtil.DecryptStringFromBytes(encryptedBytes);
            if (serializedString != null)
            {
                T t = JsonDataItem.FromJsonString<T>(serializedString);
                return t;
            }
            else
            {
                exception = true;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike SaveJDIToFile, the directory is not created first, and the JSON is stored as plain
    /// UTF-8 text.
    /// </summary>
    public static void SaveJDIToFileWithoutEncrypt<T>(string path, T jdi) where T : JsonDataItem
    {
        //1、先序列化为string
        string serializedString = JsonDataItem.ToJsonString(jdi);

        //2、写入磁盘
        XUtil.SaveStringToFile(path, serializedString);
    }

    public static T ReadJDIFromFileWithoutDecrypt<T>(string path, out bool exception) where T : JsonDataItem
    {
        exception = false;
        //1、读取byte流
        if (File.Exists(path))
        {
            string serializedString = XUtil.ReadStringFromFile(path);
            // An empty file sets exception, like the failed-decryption case in ReadJDIFromFile.
            if (!string.IsNullOrEmpty(serializedString))
            {
                T t = JsonDataItem.FromJsonString<T>(serializedString);
                return t;
            }
            else
            {
                exception = true;
            }
        }
        return null;
    }
    #endregion

    #region 文件加载闪退处理机制
    /// <summary>
    /// 32 bytes, so Rijndael runs with a 256-bit key; this and EncryptIV are shared by encryption
    /// and decryption, so changing either makes files written before unreadable.
    /// </summary>
    private static readonly byte[] EncryptKey = {
                                                0x00, 0x00, 0x00, 0x00, 
                                                0x00, 0x00, 0x00, 0x00, 
                                                0x00, 0x00, 0x00, 0x00, 
                                                0x00, 0x00, 0x00, 0x00,
                                                0x00, 0x00, 0x00, 0x00, 
                                                0x00, 0x00, 0x00, 0x00, 
                                                0x00, 0x00, 0x00, 0x00, 
                                                0x00, 0x00, 0x00, 0x00 
                                                };

    /// <summary>
    /// 16 bytes, matching the 128-bit block size that Rijndael.Create uses by default.
    /// </summary>
    private static readonly byte[] EncryptIV = { 
                                              0x00, 0x00, 0x00, 0x00, 
                                              0x00, 0x00, 0x00, 0x00, 
                                              0x00, 0x00, 0x00, 0x00,
                                              0x00, 0x00, 0x00, 0x00 
                                              };

    public static byte[] EncryptStringToBytes(string plainText)
    {
        // Empty text is rejected with ArgumentNullException just like null.
        if (plainText == null || plainText.Length <= 0)
        {
            throw new ArgumentNullException("plainText");
        }

        byte[] encrypted;

        // Rijndael.Create defaults to CBC mode with PKCS7 padding, so the output is whole 16-byte
        // blocks: 20 bytes of UTF-8 text give 32 bytes, and exactly 16 bytes also give 32.
        using (Rijndael rijAlg = Rijndael.Create())
        {
            rijAlg.Key = EncryptKey;
            rijAlg.IV = EncryptIV;

            // Create an encryptor to perform the stream transform.
            ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

            // Create the streams used for encryption.
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {

                        //Write all data to the stream.
                        swEncrypt.Write(plainText);
                    }
                    // Read only after the StreamWriter is disposed: disposing it flushes the text
                    // and closes the CryptoStream, which writes the final padded block, so reading
                    // earlier would lose that block. MemoryStream.ToArray still works after the
                    // stream is closed.
                    encrypted = msEncrypt.ToArray();
                }
            }
        }
        return encrypted;
    }

    public static string DecryptStringFromBytes(byte[] cipherText, Action onException = null)
    {
        // Null or empty input returns null without calling onException.
        if (cipherText == null || cipherText.Length <= 0)
        {
            return null;
        }

        string result = null;

        // Create an Rijndael object
        // with the specified key and IV.
        using (Rijndael rijAlg = Rijndael.Create())
        {
            rijAlg.Key = EncryptKey;
            rijAlg.IV = EncryptIV;

            // Create a decrytor to perform the stream transform.
            ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

            // Create the streams used for decryption.
            using (MemoryStream msDecrypt = new MemoryStream(cipherText))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // Decryption errors, such as bad padding from a wrong key or damaged data,
                        // surface while reading and become a null result plus the optional
                        // callback.
                        try
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            result = srDecrypt.ReadToEnd();
                        }
                        catch
                        {
                            result = null;
                            if (onException != null)
                            {
                                onException();
                            }
                        }
                    }
                }
            }
        }

        return result;
    }
    #endregion

    #region string压缩
    public static string CompressString(string text)
    {
        // Result layout: Base64 of a 4-byte original UTF-8 byte count followed by the gzip stream.
        // Example: "abc" has 3 bytes, so the prefix is 03 00 00 00 on a little-endian machine.
        byte[] buffer = Encoding.UTF8.GetBytes(text);
        var memoryStream = new MemoryStream();
        // leaveOpen is true so memoryStream outlives the gzip stream, whose disposal writes the
        // last compressed data; the buffer is read only after this using block.
        using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
        {
            gZipStream.Write(buffer, 0, buffer.Length);
        }

        memoryStream.Position = 0;

        var compressedData = new byte[memoryStream.Length];
        memoryStream.Read(compressedData, 0, compressedData.Length);

        var gZipBuffer = new byte[compressedData.Length + 4];
        Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
        // BitConverter uses the machine's byte order, so DecompressString must run on a machine
        // with the same order to read the length back.
        Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);
        return Convert.ToBase64String(gZipBuffer);
    }

    public static string DecompressString(string compressedText)
    {
        byte[] gZipBuffer = Convert.FromBase64String(compressedText);
        using (var memoryStream = new MemoryStream())
        {
            // The stored length sizes the output buffer; the gzip data after the 4-byte prefix is
            // copied into a stream, rewound and decompressed with a single Read.
            int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
            memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

            var buffer = new byte[dataLength];

            memoryStream.Position = 0;
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
            {
                gZipStream.Read(buffer, 0, buffer.Length);
            }

            return Encoding.UTF8.GetString(buffer);
        }
    }
    #endregion
    #endregion
    #region String
    public static string GetTeshMeshSpriteName(string name)
    {
        // A name containing "None" anywhere counts as no sprite; the tag built here has no quotes
        // around the name, unlike GetTeshMeshProSpriteName.
        if (string.IsNullOrEmpty(name) || name.Contains("None"))
        {
            return string.Empty;
        }
        return "<sprite name=" + name + ">";
    }

    public static string GetTeshMeshProNumber(int number)
    {
        // Splits into hundreds, tens and ones and drops leading zero digits. Example: 305 gives
        // tags "3", "0", "5"; 42 gives "4", "2"; 7 gives one tag. From 1000 up all leading digits
        // go into the hundreds tag, e.g. 1234 gives "12", "3", "4".
        int hundreds = Mathf.FloorToInt(number * 0.01f);
        int dozen = Mathf.FloorToInt((number - hundreds * 100) * 0.1f);
        int single = Mathf.FloorToInt(number - hundreds * 100 - dozen * 10);
        if (hundreds > 0)
        {
            return string.Format("{0}{1}{2}", GetTeshMeshProSpriteName(hundreds), GetTeshMeshProSpriteName(dozen), GetTeshMeshProSpriteName(single));
        }
        else if (dozen > 0)
        {
            return string.Format("{0}{1}", GetTeshMeshProSpriteName(dozen), GetTeshMeshProSpriteName(single));
        }
        else
        {
            return string.Format("{0}", GetTeshMeshProSpriteName(single));
        }
    }
    public static string GetTeshMeshProSpriteName(int number)
    {
        // TextMeshPro sprite tag with the name quoted, e.g. 5 gives <sprite name="5">.
        return "<sprite name=\""+number + "\">";
    }
    #endregion
}
