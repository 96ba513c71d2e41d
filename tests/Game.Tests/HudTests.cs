/*
 * Starts a new game through the real boot, save and stage flow, then checks the HUDs' fill images
 * and texts against the agents' properties as the game runs frame by frame. It also drives
 * animator state behaviours directly: each test calls OnStateEnter, OnStateUpdate and OnStateExit
 * itself, passing state info made by At at a chosen normalised time, so every timing window is
 * tested by stepping across it. State runs a behaviour's Awake as loading would, and Spawn adds a
 * monster through the battle manager. Every test ends by asserting that the engine logged no
 * exceptions.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game scene's HUDs (hero, souls, monster and boss bars) and the animator's per-state behaviours.</summary>
public class HudTests
{
    /// <summary>
    /// An expression-bodied property, so the singleton is looked up again on every use rather than
    /// held in a field.
    /// </summary>
    private static BattleManager2D Battle => Singleton<BattleManager2D>.Instance;

    /// <summary>Boots to the title, makes the game scene's camera, and starts a new game at the page's port 1 as the save-slot menu does.</summary>
    internal static ProtagnistAgent StartGame(int pageId = 1000)
    {
        BootTests.BootToTitle();
        TestWorld.AddSceneCamera();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        // The page and port are written onto the freshly created slot's data before
        // StartWithSelectedCharacter runs, so the game starts at port 1 of the given page (page
        // 1000 unless a test passes another).
        save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        save.CurrProtagData.PageId = pageId;
        save.CurrProtagData.PortId = 1;
        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();
        // Waits for the stage to report ready, then runs 10 more frames before reading the player
        // agent; the cast throws InvalidCastException if the current agent is not a
        // ProtagnistAgent.
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady);
        Engine.Run(10);
        return (ProtagnistAgent)Battle.PlayerCtrl.CurrentAgent;
    }

    /// <summary>The shown UI of the given type.</summary>
    private static T Ui<T>(EMenuType type) where T : UIBase => Singleton<UIManager>.Instance.GetUI<T>(type);

    /// <summary>A fill image of the HUD at the given child path.</summary>
    private static float Fill(Component hud, string path) => hud.transform.Find(path).GetComponent<Image>().fillAmount;

    /// <summary>The agent's animator at the given normalised time of a state holding the behaviour (the stand-in has no controller assets).</summary>
    private static AnimatorStateInfo At(BaseAgent agent, float time)
    {
        // Jumps layer 0 to the given normalised time; for example, At(hero, 0.5f) gives the info
        // that the tests pass to a callback as a state that is half played.
        agent.AgentAnimator.Play("State", 0, time);
        return agent.AgentAnimator.GetCurrentAnimatorStateInfo(0);
    }

    /// <summary>A state behaviour as the animator controller asset holds it, awoken at load.</summary>
    private static T State<T>(T state) where T : StateMachineBehaviour
    {
        // The lookup uses the static type T inferred from the argument, for example
        // AnimAttackEvent for State(new AnimAttackEvent()). A private Awake declared only on a
        // base class is not found by GetMethod with these flags. The ?. returns a behaviour that
        // has no Awake unchanged.
        typeof(T).GetMethod("Awake", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(state, null);
        return state;
    }

    /// <summary>Spawns monster 2001 (or a boss) beside the hero through the battle manager, as a spawn trigger does, with the hero in its battle stance.</summary>
    private static MobAgent Spawn(ProtagnistAgent hero, int id = 2001, bool boss = false)
    {
        hero.AgentAnimator.SetBool("inBattleStance", true);
        // Places the monster 1.5 units ahead of the hero's feet on the side the hero faces. For a
        // hero facing left at x = 0, the monster spawns at x = -1.5.
        Battle.EncounterWithEnemy(new SpawnInfo(id, boss, hero.FeetPos + new Vector2(hero.IsFacingRight ? 1.5f : -1.5f, 0)));
        TestWorld.RunUntil(() => Battle.GetEnemyS().Count > 0);
        Engine.Run(10);
        // First takes whichever enemy the collection yields first, so the helper only pins down
        // the monster when a single enemy is present.
        return (MobAgent)Battle.GetEnemyS().Values.First().CurrentAgent;
    }

    [Fact]
    public void TheHeroHudsBarsFollowAHitAnEpCostAndASkillsCooldown()
    {
        ProtagnistAgent hero = StartGame();
        ProtagnistHUDCtrl hud = Ui<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
        MobAgent mob = Spawn(hero);
        Assert.Equal(1f, Fill(hud, "HpBar/Line"));
        // The monster's attack state, entered half way through with its default window, lands a
        // hit on the hero within the next 3 frames.
        State(new AnimAttackEvent()).OnStateEnter(mob.AgentAnimator, At(mob, 0.5f), 0);
        Engine.Run(3);
        float hp = hero.Properties.Hp.PropPercent;
        Assert.True(hp < 1f);
        // The Line image matches HP at once, to 3 decimals. The Follow image stays full and only
        // then starts to drop. It must settle exactly on hp, because the wait compares floats with
        // ==.
        Assert.Equal(hp, Fill(hud, "HpBar/Line"), 3);
        Assert.Equal(1f, Fill(hud, "HpBar/Follow"));
        TestWorld.RunUntil(() => Fill(hud, "HpBar/Follow") < 1f);
        TestWorld.RunUntil(() => Fill(hud, "HpBar/Follow") == hp);

        // An EP cost at 0.3 of its state is paid once, and the EP bar shows it.
        AnimConsumeEP consume = new AnimConsumeEP { ConsumeTime = 0.3f, Cost = 25 };
        // Entered at 0.1, before the ConsumeTime of 0.3, so nothing is paid yet.
        consume.OnStateEnter(hero.AgentAnimator, At(hero, 0.1f), 0);
        Assert.Equal(1f, Fill(hud, "EpBar/Line"));
        consume.OnStateUpdate(hero.AgentAnimator, At(hero, 0.4f), 0);
        // The update at 0.4 crosses 0.3 and pays the cost. The update at 0.8 must not pay it
        // again; otherwise the next asserts would see 50 spent instead of 25.
        consume.OnStateUpdate(hero.AgentAnimator, At(hero, 0.8f), 0);
        Assert.Equal(hero.PlayerProp.Ep.PropPercent, Fill(hud, "EpBar/Line"), 3);
        // With an EP cap of 100, for example, the bar reads 1 - 25/100 = 0.75.
        Assert.Equal(1f - 25f / hero.PlayerProp.Ep.PropCap, Fill(hud, "EpBar/Line"), 3);

        // The Sword's skill shows its icon, emptied by a cast and filling back over its cooldown.
        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        hero.Properties.Hp.PropValue = hero.Properties.Hp.PropCap;
        data.AddArtifact("Sword").RemainMana = 100;
        data.SetArtifactSlot("Sword", data.ArtifactCurrentSlot);
        // One step lets the HUD pick up the newly slotted artifact before the icon is read.
        Engine.Step();
        Assert.Equal(1f, Fill(hud, "skillList/Skill1/Icon"));
        TestWorld.Press(KeyCode.U);
        float fill = Fill(hud, "skillList/Skill1/Icon");
        // Pressing U casts the skill. The icon is allowed up to 0.1 of fill, because of the frame
        // on which the press is handled.
        Assert.InRange(fill, 0f, 0.1f);
        Assert.True(hud.transform.Find("skillList/Skill1/Line").gameObject.activeSelf);
        Engine.Run(60);
        // After 60 more frames the icon has refilled by about half, between 0.4 and 0.6, so the
        // whole cooldown is roughly 120 frames.
        Assert.InRange(Fill(hud, "skillList/Skill1/Icon"), fill + 0.4f, fill + 0.6f);
        TestWorld.RunUntil(() => Fill(hud, "skillList/Skill1/Icon") == 1f);
        // The Line object is shown only while the skill cools down.
        Assert.False(hud.transform.Find("skillList/Skill1/Line").gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GainedSoulsRollTheSoulCounterToTheNewTotalAndShowTheGainForAWhile()
    {
        StartGame();
        SoulPointHUDCtrl hud = Ui<SoulPointHUDCtrl>(EMenuType.SoulPointHUD);
        Text total = hud.transform.Find("SoulNumber").GetComponent<Text>();
        Text gain = hud.transform.Find("AddSoulNumber").GetComponent<Text>();
        Assert.Equal("0", total.text);
        Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(300);
        Engine.Run(30);
        // Thirty frames after the gain, the counter is strictly between 0 and 300, so it counts up
        // instead of jumping to the total.
        Assert.InRange(int.Parse(total.text), 1, 299);
        Assert.Equal("300", gain.text);
        Assert.Equal(1f, gain.color.a);
        TestWorld.RunUntil(() => total.text == "300");

        // A loss while the gain still shows restarts the shown change, in red; it fades after its duration.
        Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(-100);
        Engine.Step();
        Assert.Equal("-100", gain.text);
        // A loss replaces the shown gain with its signed amount, in opaque pure red.
        Assert.Equal(new Color(1, 0, 0, 1), gain.color);
        Engine.Run(150);
        // After 150 frames the change is still fully opaque; it must then reach alpha 0 within 60
        // more frames.
        Assert.Equal(1f, gain.color.a);
        TestWorld.RunUntil(() => gain.color.a == 0f, 60);
        // The counter rolls down to 300 - 100 = 200.
        TestWorld.RunUntil(() => total.text == "200");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AMonstersHeadBarAndTheBossBarFollowTheirHp()
    {
        ProtagnistAgent hero = StartGame();
        MobAgent mob = Spawn(hero);
        // Single over inited bars picks the one bound to the spawned monster; it throws if none or
        // more than one bar is inited.
        MobHUDCtrl bar = Object.FindObjectsOfType<MobHUDCtrl>().Single(b => b.IsInited);
        // The head bar stays hidden until the monster first takes damage.
        Assert.False(bar.IsShowing);
        State(new AnimAttackEvent()).OnStateEnter(hero.AgentAnimator, At(hero, 0.5f), 0);
        Engine.Run(3);
        float hp = mob.Properties.Hp.PropPercent;
        Assert.True(hp < 1f);
        Assert.True(bar.IsShowing);
        Assert.Equal(hp, Fill(bar, "Content/HpLine"), 3);
        Assert.Equal(1f, Fill(bar, "Content/HpFollow"));
        TestWorld.RunUntil(() => Fill(bar, "Content/HpFollow") == hp);

        // A boss shows on the boss bar, which follows its HP the same way.
        Battle.KillAllEnemies();
        // The battle must end before the boss is spawned, so that Spawn starts a fresh encounter
        // and its wait for a non-empty enemy list means the boss.
        TestWorld.RunUntil(() => !Battle.IsInBattle);
        MobAgent boss = Spawn(hero, 3000, true);
        BossHUDCtrl bossBar = Ui<BossHUDCtrl>(EMenuType.BossHUD);
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.BossHUD));
        Assert.Same(boss, bossBar.BossAgent);
        // A quarter of the cap is taken from full HP. With a cap of 400, for example, 100 is
        // consumed, leaving 0.75.
        boss.Properties.Hp.Consume(boss.Properties.Hp.PropCap / 4);
        Engine.Step();
        Assert.Equal(0.75f, Fill(bossBar, "HPLine"), 3);
        Assert.Equal(1f, Fill(bossBar, "HPFollow"));
        TestWorld.RunUntil(() => Fill(bossBar, "HPFollow") == 0.75f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnAttackStateHitsOnlyInsideItsWindowAndAForceMoveStatePushesTheHeroOnceAtItsTime()
    {
        ProtagnistAgent hero = StartGame();
        MobAgent mob = Spawn(hero);
        float hp = mob.Properties.Hp.PropValue;
        AnimAttackEvent attack = State(new AnimAttackEvent { HitStart = 0.4f, HitEnd = 0.6f });
        // Entering at 0.1, before the 0.4 to 0.6 hit window, sets IsAttacking but deals no damage.
        attack.OnStateEnter(hero.AgentAnimator, At(hero, 0.1f), 0);
        Engine.Run(3);
        Assert.True(hero.IsAttacking);
        Assert.Equal(hp, mob.Properties.Hp.PropValue);
        attack.OnStateUpdate(hero.AgentAnimator, At(hero, 0.5f), 0);
        Engine.Run(3);
        Assert.True(mob.Properties.Hp.PropValue < hp);
        // HP is read again after the hit, so the checks that follow prove that no second hit lands
        // after the window.
        hp = mob.Properties.Hp.PropValue;
        attack.OnStateUpdate(hero.AgentAnimator, At(hero, 0.8f), 0);
        // An update at 0.8, past HitEnd, and then the exit clear IsAttacking and must not damage
        // the monster again.
        attack.OnStateExit(hero.AgentAnimator, At(hero, 1f), 0);
        Assert.False(hero.IsAttacking);
        Engine.Run(3);
        Assert.Equal(hp, mob.Properties.Hp.PropValue);

        // Pushed forward MoveDistance at 0.5 of the state, not before, and not again later in it.
        Battle.KillAllEnemies();
        TestWorld.RunUntil(() => !Battle.IsInBattle);
        Engine.Run(30);
        // dir is +1 when the hero faces right and -1 when facing left, so moved is positive for a
        // push forward either way.
        float x = hero.FeetPos.x, dir = hero.IsFacingRight ? 1 : -1;
        AnimForceMoveEvent push = State(new AnimForceMoveEvent { StartTime = 0.5f, MoveDistance = 2f, MoveDuration = 0.25f });
        // Entered at 0.2, before the StartTime of 0.5; the hero's x must not change over 30
        // frames.
        push.OnStateEnter(hero.AgentAnimator, At(hero, 0.2f), 0);
        Engine.Run(30);
        Assert.Equal(x, hero.FeetPos.x, 3);
        push.OnStateUpdate(hero.AgentAnimator, At(hero, 0.6f), 0);
        Engine.Run(30);
        float moved = (hero.FeetPos.x - x) * dir;
        // The push of 2 units is accepted within 1.8 to 2.1.
        Assert.InRange(moved, 1.8f, 2.1f);
        push.OnStateUpdate(hero.AgentAnimator, At(hero, 0.9f), 0);
        Engine.Run(30);
        // The update at 0.9 is still past StartTime, but the distance stays as it was, so the push
        // fires once per entry.
        Assert.Equal(moved, (hero.FeetPos.x - x) * dir, 3);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BuffAndStatStatesApplyInsideTheirWindowAndUndoOnExit()
    {
        ProtagnistAgent hero = StartGame();
        AnimBuffEvent buff = State(new AnimBuffEvent { EventTime = 0.3f, BuffId = 1501, BuffDuration = 10, RemoveBuffOnExit = true });
        buff.OnStateEnter(hero.AgentAnimator, At(hero, 0.1f), 0);
        Engine.Step();
        // At 0.1 the EventTime of 0.3 has not been reached, so there is no stack yet.
        Assert.Equal(0, hero.AbilityMgr.GetBuffStackCount(1501));
        buff.OnStateUpdate(hero.AgentAnimator, At(hero, 0.5f), 0);
        buff.OnStateUpdate(hero.AgentAnimator, At(hero, 0.7f), 0);
        Engine.Step();
        // Two updates past 0.3 still give a single stack, and buff 1501 raises AttackFactor from 1
        // to 1.5.
        Assert.Equal(1, hero.AbilityMgr.GetBuffStackCount(1501));
        Assert.Equal(1.5f, hero.Properties.AttackFactor);

        // The hero HUD shows the buff's icon, greying over its duration, and its popup over the hero.
        Transform icon = Ui<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD).transform.Find("buffList/Buff1");
        Engine.Run(60);
        Assert.Equal(Vector3.one, icon.localScale);
        // Sixty frames is one second of the 10-second buff, so about 0.1 of the icon has greyed.
        Assert.Equal(0.1f, Fill(icon, "Gray"), 1);
        Assert.True(Singleton<UIManager>.Instance.IsShowingUI(EMenuType.EffectBuffHUD));
        buff.OnStateExit(hero.AgentAnimator, At(hero, 1f), 0);
        Engine.Step();
        // RemoveBuffOnExit takes the stack off at exit, and AttackFactor returns to 1.
        Assert.Equal(0, hero.AbilityMgr.GetBuffStackCount(1501));
        Assert.Equal(1f, hero.Properties.AttackFactor);
        Engine.Step();
        // The icon's scale drops to zero one step after the buff is removed.
        Assert.Equal(Vector3.zero, icon.localScale);

        // A stat adjustment holds from its start to its end time, and an exit inside the window takes it off.
        // (Its conditions are saved as JSON in the controller asset, as the editor writes them.)
        AnimPropAdjust adjust = new AnimPropAdjust { StartTime = 0.2f, EndTime = 0.6f, AdjustValue = 0.25f };
        // The conditions are saved before State runs Awake, so Awake sees the JSON form that a
        // loaded asset already holds.
        adjust.SaveConditionGroup();
        State(adjust);
        adjust.OnStateEnter(hero.AgentAnimator, At(hero, 0.1f), 0);
        Assert.Equal(1f, hero.Properties.AttackFactor);
        adjust.OnStateUpdate(hero.AgentAnimator, At(hero, 0.3f), 0);
        // Inside the 0.2 to 0.6 window, AdjustValue is added: 1 + 0.25 = 1.25. At 0.7 the
        // adjustment comes off again.
        Assert.Equal(1.25f, hero.Properties.AttackFactor);
        adjust.OnStateUpdate(hero.AgentAnimator, At(hero, 0.7f), 0);
        Assert.Equal(1f, hero.Properties.AttackFactor);
        // Entering a second time at 0.3, already inside the window, applies the adjustment on
        // entry without an update. Exiting at 0.4 removes it even though the window is still open.
        adjust.OnStateEnter(hero.AgentAnimator, At(hero, 0.3f), 0);
        Assert.Equal(1.25f, hero.Properties.AttackFactor);
        adjust.OnStateExit(hero.AgentAnimator, At(hero, 0.4f), 0);
        Assert.Equal(1f, hero.Properties.AttackFactor);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FxSoundAndCameraStatesStartAtTheirTimeAndTheFxStopsOnExit()
    {
        ProtagnistAgent hero = StartGame();
        MobAgent mob = Spawn(hero);
        AnimFxLoop fx = new AnimFxLoop { FxId = 1 };
        // Played at normalised time 0, which starts the effect on entry.
        fx.OnStateEnter(mob.AgentAnimator, At(mob, 0f), 0);
        TestWorld.RunUntil(() => Object.FindObjectsOfType<FXController>().Any(f => f.gameObject.activeInHierarchy));
        // Single requires that exactly one effect is active.
        FXController played = Object.FindObjectsOfType<FXController>().Single(f => f.gameObject.activeInHierarchy);
        Engine.Step();
        Assert.True(Vector2.Distance(mob.FeetPos, played.transform.position) < 0.01f);
        fx.OnStateExit(mob.AgentAnimator, At(mob, 0.5f), 0);
        // The exit hides the effect immediately, without a frame being run.
        Assert.False(played.gameObject.activeInHierarchy);

        AudioClip clip = Resources.Load<AudioClip>("Sfx_Swing");
        // Counts the audio sources that are currently playing this particular clip.
        System.Func<int> sounds = () => Object.FindObjectsOfType<AudioSource>().Count(a => a.isPlaying && a.clip == clip);
        // A sound at 0.4 of its state, once per entry (not per loop).
        AnimSoundEffect sound = State(new AnimSoundEffect { SoundClip = clip, PlayTime = 0.4f, PlayPerLoop = false });
        sound.OnStateEnter(hero.AgentAnimator, At(hero, 0.1f), 0);
        Assert.Equal(0, sounds());
        sound.OnStateUpdate(hero.AgentAnimator, At(hero, 0.5f), 0);
        // Normalised time 1.5 is the second loop's 0.5. With PlayPerLoop false the sound does not
        // start again, so the count stays at 1.
        sound.OnStateUpdate(hero.AgentAnimator, At(hero, 1.5f), 0);
        Assert.Equal(1, sounds());

        // The camera focuses on the monster from 0.5 of its state for the state's duration.
        BaseCameraController camera = Singleton<ManagerRoot>.Instance.CameraCtrl.Target;
        AnimCameraFocusEvent focus = State(new AnimCameraFocusEvent { StartTime = 0.5f, Duration = 0.5f });
        focus.OnStateEnter(mob.AgentAnimator, At(mob, 0.2f), 0);
        Engine.Step();
        // At 0.2, before the StartTime of 0.5, the camera is not yet forced to focus on the
        // monster. The update at 0.6 starts the focus, and it must end within 60 frames.
        Assert.False(camera.IsForceFocusing);
        focus.OnStateUpdate(mob.AgentAnimator, At(mob, 0.6f), 0);
        Engine.Step();
        Assert.True(camera.IsForceFocusing);
        TestWorld.RunUntil(() => !camera.IsForceFocusing, 60);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AParameterStateHoldsItsBoolInsideItsWindowAndSpawnAndDropStatesActOnceAtTheirTime()
    {
        // Page 1002 is used because its spawn trigger holds monster 2002, which is checked below.
        ProtagnistAgent hero = StartGame(1002);
        BoolIntervalEvent flag = State(new BoolIntervalEvent { StartTime = 0.3f, EndTime = 0.6f, ParamName = "stopByEvent" });
        flag.OnStateEnter(hero.AgentAnimator, At(hero, 0.1f), 0);
        Assert.False(hero.AgentAnimator.GetBool("stopByEvent"));
        flag.OnStateUpdate(hero.AgentAnimator, At(hero, 0.4f), 0);
        Assert.True(hero.AgentAnimator.GetBool("stopByEvent"));
        flag.OnStateUpdate(hero.AgentAnimator, At(hero, 0.7f), 0);
        // The bool is false at 0.1, true at 0.4 and false at 0.7, so it follows the 0.3 to 0.6
        // window.
        Assert.False(hero.AgentAnimator.GetBool("stopByEvent"));
        flag.OnStateEnter(hero.AgentAnimator, At(hero, 0.4f), 0);
        flag.OnStateExit(hero.AgentAnimator, At(hero, 0.5f), 0);
        // Re-entering at 0.4 sets the bool, and the exit at 0.5 clears it although the time is
        // still inside the window.
        Assert.False(hero.AgentAnimator.GetBool("stopByEvent"));

        // The page's spawn trigger (group 0) releases its monster at 0.5 of the state, without being walked into.
        AnimSpawnMonsters spawn = State(new AnimSpawnMonsters { EventTime = 0.5f });
        spawn.OnStateEnter(hero.AgentAnimator, At(hero, 0.2f), 0);
        Engine.Run(5);
        // After entering at 0.2 and running 5 frames, no battle has started, because the monster
        // is released only at 0.5.
        Assert.False(Battle.IsInBattle);
        spawn.OnStateUpdate(hero.AgentAnimator, At(hero, 0.6f), 0);
        spawn.OnStateUpdate(hero.AgentAnimator, At(hero, 0.9f), 0);
        spawn.OnStateExit(hero.AgentAnimator, At(hero, 1f), 0);
        TestWorld.RunUntil(() => Battle.IsInBattle);
        // As in Spawn, the battle stance is set before waiting for the enemy list to fill.
        hero.AgentAnimator.SetBool("inBattleStance", true);
        TestWorld.RunUntil(() => Battle.GetEnemyS().Count > 0);
        Engine.Run(30);
        // Single throws if the updates at 0.6 and 0.9 and the exit released the monster more than
        // once.
        MobAgent mob = (MobAgent)Battle.GetEnemyS().Values.Single().CurrentAgent;
        Assert.Equal(2002, mob.CharacterId);

        AnimDropRewardEvent drop = State(new AnimDropRewardEvent { EventTime = 0.5f, RewardPrefabName = "Drop" });
        drop.OnStateEnter(mob.AgentAnimator, At(mob, 0.2f), 0);
        Engine.Run(5);
        // Before EventTime no drop exists. After the two updates past 0.5, Single at the end
        // confirms exactly one drop, placed at the monster's centre.
        Assert.Empty(Object.FindObjectsOfType<DropRewardTrigger>());
        drop.OnStateUpdate(mob.AgentAnimator, At(mob, 0.6f), 0);
        drop.OnStateUpdate(mob.AgentAnimator, At(mob, 0.9f), 0);
        TestWorld.RunUntil(() => Object.FindObjectsOfType<DropRewardTrigger>().Length > 0);
        Engine.Run(5);
        Assert.True(Vector2.Distance(mob.CenterPos, Object.FindObjectsOfType<DropRewardTrigger>().Single().transform.position) < 0.01f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATeachingStateShowsItsHintOncePerSaveForItsDuration()
    {
        ProtagnistAgent hero = StartGame();
        UIManager ui = Singleton<UIManager>.Instance;
        AnimTeachingEvent teach = State(new AnimTeachingEvent { TutorTime = 0.5f, TitleId = 2122, SentenceId = 1057, Duration = 1f, EventMark = "TeachDodge" });
        teach.OnStateEnter(hero.AgentAnimator, At(hero, 0.2f), 0);
        Engine.Run(5);
        Assert.False(ui.IsShowingUI(EMenuType.TeachingHUD));
        teach.OnStateUpdate(hero.AgentAnimator, At(hero, 0.6f), 0);
        TestWorld.RunUntil(() => ui.IsShowingUI(EMenuType.TeachingHUD));
        Engine.Step();
        TeachingHUDCtrl hud = ui.GetUI<TeachingHUDCtrl>(EMenuType.TeachingHUD);
        Assert.Equal(ui.UIMultipleLanguage.GetValueOfId(2122), hud.transform.Find("Title").GetComponent<XTextMeshUGUI>().text);
        Assert.Equal(ui.UIMultipleLanguage.GetValueOfId(1057), hud.transform.Find("Content").GetComponent<XTextMeshUGUI>().text);
        // Showing the hint stores the event mark TeachDodge as 1 in the save. This mark is what
        // keeps the hint from showing again below.
        Assert.Equal(1, Singleton<SaveDataManager>.Instance.GetEventValue("TeachDodge"));
        // The hint lasts 1 second; up to 70 frames are allowed for it to close.
        TestWorld.RunUntil(() => !ui.IsShowingUI(EMenuType.TeachingHUD), 70);

        // Entering the state again in the same save shows nothing.
        teach.OnStateEnter(hero.AgentAnimator, At(hero, 0.6f), 0);
        teach.OnStateUpdate(hero.AgentAnimator, At(hero, 0.8f), 0);
        Engine.Run(5);
        Assert.False(ui.IsShowingUI(EMenuType.TeachingHUD));

        // A later hint under the same title shows its own content.
        ui.PresentTeaching(2122, 1000001, 1f, teach.Type);
        TestWorld.RunUntil(() => ui.IsShowingUI(EMenuType.TeachingHUD));
        Engine.Step();
        // The same hud instance is read again, so a teaching HUD that is shown again shows the new
        // content id under the same title.
        Assert.Equal(ui.UIMultipleLanguage.GetValueOfId(1000001), hud.transform.Find("Content").GetComponent<XTextMeshUGUI>().text);
        Assert.Empty(Engine.Exceptions);
    }
}
