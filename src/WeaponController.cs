using System;
using System.Collections;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Fires one weapon: while firing it asks the state for shots, and spawns each shot's bullets in
/// the weapon's pattern toward the fire direction, the target or the mouse.
/// </summary>
public class WeaponController : MonoBehaviour
{
    private WeaponView _weapon;
    private Transform _target;
    private bool _isFiring;
    private Vector2? _fireDirection;
    private IDisposable _fireSub;

    /// <summary>
    /// A null target aims at the mouse.
    /// </summary>
    public void Init(WeaponView weapon, Transform target)
    {
        _weapon = weapon;
        _target = target;
        _fireSub?.Dispose();
        _fireSub = weapon.State.OnFire.Subscribe(OnFire);
    }

    public WeaponState GetWeaponState() => _weapon.State;

    public void StartFiring() => _isFiring = true;

    public void StopFiring() => _isFiring = false;

    /// <summary>
    /// Overrides the target and the mouse until ClearFireDirection.
    /// </summary>
    public void SetFireDirection(Vector2 direction) => _fireDirection = direction;

    public void ClearFireDirection() => _fireDirection = null;

    private void Update()
    {
        if (_isFiring)
        {
            _weapon.State.TryFire();
        }
    }

    private Vector2 FirePosition => _weapon.FirePoint != null ? _weapon.FirePoint.position : _weapon.transform.position;

    private Vector2 GetFireDirection(Vector2 from)
    {
        if (_fireDirection.HasValue)
            return _fireDirection.Value.normalized;

        Vector2 aim = _target != null
            ? (Vector2)_target.position
            : (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return (aim - from).normalized;
    }

    private void OnFire(WeaponState weapon)
    {
        // The direction is taken at the trigger, so a burst keeps it after the override is cleared.
        Vector2 direction = GetFireDirection(FirePosition);
        if (weapon.IsBurst)
            StartCoroutine(FireBurst(weapon, direction));
        else
            FirePattern(weapon, FirePosition, direction);
    }

    private IEnumerator FireBurst(WeaponState weapon, Vector2 direction)
    {
        for (int i = 0; i < weapon.BurstCount; i++)
        {
            if (i > 0)
                yield return new WaitForSeconds(weapon.BurstDelay);
            FirePattern(weapon, FirePosition, direction);
        }
    }

    private void FirePattern(WeaponState weapon, Vector2 position, Vector2 direction)
    {
        if (weapon.IsCircular)
        {
            for (int i = 0; i < weapon.CircularCount; i++)
                Shoot(weapon, position, direction, 360f * i / weapon.CircularCount);
        }
        else if (weapon.IsFan)
        {
            // Spread evenly from -FanAngle/2 to +FanAngle/2; a single bullet goes straight.
            for (int i = 0; i < weapon.FanCount; i++)
            {
                float t = weapon.FanCount == 1 ? 0.5f : (float)i / (weapon.FanCount - 1);
                Shoot(weapon, position, direction, Mathf.Lerp(-weapon.FanAngle / 2f, weapon.FanAngle / 2f, t));
            }
        }
        else
        {
            Shoot(weapon, position, direction, 0f);
        }
    }

    /// <summary>
    /// SpreadAngle is the width of the random cone around each bullet's direction.
    /// </summary>
    private void Shoot(WeaponState weapon, Vector2 position, Vector2 direction, float angle)
    {
        angle += Random.Range(-weapon.SpreadAngle / 2f, weapon.SpreadAngle / 2f);
        Vector2 dir = Quaternion.Euler(0, 0, angle) * direction;
        BulletSystem.Instance.SpawnFromWeapon(weapon, position, dir);
    }

    private void OnDestroy()
    {
        _fireSub?.Dispose();
    }
}
