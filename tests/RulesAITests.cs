/*
 * Drives each enemy AI behaviour through one shared AIContext and reads the direction and speed it
 * returns. Tick places the self and player transforms, sets the context's Player and DeltaTime,
 * asserts CanExecute and then calls Execute. Config builds each behaviour's config from an enemy
 * content entry, and Moves checks a result against a normalized direction and a speed. Behaviours
 * keep their timers and targets between ticks, so in each test the order of the calls and their
 * delta times make up the scenario. A later assertion depends on the time that earlier ticks added
 * up.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each AI behaviour's branches and phases, ticked as EnemyController ticks them, with configs
/// loaded from the content's enemies.
/// </summary>
public class RulesAITests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so these transforms and the context start fresh
    /// every time and carry state only between the ticks of one test.
    /// </summary>
    private readonly Transform _self;
    private readonly Transform _player;
    private readonly AIContext _context;

    /// <summary>
    /// The menu gives the main camera (arena edge) and the AudioManager (charge sound). The ship
    /// speed, 4.5, differs from every AI speed, so a speed tells which branch ran.
    /// </summary>
    public RulesAITests()
    {
        Fresh.Content();
        Program.Start();
        _self = new GameObject("Self").transform;
        _player = new GameObject("Player").transform;
        // State and Self stay fixed for the whole test. Player and DeltaTime are rewritten by
        // every Tick.
        _context = new AIContext
        {
            State = new EnemyState(Rig.Content("CMS/Entities/Enemy/SplitterChild")),
            Self = _self
        };
    }

    /// <summary>
    /// The new() constraint lets the config be built empty and then filled from the named enemy's
    /// content model, so the tests use the same numbers as the game's enemies.
    /// </summary>
    private static T Config<T>(string enemy) where T : IAIConfig, new()
    {
        var config = new T();
        config.LoadFromModel(Rig.Content("CMS/Entities/Enemy/" + enemy));
        return config;
    }

    private (Vector2 direction, float speed) Tick(IAIBehaviour behaviour, float dt, Vector2 self, Vector2? player)
    {
        _self.position = self;
        if (player.HasValue)
            _player.position = player.Value;
        // With no player given, the context's Player is null, so the behaviour sees a lone enemy.
        // The player transform keeps its last position but is not passed on.
        _context.Player = player.HasValue ? _player : null;
        _context.DeltaTime = dt;
        // Asserting CanExecute first makes a refused context fail the test instead of yielding a
        // result that Execute was never meant to give.
        Assert.True(behaviour.CanExecute(_context));
        return behaviour.Execute(_context);
    }

    private static void Moves((Vector2 direction, float speed) result, Vector2 direction, float speed)
    {
        // Only the expected direction is normalized, within 0.001. A zero expected direction stays
        // zero, so a stop must return an exactly zero-length direction.
        Assert.True(Vector2.Distance(direction.normalized, result.direction) < 0.001f, $"direction {result.direction}, expected {direction.normalized}");
        Assert.Equal(speed, result.speed, 4);
    }

    [Fact]
    public void Patrol_HeadsForAPointAroundItsSpawn_TakesANewOneOnArrivalOrAfterThreeSeconds()
    {
        // The patrol centre is home, and the enemy sits far away, so each direction points from
        // far to the current patrol point, which lies within 4 units of home.
        var home = new Vector2(10f, 0f);
        var far = new Vector2(-20f, 5f);
        var first = home + Rig.NextInsideUnitCircle(3) * 4f;
        var patrol = new PatrolBehaviour(Config<PatrolConfig>("Patroller"), home);

        // The first tick heads for the point predicted before the behaviour was built, at the
        // Patroller's speed of 2.5.
        Moves(Tick(patrol, 0.1f, far, null), first - far, 2.5f);
        var second = home + Rig.NextInsideUnitCircle(5) * 4f;
        // After this tick 3.1 s have passed in total. It still heads for first, and only the next
        // tick heads for the point drawn after it.
        Moves(Tick(patrol, 3f, far, null), first - far, 2.5f);
        Moves(Tick(patrol, 0.1f, far, null), second - far, 2.5f);

        var third = home + Rig.NextInsideUnitCircle(9) * 4f;
        // Ticking while standing on the second point counts as arrival, so the next tick from far
        // already heads for the third point.
        Tick(patrol, 0.1f, second, null);
        Moves(Tick(patrol, 0.1f, far, null), third - far, 2.5f);
    }

    [Fact]
    public void Chase_ChasesInRange_HoldsInsideStopDistance_PatrolsAtHalfShipSpeedOutOfRangeOrAlone()
    {
        var chase = new ChaseBehaviour(Config<ChaseConfig>("Chaser"), Vector2.zero);

        // Player 10 units away is in range: chase straight at it at 3.5.
        Moves(Tick(chase, 0.1f, Vector2.zero, new Vector2(10f, 0f)), Vector2.right, 3.5f);
        // At 0.4 units the player is inside the stop distance, so the enemy holds still with zero
        // speed.
        Moves(Tick(chase, 0.1f, Vector2.zero, new Vector2(0.4f, 0f)), Vector2.zero, 0f);
        // At 40 units the player is out of range, and the speed 2.25, half the ship's 4.5, shows
        // the patrol branch ran.
        Assert.Equal(2.25f, Tick(chase, 0.1f, Vector2.zero, new Vector2(40f, 0f)).speed);
        Assert.Equal(2.25f, Tick(chase, 0.1f, Vector2.zero, null).speed);
    }

    [Theory]
    [InlineData("Circler", 4f, 60f)]
    [InlineData("BossSquidQueen", 6f, -30f)]
    public void Circle_FollowsAPointCirclingThePlayer_SlowsNearIt_StopsOnIt_PatrolsAlone(string enemy, float radius, float degreesPerSecond)
    {
        // The seed is set, one angle is drawn to predict the orbit's start, and then the same seed
        // is set again. The behaviour's constructor then draws the same start angle.
        Random.InitState(11);
        float start = Random.Range(0f, 360f);
        Random.InitState(11);
        var circle = new CircleBehaviour(Config<CircleConfig>(enemy), Vector2.zero);
        var player = new Vector2(1f, 2f);
        // Orbit gives the circling point after the given seconds. The ticks of 0.5 s add up to
        // 0.5, 1 and 1.5 s, matching the arguments below, and a negative rate circles the other
        // way.
        Vector2 Orbit(float seconds)
        {
            float angle = (start + degreesPerSecond * seconds) * Mathf.Deg2Rad;
            return player + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
        }

        // 0.2 units from the circling point counts as on it, so the enemy stops.
        Moves(Tick(circle, 0.5f, Orbit(0.5f) + new Vector2(0.2f, 0f), player), Vector2.zero, 0f);
        // 1.5 units to the right of the point is near it, so the enemy moves left at the slowed
        // speed of 2.25.
        Moves(Tick(circle, 0.5f, Orbit(1f) + new Vector2(1.5f, 0f), player), Vector2.left, 2.25f);
        // 10 units above the point is far from it, so the enemy moves down at the full speed of
        // 4.5.
        Moves(Tick(circle, 0.5f, Orbit(1.5f) + new Vector2(0f, 10f), player), Vector2.down, 4.5f);
        Assert.Equal(2.25f, Tick(circle, 0.5f, Vector2.zero, null).speed);
    }

    [Fact]
    public void Erratic_DashesAtAPlayerInRange_KeepsTheDashLine_ThenWaitsOutItsCooldown()
    {
        var erratic = new ErraticBehaviour(Config<ErraticConfig>("Erratic"));

        // Player 4 units up is in range, so the dash starts upward at 12.
        Moves(Tick(erratic, 0.2f, Vector2.zero, new Vector2(0f, 4f)), Vector2.up, 12f);
        // The player has moved right, but the dash keeps its first line.
        Moves(Tick(erratic, 0.2f, Vector2.zero, new Vector2(4f, 0f)), Vector2.up, 12f);
        // After 0.4 s the dash is over, and the non-dash speed 4.5 marks the cooldown. The next 2
        // s are still cooldown.
        Assert.Equal(4.5f, Tick(erratic, 0.2f, Vector2.zero, new Vector2(4f, 0f)).speed);
        Assert.Equal(4.5f, Tick(erratic, 2f, Vector2.zero, new Vector2(4f, 0f)).speed);
        // With 4.1 s passed in total the cooldown is over, so a new dash aims at the player's
        // current side, right.
        Moves(Tick(erratic, 1.5f, Vector2.zero, new Vector2(4f, 0f)), Vector2.right, 12f);

        var calm = new ErraticBehaviour(Config<ErraticConfig>("Erratic"));
        // A new behaviour with the player 10 units away, or with no player, never dashes.
        Assert.Equal(4.5f, Tick(calm, 0.2f, Vector2.zero, new Vector2(10f, 0f)).speed);
        Assert.Equal(4.5f, Tick(calm, 0.2f, Vector2.zero, null).speed);
    }

    [Fact]
    public void KeepDistance_FleesInPanic_BacksOffOrClosesIn_StrafesInTheBand_FlippingOnSchedule()
    {
        var keep = new KeepDistanceBehaviour(Config<KeepDistanceConfig>("Keeper"), Vector2.zero);
        var player = Vector2.zero;

        // At 2 units the enemy panics and flees along (0.7, -0.3) at 5, faster than the
        // backing-off speed.
        Moves(Tick(keep, 0.1f, new Vector2(2f, 0f), player), new Vector2(0.7f, -0.3f), 5f);
        // At 4 units, closer than the band, it backs straight away. At 10 units it closes in, both
        // at 4.5.
        Moves(Tick(keep, 0.1f, new Vector2(4f, 0f), player), Vector2.right, 4.5f);
        Moves(Tick(keep, 0.1f, new Vector2(10f, 0f), player), Vector2.left, 4.5f);
        // At 7 units it is inside the band, so it strafes sideways at 2.5, here downward.
        Moves(Tick(keep, 0.1f, new Vector2(7f, 0f), player), Vector2.down, 2.5f);
        // This 2 s tick still strafes down, and the flip shows on the tick after it.
        Moves(Tick(keep, 2f, new Vector2(7f, 0f), player), Vector2.down, 2.5f);
        Moves(Tick(keep, 0.1f, new Vector2(7f, 0f), player), Vector2.up, 2.5f);
        Assert.Equal(2.25f, Tick(keep, 0.1f, new Vector2(7f, 0f), null).speed);
        // Besides the movement numbers, the Keeper content sets a collision damage of 10.
        Assert.Equal(10f, Config<KeepDistanceConfig>("Keeper").CollisionDmg);
    }

    [Fact]
    public void Charger_WindsUpInRange_ChargesInTheLastAimedLine_CoolsDown_AndStopsAtTheArenaEdge()
    {
        var charger = new ChargerBehaviour(Config<ChargerConfig>("Charger"));

        // Player 20 units away is out of range, so the charger approaches at 4.5.
        Moves(Tick(charger, 0.1f, Vector2.zero, new Vector2(20f, 0f)), Vector2.right, 4.5f);
        // At 5 units the wind-up starts and the charger stands still. After another 0.5 s the
        // wind-up progress reads 0.5.
        Moves(Tick(charger, 0.1f, Vector2.zero, new Vector2(5f, 0f)), Vector2.zero, 0f);
        Moves(Tick(charger, 0.5f, Vector2.zero, new Vector2(5f, 0f)), Vector2.zero, 0f);
        Assert.True(charger.IsWindingUp.Value);
        Assert.Equal(0.5f, charger.GetWindupProgress());
        // The aim follows the player while winding up. The player now stands above, and this tick
        // completes the wind-up into a charge.
        Moves(Tick(charger, 0.5f, Vector2.zero, new Vector2(0f, 5f)), Vector2.zero, 0f);
        Assert.True(charger.IsCharging);

        // The charge runs up at 14, along the last aimed line, although the player is back on the
        // right.
        Moves(Tick(charger, 0.1f, Vector2.zero, new Vector2(5f, 0f)), Vector2.up, 14f);
        Assert.False(charger.IsWindingUp.Value);
        // After 0.7 s the charge ends: zero direction with speed 4.5 marks the cooldown, and later
        // ticks show 2.25.
        Moves(Tick(charger, 0.7f, Vector2.zero, new Vector2(5f, 0f)), Vector2.zero, 4.5f);
        Assert.False(charger.IsCharging);
        Moves(Tick(charger, 1f, Vector2.zero, new Vector2(5f, 0f)), Vector2.zero, 2.25f);
        Moves(Tick(charger, 0.1f, Vector2.zero, new Vector2(5f, 0f)), Vector2.zero, 2.25f);
        // Spends the rest of the cooldown before the edge scenario reuses the same behaviour.
        Tick(charger, 0.5f, Vector2.zero, new Vector2(5f, 0f));

        // (100, 0) lies past the arena edge that the main camera gives.
        var edge = new Vector2(100f, 0f);
        Moves(Tick(charger, 0.1f, edge, new Vector2(95f, 0f)), Vector2.zero, 0f);
        Tick(charger, 1f, edge, new Vector2(95f, 0f));
        Assert.True(charger.IsCharging);
        // A charge that starts at the edge is cut off on its first tick, returning to the cooldown
        // result.
        Moves(Tick(charger, 0.1f, edge, new Vector2(95f, 0f)), Vector2.zero, 4.5f);
        Assert.False(charger.IsCharging);
    }

    [Fact]
    public void Sniper_MovesThenAims_TrackingThePlayer_FiresTheLastAim_CoolsDown_AndMovesAgain()
    {
        // Rig.Gun records the direction of each shot into shots, so an empty list means nothing
        // fired.
        Rig.Bullets();
        var shots = new List<Vector2>();
        var gun = Rig.Gun(Rig.Content("CMS/Entities/Weapon/WeaponSniper"), shots);
        gun.ClearFireDirection();
        var spot = new Vector2(20f, 0f);
        // The first point is predicted before the sniper is built, around its home at the origin,
        // within 4 units.
        var first = Rig.NextInsideUnitCircle(5) * 4f;
        var sniper = new SniperBehaviour(Config<SniperConfig>("Sniper"), Vector2.zero);
        sniper.SetWeapon(gun);

        // At first the sniper walks toward its chosen point and does not aim.
        Moves(Tick(sniper, 0.5f, spot, new Vector2(0f, 10f)), first - spot, 4.5f);
        Assert.False(sniper.IsAiming.Value);
        // After 2.1 s in total it stops and starts aiming.
        Moves(Tick(sniper, 1.6f, spot, new Vector2(0f, 10f)), Vector2.zero, 0f);
        Assert.True(sniper.IsAiming.Value);
        // The player is straight below the spot, so the aim turns down, and after 0.6 s of aiming
        // the progress is 0.5.
        Moves(Tick(sniper, 0.6f, spot, new Vector2(20f, -10f)), Vector2.zero, 0f);
        Assert.Equal(Vector2.down, sniper.AimDirection.Value);
        Assert.Equal(0.5f, sniper.AimProgress.Value, 4);
        // 1.3 s of aiming has still not fired.
        Tick(sniper, 0.7f, spot, new Vector2(20f, -10f));
        Assert.Empty(shots);

        // The shot fires along the last aim, down, although the player has moved to the right.
        Tick(sniper, 0.1f, spot, new Vector2(30f, 0f));
        Assert.Equal(new[] { Vector2.down }, shots);
        Assert.False(sniper.IsAiming.Value);
        Tick(sniper, 1f, spot, new Vector2(30f, 0f));
        var next = spot + Rig.NextInsideUnitCircle(8) * 4f;
        // The next point is predicted between the cooldown ticks, and no second shot comes during
        // the cooldown.
        Tick(sniper, 1.1f, spot, new Vector2(30f, 0f));
        Assert.Single(shots);

        // From the origin the direction to the point is the point itself.
        Moves(Tick(sniper, 0.1f, Vector2.zero, new Vector2(30f, 0f)), next, 4.5f);
        // Arriving at the point starts a new aim.
        Tick(sniper, 0.1f, next, new Vector2(30f, 0f));
        Assert.True(sniper.IsAiming.Value);
    }
}
