/*
 * Serializable component definitions that mark an entity as an XP orb and hold its XP amount,
 * colour, size, magnet speed and radius, and lifetime, each with a field default.
 */
using System;
using UnityEngine;

[Serializable]
public class TagXPOrb : EntityComponentDefinition { }

[Serializable]
public class TagXPOrbValue : EntityComponentDefinition
{
    public int xpAmount = 10;
}

[Serializable]
public class TagXPOrbVisual : EntityComponentDefinition
{
    public Color color = Color.cyan;
    public float size = 0.3f;
    public float magnetSpeed = 15f;
    public float magnetRadius = 3f;
}

[Serializable]
public class TagXPOrbLifetime : EntityComponentDefinition
{
    public float lifetime = 30f;
}
