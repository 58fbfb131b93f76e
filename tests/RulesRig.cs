using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the few objects the rule tests need, as the example's scenes and prefabs build them.
/// </summary>
public static class Rig
{
    public const string BasicBullet = "CMS/Entities/Bullets/BasicBullet";
    public const string EnemyBullet = "CMS/Entities/Bullets/EnemyBullet";

    public static CMSEntity Entity(params EntityComponentDefinition[] tags)
    {
        var entity = new CMSEntity { id = "Test/" + tags[0].GetType().Name };
        entity.components.AddRange(tags);
        return entity;
    }

    public static CMSEntity Content(string id) => CMS.CMS.Get<CMSEntity>(id);

    /// <summary>
    /// A prefab under an inactive holder, as the example keeps its prefabs.
    /// </summary>
    public static GameObject Prefab(string name)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var go = new GameObject(name);
        go.transform.SetParent(holder.transform, false);
        return go;
    }

    /// <summary>
    /// The scene's BulletSystem: enemy and player layers set, a bullet prefab with a trigger.
    /// </summary>
    public static BulletSystem Bullets()
    {
        var prefab = Prefab("Bullet");
        prefab.AddComponent<CircleCollider2D>().isTrigger = true;
        var system = new GameObject("BulletSystem").AddComponent<BulletSystem>()
            .With("enemyLayer", (LayerMask)(1 << Scenes.EnemyLayer))
            .With("playerLayer", (LayerMask)(1 << Scenes.PlayerLayer));
        system.Initialize(prefab.AddComponent<BulletView>());
        return system;
    }

    /// <summary>
    /// A weapon fired to the right whose bullets go through BulletSystem.Instance; each spawned
    /// direction lands in shots.
    /// </summary>
    public static WeaponController Gun(CMSEntity model, List<Vector2> shots)
    {
        var go = new GameObject("Weapon");
        var view = go.AddComponent<WeaponView>();
        view.Initialize(new WeaponState(model));
        var gun = go.AddComponent<WeaponController>();
        gun.Init(view, null);
        gun.SetFireDirection(Vector2.right);
        BulletSystem.Instance.OnBulletSpawned += (weapon, bullet, position, direction) => shots.Add(direction);
        return gun;
    }

    public static EnemyView Enemy(string id, Vector2 at)
    {
        var go = Body("Enemy", Scenes.EnemyLayer, at);
        var view = go.AddComponent<EnemyView>();
        go.AddComponent<DamageableAdapter>();
        view.Initialize(new EnemyState(Content("CMS/Entities/Enemy/" + id)));
        return view;
    }

    public static ShipView Ship(Vector2 at)
    {
        var go = Body("Ship", Scenes.PlayerLayer, at);
        var view = go.AddComponent<ShipView>();
        go.AddComponent<DamageableAdapter>();
        view.Initialize(new ShipState(Content("CMS/Entities/Player/PlayerShrimp")));
        return view;
    }

    private static GameObject Body(string name, int layer, Vector2 at)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.position = at;
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        return go;
    }

    /// <summary>
    /// The point Random.insideUnitCircle gives next after this seed: a behaviour made right after
    /// InitState(seed) picks it.
    /// </summary>
    public static Vector2 NextInsideUnitCircle(int seed)
    {
        Random.InitState(seed);
        Vector2 point = Random.insideUnitCircle;
        Random.InitState(seed);
        return point;
    }
}
