using System;
using UnityEngine;

/// <summary>
/// Горизонтальный параллакс фона, привязанный к позиции цели (любой объект).
///
/// ⚠️ Важно: этот компонент двигает ТОЛЬКО слои (transform), которые назначены в инспекторе.
/// Как правило, слоями должны быть ТОЛЬКО дочерние объекты фона (children), а не сам корневой объект фона.
///
/// Параллакс делает скрипт, который трогает только transform.position.
/// </summary>
public class HorizontalParallax : MonoBehaviour
{
    [Serializable]
    public class Layer
    {
        public Transform transform;
        [HideInInspector] public Vector3 startPosition;
        [Range(0f, 2f)] public float strength = 0.2f;
    }

    [Header("Settings")]
    [SerializeField] private float globalMultiplier = 1f;

    private Transform target;

    [SerializeField] private Layer[] layers;

    private float _startTargetX;

    public void Init(Transform _target)
    {
        target = _target;

        if (target == null)
        {
            Debug.LogError("Target is not assigned.");
            enabled = false;
            return;
        }

        // Offsets are measured from the target's x at Init, so calling Init again rebases every
        // layer on current positions.
        _startTargetX = target.position.x;

        foreach (var l in layers)
        {
            // защита от случая, когда слой назначен, но не проставлен transform
            if (l.transform != null)
                l.startPosition = l.transform.position;
        }
    }

    private void LateUpdate()
    {
        if (target == null) return;

        var dx = target.position.x - _startTargetX;

        foreach (var l in layers)
        {
            if (l.transform == null) continue;

            var p = l.startPosition;
            // Example: target moved 10, strength 0.2 and multiplier 1 give a 2 unit shift;
            // strength 1 tracks the target exactly, above 1 outruns it.
            p.x += dx * l.strength * globalMultiplier;

            l.transform.position = p;
        }
    }
}
