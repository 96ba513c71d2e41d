/*
 * Each test boots the game, drives it with key presses and frame runs, and checks the save data,
 * the hero and the UI, ending with no engine exceptions. NewGame creates slot 0 in memory.
 * StartGame saves it at a chosen page and has PlaySlot0 load it, with PlaySlot0 returning only
 * once the hero is placed. ContinueSavedGame boots a second time and carries the earlier boot's
 * files over before playing slot 0, so a test can show what outlives a save and reload. The
 * level-up and skill-tree tests trace soul costs, where node A costs 100 and node B costs 50.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Rewards, souls, potions and items; level-up; artifacts and their skill trees.</summary>
public class ItemTests
{
    private static UIManager UI => Singleton<UIManager>.Instance;

    /// <summary>Boots to the title and starts a new game of the hero in slot 0 as the character select does.</summary>
    private static ProtagRuntimeData NewGame(EProtagnist hero = EProtagnist.LuYunChuan)
    {
        BootTests.BootToTitle();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        // The save files are read before the new slot is claimed, so slot 0 is created against the
        // saves already on disk rather than an empty list.
        save.ReadAllSaveFiles();
        save.PlayWithSaveSlot_New(0, hero);
        return save.CurrProtagData;
    }

    /// <summary>Starts the new game's save at page 1001 as the title menu does and waits for the hero.</summary>
    private static ProtagnistAgent StartGame(EProtagnist hero = EProtagnist.LuYunChuan)
    {
        ProtagRuntimeData data = NewGame(hero);
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        // The page and port are stored before saving, so PlaySlot0 places the hero at port 1 of
        // page 1001.
        data.PageId = 1001;
        data.PortId = 1;
        save.SaveCurrentData();
        return PlaySlot0();
    }

    /// <summary>Reads the saves and plays slot 0 in normal mode as the save-slot menu does; waits until the hero is placed.</summary>
    private static ProtagnistAgent PlaySlot0()
    {
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.ReadAllSaveFiles();
        save.PlayWithSaveSlot(0);
        // The level mode is set before StartWithSelectedCharacter, so the game starts as a normal
        // run and not as an instance, exercise or time attack.
        Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();
        // Waiting only for IsReady can leave no player agent, and the cast below needs one, so
        // both conditions are awaited; the two extra frames let the placement settle.
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady && Singleton<BattleManager2D>.Instance.IsPlayerAgentValid);
        Engine.Run(2);
        return (ProtagnistAgent)Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
    }

    /// <summary>Boots again with the files of the persistent folder so far, and continues slot 0 as the title menu does.</summary>
    private static ProtagnistAgent ContinueSavedGame()
    {
        // The persistent folder is read before and after the boot. Every file of the earlier
        // folder is copied to the same relative path under the later one, overwriting, so slot 0
        // continues from what the earlier boot saved.
        string dir = System.Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        BootTests.BootToTitle();
        string now = System.Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        foreach (string file in System.IO.Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories))
        {
            string to = System.IO.Path.Combine(now, System.IO.Path.GetRelativePath(dir, file));
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(to));
            System.IO.File.Copy(file, to, true);
        }
        return PlaySlot0();
    }

    [Fact]
    public void AMonsterKilledByThePlayerYieldsItsSoulsOverFramesAndItsDrop()
    {
        ProtagnistAgent hero = StartGame();
        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        BattleManager2D battle = Singleton<BattleManager2D>.Instance;
        TestWorld.AddSceneCamera();
        // No animator controller runs here, so the battle stance is set by hand; the soul flow
        // below depends on the hero being in it.
        hero.AgentAnimator.SetBool("inBattleStance", true);
        // Monster 2004 spawns one unit to the right of the hero's feet, and the wait below lasts
        // until the battle lists it.
        battle.EncounterWithEnemy(new SpawnInfo(2004, false, hero.FeetPos + new Vector2(1, 0)));
        TestWorld.RunUntil(() => battle.GetEnemyS().Count > 0);
        Engine.Run(5);
        MobAgent mob = (MobAgent)battle.GetEnemyS().Values.First().CurrentAgent;
        // The yield is read from the monster's properties before the kill, so the total can be
        // checked after the mob is gone.
        int souls = mob.MonsterProp.Experence;

        mob.TakeDamage(hero, 1000);
        Engine.Step();
        // The dispel animation frame is raised by hand; only after it do the soul units appear.
        hero.OnAnimFrame("dispel");
        TestWorld.RunUntil(() => Object.FindObjectsOfType<SoulPointUnit>().Length > 0);
        // The souls are not granted on the kill: the count is still 0 while the units exist and
        // reaches the monster's yield only over later frames.
        Assert.Equal(0, data.Soul);
        TestWorld.RunUntil(() => data.Soul == souls);
        // The essence drop lands separately. ClearAll afterwards must not change the souls already
        // banked.
        TestWorld.RunUntil(() => data.Essence == 1);
        battle.ClearAll();
        Assert.Equal(souls, data.Soul);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WalkingIntoAPickupGrantsItsItemOnceAndNotAgainAfterALoad()
    {
        StartGame();
        BattleManager2D battle = Singleton<BattleManager2D>.Instance;
        // The pickup sits around x = -8: walking in shows the message window and grants story item
        // 3003 once.
        battle.TeleportPlayerAgentTo(new Vector2(-8, 0));
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.ShowMessageWindow));
        Assert.Equal(1, Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(3003));
        TestWorld.Press(KeyCode.Return);
        // Leaving to -15 and coming back must not grant the item again, so the count stays at 1.
        battle.TeleportPlayerAgentTo(new Vector2(-15, 0));
        Engine.Run(5);
        battle.TeleportPlayerAgentTo(new Vector2(-8, 0));
        Engine.Run(5);
        Assert.Equal(1, Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(3003));
        Singleton<SaveDataManager>.Instance.SaveCurrentData();

        ContinueSavedGame();
        battle = Singleton<BattleManager2D>.Instance;
        battle.TeleportPlayerAgentTo(new Vector2(-8, 0));
        Engine.Run(5);
        Assert.Equal(1, Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(3003));
        // After the reload the count is still 1 and the pickup's visible object is hidden, so the
        // taken state was saved with slot 0.
        Assert.False(Object.FindObjectOfType<PickUpItemTrigger>().PresentObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TwoItemMessagesInARowAreConfirmedOneAfterTheOther()
    {
        StartGame();
        // Two messages are queued before either shows; the first Return must swap to the second
        // instead of closing the window.
        UI.ShowMessageOfItem(new ShowMessageWindow.ItemMessage("Icon", 1, 230000, 1057));
        UI.ShowMessageOfItem(new ShowMessageWindow.ItemMessage("Icon", 1, 240000, 1057));
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.ShowMessageWindow));
        Engine.Step();
        XTextMeshUGUI name = UI.GetUI<ShowMessageWindow>(EMenuType.ShowMessageWindow).transform.Find("ItemName").GetComponent<XTextMeshUGUI>();
        string first = name.text;

        TestWorld.Press(KeyCode.Return);
        Assert.True(UI.IsShowingUI(EMenuType.ShowMessageWindow));
        // The test does not fix the order, so each name only has to appear in one of the two texts
        // shown.
        string[] shown = { first, name.text };
        Assert.Contains(shown, t => t.Contains(UI.UIMultipleLanguage.GetValueOfId(230000)));
        Assert.Contains(shown, t => t.Contains(UI.UIMultipleLanguage.GetValueOfId(240000)));
        TestWorld.Press(KeyCode.Return);
        Engine.Step();
        Assert.False(UI.IsShowingUI(EMenuType.ShowMessageWindow));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ANewArtifactFromAnEventIsAnnouncedAndWornButAnOwnedOneIsNot()
    {
        StartGame();
        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        // The event grants the artifact "Fan" as equipment. As a new one, it is announced and worn
        // at once.
        var gain = (GE_AddRemoveItem)GameEvent.Factory(EGameEventType.AddRemoveItem);
        gain.ItemType = EGameItemType.Equip;
        gain.Name = "Fan";

        gain.Active();
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.GetActifactWindow));
        Assert.Equal("Fan", data.EquipedArtifact.UniqueName);
        // The wait is the setting plus one second, times 60, plus a 5-frame margin; a setting of 2
        // would give 185 frames. Return then closes the window and finishes the event.
        Engine.Run((int)((XUtil.GetGGC().HideTutorialWindow + 1) * 60) + 5);
        TestWorld.Press(KeyCode.Return);
        Assert.True(gain.IsFinished);
        Assert.False(UI.IsShowingUI(EMenuType.GetActifactWindow));

        var again = (GE_AddRemoveItem)GameEvent.Factory(EGameEventType.AddRemoveItem);
        again.ItemType = EGameItemType.Equip;
        again.Name = "Fan";
        // An artifact already owned finishes the event on Active and opens no window.
        again.Active();
        Assert.True(again.IsFinished);
        Engine.Step();
        Assert.False(UI.IsShowingUI(EMenuType.GetActifactWindow));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APotionHealsAHurtHeroOnceThenWaitsForItsCooldown()
    {
        ProtagnistAgent hero = StartGame();
        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        // A potion at full HP is not spent, so the count stays at 10.
        TestWorld.Press(KeyCode.O);
        Assert.Equal(10, data.PotionCount);
        hero.ChangeHp(-60, true);

        // The hurt hero is raised to 80 for one potion, leaving 9.
        TestWorld.Press(KeyCode.O);
        Assert.Equal(80, hero.Properties.Hp.PropValue);
        Assert.Equal(9, data.PotionCount);

        // The cooldown is running, so this press changes neither HP nor the count.
        TestWorld.Press(KeyCode.O);
        Assert.Equal(80, hero.Properties.Hp.PropValue);
        Assert.Equal(9, data.PotionCount);

        Engine.Run((int)(XUtil.GetGGC().PotionCD * 60));
        // After the cooldown's frames a potion works again; HP stops at the cap of 100 and the
        // count falls to 8.
        TestWorld.Press(KeyCode.O);
        Assert.Equal(100, hero.Properties.Hp.PropValue);
        Assert.Equal(8, data.PotionCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LevelingUpSpendsTheSoulsAskedForAndRaisesHpAndEp()
    {
        ProtagnistAgent hero = StartGame();
        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        data.ModifySoul(250);
        hero.ChangeHp(-60, true);
        UI.ShowUI(EMenuType.RoleLevelUpMenu);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.RoleLevelUpMenu));

        // One level costs GetPlayerExp(1). The level-up raises the HP cap to 110 and refills HP
        // and EP, even though the hero was hurt.
        TestWorld.Press(KeyCode.Return);
        Assert.Equal(2, data.Level);
        Assert.Equal(250 - XUtil.GetGGC().GetPlayerExp(1), data.Soul);
        Assert.Equal(110, hero.Properties.Hp.PropCap);
        Assert.Equal(110, hero.Properties.Hp.PropValue);
        Assert.Equal(hero.PlayerProp.Ep.PropCap, hero.PlayerProp.Ep.PropValue);

        // With 50 souls left, which is 250 - 200, the next level cannot be bought, so level and
        // souls stay the same.
        TestWorld.Press(KeyCode.Return);
        Assert.Equal(2, data.Level);
        Assert.Equal(50, data.Soul);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Levels bought in the level-up menu raise each hero's HP cap and attack, the menu shows each value and the next
    /// level's, and right of the upgrade button is the first node of the hero's main weapon with its soul cost.</summary>
    [Fact]
    public void LevelsBoughtRaiseEachHerosHpCapAndAttackAndTheMenuShowsTheValuesAndTheWeaponNode()
    {
        foreach (EProtagnist id in new[] { EProtagnist.LuYunChuan, EProtagnist.XiaHouXue })
        {
            ProtagnistAgent hero = StartGame(id);
            Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(2000);
            UI.ShowUI(EMenuType.RoleLevelUpMenu);
            TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.RoleLevelUpMenu));
            Transform rows = UI.GetUI<RoleLevelUpMenu>(EMenuType.RoleLevelUpMenu).transform.Find("DownCanvas/ProtagRoot");

            // Four levels go from 1 to 5. Each level adds 10 to the HP cap and 1 to attack, so the
            // values reach 140 and 14, and the menu previews 150 and 15.
            for (int i = 0; i < 4; i++)
                TestWorld.Press(KeyCode.Return);
            Assert.Equal(5, hero.PlayerProp.CharLevel);
            Assert.Equal(140, hero.Properties.Hp.PropCap);
            Assert.Equal(14, hero.PlayerProp.Attack);
            Assert.Equal(new[] { "140", "150", "14", "15" }, new[] { "Health/Value", "Health/addValue", "Attack/Value", "Attack/addValue" }.Select(p => rows.FindComponentAtPath<XTextMeshUGUI>(p).text));
            // D moves right from the upgrade button to the main weapon's first node, whose label
            // shows its soul numbers.
            TestWorld.Press(KeyCode.D);
            Assert.Equal("900/100", rows.parent.FindComponentAtPath<XTextMeshUGUI>("ArTxtRoot/CostSoulNumber").text);
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>A new game owns its hero's main weapon: Return on its first node in the level-up menu buys it for souls, the keys lead
    /// back to the upgrade button, and the node's skill is worn again after a reload.</summary>
    [Fact]
    public void TheMainWeaponsNodeIsBoughtByKeysInTheLevelUpMenuAndItsSkillIsWornAfterAReload()
    {
        StartGame();
        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        Artifact.Artifact sword = data.GetOwnedArtifact("Sword");
        data.ModifySoul(150);
        UI.ShowUI(EMenuType.RoleLevelUpMenu);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.RoleLevelUpMenu));

        // D then Return buys node A: 150 - 100 leaves 50. A then returns the selection to the
        // upgrade button.
        TestWorld.Press(KeyCode.D);
        TestWorld.Press(KeyCode.Return);
        Assert.True(sword.GetSkillNode("A").IsActivated);
        Assert.Equal(50, data.Soul);
        TestWorld.Press(KeyCode.A);
        Assert.Equal("BtnUpgrade", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        Singleton<SaveDataManager>.Instance.SaveCurrentData();

        ContinueSavedGame();
        TestWorld.AddSceneCamera();
        TestWorld.Press(KeyCode.U);
        // After the reload, pressing U yields two SummonUnit objects. Node A's skill therefore
        // applies again without reopening the menu.
        Assert.Equal(2, Object.FindObjectsOfType<SummonUnit>().Length);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SkillTreeWindowActivatesRefusesAndUndoesNodes()
    {
        ProtagRuntimeData data = NewGame();
        Artifact.Artifact sword = data.AddArtifact("Sword");
        sword.RemainMana = 100;
        data.ModifySoul(300);
        // The callback can get no window, so the artifact is set only when one exists.
        UI.ShowUI<ArtifactSkillWindow>(EMenuType.ArtifactSkillWindow, (w, info) =>
        {
            if (w)
                w.RefreshArtifact(sword);
        });
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.ArtifactSkillWindow));

        TestWorld.Press(KeyCode.D);
        // Node A costs 100 souls (300 to 200) and raises the mana capacity from 100 to 120, while
        // the remaining mana stays at 100.
        TestWorld.Press(KeyCode.Return);
        Assert.True(sword.GetSkillNode("A").IsActivated);
        Assert.Equal(200, data.Soul);
        Assert.Equal(120, sword.ManaCapacity);
        Assert.Equal(100, sword.RemainMana);

        TestWorld.Press(KeyCode.D);
        TestWorld.Press(KeyCode.D);
        // Node C is refused, and the tip window that explains why must be dismissed before the
        // keys reach the tree again.
        TestWorld.Press(KeyCode.Return);
        Assert.False(sword.GetSkillNode("C").IsActivated);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.CustomTipWindow));
        TestWorld.Press(KeyCode.Return);

        TestWorld.Press(KeyCode.A);
        // Node B costs 50, leaving 150.
        TestWorld.Press(KeyCode.Return);
        Assert.True(sword.GetSkillNode("B").IsActivated);
        Assert.Equal(150, data.Soul);

        TestWorld.Press(KeyCode.A);
        // Return on the active node A asks to undo it. Return is held until the prompt closes,
        // since the confirm reads the held key.
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.IntercationArtifactTipWindow));
        Input.SetKeyInternal(KeyCode.Return, true);
        TestWorld.RunUntil(() => !UI.IsShowingUI(EMenuType.IntercationArtifactTipWindow));
        Input.SetKeyInternal(KeyCode.Return, false);
        Engine.Step();
        // Undoing A also undoes B. The souls rise from 150 to 240, so 90 of the 150 spent come
        // back, and the capacity falls back to 100.
        Assert.False(sword.GetSkillNode("A").IsActivated);
        Assert.False(sword.GetSkillNode("B").IsActivated);
        Assert.Equal(240, data.Soul);
        Assert.Equal(100, sword.ManaCapacity);
        Assert.Equal(100, sword.RemainMana);

        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NodesNeedEveryUnlockItemAndSoulsAndManaStaysWithinCapacityThroughNodeChangesAndALoad()
    {
        ProtagRuntimeData data = NewGame();
        Artifact.Artifact sword = data.AddArtifact("Sword");

        // With no souls, node A cannot be bought. With 150 it can, at a cost of 100.
        Assert.False(sword.ActiveSkillNode("A"));
        data.ModifySoul(150);
        Assert.True(sword.ActiveSkillNode("A"));
        // Mana is clamped to the capacity: 500 becomes 120. Buying B, which leaves 0 souls, keeps
        // it at 120.
        sword.RemainMana = 500;
        Assert.Equal(120, sword.RemainMana);
        Assert.True(sword.ActiveSkillNode("B"));
        Assert.Equal(120, sword.RemainMana);

        data.ModifyEssence(2);
        // The essence alone cannot unlock C; it stays at 2 until the story item is held too. The
        // unlock then uses up both the essence and the item.
        Assert.False(sword.UnlockSkillNode("C"));
        Assert.Equal(2, data.Essence);
        data.ChangeStoryItemCount(XUtil.GetGGC().CanPianItemId, 1);
        Assert.True(sword.UnlockSkillNode("C"));
        Assert.Equal(0, data.Essence);
        Assert.Equal(0, data.GetStoryItemCount(XUtil.GetGGC().CanPianItemId));

        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        // Saving and replaying slot 0 without a stage shows that the nodes, the capacity and the
        // clamped mana are all kept in the save file.
        save.SaveCurrentData();
        save.ReadAllSaveFiles();
        save.PlayWithSaveSlot(0);
        Artifact.Artifact loaded = save.CurrProtagData.GetOwnedArtifact("Sword");
        Assert.True(loaded.GetSkillNode("B").IsActivated);
        Assert.True(loaded.GetSkillNode("C").IsUnlocked);
        Assert.Equal(120, loaded.ManaCapacity);
        Assert.Equal(120, loaded.RemainMana);
        Assert.Empty(Engine.Exceptions);
    }
}
