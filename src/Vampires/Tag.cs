/*
 * Serializable component definitions that configure weapons on a CMS entity. WeaponState reads the
 * damage, fire rate, bullet, spread, burst, fan and circular tags with model.Get, and when a tag
 * is absent it falls back to the same defaults shown here.
 */
using System;
using CMS;

namespace Vampires
{
    /// <summary>
    /// Has no fields, so only its presence on an entity carries meaning.
    /// </summary>
    [Serializable]
    public class TagWeapon : EntityComponentDefinition { }

    [Serializable]
    public class TagWeaponDamage : EntityComponentDefinition
    {
        public float damage = 10f;
    }

    [Serializable]
    public class TagWeaponFireRate : EntityComponentDefinition
    {
        public float fireRate = 5f;
    }

    [Serializable]
    public class TagWeaponAttackSound : EntityComponentDefinition
    {
        public string soundName;
    }

    [Serializable]
    public class TagMeleeAttackSound : EntityComponentDefinition
    {
        public string soundName;
    }

    [Serializable]
    public class TagWeaponBulletType : EntityComponentDefinition
    {
        public string bulletId = "CMS/Entities/Bullets/BasicBullet";
    }

    [Serializable]
    public class TagWeaponSpread : EntityComponentDefinition
    {
        public float spreadAngle = 0f;
    }

    /// <summary>
    /// WeaponState turns burst, fan and circular modes on by the presence of the tag alone,
    /// whatever its values are.
    /// </summary>
    [Serializable]
    public class TagWeaponBurst : EntityComponentDefinition
    {
        public int burstCount = 1;
        public float burstDelay = 0.1f;
    }

    [Serializable]
    public class TagWeaponFan : EntityComponentDefinition
    {
        public int fanCount = 3;
        public float fanAngle = 30f;
    }

    [Serializable]
    public class TagWeaponCircular : EntityComponentDefinition
    {
        public int bulletCount = 8;
    }

    [Serializable]
    public class TagPlayerWeapon : EntityComponentDefinition { }
}
