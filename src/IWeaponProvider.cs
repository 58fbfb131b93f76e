using System;
using System.Collections.Generic;

/// <summary>
/// Интерфейс для провайдера оружия (от корабля или контроллера)
/// </summary>
public interface IWeaponProvider
{
    /// <summary>
    /// Получает все доступные оружия (только для чтения)
    /// </summary>
    IReadOnlyList<WeaponState> GetWeapons();

    /// <summary>
    /// Событие добавления оружия
    /// </summary>
    event Action<WeaponState> OnWeaponAdded;

    /// <summary>
    /// Событие удаления оружия
    /// </summary>
    event Action<WeaponState> OnWeaponRemoved;
}
