using UnityEngine;

/// <summary>
/// Контекст, который передаётся в каждый эффект мутатора при инициализации.
/// Содержит все ссылки, необходимые для модификации оружия.
/// </summary>
public class MutatorContext
{
    /// <summary>Владелец мутатора (игрок или босс)</summary>
    public Core.Base.ObjectState Owner { get; set; }
    
    /// <summary>Провайдер оружия для получения стволов владельца</summary>
    public IWeaponProvider WeaponProvider { get; set; }
    
    /// <summary>Transform владельца (для позиции, направления и т.д.)</summary>
    public Transform Transform { get; set; }
    
    /// <summary>Владелец — игрок? (для логики подбора целей)</summary>
    public bool IsPlayer { get; set; }
    
    /// <summary>Ссылка на BulletSystem для спавна пуль</summary>
    public BulletSystem BulletSystem { get; set; }
    
    /// <summary>Ссылка на EnemyFactory (если нужно спавнить врагов)</summary>
    public EnemyFactory EnemyFactory { get; set; }

    /// <summary>
    /// Основное оружие владельца (первое в списке).
    /// Удобное свойство для простых мутаторов.
    /// </summary>
    public WeaponState PrimaryWeapon => WeaponProvider?.GetWeapons().Count > 0 
        ? WeaponProvider.GetWeapons()[0] 
        : null;
}
