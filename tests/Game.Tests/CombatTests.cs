/*
 * The tests drive the hero and a spawned monster with simulated keys and frames, then check
 * animator parameters, positions, properties and save records. StartGame turns a fresh save slot
 * into a running page and returns the player's current agent. Spawn adds monster 2001 and waits
 * until the battle manager lists it. State and Enter together apply a behaviour to an agent's
 * animator, so each test chooses the moment an attack, defence, dispel or move takes effect. Each
 * fact ends by requiring Engine.Exceptions to be empty, so any exception logged while frames run
 * fails it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The player's hero and the combat core: commands, attacks, defence, dispel, death and revive, and the stat rules.</summary>
public class CombatTests
{
    /// <summary>Boots to the title, makes the game scene's camera, and starts a new game at page 1000 port 1 as the save-slot menu does.</summary>
    private static ProtagnistAgent StartGame()
    {
        BootTests.BootToTitle();
        TestWorld.AddSceneCamera();
        // The slot, page and port are all set before StartWithSelectedCharacter is called, so the
        // start sees page 1000 port 1 rather than a default.
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        save.CurrProtagData.PageId = 1000;
        save.CurrProtagData.PortId = 1;
        Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();
        // RunUntil steps frames until the stage manager is ready, and ten more frames run before
        // the agent is read from the player controller.
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady);
        Engine.Run(10);
        // The cast requires the player's current agent to be a ProtagnistAgent; any other agent
        // type throws InvalidCastException here.
        return (ProtagnistAgent)Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
    }

    /// <summary>A state behaviour as the animator controller asset holds it, awoken at load.</summary>
    private static T State<T>(T state) where T : StateMachineBehaviour
    {
        // Awake is looked up as a non-public instance method; when none is found, GetMethod
        // returns null and the null-conditional call is skipped. The same instance is returned, so
        // a behaviour can be built inline with an object initializer.
        typeof(T).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(state, null);
        return state;
    }

    /// <summary>The agent's animator entering a state that holds the behaviour, halfway through it (the stand-in has no controller assets).</summary>
    private static void Enter(BaseAgent agent, StateMachineBehaviour state)
    {
        // Playing at normalized time 0.5 on layer 0 makes the state info that is passed to
        // OnStateEnter report the middle of the state.
        agent.AgentAnimator.Play("State", 0, 0.5f);
        state.OnStateEnter(agent.AgentAnimator, agent.AgentAnimator.GetCurrentAnimatorStateInfo(0), 0);
    }

    /// <summary>Spawns monster 2001 beside the hero through the battle manager, as a spawn trigger does, with the hero's animator in its battle stance.</summary>
    private static MobAgent Spawn(ProtagnistAgent hero)
    {
        hero.AgentAnimator.SetBool("inBattleStance", true);
        // The monster is placed 1.5 units to the right of the hero's feet, in front of a hero
        // facing right and within reach of its attack.
        Singleton<BattleManager2D>.Instance.EncounterWithEnemy(new SpawnInfo(2001, false, hero.FeetPos + new Vector2(1.5f, 0)));
        // The wait ends once the enemy dictionary has an entry, and the first value's agent is
        // returned; with several enemies, the choice follows the dictionary's enumeration order.
        TestWorld.RunUntil(() => Singleton<BattleManager2D>.Instance.GetEnemyS().Count > 0);
        Engine.Run(10);
        return (MobAgent)Singleton<BattleManager2D>.Instance.GetEnemyS().Values.First().CurrentAgent;
    }

    [Fact]
    public void MoveAndJumpCommandsMoveTheHeroUnlessControlIsForbidden()
    {
        ProtagnistAgent hero = StartGame();
        Vector2 start = hero.FeetPos;
        // A is held across frames: one step lets the input reach the animator before the move
        // behaviour is entered, and twenty frames must carry the feet more than one unit left.
        Input.SetKeyInternal(KeyCode.A, true);
        Engine.Step();
        Enter(hero, new AnimMoveEvent());
        Engine.Run(20);
        Assert.Equal(-1, hero.AgentAnimator.GetInteger("move"));
        Assert.False(hero.IsFacingRight);
        Assert.True(hero.FeetPos.x < start.x - 1f);
        Input.SetKeyInternal(KeyCode.A, false);
        Input.SetKeyInternal(KeyCode.Space, true);
        Engine.Step();
        Assert.True(hero.AgentAnimator.GetBool("jump"));
        Enter(hero, State(new AnimJumpEvent()));
        // Space is released only after the jump state has been entered; five frames later, the
        // feet must be more than one unit above the start.
        Input.SetKeyInternal(KeyCode.Space, false);
        Engine.Run(5);
        Assert.True(hero.FeetPos.y > start.y + 1f);

        // A dodge pressed sets its parameter; pressed while the pause menu holds the game, it never reaches the hero.
        Engine.Run(30);
        TestWorld.Press(KeyCode.L);
        Assert.True(hero.AgentAnimator.GetBool("dodge"));
        Engine.Run(30);
        TestWorld.Press(KeyCode.Escape);
        Assert.True(Singleton<ManagerRoot>.Instance.GM.IsGamePaused);
        TestWorld.Press(KeyCode.L);
        TestWorld.Press(KeyCode.Escape);
        Assert.False(Singleton<ManagerRoot>.Instance.GM.IsGamePaused);
        // Escape both opens and closes the pause menu. The L pressed between the two must leave
        // dodge false, so the earlier dodge flag was cleared during the thirty frames before the
        // pause.
        Assert.False(hero.AgentAnimator.GetBool("dodge"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnAttackInReachHitsTheMonsterByTheFormulaAndADefendedHitCostsEp()
    {
        ProtagnistAgent hero = StartGame();
        MobAgent mob = Spawn(hero);
        // Damage numbers are switched on so that a FloatingNumberCtrl is created and its text can
        // be matched against the rounded damage.
        Singleton<SaveDataManager>.Instance.GameSettings.ShowDamageFloatNumber = true;
        List<ECombatEventType> events = new List<ECombatEventType>();
        mob.AddCombatEventListoner((type, source) => events.Add(type));
        float hp = mob.Properties.Hp.PropValue, x = mob.FeetPos.x;
        TestWorld.Press(KeyCode.J);
        Assert.True(hero.AgentAnimator.GetBool("attack"));
        // Strenth 5 sets the attack's strength. The expected hit level is GetHitPower of strength
        // minus toughness, so a monster with toughness 2 would give GetHitPower(3).
        Enter(hero, State(new AnimAttackEvent { Strenth = 5 }));
        Engine.Run(3);
        float damage = hp - mob.Properties.Hp.PropValue;
        // Damage must lie within 1% of the hero's Attack: with Attack 20, any loss from 19.8 to
        // 20.2 passes.
        Assert.InRange(damage, hero.Properties.Attack * 0.99f, hero.Properties.Attack * 1.01f);
        Assert.Equal(XUtil.GetGGC().GetHitPower(5 - mob.Properties.Toughness), mob.AgentAnimator.GetInteger("hit"));
        // The monster is on the hero's right, so a knockback raises its x.
        Assert.True(mob.FeetPos.x > x);
        Assert.Contains(Object.FindObjectsOfType<FloatingNumberCtrl>(), n => n.TextComp.text == Mathf.Round(damage).ToString());
        Assert.Contains(ECombatEventType.BeAttacked, events);

        // Defence held, the monster's attack from the front costs EP, not HP; from behind it hurts.
        Input.SetKeyInternal(KeyCode.K, true);
        Engine.Step();
        Assert.True(hero.AgentAnimator.GetBool("defence"));
        // The hero's defence interval and the monster's attack are both entered by hand. With the
        // hero facing the monster, HP stays at 100 and EP drops by GetEpConsume(2).
        Enter(hero, State(new AnimIntervalEvent_Predefine { MotionType = EMotionType.Defencing }));
        Enter(mob, State(new AnimAttackEvent { Strenth = 2 }));
        Engine.Run(3);
        Assert.Equal(100, hero.Properties.Hp.PropValue);
        Assert.Equal(100 - XUtil.GetGGC().GetEpConsume(2), hero.PlayerProp.Ep.PropValue);
        // A turns the hero left, which puts the monster behind it; K is still held, yet the next
        // attack of the same strength takes HP.
        TestWorld.Press(KeyCode.A);
        Assert.False(hero.IsFacingRight);
        Enter(mob, State(new AnimAttackEvent { Strenth = 2 }));
        Engine.Run(3);
        Assert.True(hero.Properties.Hp.PropValue < 100);

        // A hit on the monster in an invincible state misses.
        hp = mob.Properties.Hp.PropValue;
        // D turns the hero back toward the monster before the invincible interval is entered on
        // it, so the default attack that follows must leave HP unchanged.
        TestWorld.Press(KeyCode.D);
        Assert.True(hero.IsFacingRight);
        Enter(mob, State(new AnimIntervalEvent_Predefine { MotionType = EMotionType.Invicible }));
        Enter(hero, State(new AnimAttackEvent()));
        Engine.Run(3);
        Assert.Equal(hp, mob.Properties.Hp.PropValue);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADispelKillsOnlyAWeakMonsterAndIsRecorded()
    {
        ProtagnistAgent hero = StartGame();
        MobAgent mob = Spawn(hero);
        TestWorld.Press(KeyCode.I);
        Assert.True(hero.AgentAnimator.GetBool("dispel"));
        // The dispel frame event is raised by hand; a monster at full health survives it.
        Enter(hero, State(new AnimFrameEvent { EventName = "dispel" }));
        Engine.Step();
        Assert.False(mob.IsDead);
        // DamageFactor 20 scales the hit so that the monster reaches the weak state, and the
        // second dispel then kills it.
        Enter(hero, State(new AnimAttackEvent { DamageFactor = 20 }));
        Engine.Run(3);
        Assert.True(mob.IsWeak);
        Enter(hero, State(new AnimFrameEvent { EventName = "dispel" }));
        Engine.Step();
        Assert.True(mob.IsDead);
        // DispelRecords is keyed by monster id, here 2001, and must count exactly one dispel.
        Assert.Equal(1, Singleton<SaveDataManager>.Instance.CurrProtagData.DispelRecords[2001]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheHerosDeathTakesItsSoulPenaltyAndConfirmRevivesAtTheRevivePage()
    {
        ProtagnistAgent hero = StartGame();
        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        // Starting from 100 souls makes the penalty easy to trace: with DeadPunishment 0.3, the
        // hero keeps 100 - ceil(30) = 70.
        data.ModifySoul(100);
        data.RevivePageId = 1001;
        MobAgent mob = Spawn(hero);
        // DamageFactor 10 makes a single monster hit enough to kill the hero.
        Enter(mob, State(new AnimAttackEvent { DamageFactor = 10 }));
        Engine.Run(3);
        Assert.True(hero.IsDead);
        Assert.Equal(100 - Mathf.CeilToInt(100 * XUtil.GetGGC().DeadPunishment), data.Soul);
        Assert.Equal(1, data.DeathRecords[2001]);
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.GameOverWindow));
        Engine.Run(70);
        // Space confirms the game-over window after seventy more frames. The hero must then be on
        // page 1001 with HP at its cap and the window closed.
        TestWorld.Press(KeyCode.Space);
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady && Singleton<StageManager>.Instance.CurrPageId == 1001);
        Engine.Run(10);
        Assert.False(hero.IsDead);
        Assert.Equal(hero.Properties.Hp.PropCap, hero.Properties.Hp.PropValue);
        Assert.False(Singleton<UIManager>.Instance.IsShowingUI(EMenuType.GameOverWindow));

        // A second death shows the window again.
        Enter(Spawn(hero), State(new AnimAttackEvent { DamageFactor = 10 }));
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.GameOverWindow));
        Assert.Equal(2, data.DeathRecords[2001]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StatRulesFollowDifficultyToughnessAndTheNearDeathThreshold()
    {
        BootTests.BootToTitle();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        GameGlobalConfig g = XUtil.GetGGC();
        // Monster 2001's configuration is read directly from ConfigManager, so these checks run
        // without a scene or camera.
        MonsterConfigure cfg = ConfigManager.MonsterConfigs.ConfigDict[2001];

        // Monster HP and attack scale with the difficulty.
        var levels = new[] { (0, g.EasyEnemyHpFactor, g.EasyEnemyAtkFactor), (1, g.NormalEnemyHpFactor, g.NormalEnemyAtkFactor), (2, g.HardEnemyHpFactor, g.HardEnemyAtkFactor) };
        // Each tuple pairs a difficulty with its HP and attack factors. Properties built after the
        // difficulty is set must equal the config value times the factor, to three decimal places.
        foreach ((int difficulty, float hp, float attack) in levels)
        {
            save.CurrProtagData.Difficulty = difficulty;
            MonsterProperties mob = new MonsterProperties(cfg, false);
            Assert.Equal(cfg.Hp * hp, mob.Hp.PropCap, 3);
            Assert.Equal(cfg.Attack * attack, mob.Attack, 3);
        }

        // Dizziness wears off faster with toughness, slower without it, but always wears off.
        MonsterProperties props = new MonsterProperties(cfg, false);
        // With DizzyRecoverFactor 0.25, toughness 4 gives a speed of 1 + 1 = 2 and toughness -4
        // gives 1/2. The speed stays positive as long as 1 + 4 × factor is positive.
        props.ToughnessBase = 4;
        Assert.Equal(1 + 4 * g.DizzyRecoverFactor, props.DizzyRecoverSpeed, 3);
        props.ToughnessBase = -4;
        Assert.Equal(1 / (1 + 4 * g.DizzyRecoverFactor), props.DizzyRecoverSpeed, 3);

        // On easy the hero's EP costs a quarter; near death is at or below NearDeathPercent of the HP cap.
        save.CurrProtagData.Difficulty = 0;
        PlayerProperties hero = new PlayerProperties(save.CurrProtagConfig, save.CurrProtagData);
        hero.RereshPropertiesToLevel(1);
        // On easy, a request of 40 EP takes 10 from the full cap.
        hero.Consume(ECharPropType.EP, 40);
        Assert.Equal(hero.Ep.PropCap - 10, hero.Ep.PropValue);
        // With a cap of 100 and a percent of 0.2, 20 HP counts as near death and 21 does not.
        hero.Hp.PropValue = hero.Hp.PropCap * g.NearDeathPercent;
        Assert.True(hero.IsNearDeath);
        hero.Hp.PropValue += 1;
        Assert.False(hero.IsNearDeath);
        Assert.Empty(Engine.Exceptions);
    }
}
