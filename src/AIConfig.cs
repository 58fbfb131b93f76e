/*
 * Each config class copies tuning values from one tag component of a CMSEntity into read-only
 * properties through IAIConfig.LoadFromModel, and the matching behaviour reads them afterwards.
 * The patrol, chase and erratic configs copy values only when their tag is present, so a missing
 * tag leaves their values as they were, which is zero on a new object. The circle config falls
 * back to fixed defaults instead. The circle and keep-distance configs also record whether their
 * tag exists, and they read collision damage from a separate tag.
 */
using System;
using UnityEngine;

// ==================== INTERFACE ====================

public interface IAIConfig
{
    /// <summary>
    /// Can be called again on the same instance; properties that a given call does not set keep
    /// their earlier values.
    /// </summary>
    void LoadFromModel(CMSEntity model);
}

// ==================== PATROL CONFIG ====================

[Serializable]
public class PatrolConfig : IAIConfig
{
    public float PatrolRadius { get; private set; }
    public float PatrolSpeed { get; private set; }

    public void LoadFromModel(CMSEntity model)
    {
        // A null result means the tag is absent, and both properties then keep their current
        // values.
        var tag = model.Get<TagAIPatrol>();
        if (tag != null)
        {
            PatrolRadius = tag.patrolRadius;
            PatrolSpeed = tag.patrolSpeed;
        }
    }
}

// ==================== CHASE CONFIG ====================

[Serializable]
public class ChaseConfig : IAIConfig
{
    public float ChaseSpeed { get; private set; }
    public float ChaseRange { get; private set; }
    public float StopDistance { get; private set; }

    public void LoadFromModel(CMSEntity model)
    {
        var tag = model.Get<TagAIChase>();
        if (tag != null)
        {
            ChaseSpeed = tag.chaseSpeed;
            ChaseRange = tag.chaseRange;
            StopDistance = tag.stopDistance;
        }
    }
}

// ==================== ERRATIC CONFIG ====================

[Serializable]
public class ErraticConfig : IAIConfig
{
    public float DirectionChangeInterval { get; private set; }
    public float ChaosAngle { get; private set; }
    public float ChaseWeight { get; private set; }
    public float DashSpeed { get; private set; }
    public float DashCooldown { get; private set; }
    public float DashDuration { get; private set; }
    public float DashActivationRange { get; private set; }

    public void LoadFromModel(CMSEntity model)
    {
        var tag = model.Get<TagAIErratic>();
        if (tag != null)
        {
            DirectionChangeInterval = tag.directionChangeInterval;
            ChaosAngle = tag.chaosAngle;
            ChaseWeight = tag.chaseWeight;
            DashSpeed = tag.dashSpeed;
            DashCooldown = tag.dashCooldown;
            DashDuration = tag.dashDuration;
            DashActivationRange = tag.dashActivationRange;
        }
    }
}

// ==================== CIRCLE CONFIG ====================

[Serializable]
public class CircleConfig : IAIConfig
{
    public bool HasCircle { get; private set; }
    public float OrbitRadius { get; private set; }
    public float OrbitSpeed { get; private set; }
    public bool Clockwise { get; private set; }
    public float CollisionDmg { get; private set; }

    public void LoadFromModel(CMSEntity model)
    {
        var circle = model.Get<TagAICircle>();
        // The flag is recorded separately because the orbit values below are always set: without
        // the tag they take 8, 90 and not clockwise.
        HasCircle = circle != null;
        OrbitRadius = circle?.orbitRadius ?? 8f;
        OrbitSpeed = circle?.orbitSpeed ?? 90f;
        Clockwise = circle?.clockwise ?? false;

        var col = model.Get<TagCollisionDmg>();
        // Collision damage comes from its own tag and defaults to 10 here, unlike the
        // keep-distance config's default of 0.
        CollisionDmg = col?.collisionDmg ?? 10f;
    }
}

// ==================== KEEP DISTANCE CONFIG ====================

[Serializable]
public class KeepDistanceConfig : IAIConfig
{
    public bool HasKeepDistance { get; private set; }
    public float PreferredDistance { get; private set; }
    public float Tolerance { get; private set; }
    public float StrafeSpeed { get; private set; }
    public float StrafeChangeInterval { get; private set; }
    public float FleeSpeed { get; private set; }
    public float PanicDistance { get; private set; }
    public float CollisionDmg { get; private set; }

    public void LoadFromModel(CMSEntity model)
    {
        var kd = model.Get<TagAIKeepDistance>();
        HasKeepDistance = kd != null;
        // Without the tag only the flag is cleared; the six movement values keep whatever they
        // held before.
        if (HasKeepDistance)
        {
            PreferredDistance = kd.preferredDistance;
            Tolerance = kd.tolerance;
            StrafeSpeed = kd.strafeSpeed;
            StrafeChangeInterval = kd.strafeChangeInterval;
            FleeSpeed = kd.fleeSpeed;
            PanicDistance = kd.panicDistance;
        }

        // This defaults to 0 when the collision-damage tag is absent, so CollisionDmg reads 0
        // unless that tag is present.
        CollisionDmg = model.Get<TagCollisionDmg>()?.collisionDmg ?? 0f;
    }
}
