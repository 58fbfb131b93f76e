/*
 * Checks shooting rules at three levels: WeaponState timing, WeaponController patterns, and single
 * bullets against the bullet system in a scene. Each test resets the world or content through
 * Fresh and builds its pieces with Rig. Time then moves by Host.Step for single steps or Fresh.Run
 * for longer spans. Rig.Gun records each spawned shot's direction into a list, so patterns and
 * bursts are checked by count and angle. BulletSystem tests read target HP, bullet activity and
 * pooled views after the frames have run.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of shooting: weapon cooldown and patterns, a bullet's hits, pierce, homing time and
/// lifetime, and the bullet system's layers, despawn and pool.
/// </summary>
public class RulesCombatTests
{
    [Fact]
    public void WeaponState_FiresOncePerCooldown_ResetDelays_FireNowSkipsTheWait_TheMultiplierShortensIt()
    {
        Fresh.World();
        // With a fire rate of 5 the weapon starts on cooldown, so the first TryFire fails, and a
        // 0.25 s step is enough for one shot.
        var weapon = new WeaponState(Rig.Entity(new TagWeaponFireRate { fireRate = 5f }));
        int shots = 0;
        weapon.OnFire.Subscribe(_ => shots++);

        Assert.False(weapon.TryFire());
        Host.Step(0.25f);
        Assert.True(weapon.TryFire());
        Assert.False(weapon.TryFire());
        Assert.Equal(1, shots);

        Host.Step(0.25f);
        // After another 0.25 s the weapon would be ready, but ResetCooldown starts the wait again.
        weapon.ResetCooldown();
        Assert.False(weapon.TryFire());
        // FireNow emits a shot despite the cooldown and leaves the weapon waiting again.
        weapon.FireNow();
        Assert.Equal(2, shots);
        Assert.False(weapon.CanFire);

        // After FireNow, 0.125 s of waiting is enough only because the multiplier of 2 shortened
        // the wait.
        weapon.ApplyFireRateMultiplier(2f);
        Host.Step(0.125f);
        Assert.True(weapon.TryFire());
        Assert.Equal(3, shots);
    }

    [Theory]
    [InlineData("CMS/Entities/Weapon/WeaponBasic", 1, 0f, 0f)]
    [InlineData("CMS/Entities/Weapon/WeaponBossFan", 5, -30f, 15f)]
    [InlineData("CMS/Entities/Weapon/WeaponBossCircular", 12, 0f, 30f)]
    public void WeaponController_ATriggerSpawnsThePatternOfTheWeaponsTags(string id, int count, float first, float step)
    {
        Fresh.Content();
        Rig.Bullets();
        var shots = new List<Vector2>();
        var gun = Rig.Gun(Rig.Content(id), shots);

        // FireNow fires at once, so the whole pattern lands in shots without any time step.
        gun.GetWeaponState().FireNow();

        Assert.Equal(count, shots.Count);
        for (int i = 0; i < count; i++)
        {
            // Shot i is right rotated by first + step × i degrees. The fan gives -30, -15, 0, 15
            // and 30, and the 12 circular shots lie 30° apart round the full circle.
            Vector2 expected = Quaternion.Euler(0f, 0f, first + step * i) * Vector2.right;
            Assert.True(Vector2.Distance(expected, shots[i]) < 0.001f, $"shot {i}: {shots[i]}");
        }
    }

    [Fact]
    public void WeaponController_ABurstFiresItsCountSpacedByTheDelay()
    {
        Fresh.Content();
        Rig.Bullets();
        var shots = new List<Vector2>();
        // A burst of 3 with a 0.1 s delay fires the first shot at once. The rest come at the
        // delays: none by 0.06 s, the second by 0.12 s and the third by 0.23 s.
        var gun = Rig.Gun(Rig.Entity(new TagWeaponBurst { burstCount = 3, burstDelay = 0.1f }), shots);

        gun.GetWeaponState().FireNow();
        Assert.Single(shots);
        Host.Step(0.06f);
        Assert.Single(shots);
        Host.Step(0.06f);
        Assert.Equal(2, shots.Count);
        Host.Step(0.11f);
        Assert.Equal(3, shots.Count);
        Host.Step(0.5f);
        Assert.Equal(3, shots.Count);
        Assert.All(shots, s => Assert.Equal(Vector2.right, s));
    }

    [Fact]
    public void BulletState_ADeadTargetStopsIt_PierceOnePassesTheFirstHitAndEndsOnTheSecond()
    {
        Fresh.Content();
        // Damage 10 with one pierce, fired at Chasers, which have 30 HP.
        var bullet = new BulletState(Rig.Entity(new TagBulletStats { damage = 10f }, new TagBulletPiercing { piercesLeft = 1 }));
        var dead = new ShipState(Rig.Content("CMS/Entities/Enemy/Chaser"));
        dead.TakeDamage(100f);
        var target = new ShipState(Rig.Content("CMS/Entities/Enemy/Chaser"));

        // A dead target is not hit, and the pierce count is not spent.
        Assert.False(bullet.TryHit(dead));
        Assert.Equal(1, bullet.PiercesLeft);
        // TryHit returns true while the bullet goes on: the first hit uses the pierce and deals
        // 10.
        Assert.True(bullet.TryHit(target));
        Assert.Equal(20f, target.Hp.Value);
        // The second hit deals damage but returns false, ending the bullet. A bullet without
        // piercing behaves like this on its first hit.
        Assert.False(bullet.TryHit(target));
        Assert.Equal(10f, target.Hp.Value);

        var plain = new BulletState(Rig.Entity(new TagBulletStats { damage = 10f }));
        Assert.False(plain.TryHit(target));
        Assert.Equal(0f, target.Hp.Value);
    }

    [Fact]
    public void BulletState_HomingEndsAfterItsDuration_ANegativeOneNever_TheBulletDiesAtItsLifetime()
    {
        // Both bullets live for 1 s. Homing for 0.5 s stops between 0.4 s and 0.6 s, while -1
        // keeps homing for good.
        var timed = new BulletState(Rig.Entity(new TagBulletStats { lifetime = 1f }, new TagBulletHoming { homingDuration = 0.5f }));
        var endless = new BulletState(Rig.Entity(new TagBulletStats { lifetime = 1f }, new TagBulletHoming { homingDuration = -1f }));

        timed.Update(0.4f);
        Assert.True(timed.IsHomingActive);
        timed.Update(0.2f);
        Assert.False(timed.IsHomingActive);
        Assert.True(timed.IsAlive);
        // At 1.1 s the lifetime is past, so the bullet is dead.
        timed.Update(0.5f);
        Assert.False(timed.IsAlive);

        endless.Update(100f);
        Assert.True(endless.IsHomingActive);
        // A bullet without a homing tag never homes.
        Assert.False(new BulletState(Rig.Entity(new TagBulletStats())).IsHomingActive);
    }

    [Theory]
    [InlineData(Rig.BasicBullet, 20f, 100f)]
    [InlineData(Rig.EnemyBullet, 30f, 90f)]
    public void BulletSystem_ABulletHitsOnlyALiveTargetOnTheLayerItLooksFor_ThenIsGone(string id, float enemyHp, float shipHp)
    {
        Fresh.Content();
        var bullets = Rig.Bullets();
        // A dead enemy and a dead ship overlap the live ones at the same spot, so the bullet must
        // skip them.
        Rig.Enemy("Chaser", new Vector2(0.2f, 0f)).State.TakeDamage(100f);
        Rig.Ship(new Vector2(0.2f, 0f)).State.TakeDamage(100f);
        var enemy = Rig.Enemy("Chaser", new Vector2(0.2f, 0f));
        var ship = Rig.Ship(new Vector2(0.2f, 0f));

        // The player bullet takes 10 from the enemy's 30 HP and leaves the ship at 100. The enemy
        // bullet does the reverse. After the hit the bullet is inactive.
        var bullet = bullets.Spawn(id, Vector2.zero, Vector2.right);
        Host.Step(Program.FrameTime);

        Assert.Equal(enemyHp, enemy.State.Hp.Value);
        Assert.Equal(shipHp, ship.State.Hp.Value);
        Assert.False(bullet.IsActive);
    }

    [Fact]
    public void BulletSystem_APiercingBulletHitsATargetOnceWhileOverlappingIt_ARicochetScalesItsDamage()
    {
        Fresh.Content();
        // Layer 8 is set as the wall layer so the ricochet below can bounce off the wall object.
        var bullets = Rig.Bullets().With("wallLayer", (LayerMask)(1 << 8));
        var enemy = Rig.Enemy("Chaser", Vector2.zero);
        // At speed 0.5 the bullet stays over the enemy for the whole 0.1 s but hits it only once:
        // HP 30 to 20, one pierce spent, the bullet still active.
        var piercing = bullets.Spawn(Rig.Entity(new TagBulletStats { damage = 10f, speed = 0.5f }, new TagBulletPiercing { piercesLeft = 2 }, new TagHitsEnemies()), Vector2.zero, Vector2.right);
        Fresh.Run(0.1f);
        Assert.Equal(20f, enemy.State.Hp.Value);
        Assert.Equal(1, piercing.State.PiercesLeft);
        Assert.True(piercing.IsActive);

        var wall = new GameObject("Wall") { layer = 8 };
        wall.transform.position = new Vector3(0f, 5f, 0f);
        wall.AddComponent<CircleCollider2D>().radius = 0.5f;
        // The enemy bullet starts 1.5 below the wall centre, whose radius is 0.5, and flies up
        // into it.
        var ricochet = bullets.Spawn(Rig.EnemyBullet, new Vector2(0f, 3.5f), Vector2.up);
        // One bounce with a multiplier of 0.5 turns the bullet downward and halves its damage of
        // 10 to 5.
        ricochet.State.SetBounceParams(1, 0.5f);
        Fresh.Run(0.2f);
        Assert.True(ricochet.State.Direction.y < 0f);
        Assert.Equal(5f, ricochet.State.Damage, 4);
    }

    [Fact]
    public void BulletView_AModelIsScaledOnceBySize()
    {
        Fresh.Content();
        var bullets = Rig.Bullets();
        var model = Rig.Prefab("Model");
        // A size of 2 on a model of scale 1 must give a world scale of 2, not 4, so the size is
        // applied once.
        var bullet = bullets.Spawn(Rig.Entity(new TagBulletStats { size = 2f }, new TagVisualObject { visualObject = model }), Vector2.zero, Vector2.right);
        Host.Step(Program.FrameTime);
        var shown = bullet.GetComponentsInChildren<Transform>().Single(t => t.name.StartsWith("Model"));
        Assert.Equal(2f, shown.lossyScale.x, 4);
    }

    [Fact]
    public void BulletSystem_DespawnsAtTheEndOfLifetime_ReusesThePooledViewForTheSameModel()
    {
        Fresh.Content();
        var bullets = Rig.Bullets();
        // An unknown content id spawns nothing and returns null.
        Assert.Null(bullets.Spawn("CMS/Entities/Bullets/Unknown", Vector2.zero, Vector2.right));

        var first = bullets.Spawn(Rig.BasicBullet, Vector2.zero, Vector2.right);
        // The basic bullet is still active at 1.9 s and gone by 2.1 s.
        Host.Step(1.9f);
        Assert.True(first.IsActive);
        Host.Step(0.2f);
        Assert.False(first.IsActive);
        Assert.False(first.gameObject.activeSelf);
        // A despawned bullet is deactivated and no longer found by its state.
        Assert.Null(bullets.FindViewByState(first.State));

        // A bullet with another model gets another view, while the same model reuses the pooled
        // one, reactivated with its age reset to 0.
        Assert.NotSame(first, bullets.Spawn(Rig.EnemyBullet, Vector2.zero, Vector2.right));
        var again = bullets.Spawn(Rig.BasicBullet, Vector2.zero, Vector2.right);
        Assert.Same(first, again);
        Assert.True(again.gameObject.activeSelf);
        Assert.Equal(0f, again.State.Age);
    }
}
