/*
 * Exposes enemy and ship views through IDamageable. It forwards liveness checks and damage to
 * whichever of those views sits on the same GameObject, looked up once in Awake.
 */
using UnityEngine;

/// <summary>
/// Добавляет IDamageable к существующим View (EnemyView, ShipView)
/// </summary>
public class DamageableAdapter : MonoBehaviour, IDamageable
{
    private EnemyView _enemyView;
    private ShipView _shipView;

    public bool IsAlive
    {
        get
        {
            // An EnemyView takes precedence over a ShipView; with neither present, the object
            // counts as dead and TakeDamage does nothing.
            if (_enemyView != null)
                return _enemyView.State.IsAlive;
            if (_shipView != null)
                return _shipView.State.IsAlive;
            return false;
        }
    }

    public void TakeDamage(float damage)
    {
        if (_enemyView != null)
        {
            _enemyView.TakeDamage(damage);
            return;
        }
        if (_shipView != null)
        {
            _shipView.TakeDamage(damage);
        }
    }

    private void Awake()
    {
        _enemyView = GetComponent<EnemyView>();
        _shipView = GetComponent<ShipView>();
    }
}
