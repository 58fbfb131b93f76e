/*
 * Fires extra bullets in a fan beside each shot from tracked weapons. SetMutatorEntity must run
 * before Initialize, because Initialize reads the dual-shot config from that entity and, without
 * one, never subscribes. Initialize tracks the provider's current weapons and ModifyWeapon adds
 * later ones. The BulletSystem spawn event then reaches SpawnExtraProjectiles for bullets not
 * flagged IsFromEffect. Cleanup unsubscribes and forgets the weapons.
 */
using System.Collections.Generic;
using UnityEngine;

public class DualShotEffect : IWeaponModifier, IMutatorEffect
{
    /// <summary>
    /// Weapons whose shots get extra bullets; being a set, tracking one twice changes nothing.
    /// </summary>
    private readonly HashSet<WeaponState> _trackedWeapons = new();
    private TagMutatorDualShot _config;
    private MutatorContext _context;
    private CMSEntity _mutatorEntity;

    public void SetMutatorEntity(CMSEntity entity)
    {
        _mutatorEntity = entity;
    }

    public void Initialize(MutatorContext context)
    {
        _context = context;
        _config = _mutatorEntity?.Get<TagMutatorDualShot>();
        if (_config == null)
            return;

        BulletSystem.Instance.OnBulletSpawned += OnBulletSpawned;

        foreach (WeaponState weapon in context.WeaponProvider.GetWeapons()) TrackWeapon(weapon);
    }

    public void Cleanup()
    {
        if (BulletSystem.Instance != null)
            BulletSystem.Instance.OnBulletSpawned -= OnBulletSpawned;

        _trackedWeapons.Clear();
    }

    private void OnBulletSpawned(WeaponState weapon, BulletState bullet, Vector2 position, Vector2 direction)
    {
        if (_config == null || !_trackedWeapons.Contains(weapon))
            return;

        // 🔒 Защита: не обрабатываем пули от эффектов (сплит, дробление)
        if (bullet.IsFromEffect)
            return;

        SpawnExtraProjectiles(weapon, position, direction);
    }

    public void Update(float deltaTime)
    {
    }

    public void OnDeath()
    {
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

    private void SpawnExtraProjectiles(WeaponState weapon, Vector2 spawnPos, Vector2 baseDir)
    {
        if (BulletSystem.Instance == null)
            return;

        float halfAngle = _config.spreadAngle / 2f;

        for (int i = 0; i < _config.extraProjectiles; i++)
        {
            // t spaces the extras evenly across the spread: with 3 extras and spreadAngle 30, t is
            // 0, 0.5, 1 and offsets are -15, 0, 15 degrees; a single extra gets t 0.5, offset 0.
            float t = _config.extraProjectiles == 1 ? 0.5f : (float)i / (_config.extraProjectiles - 1);
            float angleOffset = Mathf.Lerp(-halfAngle, halfAngle, t);

            // Единственная доп. пуля не летит по линии исходной, а уходит на +half
            if (_config.extraProjectiles == 1 && Mathf.Abs(angleOffset) < 1f) angleOffset = halfAngle;

            // Quaternion.Euler turns the original direction about the Z axis by the offset in
            // degrees.
            Vector2 dir = Quaternion.Euler(0, 0, angleOffset) * baseDir;
            BulletSystem.Instance.Spawn(weapon, weapon.BulletId, spawnPos, dir,
                _config.damageMultiplier, true);
        }
    }
}
