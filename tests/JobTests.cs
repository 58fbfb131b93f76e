/*
 * Drives the game from end to end through the text commands of Program.Execute ("click", "hold",
 * "release", "aim", "wait", "slider", "press") and then checks the objects, PlayerPrefs, time
 * scale and status text that result, with one [Fact] per feature. Most tests begin with StartRun;
 * the menu test calls Fresh.Game itself and the save test restarts through Fresh.World and
 * Program.Start. Ship, Enemies and Nearest are property getters, so each read queries the scene
 * again and sees objects created or destroyed between steps. Play and WalkTo are the loops that
 * move game time forward in small steps while steering input, and each stops early once its
 * condition holds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// One test a job of the game, each driven through the example as a player drives it: typed
/// commands, then what the screen (the objects) shows.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Returns the reply text of the command, which some tests check with Contains or StartsWith.
    /// </summary>
    private static string Run(string command) => Program.Execute(command);

    private static ShipView Ship => Object.FindObjectOfType<ShipView>();

    /// <summary>
    /// Filters on State.IsAlive, so enemies that are dead but still in the scene are left out.
    /// </summary>
    private static EnemyView[] Enemies => Object.FindObjectsOfType<EnemyView>().Where(e => e.State.IsAlive).ToArray();

    /// <summary>
    /// Null when no enemy is alive. Ordering reads Ship for every enemy, so a ship must be in the
    /// scene.
    /// </summary>
    private static EnemyView Nearest => Enemies.OrderBy(e => Vector2.Distance(e.transform.position, Ship.transform.position)).FirstOrDefault();

    /// <summary>
    /// Matches the exact GameObject name against every Transform that FindObjectsOfType returns.
    /// </summary>
    private static bool Shown(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.gameObject.name == name);

    /// <summary>
    /// Without the tutorial flag, Bootstrap.CompleteTutorial runs before Start is clicked. Only the
    /// tutorial test passes true.
    /// </summary>
    private static void StartRun(bool tutorial = false)
    {
        Fresh.Game();
        if (!tutorial) Bootstrap.CompleteTutorial();
        Run("click Start");
    }

    /// <summary>
    /// Plays as a player: keeps the mouse on the nearest enemy and fires; picks the first card of a
    /// level-up.
    /// </summary>
    private static void Play(float seconds, System.Func<bool> until = null)
    {
        Run("hold mouse");
        // Each pass counts 0.1 s against seconds, and until is checked before every pass; a null
        // until never stops the loop early. Play(70f) therefore makes at most 700 passes.
        for (float t = 0f; t < seconds && !(until?.Invoke() ?? false); t += 0.1f)
        {
            // A card on screen means a level-up has set the time scale to 0 (see the mutator
            // test), so the first card is clicked before steering.
            if (Object.FindObjectOfType<MutatorChoiceCard>() != null) Run("click MutatorCard");
            var target = Nearest;
            // Aims at the enemy's world x and y. When no enemy is alive, no aim command is sent on
            // that pass.
            if (target != null) Run($"aim {target.transform.position.x} {target.transform.position.y}");
            Fresh.Run(0.1f);
        }
        // The mouse is let go after the loop so that it is not still held in the test's next
        // steps.
        Run("release mouse");
    }

    [Fact]
    public void Menu_PlaysMusic_TogglesSettings_KeepsVolumes_StartsTheGame()
    {
        Fresh.Game();
        // Before anything is clicked, the status line already names the menu track.
        Assert.Contains("music=\"ocean menu#1\"", Program.Status());
        Assert.False(Shown("SettingsPanel"));

        Run("click Settings");
        Assert.True(Shown("SettingsPanel"));
        Run("slider Master 0.4");
        Run("slider Music 0.25");
        // Master volume is read back from AudioManager and music volume from PlayerPrefs, so both
        // paths are checked.
        Assert.Equal(0.4f, AudioManager.Instance.GetMasterVolume());
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume"));
        // A second click on Settings closes the panel it opened.
        Run("click Settings");
        Assert.False(Shown("SettingsPanel"));

        Run("click Start");
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FirstRun_IsATutorial_WithHints_ADoubledTimer_AndTheTutorialBoss()
    {
        StartRun(tutorial: true);
        Run("wait 0.5");
        Assert.NotNull(Ship.GetComponentInChildren<WeaponView>());
        Assert.Equal(1f, Ship.GetComponentInChildren<HpBar>().GetComponentInChildren<UnityEngine.UI.Image>().fillAmount);
        Assert.Contains("music=\"main theme  base\"", Program.Status());
        // The tutorial run's boss timer totals 80 s.
        Assert.Equal(80f, BossTimer.Instance.TotalTime);

        // Each hint is read from the reply of the command that reaches it, 5 s apart.
        Assert.Contains("WASD", Run("status"));
        Assert.Contains("лкм", Run("wait 5"));
        Assert.Contains("опыт", Run("wait 5"));
        Assert.Contains("тирана", Run("wait 5"));

        // Plays for up to 70 s, until an enemy whose id ends in BossTutorial is alive; the next
        // line then checks its full id.
        Play(70f, () => Enemies.Any(e => e.State.model.id.EndsWith("BossTutorial")));
        Assert.Contains(Enemies, e => e.State.model.id == "CMS/Entities/Enemy/BossTutorial");
    }

    [Fact]
    public void MoveAndShoot_WasdStopsAtTheEdge_LeftButtonFiresTowardTheMouse()
    {
        StartRun();
        Run("hold D");
        Run("wait 1");
        // With 1 s of D held, x should be about MoveSpeed × 1 s, within 0.3. This holds only if
        // the ship starts near x 0.
        Assert.Equal(Ship.State.MoveSpeed, Ship.transform.position.x, 0.3f);
        Run("wait 5");
        Run("release D");
        float edge = Ship.transform.position.x;
        // Clamping a far point (100, 0) gives the arena's right edge, which the ship should have
        // reached after 6 s of D in total.
        Assert.Equal(ArenaBounds.Clamp(new Vector2(100f, 0f)).x, edge, 0.01f);
        Run("hold W");
        Run("wait 0.5");
        Run("release W");
        // Holding W changes only y, so x stays clamped at the edge.
        Assert.Equal(edge, Ship.transform.position.x, 0.01f);

        Run("aim 0 0");
        Run("hold mouse");
        Run("wait 0.5");
        var bullets = Object.FindObjectsOfType<BulletView>().Where(b => b.IsActive).ToArray();
        Assert.NotEmpty(bullets);
        // With the ship at the right edge and the aim at the origin, every active bullet points
        // left (x of its direction below −0.9).
        Assert.All(bullets, b => Assert.True(b.State.Direction.x < -0.9f));
        Run("release mouse");
        Run("wait 2.5");
        // 2.5 s after the mouse is released, no bullet that hits enemies is still active.
        Assert.DoesNotContain(Object.FindObjectsOfType<BulletView>(), b => b.IsActive && b.State.HitsEnemies);
    }

    [Fact]
    public void Waves_ArriveFromARing_FollowTheirAI_ChargeAndSnipe_SplitAndHurtOnContact()
    {
        StartRun();
        Run("wait 3.2");
        var first = Enemies;
        Assert.NotEmpty(first);
        Assert.All(first, e => Assert.True(e.State.IsArriving));
        // The first wave sits 15 to 21 units from the origin while it is still arriving.
        Assert.All(first, e => Assert.InRange(e.transform.position.magnitude, 15f, 21f));
        Run("wait 5");
        Assert.Contains(Enemies, e => !e.State.IsArriving);

        bool arrowShown = false, laserShown = false, hurt = false;
        // At most 400 steps of 0.05 s, so 20 s of game time; the loop stops as soon as all three
        // behaviours have been seen.
        for (int i = 0; i < 400 && !(arrowShown && laserShown && hurt); i++)
        {
            Fresh.Run(0.05f);
            // A charger's wind-up shows as an active child under its ChargerIndicatorView.
            arrowShown |= Enemies.Any(e => e.GetComponent<ChargerIndicatorView>().transform.Cast<Transform>().Any(c => c.gameObject.activeSelf));
            laserShown |= Object.FindObjectsOfType<LineRenderer>().Any(l => l.enabled);
            hurt |= Ship.State.Hp.Value < Ship.State.MaxHp;
        }
        Assert.True(arrowShown, "a charger winds up with its arrow");
        Assert.True(laserShown, "a sniper aims its laser");
        Assert.True(hurt, "enemies cost the player HP");

        // First throws if no splitter is alive at this point, which fails the test.
        var splitter = Enemies.First(e => e.State.model.id.EndsWith("/Splitter"));
        // 1000 damage kills the splitter outright, and its children must appear within 1 s.
        splitter.TakeDamage(1000f);
        Run("wait 1");
        Assert.Contains(Enemies, e => e.State.model.id.EndsWith("SplitterChild"));
    }

    [Fact]
    public void Bullets_PlayerShotsTakeEnemyHp_EnemyShotsHitThePlayer()
    {
        StartRun();
        Run("wait 6");
        var target = Nearest;
        float before = target.State.Hp.Value;
        // Plays for up to 3 s, stopping as soon as the target has lost any HP.
        Play(3f, () => target.State.Hp.Value < before);
        Assert.True(target.State.Hp.Value < before);

        float hp = Ship.State.Hp.Value;
        // An enemy bullet placed 2 units right of the ship and flying left should cost at least 10
        // HP within 0.5 s.
        BulletSystem.Instance.Spawn("CMS/Entities/Bullets/EnemyBullet", (Vector2)Ship.transform.position + Vector2.right * 2f, Vector2.left);
        Run("wait 0.5");
        Assert.True(Ship.State.Hp.Value <= hp - 10f);
    }

    [Fact]
    public void Experience_KilledEnemyDropsAnOrb_ThatIsPulledIn_AndRaisesTheLevel()
    {
        StartRun();
        Run("wait 6");
        var xp = Object.FindObjectOfType<PlayerXp>();
        // Kills the nearest enemy and collects its orb on each pass until the first level-up.
        while (xp.Level == 1)
        {
            int before = xp.TotalXP;
            var target = Nearest;
            // Plays for up to 15 s against this one target, until it is dead.
            Play(15f, () => !target.State.IsAlive);
            Assert.False(target.State.IsAlive);
            // An orb dropped far away waits for the ship; one dropped close is already pulled in.
            var orb = Object.FindObjectsOfType<XpOrbView>().Where(o => o.IsActive)
                .OrderBy(o => Vector2.Distance(o.State.Position, target.transform.position)).FirstOrDefault();
            if (orb != null)
            {
                // Walks toward the orb until it reports being attracted; 1 s later it must be
                // gone.
                WalkTo(() => orb.State.Position, () => orb.State.IsAttracted);
                Run("wait 1");
                Assert.False(orb.IsActive);
            }
            // Each kill, whether or not an orb was left to collect, must have raised TotalXP.
            Assert.True(xp.TotalXP > before);
        }

        Assert.Equal(2, xp.Level);
        // Reaching level 2 took at least 20 XP, which matches the 20 that the mutator test adds
        // for its level-up.
        Assert.True(xp.TotalXP >= 20);
    }

    /// <summary>
    /// Holds the W/A/S/D keys that lead toward the point until the condition holds.
    /// </summary>
    private static void WalkTo(System.Func<Vector2> point, System.Func<bool> until)
    {
        // At most 100 steps of 0.1 s, so 10 s; until is checked before each step.
        for (int i = 0; i < 100 && !until(); i++)
        {
            var d = point() - (Vector2)Ship.transform.position;
            // The 0.2 dead zone releases a key once the ship is that close on its axis. For
            // example, d = (0.1, −3) holds only S.
            Input.SetKey(KeyCode.D, d.x > 0.2f);
            Input.SetKey(KeyCode.A, d.x < -0.2f);
            Input.SetKey(KeyCode.W, d.y > 0.2f);
            Input.SetKey(KeyCode.S, d.y < -0.2f);
            Fresh.Run(0.1f);
        }

        // All four keys are released so that the ship does not keep moving in later steps.
        foreach (var key in new[] { KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D })
            Input.SetKey(key, false);
    }

    [Fact]
    public void Mutators_LevelUpPausesWithThreeCards_ClickAppliesAndResumes()
    {
        StartRun();
        Run("wait 3");
        var xp = Object.FindObjectOfType<PlayerXp>();
        // 20 XP is enough for one level-up, which pauses time and shows three cards.
        xp.AddXP(20);
        Run("wait 0.5");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(3, Object.FindObjectsOfType<MutatorChoiceCard>().Length);

        // Clicks the second card; the choice applies, time resumes and the panel closes.
        Run("click MutatorCard 2");
        Assert.Equal(1f, Time.timeScale);
        Assert.Single(MutatorPicker.Instance.AcquiredMutators);
        Assert.False(Shown("MutatorPanel"));
        // With the panel gone, a second click finds no card, and the acquired count stays at one.
        Assert.StartsWith("no button", Run("click MutatorCard 1"));
        Assert.Single(MutatorPicker.Instance.AcquiredMutators);
    }

    [Fact]
    public void Boss_ComesWithSavedMutators_DiesToVictory_AndNextRunBringsTheNextBoss()
    {
        StartRun();
        // The Shield mutator is saved before the boss appears, so it comes with the boss as a
        // ShieldOrb.
        MutatorSaveSystem.Save(new() { CMS.CMS.Get<CMSEntity>("CMS/Entities/Mutators/Shield") });
        Play(45f, () => Enemies.Any(e => e.State.model.id.Contains("Boss")));
        var boss = Enemies.Single(e => e.State.model.id == "CMS/Entities/Enemy/BossShrimpKing");
        Run("wait 1");
        Assert.NotEmpty(Object.FindObjectsOfType<ShieldOrb>());

        // Damage equal to MaxHp goes through IDamageable and kills the boss in one hit.
        boss.GetComponent<IDamageable>().TakeDamage(boss.State.MaxHp);
        Run("wait 1");
        Assert.Empty(Enemies);
        Run("wait 3");
        Assert.True(Shown("NextRun"));

        Run("click NextRun");
        Run("wait 1");
        // NextRun moves the boss cycle to index 1, and the next boss is the SquidQueen within 85
        // s.
        Assert.Equal(1, BossRunProgress.CycleIndex);
        Assert.NotNull(Ship);
        Assert.Equal(80f, BossTimer.Instance.TotalTime);
        Play(85f, () => Enemies.Any(e => e.State.model.id.Contains("Boss")));
        Assert.Contains(Enemies, e => e.State.model.id == "CMS/Entities/Enemy/BossSquidQueen");
    }

    [Fact]
    public void Death_HpBarFollowsHits_AndADeadShipTakesNoInput()
    {
        StartRun();
        var bar = Ship.GetComponentInChildren<HpBar>().GetComponentInChildren<UnityEngine.UI.Image>();
        Ship.TakeDamage(40f);
        Run("wait 1");
        // 40 damage leaves 0.6 of the bar after 1 s.
        Assert.Equal(0.6f, bar.fillAmount, 0.01f);

        Ship.TakeDamage(1000f);
        Run("wait 1");
        Assert.False(Ship.State.IsAlive);
        Assert.Equal(0f, bar.fillAmount, 0.01f);
        var at = Ship.transform.position;
        Run("hold A");
        Run("wait 1");
        // A dead ship stays exactly where it was while A is held.
        Assert.Equal(at, Ship.transform.position);
    }

    [Fact]
    public void Pause_EscStopsAndResumesTime_MClearsPrefs()
    {
        StartRun();
        Run("wait 1");
        Run("press Esc");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("SettingMenu"));
        float left = BossTimer.Instance.TimeRemaining;
        Run("wait 1");
        // TimeRemaining does not change during a paused second.
        Assert.Equal(left, BossTimer.Instance.TimeRemaining);
        Run("press Esc");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("SettingMenu"));

        Assert.False(Bootstrap.IsTutorialRun);
        Run("press M");
        // M clears the prefs, so the next run is treated as a tutorial again.
        Assert.True(Bootstrap.IsTutorialRun);
    }

    [Fact]
    public void Saving_MutatorSaveSurvivesARestartOfTheExample()
    {
        StartRun();
        MutatorSaveSystem.Save(new() { CMS.CMS.Get<CMSEntity>("CMS/Entities/Mutators/Homing") });
        Assert.True(SaveManager.SaveExists(1));
        // The folder is kept because Fresh.World runs before it is set back, so the restarted
        // example reads the same save.
        string folder = Application.persistentDataPath;

        Fresh.World();
        Application.persistentDataPath = folder;
        Program.Start();
        Run("click Start");
        Assert.Equal(new[] { "CMS/Entities/Mutators/Homing" }, MutatorSaveSystem.Load().Select(m => m.id));
        // Deletes slot 1 so that no save is left behind after the test.
        SaveManager.DeleteSave(1);
        Assert.False(SaveManager.SaveExists(1));
    }

    [Fact]
    public void Background_FloatersCrossAndGo_ParallaxFollowsTheShip()
    {
        StartRun();
        FloatingObject floater = null;
        // Steps single frames of Program.FrameTime, up to 300, until a floater exists.
        for (int i = 0; i < 300 && floater == null; i++, Host.Step(Program.FrameTime))
            floater = Object.FindObjectOfType<FloatingObject>();
        // The floater starts farther out in x than the camera's orthographic width.
        Assert.True(Mathf.Abs(floater.transform.position.x) > Camera.main.GetOrthographicBoundsSize().x);
        Run("wait 15");
        // Compares with UnityEngine.Object's ==, so a destroyed floater counts as null.
        Assert.True(floater == null);

        var layer = GameObject.FindObjectsOfType<SpriteRenderer>().First(r => r.gameObject.name == "Backdrop1").transform;
        float x = layer.position.x;
        Run("hold D");
        Run("wait 1");
        // Holding D moves the ship, and the Backdrop1 layer's x must change with it.
        Assert.NotEqual(x, layer.position.x);
    }
}
