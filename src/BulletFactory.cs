/*
 * Pools bullet views by model id. Spawn takes a view from the queue for the bullet's model id,
 * skipping entries Unity has destroyed, or instantiates the single prefab under the pool root; it
 * then activates the view and initializes it with the state. Despawn deactivates a view and queues
 * it under its state's model id, or under the prefab name when the view has no state. ClearAll
 * destroys every queued view and drops all queues.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletFactory
{
    private readonly BulletView _prefab;
    private readonly Transform _poolRoot;
    private readonly Dictionary<string, Queue<BulletView>> _pools = new Dictionary<string, Queue<BulletView>>();

    public BulletFactory(BulletView prefab, Transform poolRoot = null)
    {
        _prefab = prefab;
        // Without a given root, a new GameObject named BulletPool becomes the parent of every
        // instantiated bullet.
        _poolRoot = poolRoot ?? new GameObject("BulletPool").transform;
    }

    public BulletView Spawn(BulletState state)
    {
        string modelId = state.model.id;

        if (!_pools.TryGetValue(modelId, out var pool))
        {
            pool = new Queue<BulletView>();
            _pools[modelId] = pool;
        }

        BulletView view = null;

        while (pool.Count > 0)
        {
            view = pool.Dequeue();
            // This null check uses Unity's overloaded equality, so a view destroyed elsewhere is
            // discarded and the loop tries the next one in the queue.
            if (view != null)
                break;
            view = null;
        }

        if (view == null)
        {
            view = Object.Instantiate(_prefab, _poolRoot);
        }

        view.Activate();
        view.Initialize(state);
        return view;
    }

    public void Despawn(BulletView view)
    {
        if (view == null) return;

        string modelId = view.State?.model.id ?? _prefab.name;

        if (!_pools.TryGetValue(modelId, out var pool))
        {
            pool = new Queue<BulletView>();
            _pools[modelId] = pool;
        }

        view.Deactivate();
        pool.Enqueue(view);
    }

    public void ClearAll()
    {
        foreach (var pool in _pools.Values)
        {
            while (pool.Count > 0)
            {
                var view = pool.Dequeue();
                if (view != null)
                    Object.Destroy(view.gameObject);
            }
        }
        _pools.Clear();
    }
}
