using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// Moves the player ship with W/A/S/D inside the arena and provides the weapons that
/// PlayerShipController equips on it.
/// </summary>
public class PlayerController : MonoBehaviour, IWeaponProvider
{
    private ShipView _ship;
    private MutatorSystem _mutatorSystem;
    private bool _inputEnabled = true;
    private readonly List<WeaponState> _weapons = new List<WeaponState>();

    public event Action<WeaponState> OnWeaponAdded;
    public event Action<WeaponState> OnWeaponRemoved;

    public IReadOnlyList<WeaponState> GetWeapons() => _weapons;

    public void Init(ShipView ship, MutatorSystem mutatorSystem)
    {
        _ship = ship;
        _mutatorSystem = mutatorSystem;
        _inputEnabled = true;
        // A dead ship takes no input.
        ship.State.OnDeath.Subscribe(_ => SetInputEnabled(false)).AddTo(this);
    }

    /// <summary>
    /// Off stops the ship and its firing; PlayerShipController reads the mouse itself, so it is
    /// switched off too.
    /// </summary>
    public void SetInputEnabled(bool enabled)
    {
        _inputEnabled = enabled && _ship.State.IsAlive;

        var shipController = _ship.GetComponentInChildren<PlayerShipController>();
        if (shipController != null)
            shipController.enabled = _inputEnabled;

        if (!_inputEnabled)
        {
            foreach (var weapon in _ship.GetComponentsInChildren<WeaponController>())
                weapon.StopFiring();
        }
    }

    private void Update()
    {
        if (_ship == null) return;

        SyncWeapons();

        if (!_inputEnabled) return;

        Vector2 input = Vector2.zero;
        if (Input.GetKey(KeyCode.W)) input.y += 1f;
        if (Input.GetKey(KeyCode.S)) input.y -= 1f;
        if (Input.GetKey(KeyCode.A)) input.x -= 1f;
        if (Input.GetKey(KeyCode.D)) input.x += 1f;

        Vector2 from = _ship.transform.position;
        Vector2 to = ArenaBounds.Clamp(from + input.normalized * _ship.State.MoveSpeed * Time.deltaTime);
        if (to == from) return;

        _ship.transform.position = to;
        _mutatorSystem.OnOwnerMoved(to);
    }

    /// <summary>
    /// The weapons are the WeaponControllers under the ship; changes since the last frame are
    /// announced.
    /// </summary>
    private void SyncWeapons()
    {
        var current = _ship.GetComponentsInChildren<WeaponController>().Select(c => c.GetWeaponState()).ToList();

        foreach (var weapon in _weapons.Except(current).ToList())
        {
            _weapons.Remove(weapon);
            OnWeaponRemoved?.Invoke(weapon);
        }

        foreach (var weapon in current.Except(_weapons).ToList())
        {
            _weapons.Add(weapon);
            OnWeaponAdded?.Invoke(weapon);
        }
    }
}
