/*
 * Xunit tests that drive the game through its frame loop. Each test boots to the title and acts
 * through the game's singletons. It then advances frames with Engine.Step, Engine.Run or
 * TestWorld.RunUntil and checks audio sources, mixer values, pooled effects and the camera
 * transform. Frames last a fixed 1/60 s, so frame counts in the checks repeat exactly from run to
 * run. Every test ends by asserting that Engine.Exceptions is empty, so an error thrown inside any
 * frame fails the test even when the other checks pass.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Audio, effects and the camera, behind the licence check.</summary>
public class AudioFxCameraTests
{
    /// <summary>From the title menu, starts a new game at page 1000 as the title menu does.</summary>
    private static void StartGame()
    {
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.ReadAllSaveFiles();
        // Slot 0 is taken as a new save for this protagonist; the page and port set next pick
        // where the stage starts.
        save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        save.CurrProtagData.PageId = 1000;
        save.CurrProtagData.PortId = 1;
        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();
    }

    /// <summary>
    /// Matches by clip name rather than by clip object, so several copies of one sound each count,
    /// and only sources that are playing are returned.
    /// </summary>
    private static AudioSource[] Playing(string clip)
    {
        return Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.clip != null && a.clip.name == clip).ToArray();
    }

    [Fact]
    public void PageMusicCrossfadesSoundsStopByIdAndTheVolumeReachesTheMixer()
    {
        BootTests.BootToTitle();
        TestWorld.RunUntil(() => Playing("BGM_Title").Length == 1);
        AudioSource title = Playing("BGM_Title")[0];
        AudioManager audio = Singleton<AudioManager>.Instance;
        audio.PlayBGM("BGM_Stage");
        TestWorld.RunUntil(() => Playing("BGM_Stage").Length == 1);
        AudioSource page = Playing("BGM_Stage")[0];
        // Halfway through the crossfade both sources play below full volume: the title music is
        // fading out while the stage music fades in.
        Assert.True(title.isPlaying && title.volume < 1f && page.volume < 1f);
        // Once the old music stops, its volume has reached exactly 0 and the new music's volume
        // exactly 1.
        TestWorld.RunUntil(() => !title.isPlaying);
        Assert.Equal(0f, title.volume);
        Assert.Equal(1f, page.volume);
        Assert.Equal(Singleton<SaveDataManager>.Instance.GameSettings.BgmVolume, audio.GetBgmVolume, 3);

        // Id 7 is the handle that IsAudioPlaying and StopAudioClip use below; the sound must play
        // at the given world position.
        audio.PlaySouldClip3D("Sound_Hit", "audios", new Vector3(4, 3, 0), false, 7);
        TestWorld.RunUntil(() => audio.IsAudioPlaying(7));
        Assert.Equal(new Vector3(4, 3, 0), Playing("Sound_Hit").Single().transform.position);
        audio.StopAudioClip(7);
        // The stop is waited on rather than checked at once, so the sound may take some frames to
        // end after StopAudioClip.
        TestWorld.RunUntil(() => !audio.IsAudioPlaying(7), 90);
        Assert.Empty(Playing("Sound_Hit"));

        UnityEngine.Audio.AudioMixer mixer = Singleton<UIManager>.Instance.UIAudioSystem.AudioMix;
        audio.SetBgmVolume(0.55f);
        // One frame is stepped before the BGM value is read from the mixer, while the sound volume
        // in a later test is read at once.
        Engine.Step();
        Assert.True(mixer.GetFloat("BgmVolume", out float db));
        // A volume of 0.55 gives -15 dB: on the segment from 1 (0 dB) to 0.1 (-30 dB), 0.45 below
        // 1 is half of 0.9, so half of -30.
        Assert.Equal(-15f, db, 3);
        Assert.Equal(0.55f, Singleton<SaveDataManager>.Instance.GameSettings.BgmVolume);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALoopStoppedAndPlayedAgainUnderItsIdInOneFrameStaysTrackedSoItsNextStopEndsIt()
    {
        BootTests.BootToTitle();
        TestWorld.RunUntil(() => Playing("BGM_Title").Length == 1);
        AudioClip clip = Playing("BGM_Title")[0].clip;
        AudioManager audio = Singleton<AudioManager>.Instance;
        audio.PlayAudioClip(clip, true, 5);
        Engine.Step();

        // Stopping and replaying under id 5 in the same frame must leave the new loop tracked
        // under that id, so the next stop still reaches it.
        audio.StopAudioClip(5);
        audio.PlayAudioClip(clip, true, 5);
        Engine.Run(2);
        Assert.True(audio.IsAudioPlaying(5));
        audio.StopAudioClip(5);
        Engine.Run(2);

        // Only the title music is left, so neither the first loop nor the replayed one still plays
        // after the last stop.
        Assert.Single(Playing("BGM_Title"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void VolumesMapToMixerDecibelsInTwoSegmentsAThirdCopyOfASoundIsCutShortAndANewStageUnloadsFadedMusic()
    {
        BootTests.BootToTitle();
        TestWorld.RunUntil(() => Playing("BGM_Title").Length == 1);
        AudioClip title = Playing("BGM_Title")[0].clip;
        AudioManager audio = Singleton<AudioManager>.Instance;
        UnityEngine.Audio.AudioMixer mixer = Singleton<UIManager>.Instance.UIAudioSystem.AudioMix;
        // Two straight segments: 1 to 0.1 maps to 0 to -30 dB, and 0.1 to 0 maps to -30 to -80 dB,
        // so 0.05 sits halfway at -55 dB.
        float[] volumes = { 1f, 0.1f, 0.05f, 0f };
        float[] decibels = { 0f, -30f, -55f, -80f };
        for (int i = 0; i < volumes.Length; i++)
        {
            audio.SetPlayingVolume(volumes[i]);
            mixer.GetFloat("SoundVolume", out float db);
            Assert.Equal(decibels[i], db, 3);
            Assert.Equal(volumes[i], audio.GetSoundVolume, 3);
        }

        for (int i = 0; i < 3; i++)
        {
            audio.PlaySoundClip("Sound_Hit", "audios");
        }
        TestWorld.RunUntil(() => Playing("Sound_Hit").Length == 3);
        // All three copies start, then one ends early, and the count stays at two for a further 60
        // frames, so a third copy of one sound is cut short.
        TestWorld.RunUntil(() => Playing("Sound_Hit").Length == 2, 30);
        Engine.Run(60);
        Assert.Equal(2, Playing("Sound_Hit").Length);

        StartGame();
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady);
        // The comparison goes through UnityEngine.Object equality, so a clip that has been
        // destroyed compares equal to null; loading the stage unloaded the title music.
        Assert.True(title == null);
        Assert.Single(Playing("BGM_Stage"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnFxPlaysAtItsPositionFromThePoolIsRecycledAfterItsLifeAndStopsByItsUniqueCode()
    {
        BootTests.BootToTitle();
        FXManager fx = Singleton<FXManager>.Instance;
        int id = fx.PlayFx(1, new Vector3(3, 2, 0));
        TestWorld.RunUntil(() => fx.IsFxPlayIdPlaying(id));
        FXController hit = Object.FindObjectsOfType<FXController>().Single();
        Assert.Equal(new Vector3(3, 2, 0), hit.transform.position);
        TestWorld.RunUntil(() => !fx.IsFxPlayIdPlaying(id), 90);
        // When its life ends the effect is not destroyed but deactivated, and the same object is
        // taken from the pool again for the next play below.
        Assert.False(hit.gameObject.activeSelf);

        fx.PlayFxWithUniqueCode(1, 55, new Vector3(-4, 1, 0));
        TestWorld.RunUntil(() => hit.gameObject.activeSelf);
        Assert.Equal(new Vector3(-4, 1, 0), hit.transform.position);
        fx.StopFxByUniqueCode(55);
        // A stop by unique code deactivates the effect at once, with no frame stepped in between.
        Assert.False(hit.gameObject.activeSelf);

        // A looping sound of the effect ends with its life, when the pool takes the effect back.
        TestWorld.RunUntil(() => Playing("BGM_Title").Length == 1);
        hit.AudiosOnPlay.Add(Playing("BGM_Title")[0].clip);
        hit.AudioLoop = true;
        // This play carries the looping clip added to the pooled effect, so a second copy of the
        // title clip is heard until the pool takes the effect back.
        id = fx.PlayFx(1);
        TestWorld.RunUntil(() => Playing("BGM_Title").Length == 2);
        TestWorld.RunUntil(() => !fx.IsFxPlayIdPlaying(id), 90);
        TestWorld.RunUntil(() => Playing("BGM_Title").Length == 1, 90);

        // On the UI it shows under the fx HUD at its offset, and its rolling id (the fourth, -6) leaves the order.
        fx.PlayFxWithUniqueCode_UI(1, 77, new Vector2(10, 20));
        TestWorld.RunUntil(() => hit.gameObject.activeSelf);
        Assert.NotNull(hit.transform.parent.GetComponent<PlayFxHUDCtrl>());
        Assert.Equal(new Vector3(10, 20, 0), hit.transform.localPosition);
        Assert.False(fx.IsFxPlayIdInOrder(-6));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AUniquePlayIdOrdersOnceAndReplaysAndAnUnscaledFxIsRecycledWhilePaused()
    {
        BootTests.BootToTitle();
        FXManager fx = Singleton<FXManager>.Instance;
        // The given play id is returned while that play is still ordered, and a repeat before it
        // starts adds no second effect.
        Assert.Equal(9, fx.PlayFx(1, null, null, 9));
        Assert.Equal(9, fx.PlayFx(1, null, null, 9));
        TestWorld.RunUntil(() => fx.IsFxPlayIdPlaying(9));
        Assert.Single(Object.FindObjectsOfType<FXController>());
        Engine.Run(40);
        // While the play with id 9 is already playing, a new order under that id is refused with
        // -1 and the running one keeps playing.
        Assert.Equal(-1, fx.PlayFx(1, null, null, 9));
        Engine.Run(40);
        Assert.True(fx.IsFxPlayIdPlaying(9));

        // With timeScale 0 the scaled deltaTime is 0, so this effect can only end because its life
        // is counted in unscaled time (1/60 s per frame).
        Time.timeScale = 0f;
        int id = fx.PlayFx(2);
        TestWorld.RunUntil(() => fx.IsFxPlayIdPlaying(id));
        TestWorld.RunUntil(() => !fx.IsFxPlayIdPlaying(id), 120);
        Time.timeScale = 1f;
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASpriteFxPlaysWhereAskedEndsWhenItsStateFadesOutAndStopsByItsUniqueCode()
    {
        BootTests.BootToTitle();
        SpriteFxManager sprites = Singleton<SpriteFxManager>.Instance;
        int id = sprites.PlaySpriteFx("SFx_Spark", new Vector3(2, 1, 0), null, false, 2f);
        TestWorld.RunUntil(() => Object.FindObjectsOfType<SpriteAnimPlayer>().Any(p => p.IsPlaying));
        SpriteAnimPlayer spark = Object.FindObjectsOfType<SpriteAnimPlayer>().Single(p => p.IsPlaying);
        // The expected scale has x negated, so with these arguments the effect is mirrored and
        // scaled by the 2f passed above.
        Assert.Equal(new Vector3(-2, 2, 1), spark.transform.localScale);
        Assert.Equal(new Vector3(2, 1, 0), spark.transform.position);
        Animator animator = spark.GetComponent<Animator>();
        Assert.True(animator.GetBool("play"));
        // The state's behaviour stands in for the animator controller: leaving the state fades the effect out.
        SpriteFxAnimStateEvent state = new SpriteFxAnimStateEvent();
        state.OnStateEnter(animator, default, 0);
        state.OnStateExit(animator, default, 0);
        Engine.Step();
        // Leaving the state ends the play within one frame: the id is neither ordered nor playing
        // and the object is back in the pool.
        Assert.False(sprites.IsPlayIdInOrderOrPlaying(id));
        Assert.False(spark.gameObject.activeSelf);

        sprites.PlaySpriteFxWithUniqueCode("SFx_Spark", 5, Vector3.zero);
        TestWorld.RunUntil(() => spark.gameObject.activeSelf);
        sprites.StopSpriteFxByUniqueCode(5);
        Assert.False(spark.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ARandomFxTriggerSpreadsItsFxAroundItselfWhileThePlayerIsInside()
    {
        BootTests.BootToTitle();
        StartGame();
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady);
        Engine.Run(30);
        // A trigger as a stage holds it, set around the hero once placed; it spreads within SpawnDistribute (1, 1, 1).
        Vector3 at = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.transform.position;
        GameObject sparks = new GameObject("Sparks");
        sparks.SetActive(false);
        sparks.transform.position = at;
        sparks.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
        RandomFxTrigger trigger = sparks.AddComponent<RandomFxTrigger>();
        trigger.FxList.Add(1);
        trigger.SpawnIntervalMin = trigger.SpawnIntervalMax = 0.05f;
        sparks.SetActive(true);
        int seen = 0;
        // The interval of 0.05 s is three frames, so about twenty effects are started over these
        // 60 frames; each active one is counted in every frame it is alive.
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            foreach (FXController spark in Object.FindObjectsOfType<FXController>().Where(f => f.gameObject.activeInHierarchy))
            {
                Vector3 offset = spark.transform.position - at;
                Assert.InRange(offset.x, -1f, 1f);
                Assert.InRange(offset.y, -1f, 1f);
                Assert.InRange(offset.z, -1f, 1f);
                seen++;
            }
        }
        Assert.True(seen > 10);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheCameraFollowsThePlayerRightInsideTheStageShakesAndFocusesOnDemand()
    {
        BootTests.BootToTitle();
        TestWorld.AddSceneCamera();
        StartGame();
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady);
        BaseCameraController cam = Singleton<ManagerRoot>.Instance.CameraCtrl.Target;
        Transform view = cam.transform;
        // The stage is 40 wide, the view 10 high at 16:9: the view's centre stays within 20 - 8.89 of the middle.
        float edge = 20f - 5f * 16f / 9f;
        BaseAgent hero = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
        // Once placed at its port (the right end), the hero is set down at the left end.
        Engine.Run(30);
        // Starting at the far left, the camera must pin its centre at the left limit -edge instead
        // of following the hero off the stage.
        hero.FeetPos = new Vector2(-19f, 0f);
        Engine.Run(300);
        Assert.Equal(-edge, view.position.x, 3);
        float last = view.position.x;
        // The walk state's behaviour stands in for the animator controller (none is written).
        AnimMoveEvent walk = new AnimMoveEvent();
        walk.OnStateEnter(hero.AgentAnimator, default, 0);
        Input.SetKeyInternal(KeyCode.D, true);
        TestWorld.RunUntil(() =>
        {
            // While the hero walks right, the view only moves right, never passes the right limit
            // and keeps its height of 5.
            Assert.InRange(view.position.x, last, edge);
            Assert.Equal(5f, view.position.y);
            last = view.position.x;
            return hero.FeetPos.x >= 10f;
        });
        Input.SetKeyInternal(KeyCode.D, false);
        walk.OnStateExit(hero.AgentAnimator, default, 0);
        Engine.Run(120);
        Assert.Equal(edge, view.position.x, 3);
        hero.FeetPos = new Vector2(0f, 0f);
        Engine.Run(240);
        Vector3 rest = view.position;
        cam.CameraShake(2f, 5f, 0.3f);
        float shaken = 0f;
        // Eighteen frames of 1/60 s make up the 0.3 s passed as the shake's last argument, and the
        // view must have moved sideways during them.
        for (int i = 0; i < 18; i++)
        {
            Engine.Step();
            shaken = Mathf.Max(shaken, Mathf.Abs(view.position.x - rest.x));
        }
        Assert.True(shaken > 0.05f);
        Engine.Step();
        // One frame after the shake time is over, the view is back exactly at its rest position.
        Assert.Equal(rest, view.position);

        cam.ForceFocusAt(new Vector2(6, 5), null, 2f);
        // A forced focus pulls the view to the given point, ends after the 2 s hold, and the
        // camera then returns to where it rested.
        TestWorld.RunUntil(() => Mathf.Abs(view.position.x - 6f) < 0.05f, 120);
        Assert.True(cam.IsForceFocusing);
        TestWorld.RunUntil(() => !cam.IsForceFocusing, 60);
        TestWorld.RunUntil(() => Mathf.Abs(view.position.x - rest.x) < 0.05f, 120);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheThreeDCameraDrawsEveryLayerButTheUiAndDistortionOnes()
    {
        BootTests.BootToTitle();
        GameObject sceneCamera = new GameObject("Main Camera");
        Camera camera = sceneCamera.AddComponent<Camera>();
        sceneCamera.AddComponent<CameraController3D>();
        GameGlobalConfig cfg = Singleton<ManagerRoot>.Instance.GlobalCfg;
        // The culling mask is the complement of the UI and distortion layer masks combined, so
        // every other layer is drawn.
        Assert.Equal(~(cfg.UILayerMask | cfg.DistortionLayerMask), camera.cullingMask);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AUiFxPlayedWithACodeByAGameEventIsGoneOnceStoppedByThatCode()
    {
        BootTests.BootToTitle();
        new GE_PlayUIFx { FxId = 1, UniqueCode = 31 }.Active();
        PlayFxHUDCtrl hud = null;
        // The assignment inside the lambda keeps the HUD for the checks below; the condition tests
        // it through UnityEngine.Object's conversion to bool, which is false while the HUD does
        // not exist yet.
        TestWorld.RunUntil(() => (hud = Singleton<UIManager>.Instance.GetUI<PlayFxHUDCtrl>(EMenuType.PlayFxHUD)) && hud.PlayFxObjs.Count == 1);
        GameObject shown = hud.PlayFxObjs[0];
        Assert.True(shown.activeSelf);

        new GE_StopFx { UniqueCode = 31 }.Active();

        // The stop event acts at once: the object is deactivated and removed from the HUD's list
        // with no frame stepped.
        Assert.False(shown.activeSelf);
        Assert.Empty(hud.PlayFxObjs);
        Assert.Empty(Engine.Exceptions);
    }
}
