using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// XP Orb singleton. Manages spawning, pickup magnetism, and collection.
/// Pickup radius is set via SetPickupRadius.
/// </summary>
public class XpOrbSystem : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake keeps this reference; later copies destroy their own
    /// GameObject.
    /// </summary>
    public static XpOrbSystem Instance { get; private set; }

    private readonly List<XpOrbView> _activeOrbs = new List<XpOrbView>();
    /// <summary>
    /// Removals are buffered here so the orb list is never modified while Update iterates over it.
    /// </summary>
    private readonly List<XpOrbView> _toRemove = new List<XpOrbView>();
    private XpOrbFactory _factory;

    private Transform _player;
    private PlayerXp _playerXP;
    private float _pickupRadius = 3f;

    // ==================== LIFECYCLE ====================

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    // ==================== PUBLIC API ====================

    /// <summary>
    /// Initialize with player references. Call once.
    /// </summary>
    public void Initialize(XpOrbView prefab, Transform player, PlayerXp playerXP)
    {
        // Must run before any SpawnOrb call, since spawning dereferences the factory created here.
        _factory = new XpOrbFactory(prefab, transform);
        _player = player;
        _playerXP = playerXP;
    }

    /// <summary>
    /// Set the pickup/magnet radius.
    /// </summary>
    public void SetPickupRadius(float radius) => _pickupRadius = radius;
    public float PickupRadius => _pickupRadius;

    /// <summary>
    /// Spawn an XP orb from a CMSEntity at a position.
    /// </summary>
    public void SpawnOrb(CMSEntity model, Vector2 position)
    {
        // The orb starts at the given position before its view is spawned, so the first visual
        // update already shows it in place.
        var state = new XpOrbState(model);
        state.Position = position;

        var view = _factory.Spawn(state);
        view.UpdateVisual();
        _activeOrbs.Add(view);
    }

    /// <summary>
    /// Spawn an XP orb by model ID at a position.
    /// </summary>
    public void SpawnOrb(string modelId, Vector2 position)
    {
        // An unknown model ID spawns nothing.
        var model = CMS.CMS.Get<CMSEntity>(modelId);
        if (model != null)
        {
            SpawnOrb(model, position);
        }
    }

    // ==================== UPDATE ====================

    private void Update()
    {
        float dt = Time.deltaTime;
        // With no player assigned, orbs within the pickup radius of the world origin are drawn
        // there instead.
        Vector2 playerPos = _player != null ? (Vector2)_player.position : Vector2.zero;

        for (int i = 0; i < _activeOrbs.Count; i++)
        {
            var view = _activeOrbs[i];
            var state = view.State;
            state.Update(dt);

            float dist = Vector2.Distance(state.Position, playerPos);

            // Magnetize towards player
            if (dist <= _pickupRadius || state.IsAttracted)
            {
                // Once attracted, an orb stays attracted even if the player moves out of range.
                state.IsAttracted = true;
                Vector2 dir = (playerPos - state.Position).normalized;
                // Distance is floored at 0.5 so the boost never divides by a tiny value: at 4
                // units speed is 1.25 × MagnetSpeed, at 0.5 or closer it tops out at 3 ×.
                float speed = state.MagnetSpeed * (1 + 1f / Mathf.Max(dist, 0.5f)); // Accelerate as it gets closer
                state.Position += dir * speed * dt;

                // Collect when close enough
                if (dist < 0.5f)
                {
                    CollectOrb(state);
                    _toRemove.Add(view);
                }
            }

            // An orb collected in the frame it expires is already queued and is not queued again,
            // so its view is despawned and pooled once.
            if (!state.IsAlive && !_toRemove.Contains(view))
            {
                _toRemove.Add(view);
            }

            view.UpdateVisual();
        }

        for (int i = 0; i < _toRemove.Count; i++)
        {
            // Despawning happens only after the loop so list indices stay valid during iteration.
            DespawnOrb(_toRemove[i]);
        }
        _toRemove.Clear();
    }

    // ==================== COLLECT ====================

    private void CollectOrb(XpOrbState state)
    {
        state.Collect();
        // XP is lost without error if no PlayerXp was given.
        _playerXP?.AddXP(state.XPAmount);
    }

    // ==================== DESPAWN ====================

    private void DespawnOrb(XpOrbView view)
    {
        _activeOrbs.Remove(view);
        _factory.Despawn(view);
    }

    /// <summary>
    /// Despawn all active orbs immediately.
    /// </summary>
    public void DespawnAll()
    {
        // The list is cleared once at the end rather than per element.
        for (int i = _activeOrbs.Count - 1; i >= 0; i--)
        {
            _factory.Despawn(_activeOrbs[i]);
        }
        _activeOrbs.Clear();
    }
}
