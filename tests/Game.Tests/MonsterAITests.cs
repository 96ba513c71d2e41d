/*
 * Starts saved games on page 1002 and checks monster spawning, decision-tree movement and attacks,
 * target searches and the end of battles. StartInSpawnPage builds slot 0 at page 1002 port 1 with
 * a chosen difficulty and starts it; WalkIntoSpawnTrigger or direct EncounterWithEnemy calls then
 * begin a battle, and WaitForMonsters sets the hero's battle stance and waits for the expected
 * count of enemies. Mobs reads the enemies from BattleManager2D on each access.
 * ForbidControlListeners reads GameManager's private delegate by reflection so a test can check
 * that a battle leaves the listener count where it began. Every test asserts that Engine recorded
 * no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Monster spawning, decision trees and battles in page 1002, whose spawn trigger releases a chaser (and a hard-only one).</summary>
public class MonsterAITests
{
    private static BattleManager2D Battle => Singleton<BattleManager2D>.Instance;

    private static BaseAgent Hero => Battle.PlayerCtrl.CurrentAgent;

    /// <summary>
    /// Casts each enemy controller's current agent to MobAgent; the list is rebuilt on each read,
    /// so it reflects spawns and removals.
    /// </summary>
    private static List<MobAgent> Mobs => Battle.GetEnemyS().Values.Select(ai => (MobAgent)ai.CurrentAgent).ToList();

    /// <summary>Boots to the title, puts the game scene's camera in place and starts a saved game at page 1002, port 1 (x -10), as the title menu does.</summary>
    private static void StartInSpawnPage(int difficulty = 1)
    {
        BootTests.BootToTitle();
        TestWorld.AddSceneCamera();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.ReadAllSaveFiles();
        // A fresh slot 0 is created, its page, port and difficulty are rewritten, then it is
        // saved, the files are reread and the slot is loaded before GameManager starts with it.
        save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        save.CurrProtagData.PageId = 1002;
        save.CurrProtagData.PortId = 1;
        save.CurrProtagData.Difficulty = difficulty;
        save.SaveCurrentData();
        save.ReadAllSaveFiles();
        save.PlayWithSaveSlot(0);
        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();
        // Waits for the stage to be ready, then two more frames before the test acts.
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady);
        Engine.Run(2);
    }

    /// <summary>Enters the given agent's walk state as its animator controller would (the stand-in has none): the state's AnimMoveEvent.</summary>
    private static void EnterWalkState(BaseAgent agent)
    {
        // Called directly with default state info and layer 0; only the animator argument ties the
        // call to the agent.
        new AnimMoveEvent().OnStateEnter(agent.AgentAnimator, default, 0);
    }

    /// <summary>Once the battle has begun, the hero's animator reaches its battle stance (the flag its controller sets), which releases the batches; waits for the monsters.</summary>
    private static void WaitForMonsters(int count)
    {
        TestWorld.RunUntil(() => Battle.IsInBattle);
        // The stance is set only once IsInBattle is true; the wait then needs exactly count
        // enemies, so an extra spawn would keep it from ending.
        Hero.AgentAnimator.SetBool("inBattleStance", true);
        TestWorld.RunUntil(() => Battle.GetEnemyS().Count == count);
    }

    /// <summary>Walks the hero right into the spawn trigger at x -7.</summary>
    private static void WalkIntoSpawnTrigger()
    {
        EnterWalkState(Hero);
        Input.SetKeyInternal(KeyCode.D, true);
        // Holds D for up to 120 frames; the key is released afterwards either way, so later steps
        // start with no input held.
        TestWorld.RunUntil(() => Battle.IsInBattle, 120);
        Input.SetKeyInternal(KeyCode.D, false);
    }

    /// <summary>How many listen to GM's forbid-control changes (every controller does while it lives).</summary>
    private static int ForbidControlListeners()
    {
        // _onForbidControl is private, so it is read by reflection; a null field means no
        // listeners and gives 0.
        object listeners = typeof(GameManager).GetField("_onForbidControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<ManagerRoot>.Instance.GM);
        return listeners == null ? 0 : ((System.Delegate)listeners).GetInvocationList().Length;
    }

    [Fact]
    public void WalkingIntoTheSpawnTriggerSpawnsItsMonstersAndStartsTheBattle()
    {
        StartInSpawnPage();
        Assert.False(Battle.IsInBattle);

        WalkIntoSpawnTrigger();
        WaitForMonsters(1);

        Assert.Empty(Engine.Exceptions);
        MobAgent mob = Mobs.Single();
        // Expects monster 2002 at x 0 facing left, with 100 hp scaled by NormalEnemyHpFactor; a
        // factor of 1.5, for example, would expect 150.
        Assert.Equal(2002, mob.MonsterProp.ConfigData.Id);
        Assert.Equal(0f, mob.FeetPos.x);
        Assert.Equal(ESideCode.Monster, mob.SideCode);
        Assert.Equal(100f * XUtil.GetGGC().NormalEnemyHpFactor, mob.Properties.Hp.PropValue);
        Assert.False(mob.IsFacingRight);
        Assert.True(mob.gameObject.activeSelf);
        Assert.True(Battle.IsInBattle);
    }

    [Fact]
    public void AMonsterWalksAsItsTreeDecidesAndAttacksInReach()
    {
        StartInSpawnPage();
        // Both monsters are spawned directly at x -5 and x -14 instead of through the trigger.
        Battle.EncounterWithEnemy(new SpawnInfo(2002, false, new Vector3(-5, 0, 0)));
        Battle.EncounterWithEnemy(new SpawnInfo(2003, false, new Vector3(-14, 0, 0)));
        WaitForMonsters(2);
        MobAgent chaser = Mobs.Single(m => m.CharacterId == 2002);
        MobAgent flee = Mobs.Single(m => m.CharacterId == 2003);
        EnterWalkState(chaser);
        EnterWalkState(flee);

        // With the hero at port 1's x -10, the gaps start near 5 and 4; after 30 frames the first
        // must shrink and the second grow.
        float chaserGap = chaser.FeetPos.x - Hero.FeetPos.x, fleeGap = Hero.FeetPos.x - flee.FeetPos.x;
        Engine.Run(30);
        Assert.True(chaser.FeetPos.x - Hero.FeetPos.x < chaserGap);
        Assert.True(Hero.FeetPos.x - flee.FeetPos.x > fleeGap);
        // Waits up to 300 frames for the attack flag; by then the chaser must be within 1.5 on x,
        // the bound in the Chase tree's attack condition, and face left toward the hero.
        TestWorld.RunUntil(() => chaser.AgentAnimator.GetBool("attack"), 300);
        Assert.True(chaser.FeetPos.x - Hero.FeetPos.x < 1.5f);
        Assert.False(chaser.IsFacingRight);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTreeOfAMonstersAITypeIsBuiltFromDTData()
    {
        BootTests.BootToTitle();

        // Type 2 builds the tree named Chase; its log is flattened by turning newlines into "|"
        // and tabs into "~", so each "~" marks one level of depth.
        DecisionTree dt = DecisionTree.CreateDTWithTypeID(2);

        Assert.Equal("Chase", dt.TreeName);
        Assert.Equal("|~Selector|~~Sequnce|~~~Probe: Looking For Enemy.|~~~Selector|~~~~Sequnce"
            + "|~~~~~Condition horizontal distance to target :  < 1.5|~~~~~Decorator 100% Cooldown: 1|~~~~~~Decision: Attack"
            + "|~~~~Decision: MoveToTarget", dt.RootSelector.CombineLogString().Replace("\n", "|").Replace("\t", "~"));
        // Type 0 gives the DT_Simple tree instead.
        Assert.IsType<DT_Simple>(DecisionTree.CreateDTWithTypeID(0));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void KillingTheLastMonsterEndsTheBattle()
    {
        StartInSpawnPage();
        List<bool> told = new List<bool>();
        // told records each battle-state change; the end check needs exactly true then false.
        Battle.AddBattleStateListoner(told.Add);
        // The count is taken before the battle so the end check shows the battle leaves it
        // unchanged.
        int listeners = ForbidControlListeners();
        WalkIntoSpawnTrigger();
        WaitForMonsters(1);
        MobAgent mob = Mobs.Single();
        // A monster-side sword bullet spawned at the mob's centre checks that ending the battle
        // also deactivates a bullet still in flight.
        Battle.SpawnBullet("Bullet_Sword", new OrderInfo_Bullet(mob.CenterPos, Vector3.zero, Vector3.up, mob, ESideCode.Monster));
        TestWorld.RunUntil(() => Object.FindObjectsOfType<Bullet>().Any(b => b.gameObject.activeSelf));
        Bullet bullet = Object.FindObjectsOfType<Bullet>().Single(b => b.gameObject.activeSelf);

        // Killing the only monster outright is what ends the battle here.
        mob.Properties.GetKilled();
        TestWorld.RunUntil(() => !Battle.IsInBattle);
        Engine.Run(2);

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(new[] { true, false }, told);
        Assert.False(bullet.gameObject.activeSelf);
        Assert.Empty(Battle.GetEnemyS());
        Assert.False(mob.gameObject.activeSelf);
        Assert.Equal(listeners, ForbidControlListeners());
    }

    [Fact]
    public void ABossDeathKillsTheRestAndGrantsItsAchievement()
    {
        StartInSpawnPage();
        // Only 3000 is spawned with the flag true, and IsBossAlive must be true once both monsters
        // exist.
        Battle.EncounterWithEnemy(new SpawnInfo(3000, true, new Vector3(-5, 0, 0)));
        Battle.EncounterWithEnemy(new SpawnInfo(2002, false, new Vector3(5, 0, 0)));
        WaitForMonsters(2);
        MobAgent boss = Mobs.Single(m => m.CharacterId == 3000);
        MobAgent other = Mobs.Single(m => m.CharacterId == 2002);
        Assert.True(Battle.IsBossAlive);
        PlatformManager platform = Singleton<PlatformManager>.Instance;
        // The platform is initialised and reset before the kill, so the achievement check sees
        // only what this death grants.
        platform.Init();
        platform.ResetAllStatsAndAchievements();

        // Only the boss is killed; the other monster must die with it for the battle to end.
        boss.Properties.GetKilled();
        TestWorld.RunUntil(() => !Battle.IsInBattle);

        Assert.Empty(Engine.Exceptions);
        Assert.True(other.Properties.IsDead);
        Assert.False(Battle.IsBossAlive);
        Assert.True(platform.GetAchievement(EAchievement.LYC_BOSS_RenMianYu, out bool granted) && granted);
        Assert.True(Singleton<UIManager>.Instance.IsShowingUI(EMenuType.KillBossHint));
    }

    [Fact]
    public void TargetSearchesAndHardOnlySpawnPointsKeepToTheirRules()
    {
        // Hard difficulty also releases the hard-only spawn, giving two monsters, at x 0 and x 2.
        StartInSpawnPage(XEnum.DifficultyBalanceLevelConfig.Level_Hard);
        WalkIntoSpawnTrigger();
        WaitForMonsters(2);
        MobAgent near = Mobs.Single(m => m.FeetPos.x == 0f), far = Mobs.Single(m => m.FeetPos.x == 2f);
        // Summons a player-side 2002 at x -15 with High hate priority; RunUntil waits until its
        // agent object exists.
        AIController summon = Battle.SummonAgent(2002, 1, -1, ESideCode.Player, new Vector3(-15, 0, 0), false, 0f, -1, Vector3.zero, true, EAIHatePriority.High);
        TestWorld.RunUntil(() => summon.CurrentAgent);
        BaseAgent ally = summon.CurrentAgent;

        // The hero's search: the closest within reach, weak ones skipped unless asked for.
        Assert.Same(near, Battle.GetClosestEnemy(Hero.CenterPos, 20f, ESideCode.Player));
        // After the walk to the trigger near x -7, the nearer monster is about 7 away, so a radius
        // of 5 finds none.
        Assert.Null(Battle.GetClosestEnemy(Hero.CenterPos, 5f, ESideCode.Player));
        // Zero hp makes near count as weak, so the default search returns far, while the last
        // call's two extra arguments ask for weak ones too.
        near.Properties.Hp.PropValue = 0f;
        Assert.Same(far, Battle.GetClosestEnemy(Hero.CenterPos, 20f, ESideCode.Player));
        Assert.Same(near, Battle.GetClosestEnemy(Hero.CenterPos, 20f, ESideCode.Player, true, false));

        // A monster's search: a high-hate ally out of reach wins over the hero in reach; a normal one does not.
        Assert.Same(ally, Battle.GetClosestEnemy(far.CenterPos, 12f, ESideCode.Monster));
        ally.HatePriority = EAIHatePriority.Normal;
        Assert.Same(Hero, Battle.GetClosestEnemy(far.CenterPos, 12f, ESideCode.Monster));

        // The front search: a live ally is found whether or not only the living are asked for; a weak one is skipped.
        Vector2 by = ally.CenterPos + Vector2.right;
        Assert.Same(ally, Battle.GetClosestEnemy(by, false, 20f, 5f, ESideCode.Monster, false, true, false));
        ally.Properties.Hp.PropValue = 0f;
        Assert.Same(Hero, Battle.GetClosestEnemy(by, false, 20f, 5f, ESideCode.Monster, true, true, false));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AChaserAboveTheHeroPressesDownTowardsIt()
    {
        StartInSpawnPage();
        // Spawned at y 2, above the hero; the test polls for the first nonzero upDown, which must
        // be -1 while the chaser is still higher.
        Battle.EncounterWithEnemy(new SpawnInfo(2002, false, new Vector3(-5, 2, 0)));
        WaitForMonsters(1);
        MobAgent chaser = Mobs.Single();
        EnterWalkState(chaser);

        TestWorld.RunUntil(() => chaser.AgentAnimator.GetInteger("upDown") != 0);

        Assert.True(chaser.FeetPos.y > Hero.FeetPos.y);
        Assert.Equal(-1, chaser.AgentAnimator.GetInteger("upDown"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFleeingFlyerFliesAwayFromTheHero()
    {
        StartInSpawnPage();
        // A flying monster as a prefab would hold it, handed to a fleeing monster's controller as the pool does.
        GameObject obj = new GameObject("FlyMob");
        obj.AddComponent<BoxCollider2D>();
        FlyMob3dAgent flyer = obj.AddComponent<FlyMob3dAgent>();
        obj.SetActive(false);
        // Config 2003 is looked up from MonsterConfigs; the object stays inactive until
        // OnObjectOrderReturn hands it to the new controller at (-7, 1).
        new AIController(-1, ConfigManager.MonsterConfigs.ConfigDict[2003], ESideCode.Monster, new Vector3(-7, 1, 0), false).OnObjectOrderReturn(obj);
        WaitForMonsters(1);
        EnterWalkState(flyer);

        // Uses CenterPos rather than FeetPos; after 60 frames the gap must have grown by more than
        // 0.5 units.
        float gap = flyer.CenterPos.x - Hero.CenterPos.x;
        Engine.Run(60);

        Assert.True(flyer.CenterPos.x - Hero.CenterPos.x > gap + 0.5f);
        Assert.Empty(Engine.Exceptions);
    }
}
