/*
 * Turns each hit by an enemy-seeking bullet into a fan of fragment bullets at the hit point.
 * SetMutatorEntity must run first so Initialize can read the explosive config; without it the
 * effect logs a warning and subscribes to nothing. Hits arrive through the BulletSystem hit event,
 * where OnBulletHit drops bullets that don't hit enemies, fragments and effect bullets, then
 * SpawnFragments builds the fan. Cleanup removes both handlers and clears the tracked weapons.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveEffect : IWeaponModifier, IMutatorEffect
{
    private readonly HashSet<WeaponState> _trackedWeapons = new();
    private TagMutatorExplosive _config;
    private MutatorContext _context;
    private CMSEntity _mutatorEntity;

    public void SetMutatorEntity(CMSEntity entity)
    {
        _mutatorEntity = entity;
    }

    public void Initialize(MutatorContext context)
    {
        _context = context;
        _config = _mutatorEntity?.Get<TagMutatorExplosive>();
        if (_config == null)
        {
            Debug.LogWarning("[ExplosiveEffect] TagMutatorExplosive не найден.");
            return;
        }

        BulletSystem.Instance.OnBulletSpawned += OnBulletSpawned;
        BulletSystem.Instance.OnBulletHit += OnBulletHit;

        foreach (WeaponState weapon in context.WeaponProvider.GetWeapons()) TrackWeapon(weapon);
    }

    public void Update(float deltaTime)
    {
    }

    public void OnDeath()
    {
    }

    public void Cleanup()
    {
        if (BulletSystem.Instance != null)
        {
            BulletSystem.Instance.OnBulletSpawned -= OnBulletSpawned;
            BulletSystem.Instance.OnBulletHit -= OnBulletHit;
        }

        _trackedWeapons.Clear();
    }

    public void ModifyWeapon(WeaponState weapon)
    {
        TrackWeapon(weapon);
    }

    public void ModifyBullet(BulletState bullet)
    {
    }

    private void TrackWeapon(WeaponState weapon)
    {
        _trackedWeapons.Add(weapon);
    }

    private void OnBulletSpawned(WeaponState weapon, BulletState bullet, Vector2 position, Vector2 direction)
    {
    }

    private void OnBulletHit(BulletState bullet, Vector2 hitPosition)
    {
        if (_config == null)
            return;

        // Взрываются только пули, которые ищут врагов (своя пуля)
        if (!bullet.HitsEnemies)
            return;

        // Защита: осколки не взрываются снова
        if (bullet.IsSplit)
            return;

        // Защита: не взрывать пули от эффектов (хоуминг, сплит и тд)
        if (bullet.IsFromEffect)
            return;

        SpawnFragments(bullet, hitPosition);
    }

    /// <summary>
    ///     Спавн веерного взрыва осколков в месте попадания.
    /// </summary>
    private void SpawnFragments(BulletState parent, Vector2 position)
    {
        if (BulletSystem.Instance == null)
            return;

        // A fragmentCount of zero or less spawns nothing, since the loop never runs.
        int count = _config.fragmentCount;
        float halfAngle = _config.fragmentAngle / 2f;
        // The step makes the fan span exactly fragmentAngle: 5 fragments over 60 degrees give
        // halfAngle 30 and step 15, so offsets -30, -15, 0, 15, 30; one fragment gets step 0 and
        // flies straight on.
        float angleStep = count > 1 ? _config.fragmentAngle / (count - 1) : 0f;

        for (int i = 0; i < count; i++)
        {
            float angleOffset = count > 1 ? -halfAngle + angleStep * i : 0f;
            // Fragments fan out around the parent bullet's own direction at impact, not the
            // weapon's aim.
            Vector2 dir = Quaternion.Euler(0, 0, angleOffset) * parent.Direction;

            // 🌟 Спавн через универсальный метод BulletSystem
            BulletView fragment = BulletSystem.Instance.Spawn(parent.model, position, dir,
                _config.fragmentDamageMultiplier);

            // A failed spawn is skipped so SetSplitParams is never called on null; the remaining
            // fragments still spawn.
            if (fragment == null) continue;

            // 🌟 ВЗРЫВ МОЖНО СДЕЛАТЬ СРАЗУ, ИБО ПУЛЯ УЖЕ СОЗДАЛАСЬ И СКОРОСТЬ ОПРЕДЕЛИЛА
            fragment.State.SetSplitParams(_config.fragmentSpeedMultiplier, 1.0f, true);
        }
    }
}
