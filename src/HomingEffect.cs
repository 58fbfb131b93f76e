/*
 * Switches on homing for each bullet fired by tracked weapons as it spawns, using the configured
 * turn speed, seek radius and duration. SetMutatorEntity must precede Initialize, which reads that
 * config; if it is missing, a warning is logged and no handler is subscribed. Weapons come from
 * the provider during Initialize and from ModifyWeapon afterwards. Cleanup unsubscribes and clears
 * the set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Мутатор: САМОНАВОДЕНИЕ.
///     Пуля на короткое время разворачивается в сторону врага.
///     Работает через OnBulletSpawned — включает самонаведение у пули.
/// </summary>
public class HomingEffect : IWeaponModifier, IMutatorEffect
{
    private readonly HashSet<WeaponState> _trackedWeapons = new();
    private TagMutatorHoming _config;
    private MutatorContext _context;

    private CMSEntity _mutatorEntity;

    public void SetMutatorEntity(CMSEntity entity)
    {
        _mutatorEntity = entity;
    }

    public void Initialize(MutatorContext context)
    {
        _context = context;
        _config = _mutatorEntity?.Get<TagMutatorHoming>();
        if (_config == null)
        {
            Debug.LogWarning("[HomingEffect] TagMutatorHoming не найден.");
            return;
        }

        BulletSystem.Instance.OnBulletSpawned += OnBulletSpawned;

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
        if (BulletSystem.Instance != null) BulletSystem.Instance.OnBulletSpawned -= OnBulletSpawned;

        _trackedWeapons.Clear();
    }

    public void ModifyWeapon(WeaponState weapon)
    {
        TrackWeapon(weapon);
    }

    public void ModifyBullet(BulletState bullet)
    {
        // не используется — спавн идёт через OnBulletSpawned
    }

    /// <summary>
    /// Adding a weapon already in the set does nothing, so Initialize and ModifyWeapon may both
    /// report the same one.
    /// </summary>
    private void TrackWeapon(WeaponState weapon)
    {
        _trackedWeapons.Add(weapon);
    }

    private void OnBulletSpawned(WeaponState weapon, BulletState bullet, Vector2 position, Vector2 direction)
    {
        if (_config == null || !_trackedWeapons.Contains(weapon))
            return;

        bullet.EnableHoming(_config.turnSpeed, _config.seekRadius, _config.homingDuration);
    }
}
