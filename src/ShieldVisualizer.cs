/*
 * Shows up to config.shieldCount spheres circling this object, with only as many visible as the
 * count callback returns each frame. Initialize builds the spheres and must run first, because
 * Update returns until both the config and the orbs exist. Each sphere gets its own material, and
 * OnDestroy destroys these materials.
 */
using UnityEngine;

// Визуализация щита
public class ShieldVisualizer : MonoBehaviour
{
    private TagMutatorShield _config;
    private System.Func<int> _getShieldCount;
    private Transform[] _shieldOrbs;
    private float _currentAngle;

    public void Initialize(TagMutatorShield config, System.Func<int> getShieldCount)
    {
        _config = config;
        _getShieldCount = getShieldCount;

        // Создаем визуальные объекты орбит
        _shieldOrbs = new Transform[config.shieldCount];
        // Orbs are sized by the configured count, so a callback value above it cannot show extra
        // orbs.
        for (int i = 0; i < config.shieldCount; i++)
        {
            var orb = GameObject.CreatePrimitive(PrimitiveType.Sphere);

            orb.transform.SetParent(transform);
            orb.transform.localScale = Vector3.one * config.shieldSize;

            var collider = orb.GetComponent<Collider>();
            // The primitive's 3D collider is removed so the orb is visual only.
            if (collider != null)
                Destroy(collider);

            var renderer = orb.GetComponent<MeshRenderer>();
            var material = new Material(Shader.Find("Sprites/Default"));
            material.color = config.shieldColor;
            renderer.material = material;

            _shieldOrbs[i] = orb.transform;
        }
    }

    private void Update()
    {
        if (_config == null || _shieldOrbs == null)
            return;

        // Вращение орбит
        _currentAngle += _config.rotationSpeed * Time.deltaTime;

        // Позиционируем орбиты
        int activeShields = _getShieldCount();

        for (int i = 0; i < _shieldOrbs.Length; i++)
        {
            if (i < activeShields)
            {
                _shieldOrbs[i].gameObject.SetActive(true);

                // Spacing uses the configured count, not the active one, so lost shields leave
                // gaps; with 4 shields the orbs sit 90 degrees apart, and after one is lost the
                // remaining three stay at 0, 90 and 180.
                float angle = (360f / _config.shieldCount) * i;
                float totalAngle = (_currentAngle + angle) * Mathf.Deg2Rad;

                Vector2 offset = new(
                    Mathf.Cos(totalAngle) * _config.orbitRadius,
                    Mathf.Sin(totalAngle) * _config.orbitRadius
                );

                _shieldOrbs[i].localPosition = offset;
            }
            else
            {
                _shieldOrbs[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnShieldLost()
    {
    }

    private void OnDestroy()
    {
        // Each orb's material was made at run time, so it goes with the visualizer.
        if (_shieldOrbs == null) return;
        foreach (var orb in _shieldOrbs)
            if (orb != null) Destroy(orb.GetComponent<MeshRenderer>().sharedMaterial);
    }
}
