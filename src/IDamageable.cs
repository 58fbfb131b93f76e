/// <summary>
/// Интерфейс для получения урона, без привязки к Unity-специфике.
/// </summary>
public interface IDamageable
{
    /// <summary>
    /// Damage is a float amount; the contract sets no range or sign.
    /// </summary>
    void TakeDamage(float damage);
    bool IsAlive { get; }
}
