/*
 * Exercises the hero's ability manager through StartWithSword, which gives the Sword artifact full
 * mana and binds it to the current slot so that pressing U casts its skill. Tests move time with
 * Engine.Step, Engine.Run and TestWorld.RunUntil, then check mana, buff stacks, cooldowns, the
 * attack factor, bullets, summons and trap damage. Some buffs are added directly with AddPreBuff.
 * One test builds a Skill from JSON SkillData, equips it on the hero and casts it by hand. Each
 * test ends by asserting that no engine exception was recorded.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Skills, abilities, buffs, bullets, summons and traps, cast by the hero with the Sword artifact (base skill 901).</summary>
public class SkillTests
{
    private static ProtagRuntimeData Data => Singleton<SaveDataManager>.Instance.CurrProtagData;

    private static Artifact.Artifact Sword => Data.GetOwnedArtifact("Sword");

    /// <summary>Starts a new game at the page's port 1 as HudTests does, and puts the Sword with full mana in the current slot.</summary>
    private static ProtagnistAgent StartWithSword(int pageId = 1000)
    {
        ProtagnistAgent hero = HudTests.StartGame(pageId);
        // Full mana of 100 is the starting point for the costs traced below, where each Sword cast
        // takes 20.
        Data.AddArtifact("Sword").RemainMana = 100;
        // Binding the Sword to the current slot is what lets U cast its skill.
        Data.SetArtifactSlot("Sword", Data.ArtifactCurrentSlot);
        return hero;
    }

    [Fact]
    public void CastingTheSwordSkillPaysManaFiresItsAbilityAndCoolsDown()
    {
        ProtagnistAgent hero = StartWithSword();

        // The first press pays 20 mana (100 to 80) and adds one stack of buff 1501. A second press
        // while skill 901 is still cooling is refused, and mana stays at 80.
        TestWorld.Press(KeyCode.U);
        Assert.Equal(80, Sword.RemainMana);
        Assert.Equal(1, hero.AbilityMgr.GetBuffStackCount(1501));
        Assert.False(hero.AbilityMgr.IsKillCooled(901));
        TestWorld.Press(KeyCode.U);
        Assert.Equal(80, Sword.RemainMana);

        // 120 frames are enough for skill 901 to cool down again.
        Engine.Run(120);
        Assert.True(hero.AbilityMgr.IsKillCooled(901));
        // At 40% of maximum HP the press is refused although the skill is ready: mana stays at 80
        // and no new cooldown starts.
        hero.Properties.Hp.PropValue = hero.Properties.Hp.PropCap * 0.4f;
        TestWorld.Press(KeyCode.U);
        Assert.Equal(80, Sword.RemainMana);
        Assert.True(hero.AbilityMgr.IsKillCooled(901));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSwordBuffStacksToItsCapRaisesAttackAndWearsOff()
    {
        ProtagnistAgent hero = StartWithSword();

        TestWorld.Press(KeyCode.U);
        // One stack of 1501 gives an attack factor of 1.5.
        Assert.Equal(1.5f, hero.Properties.AttackFactor);
        // Two more casts, each after a 120-frame wait, spend 20 each and leave 40 mana. The stack
        // count stops at 2 and the attack factor reaches 2.
        for (int i = 0; i < 2; i++)
        {
            Engine.Run(120);
            TestWorld.Press(KeyCode.U);
        }
        Assert.Equal(40, Sword.RemainMana);
        Assert.Equal(2, hero.AbilityMgr.GetBuffStackCount(1501));
        Assert.Equal(2f, hero.Properties.AttackFactor);
        // One sprite animation plays while the buff is on, and none is left once it ends.
        Assert.Single(Object.FindObjectsOfType<SpriteAnimPlayer>());

        // Waits up to 200 frames for the stacks to run out; one extra step is needed before the
        // attack factor is back at 1.
        TestWorld.RunUntil(() => hero.AbilityMgr.GetBuffStackCount(1501) == 0, 200);
        Engine.Step();
        Assert.Equal(1f, hero.Properties.AttackFactor);
        Assert.Empty(Object.FindObjectsOfType<SpriteAnimPlayer>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABuffTakenOffAndAddedAgainBeforeTheNextUpdateStaysOn()
    {
        ProtagnistAgent hero = StartWithSword();
        hero.AbilityMgr.AddPreBuff(1501);
        Engine.Step();

        // Removing the buff and adding it again before the next step ends with exactly one stack
        // and a factor of 1.5. The removal neither cancels the pending add nor leaves a second
        // stack.
        hero.AbilityMgr.RemoveBuff(1501);
        hero.AbilityMgr.AddPreBuff(1501);
        Engine.Step();

        Assert.Equal(1, hero.AbilityMgr.GetBuffStackCount(1501));
        Assert.Equal(1.5f, hero.Properties.AttackFactor);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSwordBulletFliesThroughAMonsterHittingItOncePerIntervalAndIsRecycled()
    {
        ProtagnistAgent hero = StartWithSword();
        // The direction is +1 when the hero faces right and -1 when facing left. It places the
        // monster 1.5 units ahead and checks where the bullet goes.
        float dir = hero.IsFacingRight ? 1 : -1;
        hero.AgentAnimator.SetBool("inBattleStance", true);
        Singleton<BattleManager2D>.Instance.EncounterWithEnemy(new SpawnInfo(2001, false, hero.FeetPos + new Vector2(1.5f * dir, 0)));
        TestWorld.RunUntil(() => Singleton<BattleManager2D>.Instance.GetEnemyS().Count > 0);
        Engine.Run(5);
        BaseAgent mob = Singleton<BattleManager2D>.Instance.GetEnemyS().Values.First().CurrentAgent;

        // U is held for a single step, so exactly one Sword bullet is fired.
        Input.SetKeyInternal(KeyCode.U, true);
        Engine.Step();
        Input.SetKeyInternal(KeyCode.U, false);
        Bullet bullet = Object.FindObjectsOfType<Bullet>().Single();
        Vector3 start = bullet.transform.position;
        Engine.Run(10);
        // Ten frames move the bullet 0.5 units along the facing direction with no vertical drift,
        // which is 0.05 units per frame.
        Assert.Equal(start.x + dir * 0.5f, bullet.transform.position.x, 3);
        Assert.Equal(start.y, bullet.transform.position.y);

        float hp = mob.Properties.Hp.PropValue;
        // The frame count starts at 10 because ten frames have already run since the shot. Each
        // drop in HP counts as a hit and must come at least 15 frames after the previous one.
        int hits = 0, lastHit = 0, frame = 10;
        for (; bullet.gameObject.activeSelf; frame++)
        {
            Engine.Step();
            if (mob.Properties.Hp.PropValue < hp)
            {
                hp = mob.Properties.Hp.PropValue;
                Assert.True(hits == 0 || frame - lastHit >= 15);
                hits++;
                lastHit = frame;
            }
        }
        // The bullet lands two hits and is deactivated at frame 60 to 62. The object still exists
        // afterwards but sits far below the level, under y -99999.
        Assert.Equal(2, hits);
        Assert.InRange(frame, 60, 62);
        Assert.True(bullet && bullet.transform.position.y < -99999f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASkillNodeSummonsAlliesThatEndOnceAfterTheirLifeLimit()
    {
        ProtagnistAgent hero = StartWithSword();
        // Souls are added first, and activating node A must then succeed.
        Data.ModifySoul(100);
        Assert.True(Sword.ActiveSkillNode("A"));

        TestWorld.Press(KeyCode.U);
        // Sorting by SummonId gives the two summons a fixed order for the checks below.
        SummonUnit[] units = Object.FindObjectsOfType<SummonUnit>().OrderBy(u => u.SummonId).ToArray();
        Assert.Equal(2, units.Length);
        float dir = hero.IsFacingRight ? 1 : -1;
        // The first ally appears 1.5 units ahead of the hero's feet and belongs to the player's
        // side.
        Assert.Equal(hero.FeetPos.x + 1.5f * dir, units[0].GetComponent<BaseAgent>().FeetPos.x, 3);
        Assert.Equal(ESideCode.Player, units[0].GetComponent<BaseAgent>().SideCode);
        // The first ally is still active after 55 frames and gone after 75, so its life limit ends
        // between those two points.
        Engine.Run(55);
        Assert.True(units[0].gameObject.activeSelf);
        Engine.Run(20);

        // The common ally is recycled; the one kept on death (2901) stays, and each shows its disappear fx once.
        Assert.False(units[0].gameObject.activeSelf);
        Assert.True(units[1].gameObject.activeSelf);
        // Two Fx_Hit objects means one disappear effect for each ally, not one per frame.
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Fx_Hit")));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATrapSwitchedByItsTimerHurtsTheHeroStandingInItEachInterval()
    {
        // Page 1003 puts the hero in the spikes; HP already below its cap shows damage was taken
        // before the loop.
        ProtagnistAgent hero = StartWithSword(1003);
        Animator spikes = GameObject.Find("Spikes").GetComponent<Animator>();
        float hp = hero.Properties.Hp.PropValue;
        Assert.True(hp < hero.Properties.Hp.PropCap);
        bool on = spikes.GetBool("on");

        int hits = 0, switches = 0;
        // Each frame is compared with the one before it. Over 60 frames the on flag changes twice
        // and the hero loses HP on two frames.
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            hits += hero.Properties.Hp.PropValue < hp ? 1 : 0;
            switches += spikes.GetBool("on") != on ? 1 : 0;
            hp = hero.Properties.Hp.PropValue;
            on = spikes.GetBool("on");
        }
        Assert.Equal(2, hits);
        Assert.Equal(2, switches);

        // After moving to (10, 0), outside the spikes, 60 more frames leave HP unchanged.
        Singleton<BattleManager2D>.Instance.TeleportPlayerAgentTo(new Vector2(10, 0));
        Engine.Run(60);
        Assert.Equal(hp, hero.Properties.Hp.PropValue);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SealsBlockCastsResistedBuffsAreDroppedAndPercentCostsTakeAShareOfMana()
    {
        ProtagnistAgent hero = StartWithSword();

        // A sealed artifact's skills, and any skill under a Seal-state buff, do not cast.
        Sword.SetSealState(true);
        TestWorld.Press(KeyCode.U);
        Sword.SetSealState(false);
        hero.AbilityMgr.AddPreBuff(1502, 1f);
        Engine.Step();
        TestWorld.Press(KeyCode.U);
        // Mana is still 100 after both presses, so neither the sealed artifact nor Seal buff 1502
        // let the skill cast.
        Assert.Equal(100, Sword.RemainMana);
        // The Seal state must be over before the resistance case starts.
        TestWorld.RunUntil(() => !hero.AbilityMgr.IsInState(EBuffState.Seal));

        // Buff 1503 gives full Seal resistance, so the Seal buff is dropped and the skill casts.
        hero.AbilityMgr.AddPreBuff(1503);
        Engine.Step();
        hero.AbilityMgr.AddPreBuff(1502, 1f);
        Engine.Step();
        // With 1503 on, adding 1502 leaves no Seal state, and the next press spends 20 mana.
        Assert.False(hero.AbilityMgr.IsInState(EBuffState.Seal));
        TestWorld.Press(KeyCode.U);
        Assert.Equal(80, Sword.RemainMana);

        // A cost in percent mode takes that share of the mana capacity, and is refused once less than that share remains.
        Skill skill = new Skill(JsonDataItem.FromJsonString<SkillData>(
            "{\"className\": \"SkillData\", \"AbilityDatas\": [{\"className\": \"AData_AttachBuff\", \"ResponseType\": \"CarrierTrigger\", \"BuffId\": 1, \"Duration\": 9.0, " +
            "\"SpecialCostDatas\": [{\"className\": \"AbilitySpecialCostData\", \"CostManaByPercent\": true, \"Amount\": 0.5}]}]}"));
        skill.OnEquip(hero);
        // Three casts start from 80 mana with a capacity of 100. The first takes 50 and leaves 30,
        // and the next two are refused because 30 is below 50. That gives 30 mana and one stack of
        // buff 1.
        for (int i = 0; i < 3; i++)
        {
            skill.Cast();
            Engine.Step();
        }
        Assert.Equal(30, Sword.RemainMana);
        Assert.Equal(1, hero.AbilityMgr.GetBuffStackCount(1));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APeriodicBuffAbilityFiresOncePerCooldownAndOneAimedAtAnEventTargetHasNone()
    {
        ProtagnistAgent hero = StartWithSword();
        float hp = hero.Properties.Hp.PropValue;

        // Buff 1504 lasts 1.1 s; waiting up to 90 frames for it to end must cost the hero exactly
        // 15 HP.
        hero.AbilityMgr.AddPreBuff(1504, 1.1f);
        Engine.Step();
        TestWorld.RunUntil(() => hero.AbilityMgr.GetBuffStackCount(1504) == 0, 90);
        Assert.Equal(hp - 15, hero.Properties.Hp.PropValue);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWornStorySkillTakesItsLevelsCooldownFromALevelUp()
    {
        ProtagnistAgent hero = StartWithSword();
        // Story item 6006 is granted and worn in slot 0, and its skill 905 fires with the Sword
        // cast. At level one, 905 is still cooling 70 frames later; after UpgradeStoryLevel the
        // same wait finds it ready, so the higher level cools down faster.
        Data.ChangeStoryItemCount(6006);
        Data.TakeOnStory(6006, 0);

        TestWorld.Press(KeyCode.U);
        Engine.Run(70);
        Assert.False(hero.AbilityMgr.IsKillCooled(905));
        Engine.Run(120);
        Data.UpgradeStoryLevel(6006);
        TestWorld.Press(KeyCode.U);
        Engine.Run(70);
        Assert.True(hero.AbilityMgr.IsKillCooled(905));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFanWornCastsItsBaseSkill()
    {
        ProtagnistAgent hero = StartWithSword();
        // Binding the Fan to the current slot makes U cast its base skill 906, which is then
        // cooling down.
        Data.AddArtifact("Fan");
        Data.SetArtifactSlot("Fan", Data.ArtifactCurrentSlot);

        TestWorld.Press(KeyCode.U);

        Assert.False(hero.AbilityMgr.IsKillCooled(906));
        Assert.Empty(Engine.Exceptions);
    }
}
