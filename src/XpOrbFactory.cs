/*
 * Pools XP orb views in a single queue. Spawn reuses a queued view or instantiates the prefab
 * under the pool root, then initializes it with the state. Despawn deactivates a view and queues
 * it for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class XpOrbFactory
{
    private readonly XpOrbView _prefab;
    private readonly Transform _poolRoot;
    private readonly Queue<XpOrbView> _pool = new Queue<XpOrbView>();

    public XpOrbFactory(XpOrbView prefab, Transform poolRoot = null)
    {
        _prefab = prefab;
        _poolRoot = poolRoot ?? new GameObject("XPOrbPool").transform;
    }

    public XpOrbView Spawn(XpOrbState state)
    {
        XpOrbView view;
        if (_pool.Count > 0)
        {
            view = _pool.Dequeue();
            // Only reused views are activated here; a fresh instance goes straight to Initialize.
            view.Activate();
        }
        else
        {
            view = Object.Instantiate(_prefab, _poolRoot);
        }
        view.Initialize(state);
        return view;
    }

    public void Despawn(XpOrbView view)
    {
        if (view == null) return;
        view.Deactivate();
        _pool.Enqueue(view);
    }
}
