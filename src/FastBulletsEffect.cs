/*
 * Speeds up and resizes each bullet fired by tracked weapons at the moment it spawns.
 * SetMutatorEntity must come before Initialize, which reads the multipliers and, if they are
 * missing, logs a warning and does not subscribe. Initialize tracks the provider's current weapons
 * and ModifyWeapon adds later ones. The BulletSystem spawn event then scales the bullet's state,
 * and Cleanup unsubscribes and forgets the weapons.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Мутатор: УСКОРЕНИЕ ПУЛЬ.
///     Увеличивает скорость и размер пуль при спавне.
///     Модифицирует скорость, а не вешает компонент.
/// </summary>
public class FastBulletsEffect : IWeaponModifier, IMutatorEffect
{
    /// <summary>
    /// Weapons whose bullets get scaled; a set, so repeated tracking adds nothing.
    /// </summary>
    private readonly HashSet<WeaponState> _trackedWeapons = new();
    private TagMutatorFastBullets _config;
    private MutatorContext _context;

    private CMSEntity _mutatorEntity;

    public void SetMutatorEntity(CMSEntity entity)
    {
        _mutatorEntity = entity;
    }

    public void Initialize(MutatorContext context)
    {
        _context = context;
        _config = _mutatorEntity?.Get<TagMutatorFastBullets>();
        if (_config == null)
        {
            Debug.LogWarning("[FastBulletsEffect] TagMutatorFastBullets не найден.");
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
    }

    private void TrackWeapon(WeaponState weapon)
    {
        _trackedWeapons.Add(weapon);
    }

    private void OnBulletSpawned(WeaponState weapon, BulletState bullet, Vector2 position, Vector2 direction)
    {
        // Bullets from weapons never tracked, and any after Cleanup, pass through unchanged.
        if (_config == null || !_trackedWeapons.Contains(weapon))
            return;

        // Модифицируем скорость пули напрямую (НЕ трогаем View — он ещё не инициализирован!)
        bullet.ApplySpeedMultiplier(_config.speedMultiplier);

        // Размер тоже меняем дефолтным способом
        bullet.ApplySizeMultiplier(_config.sizeMultiplier);
    }
}
