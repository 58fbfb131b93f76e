/*
 * Holds an XP orb's value, magnet, look and lifetime settings, read from its CMS entity's tags,
 * with fixed fallbacks when a tag is missing. Update advances its age and Collect reports a
 * pickup. Both outcomes go out only through OnExpired and OnCollected, so removing the orb is left
 * to subscribers.
 */
using CMS;
using Common;
using UniRx;
using UnityEngine;

namespace Vampires
{
    /// <summary>
    /// XP Orb Domain - Runtime state for XP orb entity.
    /// </summary>
    public class XpOrbState
    {
        public readonly CMSEntity model;
        public XpOrbView view;

        public int XPAmount { get; private set; }
        public float MagnetSpeed { get; private set; }
        public float MagnetRadius { get; private set; }
        public float Size { get; private set; }
        public Color Color { get; private set; }
        public float Lifetime { get; private set; }
        /// <summary>
        /// Position and IsAttracted are set from outside, and this class never changes them.
        /// </summary>
        public Vector2 Position { get; set; }
        public float Age { get; private set; }
        public bool IsAlive => Age < Lifetime;
        public bool IsAttracted { get; set; }

        public readonly Subject<XpOrbState> OnCollected = new Subject<XpOrbState>();
        public readonly Subject<XpOrbState> OnExpired = new Subject<XpOrbState>();

        public XpOrbState(CMSEntity model)
        {
            this.model = model;

            var xpTag = model.Get<TagXPOrbValue>();
            XPAmount = xpTag?.xpAmount ?? 10;

            var visualTag = model.Get<TagXPOrbVisual>();
            MagnetSpeed = visualTag?.magnetSpeed ?? 15f;
            MagnetRadius = visualTag?.magnetRadius ?? 3f;
            Size = visualTag?.size ?? 0.3f;
            Color = visualTag?.color ?? Color.cyan;

            var lifetimeTag = model.Get<TagXPOrbLifetime>();
            Lifetime = lifetimeTag?.lifetime ?? 30f;
        }

        public void Update(float deltaTime)
        {
            Age += deltaTime;
            // Once Age reaches Lifetime, every later Update raises OnExpired again, not just the
            // first one.
            if (!IsAlive)
            {
                OnExpired.OnNext(this);
            }
        }

        public void Collect()
        {
            // Changes no state, so the orb stays alive unless a subscriber removes it.
            OnCollected.OnNext(this);
        }
    }
}
