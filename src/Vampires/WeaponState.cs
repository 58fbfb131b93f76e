/*
 * Builds a weapon's runtime settings from the tags on its CMS entity and gates firing on a
 * cooldown derived from the fire rate. TryFire is the only method that stamps LastFireTime and
 * raises OnFire. FireNow and ResetCooldown just move that timestamp around it, and the multiplier
 * and fan setters change settings after construction.
 */
using CMS;
using UniRx;
using UnityEngine;

namespace Vampires
{
    /// <summary>
    /// Weapon Domain - Runtime state for weapon configuration and cooldown.
    /// </summary>
    public class WeaponState
    {
        public readonly CMSEntity model;
        public WeaponView view;

        public float Damage { get; private set; }
        public float FireRate { get; private set; }
        public float Cooldown { get; private set; }
        public string BulletId { get; private set; }
        public float SpreadAngle { get; private set; }
        public bool IsBurst { get; private set; }
        public int BurstCount { get; private set; }
        public float BurstDelay { get; private set; }
        public bool IsFan { get; private set; }
        public int FanCount { get; private set; }
        public float FanAngle { get; private set; }
        public bool IsCircular { get; private set; }
        public int CircularCount { get; private set; }
        public float LastFireTime { get; private set; }

        /// <summary>
        /// LastFireTime starts at 0, so the first shot is allowed once Time.time reaches Cooldown.
        /// </summary>
        public bool CanFire => Time.time >= LastFireTime + Cooldown;

        public readonly Subject<WeaponState> OnFire = new Subject<WeaponState>();

        public WeaponState(CMSEntity model)
        {
            this.model = model;

            var damage = model.Get<TagWeaponDamage>();
            Damage = damage?.damage ?? 10f;

            var fireRate = model.Get<TagWeaponFireRate>();
            FireRate = fireRate?.fireRate ?? 5f;
            // Fire rate is shots per second, so 5 gives a 0.2 s cooldown. A rate of 0 gives an
            // infinite cooldown, so CanFire stays false.
            Cooldown = 1f / FireRate;

            var bulletType = model.Get<TagWeaponBulletType>();
            BulletId = bulletType?.bulletId ?? "CMS/Entities/Bullets/BasicBullet";

            var spread = model.Get<TagWeaponSpread>();
            SpreadAngle = spread?.spreadAngle ?? 0f;

            var burst = model.Get<TagWeaponBurst>();
            IsBurst = burst != null;
            BurstCount = burst?.burstCount ?? 1;
            BurstDelay = burst?.burstDelay ?? 0.1f;

            var fan = model.Get<TagWeaponFan>();
            IsFan = fan != null;
            FanCount = fan?.fanCount ?? 3;
            FanAngle = fan?.fanAngle ?? 30f;

            var circular = model.Get<TagWeaponCircular>();
            IsCircular = circular != null;
            CircularCount = circular?.bulletCount ?? 8;
        }

        public bool TryFire()
        {
            if (!CanFire) return false;

            // Stamped before OnFire so subscribers already see the new cooldown window.
            LastFireTime = Time.time;
            OnFire.OnNext(this);
            return true;
        }

        public void ResetCooldown()
        {
            LastFireTime = Time.time;
        }

        public void FireNow()
        {
            // Backdates the last shot past one full cooldown so TryFire passes. At Time.time 10
            // with Cooldown 0.2 this sets 9.79, and 10 >= 9.99.
            LastFireTime = Time.time - Cooldown - 0.01f;
            TryFire();
        }

        public void ApplyFireRateMultiplier(float multiplier)
        {
            // Compounds with earlier calls (5 × 2 × 1.5 = 15 shots per second) and leaves
            // LastFireTime alone, so a wait already in progress shortens at once.
            FireRate *= multiplier;
            Cooldown = 1f / FireRate;
        }

        public void SetFanPattern(int count, float angle)
        {
            // Turns fan mode on even when the entity had no TagWeaponFan.
            IsFan = true;
            FanCount = count;
            FanAngle = angle;
        }
    }
}
