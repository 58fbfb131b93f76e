using System;
using UnityEngine;

// ==================== SPLIT CONFIG ====================

[Serializable]
public class SplitConfig : IAIConfig
{
    public bool HasSplit { get; private set; }
    public string ChildEnemyId { get; private set; }
    public int ChildCount { get; private set; }
    public float SpawnRadius { get; private set; }
    public float SpawnDelay { get; private set; }
    public bool ChildrenArriveFromEdge { get; private set; }

    public void LoadFromModel(CMSEntity model)
    {
        var tag = model.Get<TagAISplit>();
        HasSplit = tag != null;
        // Without the tag HasSplit is false and EnemySpawner spawns no children.
        if (HasSplit)
        {
            ChildEnemyId = tag.childEnemyId;
            ChildCount = tag.childCount;
            SpawnRadius = tag.spawnRadius;
            SpawnDelay = tag.spawnDelay;
            ChildrenArriveFromEdge = tag.childrenArriveFromEdge;
        }
    }
}

// ==================== CHARGER CONFIG ====================

[Serializable]
public class ChargerConfig : IAIConfig
{
    public float ChargeRange { get; private set; }
    public float WindupTime { get; private set; }
    public float ChargeSpeed { get; private set; }
    public float ChargeDuration { get; private set; }
    public float CooldownTime { get; private set; }
    public string SoundKey { get; private set; }

    public void LoadFromModel(CMSEntity model)
    {
        var tag = model.Get<TagAICharger>();
        // With no tag present, values stay at zero and the sound key null.
        if (tag != null)
        {
            ChargeRange = tag.chargeRange;
            WindupTime = tag.windupTime;
            ChargeSpeed = tag.chargeSpeed;
            ChargeDuration = tag.chargeDuration;
            CooldownTime = tag.cooldownTime;
            SoundKey = tag.soundKey;
        }
    }
}

// ==================== SNIPER CONFIG ====================

[Serializable]
public class SniperConfig : IAIConfig
{
    public float MoveRadius { get; private set; }
    public float MoveTime { get; private set; }
    public float AimTime { get; private set; }
    public float CooldownTime { get; private set; }
    public Color AimColor { get; private set; }
    public Color FireColor { get; private set; }
    public float LaserWidth { get; private set; }

    public void LoadFromModel(CMSEntity model)
    {
        var tag = model.Get<TagAISniper>();
        // With no tag present, values stay at zero, colours clear.
        if (tag != null)
        {
            MoveRadius = tag.moveRadius;
            MoveTime = tag.moveTime;
            AimTime = tag.aimTime;
            CooldownTime = tag.cooldownTime;
            AimColor = tag.aimColor;
            FireColor = tag.fireColor;
            LaserWidth = tag.laserWidth;
        }
    }
}
