/// <summary>
/// Эффект изменения характеристик
/// </summary>
public interface IStatModifier : IMutatorEffect
{
    /// <summary>
    /// Применяет модификаторы характеристик
    /// </summary>
    void ApplyStats(ShipState ship, WeaponState weapon);
}
