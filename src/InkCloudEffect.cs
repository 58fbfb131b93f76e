/*
 * Leaves a temporary coloured sprite behind its owner for every two units of distance moved.
 * Initialize reads the cloud settings from the owner's model and records the starting position;
 * OnMovement must then receive positions, adding up distance and spawning a cloud once the total
 * reaches 2.
 */
using UnityEngine;

/// <summary>
///     Мутатор: ЧЕРНИЛЬНОЕ ОБЛАКО.
///     Отслеживает пройденное владельцем расстояние и каждые несколько единиц пути оставляет облако.
/// </summary>
public class InkCloudEffect : ITriggerEffect, IMutatorEffect
{
    private TagMutatorInkCloud _config;
    private MutatorContext _context;
    private Vector2 _lastPosition;
    private float _moveDistance;

    public void Initialize(MutatorContext context)
    {
        _context = context;
        _config = context.Owner.model.Get<TagMutatorInkCloud>();
        _lastPosition = context.Transform.position;
    }

    public void OnMovement(Vector2 position)
    {
        _moveDistance += Vector2.Distance(_lastPosition, position);
        // Leftover distance is dropped on reset: a 2.5 unit move spawns one cloud and restarts the
        // count at 0, not 0.5.
        if (_moveDistance >= 2f)
        {
            SpawnInkCloud(position);
            _moveDistance = 0f;
        }

        _lastPosition = position;
    }

    private void SpawnInkCloud(Vector2 position)
    {
        var cloud = new GameObject("InkCloud");
        cloud.transform.position = position;
        cloud.transform.localScale = Vector3.one * _config.cloudSize;
        cloud.AddComponent<SpriteRenderer>().color = _config.cloudColor;
        // The delayed Destroy removes the cloud after cloudLifetime seconds.
        Object.Destroy(cloud, _config.cloudLifetime);
        Debug.Log($"[InkCloudEffect] ☁️ Чернильное облако в {position}");
    }

    public void OnDamageTaken(float damage)
    {
    }

    public void OnDamageDealt(float damage)
    {
    }

    public void OnKill()
    {
    }

    public void Update(float deltaTime)
    {
    }

    public void OnDeath()
    {
    }

    public void Cleanup()
    {
    }
}
