/*
 * Defines the CMS components for bullet stats, homing, piercing and enemy targeting, plus the
 * runtime state of one bullet built from a CMS entity. The constructor reads those components and
 * falls back to defaults when one is absent. Update advances the age and the homing timer, and
 * TryHit applies damage and spends piercing charges. The Apply and Set methods let other systems
 * scale or override values after construction. OnDestroy is exposed as a UniRx subject for
 * listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

// ========== КОМПОНЕНТЫ ДЛЯ CMS ==========

[System.Serializable]
public class TagBullet : EntityComponentDefinition { }

[System.Serializable]
public class TagBulletStats : EntityComponentDefinition
{
    public float damage;
    public float speed = 18f;
    public float lifetime = 4f;
    public float size = 1f;
    public Color color = Color.white;
}

[System.Serializable]
public class TagBulletHoming : EntityComponentDefinition
{
    public float turnSpeed = 240f;
    public float seekRadius = 15f;
    /// <summary>
    /// A negative homingDuration means homing never expires; see IsHomingActive.
    /// </summary>
    public float homingDuration = -1f;
}

[System.Serializable]
public class TagBulletPiercing : EntityComponentDefinition
{
    public int piercesLeft = 1;
}

[System.Serializable]
public class TagHitsEnemies : EntityComponentDefinition { }

// ========== СОСТОЯНИЕ ПУЛИ ==========

public class BulletState
{
    public readonly CMSEntity model;
    public TagVisualObject VisualObject { get; private set; }

    public float Damage { get; private set; }
    public float DamageMultiplier { get; set; } = 1f;
    public float Speed { get; private set; }
    public float Lifetime { get; private set; }
    public float Size { get; private set; }

    public float TurnSpeed { get; set; }
    public float SeekRadius { get; set; }
    public float HomingDuration { get; set; }
    public int PiercesLeft { get; set; }

    public bool HitsEnemies { get; private set; }
    public bool IsHoming { get; private set; }
    public float SplitAtLifetimePercent { get; set; } = -1f;
    public bool IsSplit { get; set; } = false;
    public WeaponState SourceWeapon { get; set; }
    public bool HasSplitMidway { get; set; } = false;

    public Vector2 Position { get; set; }
    public Vector2 Direction { get; set; }
    public Color Color { get; set; }
    public bool IsFromEffect { get; set; } = false;

    public float Age { get; private set; }
    public float HomingTimer { get; set; }
    public ShipState CurrentTarget { get; set; }
    public readonly HashSet<IDamageable> HitTargets = new HashSet<IDamageable>();

    // ========== СВОЙСТВА ДЛЯ ОТСКОКОВ ==========
    public int BouncesLeft { get; set; }
    public float BounceDamageMultiplier { get; set; } = 1f;

    /// <summary>
    /// With the default lifetime of 4, the bullet stops being alive once the summed deltas passed
    /// to Update reach 4 seconds.
    /// </summary>
    public bool IsAlive => Age < Lifetime;

    public readonly Subject<BulletState> OnDestroy = new Subject<BulletState>();

    public BulletState(CMSEntity model)
    {
        this.model = model;
        VisualObject = model.Get<TagVisualObject>();

        var stats = model.Get<TagBulletStats>();
        // DamageMultiplier still holds its initializer value 1 at this point, so Damage equals the
        // stat damage, or 10 when the entity has no TagBulletStats.
        Damage = (stats?.damage ?? 10f) * DamageMultiplier;
        Speed = stats?.speed ?? 18f;
        Lifetime = stats?.lifetime ?? 4f;
        Size = stats?.size ?? 1f;
        Color = stats?.color ?? Color.white;

        var homing = model.Get<TagBulletHoming>();
        // Homing is on only when the entity has TagBulletHoming; without it, turn speed and seek
        // radius are 0 and duration is -1.
        IsHoming = homing != null;
        TurnSpeed = homing?.turnSpeed ?? 0f;
        SeekRadius = homing?.seekRadius ?? 0f;
        HomingDuration = homing?.homingDuration ?? -1f;
        HomingTimer = 0f;

        var piercing = model.Get<TagBulletPiercing>();
        // Without TagBulletPiercing, PiercesLeft is 0 and the bullet pierces nothing.
        PiercesLeft = piercing?.piercesLeft ?? 0;

        HitsEnemies = model.Is<TagHitsEnemies>();
    }

    public void Update(float deltaTime)
    {
        Age += deltaTime;

        // The timer advances only for a finite, non-negative duration; with -1 it stays at 0.
        if (IsHoming && HomingDuration >= 0f)
        {
            HomingTimer += deltaTime;
        }
    }

    /// <summary>
    /// Example: with duration 2 and timer 2.5 this is false; with duration -1 it stays true for as
    /// long as IsHoming is set.
    /// </summary>
    public bool IsHomingActive => IsHoming && (HomingDuration < 0f || HomingTimer < HomingDuration);

    /// <summary>
    /// A dead target takes no damage and yields false. A live target takes the full Damage; the
    /// result is true only when a pierce charge was spent, so with PiercesLeft 0 a hit returns
    /// false.
    /// </summary>
    public bool TryHit(IDamageable target)
    {
        if (!target.IsAlive)
            return false;

        target.TakeDamage(Damage);

        if (PiercesLeft > 0)
        {
            PiercesLeft--;
            return true;
        }

        return false;
    }

    public void SetSplitParams(float speedMultiplier, float lifetime, bool isSplit)
    {
        // The speed multiplier compounds with the current Speed, while the lifetime replaces the
        // old value outright.
        Speed = Speed * speedMultiplier;
        Lifetime = lifetime;
        IsSplit = isSplit;
    }

    public void SetBounceParams(int bouncesLeft, float damageMultiplier = 1f)
    {
        BouncesLeft = bouncesLeft;
        BounceDamageMultiplier = damageMultiplier;
    }

    /// <summary>
/// Увеличивает урон отскока (умножает текущий множитель)
/// </summary>
public void ApplyBounceDamageMultiplier(float multiplier)
{
    // Calls compound: 1.5 followed by 2 gives a multiplier of 3.
    BounceDamageMultiplier *= multiplier;
}

/// <summary>
/// Применяет множитель скорости пули
/// </summary>
public void ApplySpeedMultiplier(float multiplier)
{
    Speed *= multiplier;
}

/// <summary>
/// Применяет множитель размера пули
/// </summary>
public void ApplySizeMultiplier(float multiplier)
{
    Size *= multiplier;
}

/// <summary>
/// Применяет множитель урона
/// </summary>
public void ApplyDamageMultiplier(float multiplier)
{
    // This scales Damage directly rather than DamageMultiplier, so repeated calls compound.
    Damage *= multiplier;
}

/// <summary>
/// Включает самонаведение (если пуля не была homing)
/// </summary>
public void EnableHoming(float turnSpeed, float seekRadius, float duration)
{
    // Overwrites any homing settings taken from the model and restarts the timer; a negative
    // duration makes homing permanent.
    IsHoming = true;
    TurnSpeed = turnSpeed;
    SeekRadius = seekRadius;
    HomingDuration = duration;
    HomingTimer = 0f;
}

/// <summary>
/// Применяет множитель времени жизни
/// </summary>
public void ApplyLifetimeMultiplier(float multiplier)
{
    Lifetime *= multiplier;
}
}
