/*
 * These tests start the game at a saved page and port through the title menu, then act on the hero
 * by teleporting it or pressing keys, and step frames until the stage, battle or menu state
 * changes. StartSavedGame must run first in each test. WaitForStage follows every page change, so
 * the hero has been placed before positions are read. Most tests finish by checking that no engine
 * exception was logged. Some also read slot 0 back from its file, which shows what the game
 * actually wrote rather than what it holds in memory.
 */
using UnityEngine;
using Xunit;

/// <summary>Stages and pages: loading a saved page, transfer triggers, shrines and the stage rectangle.</summary>
public class StageTests
{
    /// <summary>
    /// Stages, Save and Hero are evaluated on each access, so they always reach the instance that
    /// is current after a reset or a page load, never one cached from earlier.
    /// </summary>
    private static StageManager Stages => Singleton<StageManager>.Instance;

    private static SaveDataManager Save => Singleton<SaveDataManager>.Instance;

    /// <summary>
    /// The agent is looked up through PlayerCtrl every time, so after a transfer this is the hero
    /// on the new page.
    /// </summary>
    private static BaseAgent Hero => Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;

    /// <summary>Boots to the title with slot 0 saved at the given page and port, and continues it from the title menu.</summary>
    private static void StartSavedGame(int pageId, int portId)
    {
        TestWorld.ContinueSavedGame(pageId, portId);
        // ContinueSavedGame already waits for IsReady; this only adds the frames in which the
        // player is placed.
        WaitForStage();
    }

    /// <summary>Waits until the stage is ready and the game has placed the player (one frame later).</summary>
    private static void WaitForStage()
    {
        TestWorld.RunUntil(() => Stages.IsReady);
        Engine.Run(2);
    }

    /// <summary>The saved slot 0 as read back from its file.</summary>
    private static ProtagRuntimeData SavedSlot()
    {
        // Rereading every file replaces the in-memory copy, so the returned data is what was saved
        // to disk.
        Save.ReadAllSaveFiles();
        return Save.GetGameData(0).CharaData;
    }

    [Fact]
    public void StartingASavedGameLoadsItsPageAtItsPort()
    {
        StartSavedGame(1001, 1);

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(1001, Stages.CurrPageId);
        Assert.Equal("Stage_1001(Clone)", Stages.CurrStageName);
        // Port 1 of page 1001 places the hero's feet at x = -15.
        Assert.Equal(-15f, Hero.FeetPos.x);
        Assert.True(Hero.gameObject.activeSelf);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name == "BGM_Stage");
        ProtagRuntimeData saved = SavedSlot();
        Assert.Equal(new[] { 1001, 1 }, new[] { saved.PageId, saved.PortId });
        Assert.Contains(1001, saved.TraveledPages);
    }

    [Fact]
    public void WalkingIntoATransferTriggerLoadsTheOtherPageAtItsPort()
    {
        StartSavedGame(1001, 1);
        // Twenty frames let the page's transfer cooldown, counted from arrival, run out before the
        // trigger is touched.
        Engine.Run(20);

        // x = -18 is inside page 1001's trigger to page 1000, where port 1 puts the hero at x =
        // 15.
        Singleton<BattleManager2D>.Instance.TeleportPlayerAgentTo(new Vector2(-18, 0));
        TestWorld.RunUntil(() => Stages.CurrPageId == 1000);
        WaitForStage();

        Assert.Empty(Engine.Exceptions);
        Assert.Equal("Stage_1000(Clone)", Stages.CurrStageName);
        Assert.Equal(15f, Hero.FeetPos.x);
        Assert.Equal(1001, Stages.LastPageId);
        ProtagRuntimeData saved = SavedSlot();
        Assert.Equal(new[] { 1000, 1 }, new[] { saved.PageId, saved.PortId });
    }

    [Fact]
    public void RestingAtAShrineHealsRefillsSavesAndOpensTheRestMenuWhereSoulsBuyPotions()
    {
        StartSavedGame(1000, 1);
        // The revive page is set to a different page first, so the later assertion of 1000 proves
        // that resting changed it.
        Save.CurrProtagData.RevivePageId = 1001;
        // The delta 2 - PotionCount sets the count to exactly 2 from any start; a count of 5, for
        // example, gives -3. This lets the refill to PotionSupplyCount be seen.
        Save.CurrProtagData.ChangeStoryItemCount(XUtil.GetGGC().PotionItemId, 2 - Save.CurrProtagData.PotionCount);
        Save.CurrProtagData.ModifySoul(1000);
        // Half HP, so that the heal to PropCap is observable.
        Hero.SetHpPercent(0.5f, true, false);
        Singleton<BattleManager2D>.Instance.TeleportPlayerAgentTo(new Vector2(-10, 0));
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingInteractiveHint);
        // Interacting in the frame after walking off, while the hint is still being hidden, does nothing.
        Singleton<BattleManager2D>.Instance.TeleportPlayerAgentTo(new Vector2(10, 0));
        Engine.Step();
        TestWorld.Press(KeyCode.J);
        Assert.Empty(Engine.Exceptions);
        Singleton<BattleManager2D>.Instance.TeleportPlayerAgentTo(new Vector2(-10, 0));
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingInteractiveHint);

        TestWorld.Press(KeyCode.J);
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.FaneMenu));

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(1000, Save.CurrProtagData.RevivePageId);
        Assert.True(Save.IsPageShrineActived(1000));
        Assert.Equal(Hero.Properties.Hp.PropCap, Hero.Properties.Hp.PropValue);
        Assert.Equal(XUtil.GetGGC().PotionSupplyCount, Save.CurrProtagData.PotionCount);
        ProtagRuntimeData saved = SavedSlot();
        // Resting saves the shrine's page with port 0, the port at which a later test starts
        // beside the shrine.
        Assert.Equal(new[] { 1000, 1000, 0 }, new[] { saved.RevivePageId, saved.PageId, saved.PortId });

        // Buying potions (the entry above level up): the first time asks first; closing the question buys up to the capacity.
        Engine.Step();
        // W moves up from the level-up entry to the potion entry.
        TestWorld.Press(KeyCode.W);
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.IntercationTipWindow));
        Engine.Step();
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Save.CurrProtagData.PotionCount == XUtil.GetGGC().PotionCapacity);

        Assert.Empty(Engine.Exceptions);
        // Only the cost of one over-supply purchase is charged: 1000 souls minus
        // GetOverSupplyCost(1).
        Assert.Equal(1000 - XUtil.GetGGC().GetOverSupplyCost(1), Save.CurrProtagData.Soul);
    }

    [Fact]
    public void ThePlayerIsKeptInsideTheStageRectangle()
    {
        StartSavedGame(1000, 1);

        // (30, 50) lies outside the 40 x 10 rectangle, so x clamps to its right edge, 20, less
        // half the hero's box width, and y clamps to between 9 and 10.
        Singleton<BattleManager2D>.Instance.TeleportPlayerAgentTo(new Vector2(30, 50));
        Engine.Step();

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(20 - Hero.ValidBoxSize.x / 2, Hero.FeetPos.x, 3);
        Assert.InRange(Hero.FeetPos.y, 9f, 10f);
        // With margin 0, (-25, -3) clamps to the rectangle's lower left corner.
        Assert.Equal(new Vector2(-20, 0), Stages.GetValidPositionInCurrentStage(new Vector2(-25, -3), 0));
    }

    [Fact]
    public void ATransferTriggerIsRefusedInBattleAndWhileItCoolsDown()
    {
        StartSavedGame(1000, 1);
        Engine.Run(20);
        BattleManager2D battle = Singleton<BattleManager2D>.Instance;
        battle.EncounterWithEnemy(new SpawnInfo(2001, false, Vector2.zero));
        TestWorld.RunUntil(() => battle.IsInBattle);
        battle.TeleportPlayerAgentTo(new Vector2(18, 0));
        Engine.Run(10);
        // While in battle, touching the trigger at x = 18 leaves the page unchanged.
        Assert.Equal(1000, Stages.CurrPageId);

        // After the battle stepping in again transfers.
        battle.KillAllEnemies();
        TestWorld.RunUntil(() => !battle.IsInBattle);
        // The hero leaves the trigger first, so moving back to x = 18 is a new touch.
        battle.TeleportPlayerAgentTo(new Vector2(10, 0));
        Engine.Run(2);
        battle.TeleportPlayerAgentTo(new Vector2(18, 0));
        TestWorld.RunUntil(() => Stages.CurrPageId == 1001);
        WaitForStage();

        // The new page's trigger counts its 0.25 s from the page's arrival: touched at once it is refused, later it takes.
        battle.TeleportPlayerAgentTo(new Vector2(-18, 0));
        Engine.Run(10);
        Assert.Equal(1001, Stages.CurrPageId);
        // The hero waits off the trigger for ten frames so that the cooldown ends, then touches it
        // again.
        battle.TeleportPlayerAgentTo(new Vector2(-15, 0));
        Engine.Run(10);
        battle.TeleportPlayerAgentTo(new Vector2(-18, 0));
        TestWorld.RunUntil(() => Stages.CurrPageId == 1000);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheMapKeyTogglesTheMapOfTheCurrentStageOutsideBattle()
    {
        StartSavedGame(1000, 1);

        TestWorld.Press(KeyCode.M);
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.MapHUD));
        Engine.Step();
        RectTransform agent = Object.FindObjectOfType<MapHUDCtrl>().transform.Find("root/Map/Agent").GetComponent<RectTransform>();
        RectTransform map = agent.parent.GetComponent<RectTransform>();
        // The hero's icon sits where the hero stands in the 40 x 10 stage rectangle from (-20, 0).
        Assert.Equal(map.sizeDelta.x * (Hero.FeetPos.x + 20) / 40, agent.anchoredPosition.x, 3);
        Assert.Equal(map.sizeDelta.y * Hero.FeetPos.y / 10, agent.anchoredPosition.y, 3);
        TestWorld.Press(KeyCode.M);
        TestWorld.RunUntil(() => !Singleton<UIManager>.Instance.IsShowingUI(EMenuType.MapHUD));

        Singleton<BattleManager2D>.Instance.EncounterWithEnemy(new SpawnInfo(2001, false, Vector2.zero));
        TestWorld.RunUntil(() => Singleton<BattleManager2D>.Instance.IsInBattle);
        // In battle the map key is ignored, so after five frames the map is still hidden.
        TestWorld.Press(KeyCode.M);
        Engine.Run(5);
        Assert.False(Singleton<UIManager>.Instance.IsShowingUI(EMenuType.MapHUD));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheRestMenuTransfersToAnotherShrinesPageThroughTheMapMenu()
    {
        // Port 0 is beside the shrine, so the hint appears without moving, and the added teleport
        // page gives the map menu a second destination.
        StartSavedGame(1000, 0);
        Save.AddTeleportPage(1001);
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingInteractiveHint);
        TestWorld.Press(KeyCode.J);
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.FaneMenu));
        Engine.Step();

        TestWorld.Press(KeyCode.S);
        TestWorld.PressTo(KeyCode.Return, EMenuType.RoleMapMenu);
        // W selects the other listed shrine page, 1001.
        TestWorld.Press(KeyCode.W);
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Stages.CurrPageId == 1001);
        WaitForStage();

        Assert.Empty(Engine.Exceptions);
        Assert.Equal("Stage_1001(Clone)", Stages.CurrStageName);
    }
}
