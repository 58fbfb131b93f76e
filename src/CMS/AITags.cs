using System;
using UnityEngine;

[Serializable]
public class TagAIPatrol : EntityComponentDefinition
{
    public float patrolRadius;
    public float patrolSpeed;
}

[Serializable]
public class TagAIChase : EntityComponentDefinition
{
    public float chaseSpeed;
    public float chaseRange;
    public float stopDistance;
}

[Serializable]
public class TagAIErratic : EntityComponentDefinition
{
    public float directionChangeInterval;
    /// <summary>
    /// Degrees the wander direction may turn either way at each change.
    /// </summary>
    public float chaosAngle;
    /// <summary>
    /// 0 is pure wandering, 1 pure chase.
    /// </summary>
    public float chaseWeight;
    public float dashSpeed;
    public float dashCooldown;
    public float dashDuration;
    public float dashActivationRange;
}

[Serializable]
public class TagAICircle : EntityComponentDefinition
{
    public float orbitRadius;
    /// <summary>
    /// Degrees per second.
    /// </summary>
    public float orbitSpeed;
    public bool clockwise;
}

[Serializable]
public class TagAIKeepDistance : EntityComponentDefinition
{
    public float preferredDistance;
    public float tolerance;
    public float strafeSpeed;
    public float strafeChangeInterval;
    public float fleeSpeed;
    public float panicDistance;
}

/// <summary>
/// Runs at the player once within chargeRange: winds up, then charges in a straight line.
/// </summary>
[Serializable]
public class TagAICharger : EntityComponentDefinition
{
    public float chargeRange;
    /// <summary>
    /// Must be above zero; the wind-up progress divides by it.
    /// </summary>
    public float windupTime;
    public float chargeSpeed;
    public float chargeDuration;
    public float cooldownTime;
    /// <summary>
    /// SFX played as the charge starts; empty plays nothing.
    /// </summary>
    public string soundKey;
}

/// <summary>
/// Moves to a point near itself, aims a laser at the player, then fires its weapon once.
/// </summary>
[Serializable]
public class TagAISniper : EntityComponentDefinition
{
    public float moveRadius;
    public float moveTime;
    /// <summary>
    /// Must be above zero; the aim progress divides by it.
    /// </summary>
    public float aimTime;
    public float cooldownTime;
    public Color aimColor;
    public Color fireColor;
    public float laserWidth;
}

/// <summary>
/// On death the enemy leaves childCount enemies of childEnemyId.
/// </summary>
[Serializable]
public class TagAISplit : EntityComponentDefinition
{
    public string childEnemyId;
    public int childCount;
    public float spawnRadius;
    public float spawnDelay;
    public bool childrenArriveFromEdge;
}
