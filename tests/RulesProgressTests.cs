/*
 * Checks the game's progress rules, each test starting from Fresh.World or Fresh.Content so static
 * state, time scale and the save folder are reset first. The tests cover experience levels, the
 * pause reasons behind game time, orb pickup and expiry, mutator draws, the boss countdown, camera
 * shake and rod twitch settling, arena clamping and save slots. Each test drives frames through
 * Fresh.Run or Host.Step, then asserts on events, properties and the views left in the scene.
 * Static classes such as GameTimeController and SaveManager carry state between calls, so the
 * order of calls inside a test matters.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The rules of progress: experience and levels, game time, orbs, mutator choices, the boss timer,
/// the arena edge and the save slots.
/// </summary>
public class RulesProgressTests
{
    /// <summary>
    /// Content id of the basic orb; the assertions below show each one is worth 10 XP.
    /// </summary>
    private const string Orb = "CMS/Entities/XpOrb/XpOrbBasic";

    /// <summary>
    /// Sets the private levelThresholds field through With; thresholds are cumulative totals, so
    /// Xp(0, 10, 30, 60) starts level 2 at 10 XP and level 4 at 60.
    /// </summary>
    private static PlayerXp Xp(params int[] thresholds)
    {
        return new GameObject("PlayerXp").AddComponent<PlayerXp>().With("levelThresholds", thresholds);
    }

    [Fact]
    public void PlayerXp_OneGainCrossesSeveralThresholds_ProgressIsInsideTheLevel_TheLastLevelStops()
    {
        Fresh.World();
        var xp = Xp(0, 10, 30, 60);
        var levels = new List<int>();
        xp.OnLevelUp.Subscribe(level =>
        {
            levels.Add(level);
            // Checks that LevelProp already holds the new level when OnLevelUp fires.
            Assert.Equal(level, xp.LevelProp.Value);
        });

        // 5 XP is below the threshold of 10, so there is no level up, the target is 10 and
        // progress is 5 / 10 = 0.5.
        xp.AddXP(5);
        Assert.Empty(levels);
        Assert.Equal(10, xp.GetXPToNextLevel());
        Assert.Equal(0.5f, xp.GetProgress());

        // The total of 35 passes both 10 and 30 in one call, so events 2 and 3 fire in order;
        // progress inside level 3 is (35 - 30) / (60 - 30) = 5/30.
        xp.AddXP(30);
        Assert.Equal(new[] { 2, 3 }, levels);
        Assert.Equal(3, xp.Level);
        Assert.Equal(60, xp.GetXPToNextLevel());
        Assert.Equal(5f / 30f, xp.GetProgress(), 4);

        // Level 4 is the top: across both gains only one more event fires, the target stays 60 and
        // progress caps at 1.
        xp.AddXP(500);
        xp.AddXP(500);
        Assert.Equal(new[] { 2, 3, 4 }, levels);
        Assert.Equal(4, xp.Level);
        Assert.Equal(60, xp.GetXPToNextLevel());
        Assert.Equal(1f, xp.GetProgress());
    }

    [Fact]
    public void GameTime_RunsOnlyWhenEveryReasonIsResumed_EmptyReasonsAreRejected_ResetAllFreesIt()
    {
        Fresh.World();
        // The game stays paused while any named reason remains, even after Menu resumes.
        GameTimeController.Pause("Menu");
        GameTimeController.Pause("LevelUp");
        GameTimeController.Resume("Menu");
        Assert.True(GameTimeController.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        GameTimeController.Resume("LevelUp");
        Assert.Equal(1f, Time.timeScale);

        // Reasons do not stack: two pauses by Menu are undone by one resume.
        GameTimeController.Pause("Menu");
        GameTimeController.Pause("Menu");
        GameTimeController.Resume("Menu");
        Assert.False(GameTimeController.IsPaused);
        Assert.Equal(1f, Time.timeScale);

        // Empty and null reasons are ignored and pause nothing.
        GameTimeController.Pause("");
        GameTimeController.Pause(null);
        Assert.False(GameTimeController.IsPaused);
        Assert.Equal(1f, Time.timeScale);

        GameTimeController.Pause("Menu");
        GameTimeController.Pause("HitPause");
        // ResetAll drops every reason at once.
        GameTimeController.ResetAll();
        Assert.False(GameTimeController.IsPausedBy("Menu"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void XpOrbs_InsideThePickupRadiusArePulledInForGoodAndCollected_OthersWaitUntilTheyExpire()
    {
        Fresh.Content();
        var prefab = Rig.Prefab("XpOrb");
        var orbPrefab = prefab.AddComponent<XpOrbView>().With("spriteRenderer", prefab.AddComponent<SpriteRenderer>());
        var player = new GameObject("Player").transform;
        var xp = Xp(0, 100);
        var orbs = new GameObject("XpOrbSystem").AddComponent<XpOrbSystem>();
        orbs.Initialize(orbPrefab, player, xp);
        // With radius 3, the orb at 2.5 is pulled in and collected, and the one at 6 stays put.
        orbs.SetPickupRadius(3f);

        orbs.SpawnOrb(Orb, new Vector2(2.5f, 0f));
        orbs.SpawnOrb(Orb, new Vector2(6f, 0f));
        Fresh.Run(0.5f);
        Assert.Equal(10, xp.TotalXP);
        var left = Assert.Single(Object.FindObjectsOfType<XpOrbView>());
        Assert.Equal(new Vector2(6f, 0f), left.State.Position);
        Assert.False(left.State.IsAttracted);

        // The player at 4 is within 3 of the far orb, so one frame attracts it; moving the player
        // 10 away does not release it, and it is still collected within 0.8 s.
        player.position = new Vector3(4f, 0f, 0f);
        Host.Step(Program.FrameTime);
        Assert.True(left.State.IsAttracted);
        player.position = new Vector3(-4f, 0f, 0f);
        Fresh.Run(0.8f);
        Assert.Equal(20, xp.TotalXP);
        Assert.Empty(Object.FindObjectsOfType<XpOrbView>());

        // A far orb with a lifetime of 0.4 is still there at 0.3 s, gone by 0.5 s, and adds no XP.
        var shortLived = Rig.Entity(new TagXPOrbValue { xpAmount = 10 }, new TagXPOrbLifetime { lifetime = 0.4f });
        orbs.SpawnOrb(shortLived, new Vector2(20f, 0f));
        Fresh.Run(0.3f);
        Assert.Single(Object.FindObjectsOfType<XpOrbView>());
        Fresh.Run(0.2f);
        Assert.Empty(Object.FindObjectsOfType<XpOrbView>());
        Assert.Equal(20, xp.TotalXP);

        // Collected in the frame it expires: its view goes back to the pool once.
        orbs.SpawnOrb(Rig.Entity(new TagXPOrbLifetime { lifetime = 0.01f }), (Vector2)player.position);
        // One frame both collects and expires this orb; it has no value tag, yet XP still rises by
        // 10.
        Host.Step(Program.FrameTime);
        Assert.Equal(30, xp.TotalXP);
        // Three new spawns must yield three live views, so the view was not handed back twice.
        for (int i = 0; i < 3; i++)
            orbs.SpawnOrb(Orb, new Vector2(20f + i, 0f));
        Assert.Equal(3, Object.FindObjectsOfType<XpOrbView>().Length);
    }

    [Fact]
    public void MutatorPicker_DrawsDistinctChoices_NeverAnAcquiredOne_AndChoosesOnlyInRangeOnce()
    {
        Fresh.Content();
        // The fixed seed makes the draws repeatable.
        Random.InitState(7);
        var picker = new GameObject("MutatorPicker").AddComponent<MutatorPicker>();
        Fresh.Run(Program.FrameTime);
        List<CMSEntity> choices = null;
        var chosen = new List<CMSEntity>();
        picker.OnChoicesReady.Subscribe(list => choices = list.ToList());
        picker.OnMutatorChosen.Subscribe(chosen.Add);

        // Thirty draws without a pick each give three distinct mutator entities.
        for (int i = 0; i < 30; i++)
        {
            picker.GenerateChoices();
            Assert.Equal(3, choices.Distinct().Count());
            Assert.All(choices, c => Assert.True(c.Is<TagMutator>()));
        }

        // Indexes 3 and -1 are outside the three choices and are ignored; after index 1 is chosen,
        // index 0 is ignored, so a draw allows one pick.
        picker.ChooseMutator(3);
        picker.ChooseMutator(-1);
        Assert.Empty(chosen);
        var pick = choices[1];
        picker.ChooseMutator(1);
        picker.ChooseMutator(0);
        Assert.Equal(new[] { pick }, chosen);
        Assert.Equal(new[] { pick }, picker.AcquiredMutators);

        // The final count shows six mutators: with one acquired, the pool shrinks from 5 to 1, so
        // a draw gives min(3, left) choices, never an acquired one.
        for (int left = 5; left > 0; left--)
        {
            choices = null;
            picker.GenerateChoices();
            Assert.Equal(System.Math.Min(3, left), choices.Count);
            Assert.DoesNotContain(choices, picker.AcquiredMutators.Contains);
            picker.ChooseMutator(0);
        }

        // With all six acquired, GenerateChoices raises no OnChoicesReady, so choices stays null.
        choices = null;
        picker.GenerateChoices();
        Assert.Null(choices);
        Assert.Equal(6, picker.AcquiredMutators.Distinct().Count());
    }

    [Fact]
    public void BossTimer_WarnsOnce_SpawnsOnceAtZero_AndAKilledBossStopsTheCountdown()
    {
        Fresh.World();
        new GameObject("MutatorPicker").AddComponent<MutatorPicker>();
        // The boss is due at 1 s, with a warning window of 0.5 s.
        var timer = new GameObject("BossTimer").AddComponent<BossTimer>()
            .With("bossSpawnTimes", new[] { 1f })
            .With("warningTime", 0.5f);
        int warnings = 0, spawns = 0, deaths = 0;
        timer.OnWarningPhase.Subscribe(_ => warnings++);
        timer.OnBossSpawn.Subscribe(_ => spawns++);
        timer.OnBossDeath.Subscribe(_ => deaths++);
        timer.StartTimer();

        // At 0.4 s, 0.6 s remain, which is above 0.5, so there is no warning; by 0.8 s it has
        // fired once over two frames in the window.
        Host.Step(0.4f);
        Assert.Equal(0, warnings);
        Host.Step(0.2f);
        Host.Step(0.2f);
        Assert.Equal(1, warnings);
        Assert.Equal(0, spawns);
        // By 1.4 s the boss has spawned once and the countdown rests at zero.
        Host.Step(0.3f);
        Host.Step(0.3f);
        Assert.Equal(1, spawns);
        Assert.True(timer.IsBossActive);
        Assert.Equal(0f, timer.TimeRemaining);

        // After the kill, two more seconds bring no new spawn or warning, and the death event
        // fires once.
        timer.OnBossKilled();
        Host.Step(2f);
        Assert.False(timer.IsBossActive);
        Assert.Equal(1, spawns);
        Assert.Equal(1, deaths);
        Assert.Equal(1, warnings);
    }

    [Fact]
    public void CameraShake_AHitDuringAShakeStillSettlesTheCameraAtRest()
    {
        Fresh.World();
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.transform.position = new Vector3(0f, 0f, -10f);
        var shake = camera.gameObject.AddComponent<CameraShakeController>();

        // A second shake 0.1 s into the first must still leave the camera back at its start once
        // both are over.
        shake.Shake();
        Fresh.Run(0.1f);
        shake.Shake();
        Fresh.Run(0.5f);
        Assert.Equal(new Vector3(0f, 0f, -10f), camera.transform.position);
    }

    [Fact]
    public void FishingTwitch_ANewTwitchStopsTheOneStillPlaying()
    {
        Fresh.World();
        var rod = new GameObject("Rod").AddComponent<FishingRodTwitch>();
        rod.FishingTwitch(new Vector3(10f, 0f, 0f));
        Fresh.Run(0.1f);
        var target = rod.transform.position + Vector3.up * 2f;
        // This 0.05 s twitch starts while the first is still playing, and the rod must end exactly
        // on the new target.
        rod.FishingTwitch(target, 0.05f);
        Fresh.Run(0.5f);
        Assert.Equal(target, rod.transform.position);
    }

    [Theory]
    [InlineData(1, false, 1.5f)]
    [InlineData(4, false, 1.5f)]
    [InlineData(0, true, 2f)]
    public void BossTimer_TakesTheCycleTime_TheLastOnePastTheEnd_DoubledInTheTutorial(int cycle, bool tutorial, float total)
    {
        Fresh.World();
        // Cycle 1 takes the second time, 1.5, and cycle 4, past the two entries, also takes the
        // last one; in the tutorial at cycle 0, the first time of 1 doubles to 2.
        for (int i = 0; i < cycle; i++)
            BossRunProgress.AdvanceCycle();
        var timer = new GameObject("BossTimer").AddComponent<BossTimer>().With("bossSpawnTimes", new[] { 1f, 1.5f });

        timer.StartTimer(tutorial);

        Assert.Equal(total, timer.TotalTime);
        Assert.Equal(total, timer.TimeRemaining);
    }

    [Fact]
    public void ArenaBounds_ClampKeepsAPointInsideTheMainCameraLessHalfAShip()
    {
        Fresh.World();
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(2f, 1f, -10f);
        var cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5f;
        // Half the view width in world units for orthographic size 5 at the camera's aspect.
        float halfWidth = 5f * cam.aspect;

        // A point well inside is returned unchanged.
        Assert.Equal(new Vector2(3f, -2f), ArenaBounds.Clamp(new Vector2(3f, -2f)));
        var max = ArenaBounds.Clamp(new Vector2(100f, 100f));
        var min = ArenaBounds.Clamp(new Vector2(-100f, -100f));
        // The camera is centred at (2, 1) with a half height of 5, so y runs from 1 - 5 + 0.5 =
        // -3.5 to 1 + 5 - 0.5 = 5.5, and x uses halfWidth less the same 0.5.
        Assert.Equal(2f + halfWidth - 0.5f, max.x, 4);
        Assert.Equal(5.5f, max.y, 4);
        Assert.Equal(2f - halfWidth + 0.5f, min.x, 4);
        Assert.Equal(-3.5f, min.y, 4);
        // The clamped edge itself is inside; 0.01 beyond it is out.
        Assert.False(ArenaBounds.IsOutOfBounds(max));
        Assert.True(ArenaBounds.IsOutOfBounds(max + new Vector2(0f, 0.01f)));
    }

    [Fact]
    public void SaveManager_AMissingOrBrokenFileGivesFreshData()
    {
        Fresh.World();
        // The fresh folder has no file for slot 1, so Load returns data with an empty mutator
        // list.
        Assert.False(SaveManager.SaveExists(1));
        Assert.Empty(SaveManager.Load(1).mutatorIds);

        // Unparseable JSON in slot 1's file still loads as empty data, which becomes the current
        // data.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Saves", "save_1.json"), "{ mutatorIds: [oops");
        var broken = SaveManager.Load(1);
        Assert.NotNull(broken);
        Assert.Empty(broken.mutatorIds);
        Assert.Same(broken, SaveManager.GetCurrentData());
    }

    [Fact]
    public void SaveManager_SavesToTheLastLoadedSlot_LoadsItBack_AndDeletesIt()
    {
        Fresh.World();
        // Load(3) makes slot 3 current, so Save with no argument writes slot 3 only.
        SaveManager.Load(3).mutatorIds.Add("CMS/Entities/Mutators/Shield");
        SaveManager.Save();
        Assert.True(SaveManager.SaveExists(3));
        Assert.False(SaveManager.SaveExists(1));

        Assert.Empty(SaveManager.Load(1).mutatorIds);
        Assert.Equal(new[] { "CMS/Entities/Mutators/Shield" }, SaveManager.Load(3).mutatorIds);

        // After slot 3 is deleted, loading slot 1 moves saves there, and the next Save creates
        // slot 1 without recreating slot 3.
        SaveManager.DeleteSave(3);
        Assert.False(SaveManager.SaveExists(3));
        SaveManager.Load(1);
        SaveManager.Save();
        Assert.True(SaveManager.SaveExists(1));
        Assert.False(SaveManager.SaveExists(3));
    }
}
