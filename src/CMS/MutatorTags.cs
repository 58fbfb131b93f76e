using System;
using UnityEngine;

/// <summary>
/// Marks an entity as a mutator; MutatorPicker offers every entity that has it.
/// </summary>
[Serializable]
public class TagMutator : EntityComponentDefinition { }

/// <summary>
/// Title and text of the mutator's card.
/// </summary>
[Serializable]
public class TagMutatorInfo : EntityComponentDefinition
{
    public string displayName;
    public string description;
}

[Serializable]
public class TagMutatorDualShot : EntityComponentDefinition
{
    public int extraProjectiles;
    /// <summary>
    /// Degrees over which the extra shots spread.
    /// </summary>
    public float spreadAngle;
    public float damageMultiplier;
}

[Serializable]
public class TagMutatorHoming : EntityComponentDefinition
{
    /// <summary>
    /// Degrees per second.
    /// </summary>
    public float turnSpeed;
    public float seekRadius;
    /// <summary>
    /// Seconds of homing; negative never expires.
    /// </summary>
    public float homingDuration;
}

[Serializable]
public class TagMutatorFastBullets : EntityComponentDefinition
{
    public float speedMultiplier;
    public float sizeMultiplier;
}

[Serializable]
public class TagMutatorExplosive : EntityComponentDefinition
{
    public int fragmentCount;
    /// <summary>
    /// Degrees over which the fragments fan out.
    /// </summary>
    public float fragmentAngle;
    public float fragmentDamageMultiplier;
    public float fragmentSpeedMultiplier;
}

[Serializable]
public class TagMutatorShield : EntityComponentDefinition
{
    public int shieldCount;
    public float shieldSize;
    public Color shieldColor;
    /// <summary>
    /// Degrees per second.
    /// </summary>
    public float rotationSpeed;
    public float orbitRadius;
}

/// <summary>
/// Read from the owner's model (see InkCloudEffect): the cloud left behind as the owner moves.
/// </summary>
[Serializable]
public class TagMutatorInkCloud : EntityComponentDefinition
{
    public float cloudSize;
    /// <summary>
    /// Seconds before the cloud is gone.
    /// </summary>
    public float cloudLifetime;
    public Color cloudColor;
}
