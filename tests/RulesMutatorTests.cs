/*
 * Plays a started run past the tutorial and checks each mutator effect on the player's shots,
 * objects and UI. The constructor records every bullet the BulletSystem reports as spawned or hit.
 * Apply then passes a mutator's content to the scene's MutatorSystem, as a chosen card would. Fire
 * clears the spawn record before FireNow, so it returns only the bullets of that one trigger.
 * Angles compares spread shots by their sorted signed angles to a reference direction, so the
 * order in which they spawn does not matter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each mutator effect's rule, applied by the started game's MutatorSystem to the player as a
/// chosen card applies it.
/// </summary>
public class RulesMutatorTests
{
    private readonly ShipView _ship;
    /// <summary>
    /// Filled by the BulletSystem events subscribed in the constructor, and cleared only by Fire or
    /// directly by a test.
    /// </summary>
    private readonly List<BulletState> _spawned = new();
    private readonly List<BulletState> _hits = new();

    /// <summary>
    /// A run past the tutorial, the mouse to the right of the ship.
    /// </summary>
    public RulesMutatorTests()
    {
        // The tutorial is completed before Start, so the click opens the run. The 0.1 s run lets
        // the scene build before the ship is looked up.
        Fresh.Game();
        Bootstrap.CompleteTutorial();
        Program.Execute("click Start");
        Fresh.Run(0.1f);
        // Aiming at (5, 0) sends the player's shots to the right.
        Program.Execute("aim 5 0");
        _ship = Object.FindObjectOfType<ShipView>();
        BulletSystem.Instance.OnBulletSpawned += (weapon, bullet, position, direction) => _spawned.Add(bullet);
        BulletSystem.Instance.OnBulletHit += (bullet, position) => _hits.Add(bullet);
    }

    /// <summary>
    /// Single also asserts that the player holds exactly one weapon.
    /// </summary>
    private static WeaponState Gun => Object.FindObjectOfType<PlayerController>().GetWeapons().Single();

    private static void Apply(string mutator)
    {
        Object.FindObjectOfType<MutatorSystem>().ApplyMutator(Rig.Content("CMS/Entities/Mutators/" + mutator));
    }

    private List<BulletState> Fire()
    {
        _spawned.Clear();
        Gun.FireNow();
        return _spawned.ToList();
    }

    private static void Angles(Vector2 from, IEnumerable<BulletState> shots, params float[] expected)
    {
        // Sorted so the expected angles can be listed from lowest to highest, each within 0.1
        // degree.
        var angles = shots.Select(s => Vector2.SignedAngle(from, s.Direction)).OrderBy(a => a).ToArray();
        Assert.Equal(expected.Length, angles.Length);
        for (int i = 0; i < expected.Length; i++)
            Assert.Equal(expected[i], angles[i], 0.1);
    }

    [Fact]
    public void DualShot_AddsTwoWeakerShotsAtHalfTheSpreadEachSide_ToThePlayersWeaponsOnly_AlsoOneEquippedLater()
    {
        Assert.Single(Fire());
        Apply("DualShot");

        // One original shot of 10 damage plus two extras at -15° and +15° from it, each dealing 7.
        var shots = Fire();
        Assert.Equal(3, shots.Count);
        var original = Assert.Single(shots, s => !s.IsFromEffect);
        Assert.Equal(10f, original.Damage);
        Angles(original.Direction, shots.Where(s => s.IsFromEffect), -15f, 15f);
        Assert.All(shots.Where(s => s.IsFromEffect), s => Assert.Equal(7f, s.Damage, 4));

        // The weapon equipped after the mutator gets the extra shots too, once 0.05 s has let the
        // swap take effect.
        _ship.GetComponent<PlayerShipController>().EquipWeapon("CMS/Entities/Weapon/WeaponBasic");
        Fresh.Run(0.05f);
        Assert.Equal(3, Fire().Count);

        _spawned.Clear();
        // An enemy weapon fired after DualShot still spawns one bullet, so the mutator touches
        // only the player's weapons.
        Rig.Gun(Rig.Content("CMS/Entities/Weapon/WeaponEnemy"), new List<Vector2>()).GetWeaponState().FireNow();
        Assert.Single(_spawned);
    }

    [Fact]
    public void DualShot_ThreeExtraShotsSpreadFromMinusHalfThroughZeroToPlusHalf()
    {
        // Three extras over a 30° spread are spaced evenly from -15° through 0° to +15°.
        Object.FindObjectOfType<MutatorSystem>().ApplyMutator(Rig.Entity(new TagMutatorDualShot { extraProjectiles = 3, spreadAngle = 30f, damageMultiplier = 1f }));
        var shots = Fire();
        var original = Assert.Single(shots, s => !s.IsFromEffect);
        Angles(original.Direction, shots.Where(s => s.IsFromEffect), -15f, 0f, 15f);
    }

    [Fact]
    public void Homing_TurnsTheShotsTowardTheNearestEnemy()
    {
        // The enemy sits up and to the right of the ship, off the line of the right-aimed shots.
        var enemy = Rig.Enemy("Chaser", new Vector2(3f, 3f));
        var straight = Fire().Single();
        Assert.False(straight.IsHoming);

        Apply("Homing");
        var homing = Fire().Single();
        Assert.True(homing.IsHoming);
        Assert.Equal(2f, homing.HomingDuration);
        Fresh.Run(0.1f);
        Assert.Equal(0f, straight.Direction.y, 4);
        // The unmodified shot keeps y at 0, while the homing shot turns up toward the enemy and
        // targets it.
        Assert.True(homing.Direction.y > 0.3f, $"direction {homing.Direction}");
        Assert.Same(enemy.State, homing.CurrentTarget);
    }

    [Fact]
    public void FastBullets_MakesTheShotsFasterAndBigger()
    {
        var before = Fire().Single();
        Apply("FastBullets");
        var after = Fire().Single();

        // Each factor is checked against a shot fired before the mutator: speed ×1.6, size ×1.5.
        Assert.Equal(before.Speed * 1.6f, after.Speed, 3);
        Assert.Equal(before.Size * 1.5f, after.Size, 3);
    }

    [Fact]
    public void Explosive_AHitBurstsIntoAFanOfWeakerFragments_WhichDoNotBurstAgain()
    {
        // The boss lies on the shot's path and has 500 HP, enough to take every hit.
        var boss = Rig.Enemy("BossShrimpKing", new Vector2(2f, 0f));
        Apply("Explosive");

        Fire();
        Fresh.Run(0.3f);

        var fragments = _hits.Where(h => h.IsSplit).ToList();
        Assert.Equal(5, fragments.Count);
        // Six hits: the original and five fragments. Had a fragment burst again, there would be
        // more.
        Assert.Equal(6, _hits.Count);
        Assert.All(fragments, f => Assert.Equal(5f, f.Damage, 4));
        Assert.All(fragments, f => Assert.Equal(1f, f.Lifetime));
        // Fragments deal 5, live 1 s and fly at 0.8 of 18, which is 14.4.
        Assert.All(fragments, f => Assert.Equal(18f * 0.8f, f.Speed, 3));
        // The fragments fan at 22.5° steps from -45° to +45° around the first hit's direction.
        Angles(_hits[0].Direction, fragments, -45f, -22.5f, 0f, 22.5f, 45f);
        // 500 minus the original's 10 minus five fragments at 5 each.
        Assert.Equal(500f - 10f - 25f, boss.State.Hp.Value);
    }

    [Fact]
    public void Shield_OrbsCircleTheShip_EachTakesOneEnemyBullet_PlayerBulletsPassThrough()
    {
        Apply("Shield");
        var orbs = Object.FindObjectsOfType<ShieldOrb>();
        // Three orbs, each 1.6 from the ship's centre. They have moved after 0.1 s and share the
        // ship's layer.
        Assert.Equal(3, orbs.Length);
        Vector2 center = _ship.transform.position;
        var start = orbs[0].transform.position;
        Fresh.Run(0.1f);
        Assert.NotEqual(start, orbs[0].transform.position);
        Assert.All(orbs, o => Assert.Equal(1.6f, Vector2.Distance(center, o.transform.position), 3));
        Assert.All(orbs, o => Assert.Equal(_ship.gameObject.layer, o.gameObject.layer));

        Vector2 first = orbs[0].transform.position;
        Vector2 second = orbs[1].transform.position;
        // Both bullets start on an orb and fly outward. The enemy one should hit orb 0, and the
        // player one should pass through orb 1.
        var enemyBullet = BulletSystem.Instance.Spawn(Rig.EnemyBullet, first, first - center);
        var playerBullet = BulletSystem.Instance.Spawn(Rig.BasicBullet, second, second - center);
        Host.Step(Program.FrameTime);

        Assert.False(orbs[0].IsAlive);
        Assert.False(orbs[0].gameObject.activeSelf);
        Assert.False(enemyBullet.IsActive);
        Assert.True(orbs[1].IsAlive);
        Assert.True(playerBullet.IsActive);
        // The orb took the enemy bullet, so the ship's 100 HP is untouched.
        Assert.Equal(100f, _ship.State.Hp.Value);

        // The hit area is the orb's size across (0.8), as drawn.
        var orb = (Vector2)orbs[1].transform.position;
        // Radius 0.4: a point 0.38 from the centre is inside the collider, one 0.42 away is
        // outside.
        Assert.Contains(orbs[1].GetComponent<Collider2D>(), Physics2D.OverlapCircleAll(orb + Vector2.right * 0.38f, 0.001f));
        Assert.DoesNotContain(orbs[1].GetComponent<Collider2D>(), Physics2D.OverlapCircleAll(orb + Vector2.right * 0.42f, 0.001f));
    }

    [Fact]
    public void ChoiceUI_DropsEachCardIntoItsSlotWhilePaused_AClickedOneFliesOffAndIsChosen()
    {
        var ui = new GameObject("MutatorChoiceUI");
        // On an inactive object Unity delays Awake until activation, so With can set the card
        // prefab and container before the component first runs.
        ui.SetActive(false);
        ui.AddComponent<MutatorChoiceUI>().With("cardPrefab", Scenes.CardPrefab()).With("cardContainer", ui.transform);
        ui.SetActive(true);

        // Adding 20 XP brings up a choice of three cards. They start below the screen at y -1600,
        // 150 apart.
        Object.FindObjectOfType<PlayerXp>().AddXP(20);
        var cards = ui.GetComponentsInChildren<MutatorCardAnimation>().Select(c => ((RectTransform)c.transform).anchoredPosition).ToArray();
        Assert.Equal(new[] { new Vector2(-150f, -1600f), new Vector2(0f, -1600f), new Vector2(150f, -1600f) }, cards);

        Fresh.Run(1.5f);
        var shown = ui.GetComponentsInChildren<MutatorChoiceCard>();
        // After 1.5 s the middle card has dropped to its slot at (0, -100).
        Assert.Equal(new Vector2(0f, -100f), ((RectTransform)shown[1].transform).anchoredPosition);
        shown[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Fresh.Run(1f);
        Assert.Single(MutatorPicker.Instance.AcquiredMutators);
        // One second after the click the card is chosen, and the time scale is back to 1 from the
        // pause.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void InkCloud_LeavesACloudEveryTwoUnitsMoved_GoneAfterItsLifetime()
    {
        Apply("InkCloud");
        // Clouds are found by object name.
        static GameObject[] Clouds() => Object.FindObjectsOfType<Transform>().Where(t => t.name == "InkCloud").Select(t => t.gameObject).ToArray();

        Program.Execute("hold D");
        Fresh.Run(0.2f);
        // 0.2 s of moving right has not covered two units, so no cloud has been left yet.
        Assert.Empty(Clouds());
        Fresh.Run(0.2f);
        Program.Execute("release D");
        var cloud = Assert.Single(Clouds());
        // By 0.4 s one cloud lies just past x = 2 with a scale of 1.5, and it is gone after 3.1 s
        // more.
        Assert.InRange(cloud.transform.position.x, 2f, 2.2f);
        Assert.Equal(1.5f, cloud.transform.localScale.x);

        Fresh.Run(3.1f);
        Assert.Empty(Clouds());
    }
}
