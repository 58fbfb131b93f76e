/*
 * Unity component holding a weapon's fire point and sprite. Initialize links it and a WeaponState
 * to each other, and the setters move or turn the fire point and restyle the sprite.
 */
using UnityEngine;

namespace Vampires
{
    /// <summary>
    /// Weapon Domain - Presentation layer for weapon.
    /// </summary>
    public class WeaponView : MonoBehaviour
    {
        [SerializeField] private Transform firePoint;
        [SerializeField] private SpriteRenderer spriteRenderer;

        public WeaponState State { get; private set; }
        public Transform FirePoint => firePoint;

        public void Initialize(WeaponState state)
        {
            State = state;
            state.view = this;
        }

        public void SetFirePointPosition(Vector2 position)
        {
            firePoint.position = position;
        }

        public void SetFirePointRotation(float angle)
        {
            // The angle is in degrees about the Z axis, which sets the facing in 2D.
            firePoint.rotation = Quaternion.Euler(0f, 0f, angle);
        }

        public void SetSprite(Sprite sprite)
        {
            // Both sprite setters do nothing when no renderer is assigned, while the fire point
            // setters have no such check.
            if (spriteRenderer != null)
                spriteRenderer.sprite = sprite;
        }

        public void SetColor(Color color)
        {
            if (spriteRenderer != null)
                spriteRenderer.color = color;
        }
    }
}
