/// <summary>
/// Эффект модификации пули/оружия
/// </summary>
public interface IWeaponModifier : IMutatorEffect
{
    /// <summary>
    /// Модифицирует поведение пули
    /// </summary>
    void ModifyBullet(BulletState bullet);

    /// <summary>
    /// Модифицирует оружие (скорострельность, урон и т.д.)
    /// </summary>
    void ModifyWeapon(WeaponState weapon);
}
