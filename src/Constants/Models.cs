/*
 * Holds resource path strings for the player entity, the ship view and the basic weapon, so
 * callers share one spelling.
 */
namespace Constants
{
    public static class Models
    {
        // Сущности (биологические существа)
        public const string PlayerShrimp = "CMS/Entities/Player/PlayerShrimp";

        // Корабли (транспортные средства)
        public const string ShipView = "CMS/View/ShipView";

        // Оружие
        public const string WeaponBasic = "CMS/Entities/Weapon/WeaponBasic";
    }
}
