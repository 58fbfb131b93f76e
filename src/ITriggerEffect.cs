using UnityEngine;

/// <summary>
/// Эффект срабатывает в ответ на события
/// </summary>
public interface ITriggerEffect : IMutatorEffect
{
    /// <summary>
    /// Damage arrives as a float, matching IDamageable.TakeDamage.
    /// </summary>
    void OnDamageTaken(float damage);
    void OnDamageDealt(float damage);
    void OnKill();
    void OnMovement(Vector2 position);
}
