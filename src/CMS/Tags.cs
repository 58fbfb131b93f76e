using System;

[Serializable]
public class TagName : EntityComponentDefinition
{
    public string name;
}

/// <summary>
/// A ship's max HP and move speed (units per second); ShipState reads them.
/// </summary>
[Serializable]
public class TagShipStats : EntityComponentDefinition
{
    public float maxHp = 100f;
    public float moveSpeed = 5f;
}

/// <summary>
/// Damage a ship deals to the player on touching it, once per contact.
/// </summary>
[Serializable]
public class TagCollisionDmg : EntityComponentDefinition
{
    public float collisionDmg;
}

/// <summary>
/// Id of the weapon an enemy carries; an enemy without it is unarmed.
/// </summary>
[Serializable]
public class TagEnemyWeapon : EntityComponentDefinition
{
    public string weaponId;
}
