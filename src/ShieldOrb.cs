using UnityEngine;

// Отдельный объект щита, вращающийся по орбите
public class ShieldOrb : MonoBehaviour, IDamageable
{
    public bool IsAlive { get; private set; } = true;

    private ShieldEffect _owner;
    private SpriteRenderer _spriteRenderer;
    private CircleCollider2D _collider;
    private bool _isPlayerShield;

    /// <summary>
    /// Adds its own collider and renderer, so call this exactly once per orb or the components are
    /// duplicated.
    /// </summary>
    public void Initialize(ShieldEffect owner, TagMutatorShield config, bool isPlayerShield)
    {
        _owner = owner;
        _isPlayerShield = isPlayerShield;

        // Коллайдер для защиты
        _collider = gameObject.AddComponent<CircleCollider2D>();
        // Radius is in local units and localScale is shieldSize, so the world radius is
        // shieldSize over 2; for example shieldSize 2 gives a world radius of 1.
        _collider.radius = 0.5f;
        _collider.isTrigger = true;

        // Визуал
        _spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        _spriteRenderer.sprite = CreateCircleSprite();
        _spriteRenderer.color = config.shieldColor;

        // Размер
        transform.localScale = Vector3.one * config.shieldSize;

        IsAlive = true;
    }

    /// <summary>
    /// Dead orbs ignore hits.
    /// </summary>
    public void TakeDamage(float damage)
    {
        if (!IsAlive) return;

        IsAlive = false;
        gameObject.SetActive(false);
        _owner.OnShieldDestroyed();
    }

    /// <summary>
    /// Builds a 32x32 filled disc with radius 14, leaving a 2 pixel transparent border; the pivot
    /// sits at the centre. At 32 pixels per unit it spans one local unit, like the collider.
    /// </summary>
    private Sprite CreateCircleSprite()
    {
        var texture = new Texture2D(32, 32);
        var center = new Vector2(16, 16);
        float radius = 14f;

        for (int x = 0; x < 32; x++)
        {
            for (int y = 0; y < 32; y++)
            {
                float dist = Vector2.Distance(new Vector2(x, y), center);
                texture.SetPixel(x, y,
                    dist <= radius ? Color.white : Color.clear);
            }
        }

        texture.Apply();
        return Sprite.Create(texture,
            new Rect(0, 0, 32, 32),
            Vector2.one * 0.5f, 32f);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!IsAlive) return;

        var bullet = other.GetComponent<BulletView>();

        if (bullet != null && bullet.State != null)
        {
            // HitsEnemies marks a bullet fired by the player; its inverse marks enemy bullets.
            bool bulletIsFromPlayer = bullet.State.HitsEnemies;
            bool bulletIsFromEnemy = !bullet.State.HitsEnemies;

            // ✅ Проверяем что это враждебная пуля
            if ((_isPlayerShield && bulletIsFromEnemy) || (!_isPlayerShield && bulletIsFromPlayer))
            {
                TakeDamage(bullet.State.Damage);
                // Hostile bullets are despawned on contact, so the orb blocks them.
                BulletSystem.Instance.DespawnBullet(bullet);
            }
        }
    }
}
