/*
 * Checks the save manager, the settings store and the platform stats by writing through the
 * running game and reading the result back, either by re-reading the slots with ReadAllSaveFiles
 * or by building a new SaveDataManager that gets its settings from disk. Most tests begin at
 * BootTests.BootToTitle and open a slot with PlayWithSaveSlot_New. They then change the current
 * protagonist data or the settings and call SaveCurrentData or SaveGameSettings before the read.
 * All tests share the Singleton managers and the files on disk. Every test ends by asserting that
 * the engine recorded no exceptions.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>Save slots, the settings file and Steam stats, behind the licence check.</summary>
public class SaveTests
{
    [Fact]
    public void NewGameInASlotIsSavedEncryptedAndReadBack()
    {
        BootTests.BootToTitle();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;

        save.PlayWithSaveSlot_New(2, EProtagnist.XiaHouXue);
        // The in-memory object is kept so that the NotSame check below shows the values come from
        // the reread file and not from the same reference.
        ProtagRuntimeData data = save.CurrProtagData;
        data.ModifyLevel(5);
        data.ModifySoul(321);
        data.ChangeStoryItemCount(3000, 2);
        data.PageId = 1201;
        data.PortId = 3;
        save.SaveCurrentData();
        // ReadAllSaveFiles reloads every slot from disk, so GetGameData(2) afterwards returns the
        // parsed copy.
        save.ReadAllSaveFiles();

        ProtagRuntimeData read = save.GetGameData(2).CharaData;
        Assert.NotSame(data, read);
        Assert.Equal(EProtagnist.XiaHouXue, read.CharacterEnum);
        Assert.Equal(5, read.Level);
        Assert.Equal(321, read.Soul);
        Assert.Equal(2, read.GetStoryItemCount(3000));
        Assert.Equal(1201, read.PageId);
        Assert.Equal(3, read.PortId);
        // The raw bytes, decoded as UTF-8, must not contain the field name Soul, so the slot file
        // does not store its fields as readable text.
        string text = Encoding.UTF8.GetString(File.ReadAllBytes(save.GetSaveFilePath(2)));
        Assert.DoesNotContain("Soul", text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BrokenOrMissingMainFilesAreReadFromBackupsAndRemovingEmptiesTheSlot()
    {
        BootTests.BootToTitle();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.PlayWithSaveSlot_New(1, EProtagnist.LuYunChuan);
        save.CurrProtagData.ModifyLevel(3);
        save.SaveCurrentData();
        // Saving twice gives two states, level 3 and then level 7, and the settings save the same
        // way with volume 0.3 and then 0.6.
        save.CurrProtagData.ModifyLevel(7);
        save.SaveCurrentData();
        save.GameSettings.BgmVolume = 0.3f;
        save.SaveGameSettings();
        save.GameSettings.BgmVolume = 0.6f;
        save.SaveGameSettings();

        // Writing junk over both main files forces the read to use whatever else was stored.
        File.WriteAllText(save.GetSaveFilePath(1), "broken");
        File.WriteAllText(save.GameSettingPath, "broken");
        save.ReadAllSaveFiles();
        // The level reads 3, not 7, so the fallback holds the state from before the last save and
        // not a copy of the latest one.
        Assert.Equal(3, save.GetGameData(1).CharaData.Level);
        // A freshly built SaveDataManager reads the settings from disk and not from the
        // singleton's in-memory copy, and it also gets the earlier 0.3.
        Assert.Equal(0.3f, new SaveDataManager().GameSettings.BgmVolume);
        // With the main files deleted outright, the same earlier values are still read.
        File.Delete(save.GetSaveFilePath(1));
        File.Delete(save.GameSettingPath);
        save.ReadAllSaveFiles();
        Assert.Equal(3, save.GetGameData(1).CharaData.Level);
        Assert.Equal(0.3f, new SaveDataManager().GameSettings.BgmVolume);

        // The second Null check, made after a re-read from disk, shows that removing the slot
        // leaves nothing that brings it back.
        save.RemoveSavedData(1);
        Assert.Null(save.GetGameData(1));
        save.ReadAllSaveFiles();
        Assert.Null(save.GetGameData(1));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SettingsAreSavedAndReadBackByAFreshManager()
    {
        BootTests.BootToTitle();
        MultipleLanguageSystem language = Singleton<UIManager>.Instance.UIMultipleLanguage;
        // The language picked is whichever of the two is not current, so SetNewLanguage always
        // makes a real change.
        string other = language.CurrentLanguage == "English" ? "简体中文" : "English";

        // Each setting is changed through the system that owns it (audio, input mapping,
        // language), so the read-back also checks that these systems write into the settings that
        // SaveGameSettings stores.
        Singleton<AudioManager>.Instance.SetBgmVolume(0.25f);
        Singleton<AudioManager>.Instance.SetPlayingVolume(0.5f);
        Singleton<UIManager>.Instance.UIInputCommand.InputMaping.ResetKeyboardMaping(EInGameCommand.Agent_Jump, new List<int> { (int)KeyCode.K });
        language.SetNewLanguage(other);
        Singleton<SaveDataManager>.Instance.SaveGameSettings();

        GameSettingRuntimeData read = new SaveDataManager().GameSettings;
        Assert.Equal(0.25f, read.BgmVolume);
        Assert.Equal(0.5f, read.SoundVolume);
        Assert.Equal(other, read.ValidMLName);
        Assert.Equal(new List<int> { (int)KeyCode.K }, read.KeyboardMaps[(int)EInGameCommand.Agent_Jump]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SoulsAndAClearReachTheSteamStatsAndAchievements()
    {
        BootTests.BootToTitle();
        PlatformManager platform = Singleton<PlatformManager>.Instance;
        // Init leaves IsInited false here, yet the asserts below still expect the stats and
        // achievements to be recorded and read back.
        platform.Init();
        Assert.False(platform.IsInited);
        platform.ResetAllStatsAndAchievements();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);

        // Two gains of 40 and 2 must add up to a total-souls stat of 42.
        save.CurrProtagData.ModifySoul(40);
        save.CurrProtagData.ModifySoul(2);
        // The clear must both grant the Clear_LYC achievement and set HasClearedLYC in the
        // settings on disk.
        Singleton<ManagerRoot>.Instance.GM.ClearGameForCurrentProtagnist();

        Assert.True(platform.GetStat(EStat.NumTotalSouls, out int souls));
        Assert.Equal(42, souls);
        Assert.True(platform.GetAchievement(EAchievement.Clear_LYC, out bool cleared));
        Assert.True(cleared);
        Assert.True(new SaveDataManager().GameSettings.HasClearedLYC);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheAllHardChallengesAchievementComesOnlyWithAHardClearOfTheListedInstance()
    {
        // The saved game is changed before it loads: the LYC instance event is set to 1030 and the
        // difficulty to 2, which the test name treats as hard.
        TestWorld.ContinueSavedGame(1000, 0, save =>
        {
            save.SetEventValue(XUtil.EVENT_LYC_InstancePrefix, 1030);
            save.CurrProtagData.SetDifficulty(2);
        });
        PlatformManager platform = Singleton<PlatformManager>.Instance;
        platform.Init();
        platform.ResetAllStatsAndAchievements();
        // The boot's read of the slots, as the game does it once Steam is up.
        Singleton<SaveDataManager>.Instance.ReadAllSaveFiles();
        // GetAchievement returns true when it finds the achievement and reports its state through
        // the out value, so each check needs both parts.
        Assert.True(platform.GetAchievement(EAchievement.LYC_All_Hard_Challenges, out bool granted) && !granted);
        Assert.True(platform.GetAchievement(EAchievement.XHX_All_Hard_Challenges, out granted) && !granted);

        Engine.Run(2);
        InstanceTests.EnterInstance();
        InstanceTests.ReachTheClear(EMenuType.InstanceRewardMenu);
        // After the clear, only the LYC achievement is granted and the XHX one stays off.
        Assert.True(platform.GetAchievement(EAchievement.LYC_All_Hard_Challenges, out granted) && granted);
        Assert.True(platform.GetAchievement(EAchievement.XHX_All_Hard_Challenges, out granted) && !granted);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TimeAttackRecordsAreSortedCappedAndKept()
    {
        BootTests.BootToTitle();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        // The cap is the configured number of kept records for each protagonist and mode.
        int cap = XUtil.GetGGC().TA_SaveRecordCount;
        // Fills the list to the cap with 3-boss runs whose times go from 100 up to 100 + cap - 1.
        for (int i = 0; i < cap; i++)
        {
            save.GameSettings.AddNewRecord(EProtagnist.XiaHouXue, ETimeAttackMode.AllBoss, 3, 100 + i);
        }

        // The returned rank starts at 1. More killed bosses beats any time, so 4 bosses in 500
        // ranks first. Among 3-boss runs the lower time ranks higher, so 50 ranks second, and 999
        // ranks cap + 1, past the cap.
        Assert.Equal(1, save.GameSettings.AddNewRecord(EProtagnist.XiaHouXue, ETimeAttackMode.AllBoss, 4, 500));
        Assert.Equal(2, save.GameSettings.AddNewRecord(EProtagnist.XiaHouXue, ETimeAttackMode.AllBoss, 3, 50));
        Assert.Equal(cap + 1, save.GameSettings.AddNewRecord(EProtagnist.XiaHouXue, ETimeAttackMode.AllBoss, 3, 999));
        save.SaveGameSettings();

        List<TimeAttackRecord> read = new SaveDataManager().GameSettings.GetTimeAttackRecords(EProtagnist.XiaHouXue, ETimeAttackMode.AllBoss);
        // The list is trimmed back to the cap. The 999 run and the two slowest earlier runs drop
        // out, so the last entry is 100 + cap - 3.
        Assert.Equal(cap, read.Count);
        Assert.Equal(4, read[0].KilledBossCount);
        Assert.Equal(50f, read[1].UsedTime);
        Assert.Equal(100f + cap - 3, read[cap - 1].UsedTime);
        // Records are kept for each protagonist separately, so the LYC list for the same mode is
        // empty.
        Assert.Empty(new SaveDataManager().GameSettings.GetTimeAttackRecords(EProtagnist.LuYunChuan, ETimeAttackMode.AllBoss));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EventMarksAreSetIncreasedRenamedAndSaved()
    {
        BootTests.BootToTitle();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.PlayWithSaveSlot_New(4, EProtagnist.XiaHouXue);
        // Page 12 is added before the save; the empty list after reloading and replaying slot 4
        // shows the page does not come back.
        save.AddTeleportPage(12);

        // A plain name returns ESpecialEvent.None, and the call with true adds 3 to the stored 2,
        // giving the 5 checked later.
        Assert.Equal(ESpecialEvent.None, save.SetEventValue("door", 2));
        save.SetEventValue("door", 3, true);
        // The chapter event name and the two instance prefixes each return their own special-event
        // kind. The chapter value is read back under the protagonist's chapter index name.
        Assert.Equal(ESpecialEvent.ChangeChapter, save.SetEventValue(XUtil.EVENT_ChapterEventName, 1));
        Assert.Equal(ESpecialEvent.InstanceLYC, save.SetEventValue(XUtil.EVENT_LYC_InstancePrefix, 77));
        Assert.Equal(ESpecialEvent.InstanceXHX, save.SetEventValue(XUtil.EVENT_XHX_InstancePrefix, 88));
        save.SaveCurrentData();
        save.ReadAllSaveFiles();
        save.PlayWithSaveSlot(4);

        Assert.Equal(5, save.GetEventValue("door"));
        Assert.Equal(0, save.GetEventValue("unknown"));
        Assert.Equal(1, save.GetEventValue(XUtil.GetChapterIndexEventName(EProtagnist.XiaHouXue)));
        Assert.Empty(save.GetTeleportPages());
        // This is a Xia Houxue game, so only the XHX instance value 88 appears among the instance
        // pages and the LYC value 77 does not.
        Assert.Equal(new List<int> { 88 }, save.CurrGameData.GetInstancePages());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TitleCleanupRemovesOnlySlotsBeyondTheSix()
    {
        BootTests.BootToTitle();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.PlayWithSaveSlot_New(5, EProtagnist.LuYunChuan);
        save.SaveCurrentData();
        // Slot 5's file is copied to slot 7, which lies beyond slots 0 to 5.
        File.Copy(save.GetSaveFilePath(5), save.GetSaveFilePath(7));
        // A settings file without the cleanup mark (new, older or unreadable), then the title again.
        save.GameSettings.IsClearExtendSave = false;
        GameManager gm = Singleton<ManagerRoot>.Instance.GM;
        // Moving the phase to Launching and then to TitleScreen runs the title-entry work. That
        // deletes slot 7, keeps slot 5 and sets IsClearExtendSave to mark the cleanup done.
        gm.GamePhase = EGamePhase.Launching;
        gm.GamePhase = EGamePhase.TitleScreen;

        Assert.True(save.GameSettings.IsClearExtendSave);
        Assert.False(File.Exists(save.GetSaveFilePath(7)));
        Assert.True(File.Exists(save.GetSaveFilePath(5)));
        Assert.NotNull(save.GetGameData(5));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SaveTimeWrittenInOneRegionShowsInTheSlotMenuAfterARegionChange()
    {
        BootTests.BootToTitle();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // The slot is saved under the Finnish culture, whose date and time format differs from
            // en-US, and then the slot menu is drawn under en-US. The test passes if showing the
            // saved time raises no engine exception.
            CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
            save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
            save.SaveCurrentData();
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Singleton<GameInfo>.Instance.CurrentGameStart = EGameStartType.Continue;
            Singleton<UIManager>.Instance.ShowUI(EMenuType.SelectSaveFileMenu);
            TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.SelectSaveFileMenu));
            Engine.Run(3);
        }
        finally
        {
            // The caller's culture is restored in finally, so later code runs under it even if a
            // step throws.
            CultureInfo.CurrentCulture = culture;
        }

        Assert.Empty(Engine.Exceptions);
    }
}
