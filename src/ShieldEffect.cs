using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Мутатор: ЩИТ.
///     Вокруг владельца вращаются сферы щита; каждая поглощает одну враждебную пулю.
/// </summary>
public class ShieldEffect : IMutatorEffect
{
    private readonly List<ShieldOrb> _orbs = new();
    private TagMutatorShield _config;
    private MutatorContext _context;
    private CMSEntity _mutatorEntity;
    private int _shieldCount;
    private float _currentAngle;

    public void SetMutatorEntity(CMSEntity entity)
    {
        _mutatorEntity = entity;
    }

    /// <summary>
    /// Orbs sit on the owner's layer, so the bullets that look for the owner meet them too.
    /// </summary>
    public void Initialize(MutatorContext context)
    {
        _context = context;
        _config = _mutatorEntity?.Get<TagMutatorShield>();
        if (_config == null)
        {
            Debug.LogWarning("[ShieldEffect] TagMutatorShield не найден.");
            return;
        }

        int layer = context.Transform.gameObject.layer;
        for (int i = 0; i < _config.shieldCount; i++)
        {
            var orbObject = new GameObject("ShieldOrb");
            orbObject.layer = layer;
            var orb = orbObject.AddComponent<ShieldOrb>();
            orb.Initialize(this, _config, context.IsPlayer);
            _orbs.Add(orb);
        }

        _shieldCount = _orbs.Count;
        PlaceOrbs();
    }

    public void Update(float deltaTime)
    {
        if (_orbs.Count == 0)
            return;

        _currentAngle += _config.rotationSpeed * deltaTime;
        PlaceOrbs();
    }

    /// <summary>
    /// Spacing uses the configured count, so spent orbs leave their slots empty.
    /// </summary>
    private void PlaceOrbs()
    {
        Vector2 center = _context.Transform.position;
        for (int i = 0; i < _orbs.Count; i++)
        {
            float angle = (_currentAngle + 360f / _orbs.Count * i) * Mathf.Deg2Rad;
            Vector2 offset = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * _config.orbitRadius;
            _orbs[i].transform.position = center + offset;
        }
    }

    /// <summary>
    /// Called by a spent orb.
    /// </summary>
    public void OnShieldDestroyed()
    {
        _shieldCount--;
        Debug.Log($"[ShieldEffect] 🛡 Щит поглотил пулю, осталось щитов: {_shieldCount}");
    }

    public void OnDeath()
    {
        DestroyOrbs();
    }

    public void Cleanup()
    {
        DestroyOrbs();
    }

    private void DestroyOrbs()
    {
        foreach (ShieldOrb orb in _orbs)
        {
            if (orb != null)
                Object.Destroy(orb.gameObject);
        }

        _orbs.Clear();
    }
}
