/*
 * Builds the game's whole entity catalogue in code: the player, guns, bullets, the XP orb,
 * enemies, bosses and mutators, each a CMSEntity with an id and a list of tag components. CMS.Init
 * calls Load once while its dictionary is empty and files each entity under its id, and from then
 * on lookups go through CMS.Get and CMS.GetAll. Entities refer to each other only by id strings,
 * such as a gun naming its bullet or an enemy naming its gun or split child. Each such string must
 * match an id in this list, or CMS.Get returns null for it. The private constants hold the ids
 * that are used in more than one place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CMS
{
    /// <summary>
    /// Every entity of the game, built in code. Numbers: a basic shot deals 10, a common enemy has
    /// 30 HP (three shots), an XP orb gives 10.
    /// </summary>
    internal static class Content
    {
        /// <summary>
        /// Id of the player's bullet, used both as the basic gun's bulletId and as the bullet
        /// entity's own id, so the two always match. Speed 18 times lifetime 2 gives 36 units of
        /// travel if the bullet flies straight. The FastBullets mutator's speed multiplier of 1.6
        /// and size multiplier of 1.5 would make this bullet's 18 into 28.8 and its 0.4 into 0.6.
        /// </summary>
        private const string BasicBullet = "CMS/Entities/Bullets/BasicBullet";
        /// <summary>
        /// Bullet id shared by three guns (the enemy gun, the boss fan and the boss ring) and by
        /// the red enemy bullet entity itself. At 10 damage a hit, the player's 100 max HP lasts
        /// ten hits. Its speed of 9 is half the basic bullet's 18, and its lifetime of 3 gives a
        /// straight reach of 27. The fan gun fires 5 of these over 60 degrees; the ring gun carries
        /// a bulletCount of 12.
        /// </summary>
        private const string EnemyBullet = "CMS/Entities/Bullets/EnemyBullet";
        /// <summary>
        /// Id of the sniper rifle's bullet. At 20 damage, five hits empty the player's 100 HP.
        /// Speed 25 with lifetime 2 reaches 50, the farthest of the three bullets. The rifle
        /// itself, like the two boss guns, is referred to by a literal id in its holder's
        /// TagEnemyWeapon rather than by a constant.
        /// </summary>
        private const string SniperBullet = "CMS/Entities/Bullets/SniperBullet";
        /// <summary>
        /// Gun id shared by the Keeper and the Tutorial boss and also used as the enemy gun's own
        /// id. EnemyController makes any armed enemy without TagAISniper fire on its own once it
        /// has arrived, so both holders shoot freely, while the Sniper's rifle fires only through
        /// its behaviour. The fire rate of 0.5 is an eighth of the basic gun's 4.
        /// </summary>
        private const string WeaponEnemy = "CMS/Entities/Weapon/WeaponEnemy";

        /// <summary>
        /// Builds new entity objects on each call, except that one ink-cloud tag object is reused
        /// across five entities within a call. CMS.Init files the result with an indexer keyed by
        /// id, so an entry that repeated an id would replace the earlier one without error.
        /// EnemyController adds one behaviour per AI tag it finds and sorts them by priority. The
        /// Splitter pairs TagAIChase with TagAISplit, whose childEnemyId must name the
        /// SplitterChild entry below. Each gun and its bullet carry the same damage figure in
        /// TagWeaponDamage and TagBulletStats, 10 or 20.
        /// </summary>
        public static List<CMSEntity> Load()
        {
            // A single ink-cloud tag object is shared by the player, all three bosses and the
            // InkCloud mutator. Because the same object is held by all five, a field changed on it
            // at runtime changes for every holder at once. The cloud is 1.5 in size, lasts 3
            // seconds and is a near-black blue at 0.8 alpha.
            var ink = new TagMutatorInkCloud
            {
                cloudSize = 1.5f,
                cloudLifetime = 3f,
                cloudColor = new Color(0.1f, 0.1f, 0.15f, 0.8f)
            };

            // Ids follow a folder-like path per kind: Player, Weapon, Bullets, XpOrb, Enemy and
            // Mutators. Every mutator carries TagMutator and a TagMutatorInfo for its card, plus
            // one tag of numbers; the InkCloud mutator reuses the shared ink tag instead of a tag
            // of its own. The Shield's three spheres, turning at 120 degrees per second, make a
            // full turn every 3 seconds at radius 1.6. Homing turns at 360 degrees per second, a
            // half turn in half a second, within a seek radius of 12 for 2 seconds.
            return new List<CMSEntity>
            {
                // ==================== PLAYER ====================

                new CMSEntity
                {
                    // The player has 100 HP and move speed 6. Measured against the basic gun's 10
                    // damage per shot: Erratic and Sniper at 20 HP fall in two shots; Patroller,
                    // Chaser, Circler and Keeper at 30 in three; Charger and Splitter at 40 in
                    // four; a Splitter child at 10 in one; and the bosses at 200, 500 and 800 in
                    // 20, 50 and 80 shots. In the other direction, common enemies deal 10 on
                    // contact, so ten contacts empty the player; a Charger's 20 takes five, and
                    // the Shrimp King's or Squid Queen's 25 takes four.
                    id = "CMS/Entities/Player/PlayerShrimp",
                    components =
                    {
                        new TagName { name = "Shrimp" },
                        new TagShipStats { maxHp = 100f, moveSpeed = 6f },
                        ink
                    }
                },

                // ==================== WEAPONS ====================

                new CMSEntity
                {
                    id = "CMS/Entities/Weapon/WeaponBasic",
                    components =
                    {
                        new TagName { name = "Basic gun" },
                        new TagWeapon(),
                        new TagPlayerWeapon(),
                        new TagWeaponDamage { damage = 10f },
                        new TagWeaponFireRate { fireRate = 4f },
                        new TagWeaponBulletType { bulletId = BasicBullet }
                    }
                },
                new CMSEntity
                {
                    id = WeaponEnemy,
                    components =
                    {
                        new TagName { name = "Enemy gun" },
                        new TagWeapon(),
                        new TagWeaponDamage { damage = 10f },
                        new TagWeaponFireRate { fireRate = 0.5f },
                        new TagWeaponBulletType { bulletId = EnemyBullet }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Weapon/WeaponSniper",
                    components =
                    {
                        new TagName { name = "Sniper rifle" },
                        new TagWeapon(),
                        new TagWeaponDamage { damage = 20f },
                        new TagWeaponFireRate { fireRate = 0.5f },
                        new TagWeaponBulletType { bulletId = SniperBullet }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Weapon/WeaponBossFan",
                    components =
                    {
                        new TagName { name = "Boss fan" },
                        new TagWeapon(),
                        new TagWeaponDamage { damage = 10f },
                        new TagWeaponFireRate { fireRate = 1f },
                        new TagWeaponBulletType { bulletId = EnemyBullet },
                        new TagWeaponFan { fanCount = 5, fanAngle = 60f }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Weapon/WeaponBossCircular",
                    components =
                    {
                        new TagName { name = "Boss ring" },
                        new TagWeapon(),
                        new TagWeaponDamage { damage = 10f },
                        new TagWeaponFireRate { fireRate = 0.7f },
                        new TagWeaponBulletType { bulletId = EnemyBullet },
                        new TagWeaponCircular { bulletCount = 12 }
                    }
                },

                // ==================== BULLETS ====================

                new CMSEntity
                {
                    id = BasicBullet,
                    components =
                    {
                        new TagName { name = "Basic bullet" },
                        new TagBullet(),
                        new TagBulletStats { damage = 10f, speed = 18f, lifetime = 2f, size = 0.4f, color = Color.yellow },
                        new TagHitsEnemies()
                    }
                },
                new CMSEntity
                {
                    id = EnemyBullet,
                    components =
                    {
                        new TagName { name = "Enemy bullet" },
                        new TagBullet(),
                        new TagBulletStats { damage = 10f, speed = 9f, lifetime = 3f, size = 0.4f, color = new Color(1f, 0.3f, 0.3f) }
                    }
                },
                new CMSEntity
                {
                    id = SniperBullet,
                    components =
                    {
                        new TagName { name = "Sniper bullet" },
                        new TagBullet(),
                        new TagBulletStats { damage = 20f, speed = 25f, lifetime = 2f, size = 0.3f, color = Color.red }
                    }
                },

                // ==================== XP ====================

                new CMSEntity
                {
                    id = "CMS/Entities/XpOrb/XpOrbBasic",
                    components =
                    {
                        new TagName { name = "XP orb" },
                        new TagXPOrb(),
                        new TagXPOrbValue { xpAmount = 10 },
                        new TagXPOrbVisual { color = Color.cyan, size = 0.3f, magnetSpeed = 15f, magnetRadius = 3f },
                        new TagXPOrbLifetime { lifetime = 30f }
                    }
                },

                // ==================== ENEMIES ====================

                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/Patroller",
                    components =
                    {
                        new TagName { name = "Patroller" },
                        new TagShipStats { maxHp = 30f, moveSpeed = 2.5f },
                        new TagCollisionDmg { collisionDmg = 10f },
                        new TagAIPatrol { patrolRadius = 4f, patrolSpeed = 2.5f }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/Chaser",
                    components =
                    {
                        new TagName { name = "Chaser" },
                        new TagShipStats { maxHp = 30f, moveSpeed = 3.5f },
                        new TagCollisionDmg { collisionDmg = 10f },
                        new TagAIChase { chaseSpeed = 3.5f, chaseRange = 30f, stopDistance = 0.5f }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/Circler",
                    components =
                    {
                        new TagName { name = "Circler" },
                        new TagShipStats { maxHp = 30f, moveSpeed = 4f },
                        new TagCollisionDmg { collisionDmg = 10f },
                        new TagAICircle { orbitRadius = 4f, orbitSpeed = 60f, clockwise = false }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/Erratic",
                    components =
                    {
                        new TagName { name = "Erratic" },
                        new TagShipStats { maxHp = 20f, moveSpeed = 4f },
                        new TagCollisionDmg { collisionDmg = 10f },
                        new TagAIErratic
                        {
                            directionChangeInterval = 0.6f,
                            chaosAngle = 60f,
                            chaseWeight = 0.4f,
                            dashSpeed = 12f,
                            dashCooldown = 3f,
                            dashDuration = 0.3f,
                            dashActivationRange = 6f
                        }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/Keeper",
                    components =
                    {
                        new TagName { name = "Keeper" },
                        new TagShipStats { maxHp = 30f, moveSpeed = 3f },
                        new TagCollisionDmg { collisionDmg = 10f },
                        new TagAIKeepDistance
                        {
                            preferredDistance = 7f,
                            tolerance = 1.5f,
                            strafeSpeed = 2.5f,
                            strafeChangeInterval = 2f,
                            fleeSpeed = 5f,
                            panicDistance = 3f
                        },
                        new TagEnemyWeapon { weaponId = WeaponEnemy }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/Charger",
                    components =
                    {
                        new TagName { name = "Charger" },
                        new TagShipStats { maxHp = 40f, moveSpeed = 2.5f },
                        new TagCollisionDmg { collisionDmg = 20f },
                        new TagAICharger
                        {
                            chargeRange = 9f,
                            windupTime = 1f,
                            chargeSpeed = 14f,
                            chargeDuration = 0.7f,
                            cooldownTime = 1.5f,
                            soundKey = "Charge"
                        }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/Sniper",
                    components =
                    {
                        new TagName { name = "Sniper" },
                        new TagShipStats { maxHp = 20f, moveSpeed = 3f },
                        new TagCollisionDmg { collisionDmg = 10f },
                        new TagAISniper
                        {
                            moveRadius = 4f,
                            moveTime = 2f,
                            aimTime = 1.2f,
                            cooldownTime = 2f,
                            aimColor = new Color(1f, 0f, 0f, 0.35f),
                            fireColor = new Color(1f, 0.2f, 0.2f, 1f),
                            laserWidth = 0.06f
                        },
                        new TagEnemyWeapon { weaponId = "CMS/Entities/Weapon/WeaponSniper" }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/Splitter",
                    components =
                    {
                        new TagName { name = "Splitter" },
                        new TagShipStats { maxHp = 40f, moveSpeed = 2.5f },
                        new TagCollisionDmg { collisionDmg = 15f },
                        new TagAIChase { chaseSpeed = 2.5f, chaseRange = 30f, stopDistance = 0.5f },
                        new TagAISplit
                        {
                            childEnemyId = "CMS/Entities/Enemy/SplitterChild",
                            childCount = 3,
                            spawnRadius = 1f,
                            spawnDelay = 0.1f,
                            childrenArriveFromEdge = false
                        }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/SplitterChild",
                    components =
                    {
                        new TagName { name = "Splitter child" },
                        new TagShipStats { maxHp = 10f, moveSpeed = 4.5f },
                        new TagCollisionDmg { collisionDmg = 5f },
                        new TagAIChase { chaseSpeed = 4.5f, chaseRange = 30f, stopDistance = 0.5f }
                    }
                },

                // ==================== BOSSES ====================
                // Bosses carry the ink-cloud tag too: InkCloudEffect reads it from its owner when
                // a saved ink-cloud mutator is applied to a boss.

                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/BossTutorial",
                    components =
                    {
                        new TagName { name = "Tutorial boss" },
                        new TagShipStats { maxHp = 200f, moveSpeed = 2f },
                        new TagCollisionDmg { collisionDmg = 15f },
                        new TagAIChase { chaseSpeed = 2f, chaseRange = 50f, stopDistance = 4f },
                        new TagEnemyWeapon { weaponId = WeaponEnemy },
                        ink
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/BossShrimpKing",
                    components =
                    {
                        new TagName { name = "Shrimp King" },
                        new TagShipStats { maxHp = 500f, moveSpeed = 2.5f },
                        new TagCollisionDmg { collisionDmg = 25f },
                        new TagAIChase { chaseSpeed = 2.5f, chaseRange = 50f, stopDistance = 4f },
                        new TagEnemyWeapon { weaponId = "CMS/Entities/Weapon/WeaponBossFan" },
                        ink
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Enemy/BossSquidQueen",
                    components =
                    {
                        new TagName { name = "Squid Queen" },
                        new TagShipStats { maxHp = 800f, moveSpeed = 3f },
                        new TagCollisionDmg { collisionDmg = 25f },
                        new TagAICircle { orbitRadius = 6f, orbitSpeed = 30f, clockwise = true },
                        new TagEnemyWeapon { weaponId = "CMS/Entities/Weapon/WeaponBossCircular" },
                        ink
                    }
                },

                // ==================== MUTATORS ====================

                new CMSEntity
                {
                    id = "CMS/Entities/Mutators/DualShot",
                    components =
                    {
                        new TagMutator(),
                        new TagMutatorInfo { displayName = "Двойной выстрел", description = "Каждый выстрел даёт ещё две пули под углом." },
                        new TagMutatorDualShot { extraProjectiles = 2, spreadAngle = 30f, damageMultiplier = 0.7f }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Mutators/Homing",
                    components =
                    {
                        new TagMutator(),
                        new TagMutatorInfo { displayName = "Самонаведение", description = "Пули поворачивают к ближайшему врагу." },
                        new TagMutatorHoming { turnSpeed = 360f, seekRadius = 12f, homingDuration = 2f }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Mutators/FastBullets",
                    components =
                    {
                        new TagMutator(),
                        new TagMutatorInfo { displayName = "Быстрые пули", description = "Пули летят быстрее и становятся крупнее." },
                        new TagMutatorFastBullets { speedMultiplier = 1.6f, sizeMultiplier = 1.5f }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Mutators/Explosive",
                    components =
                    {
                        new TagMutator(),
                        new TagMutatorInfo { displayName = "Взрывные пули", description = "При попадании пуля разлетается осколками." },
                        new TagMutatorExplosive { fragmentCount = 5, fragmentAngle = 90f, fragmentDamageMultiplier = 0.5f, fragmentSpeedMultiplier = 0.8f }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Mutators/Shield",
                    components =
                    {
                        new TagMutator(),
                        new TagMutatorInfo { displayName = "Щит", description = "Вокруг корабля кружат сферы, гасящие вражеские пули." },
                        new TagMutatorShield { shieldCount = 3, shieldSize = 0.8f, shieldColor = new Color(0.4f, 0.8f, 1f, 0.8f), rotationSpeed = 120f, orbitRadius = 1.6f }
                    }
                },
                new CMSEntity
                {
                    id = "CMS/Entities/Mutators/InkCloud",
                    components =
                    {
                        new TagMutator(),
                        new TagMutatorInfo { displayName = "Чернильное облако", description = "Каждые несколько шагов корабль оставляет облако чернил." },
                        ink
                    }
                }
            };
        }
    }
}
