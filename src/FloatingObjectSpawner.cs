/*
 * Spawns random prefabs at the left or right edge of a rectangle and aims each one at the opposite
 * edge, repeating every spawnInterval seconds after a one-second delay. Start computes the
 * rectangle once, either from ArenaBounds or from the camera's view, and widens only its x extent
 * by spawnMargin. Each tick first drops list entries whose objects have been destroyed and then
 * spawns only while the list holds fewer than maxObjects. Each object gets a random scale, speed
 * and wave settings through a FloatingObject component it is given here. OnDrawGizmos recomputes
 * the same rectangle to draw it in the editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Spawns floating objects from outside arena bounds, moving across the screen
/// </summary>
public class FloatingObjectSpawner : MonoBehaviour
{
    [Header("Spawn Settings")]
    [SerializeField] private float spawnInterval = 1.5f;
    /// <summary>
    /// Checked once per tick, so at most one object is added per spawnInterval.
    /// </summary>
    [SerializeField] private int maxObjects = 15;
    [SerializeField] private float spawnMargin = 3f; // Distance outside arena

    [Header("Movement Settings")]
    [SerializeField] private float minSpeed = 2f;
    [SerializeField] private float maxSpeed = 5f;
    [SerializeField] private float minScale = 0.5f;
    [SerializeField] private float maxScale = 1.5f;
    [SerializeField] private float verticalAmplitude = 0.3f; // Wave motion
    /// <summary>
    /// Upper bound of the frequency draw, whose lower bound is fixed at 0.3.
    /// </summary>
    [SerializeField] private float verticalFrequency = 0.5f;

    [Header("References")]
    [SerializeField] private GameObject[] floatingPrefabs;

    [Header("Bounds")]
    [SerializeField] private Camera boundsCamera;
    /// <summary>
    /// When true, ArenaBounds is used even if a camera is present.
    /// </summary>
    [SerializeField] private bool useArenaBounds = false;

    // Spawn boundaries
    private float _spawnLeft;
    /// <summary>
    /// If neither ArenaBounds nor a camera is available, all four bounds stay 0, so objects spawn
    /// at and head for x 0.
    /// </summary>
    private float _spawnRight;
    private float _spawnTop;
    private float _spawnBottom;

    // Active objects
    private readonly List<GameObject> _activeObjects = new List<GameObject>();
    /// <summary>
    /// Kept so StartSpawning can stop a running loop before starting another, instead of running
    /// two.
    /// </summary>
    private Coroutine _spawnRoutine;

    private void Start()
    {
        if (boundsCamera == null)
        {
            // Camera.main may also be null, leaving the bounds at their previous values.
            boundsCamera = Camera.main;
        }

        // Bounds are fixed here, so later camera moves or screen resizes do not change spawn
        // positions at runtime.
        UpdateSpawnBounds();
        StartSpawning();
    }

    private void UpdateSpawnBounds()
    {
        if (useArenaBounds)
        {
            // Use arena bounds with margin
            _spawnLeft = ArenaBounds.Min.x - spawnMargin;
            _spawnRight = ArenaBounds.Max.x + spawnMargin;
            // Vertical range is not widened by the margin.
            _spawnBottom = ArenaBounds.Min.y;
            _spawnTop = ArenaBounds.Max.y;
        }
        else if (boundsCamera != null)
        {
            // Use camera bounds with margin
            Vector3 cameraBottomLeft = boundsCamera.ScreenToWorldPoint(
                new Vector3(0, 0, Mathf.Abs(boundsCamera.transform.position.z))
            );
            // A depth equal to the camera's distance from z 0 projects the screen corners onto the
            // z 0 plane; for example, a camera at x 0 whose view spans x from -9 to 9, with a
            // margin of 3, gives spawn x values of -12 and 12.
            Vector3 cameraTopRight = boundsCamera.ScreenToWorldPoint(
                new Vector3(Screen.width, Screen.height, Mathf.Abs(boundsCamera.transform.position.z))
            );

            _spawnLeft = cameraBottomLeft.x - spawnMargin;
            _spawnRight = cameraTopRight.x + spawnMargin;
            _spawnBottom = cameraBottomLeft.y;
            _spawnTop = cameraTopRight.y;
        }
    }

    public void StartSpawning()
    {
        if (_spawnRoutine != null)
        {
            StopCoroutine(_spawnRoutine);
        }

        _spawnRoutine = StartCoroutine(SpawnRoutine());
    }

    public void StopSpawning()
    {
        if (_spawnRoutine != null)
        {
            StopCoroutine(_spawnRoutine);
            _spawnRoutine = null;
        }
    }

    private IEnumerator SpawnRoutine()
    {
        // First spawn comes one second after spawning starts.
        yield return new WaitForSeconds(1f); // Initial delay

        while (true)
        {
            // Cleanup destroyed objects
            CleanupDestroyedObjects();

            // Spawn if under max
            if (_activeObjects.Count < maxObjects)
            {
                SpawnFloatingObject();
            }

            yield return new WaitForSeconds(spawnInterval);
        }
    }

    private void CleanupDestroyedObjects()
    {
        // Walking backwards keeps RemoveAt from shifting entries that have not been checked yet.
        for (int i = _activeObjects.Count - 1; i >= 0; i--)
        {
            // Unity's == reports a destroyed GameObject as null, so this catches objects destroyed
            // elsewhere.
            if (_activeObjects[i] == null)
            {
                _activeObjects.RemoveAt(i);
            }
        }
    }

    private void SpawnFloatingObject()
    {
        if (floatingPrefabs == null || floatingPrefabs.Length == 0)
        {
            // With no prefabs nothing spawns, but the loop keeps ticking.
            return;
        }

        // Select random prefab
        var prefab = floatingPrefabs[Random.Range(0, floatingPrefabs.Length)];

        // Determine spawn side (left or right)
        bool spawnFromLeft = Random.value > 0.5f;

        // Calculate spawn position (outside bounds)
        float spawnX = spawnFromLeft ? _spawnLeft : _spawnRight;
        float spawnY = Random.Range(_spawnBottom, _spawnTop);
        Vector3 spawnPosition = new Vector3(spawnX, spawnY, 0f);

        // Calculate target position (opposite side)
        float targetX = spawnFromLeft ? _spawnRight : _spawnLeft;
        // Target y can move up to one unit and is not clamped, so the path may end slightly
        // outside the vertical range.
        float targetY = spawnY + Random.Range(-1f, 1f); // Slight Y variation
        var targetPosition = new Vector3(targetX, targetY, 0f);

        // Spawn object
        GameObject floatingObj = Instantiate(prefab, spawnPosition, Quaternion.identity);
        _activeObjects.Add(floatingObj);

        // Randomize scale
        float scale = Random.Range(minScale, maxScale);
        floatingObj.transform.localScale = Vector3.one * scale;

        // Add movement component
        var floatingMover = floatingObj.AddComponent<FloatingObject>();
        float speed = Random.Range(minSpeed, maxSpeed);
        float amplitude = Random.Range(0f, verticalAmplitude);
        // Draws the frequency between 0.3 and verticalFrequency.
        float frequency = Random.Range(0.3f, verticalFrequency);

        floatingMover.Initialize(targetPosition, speed, amplitude, frequency);

        Debug.Log($"[FloatingSpawner] Спавн: {spawnX:F1} → {targetX:F1}, скорость: {speed:F2}");
    }

    // Визуализация границ
    private void OnDrawGizmos()
    {
        if (boundsCamera == null && !useArenaBounds)
        {
            return;
        }

        // Recomputing here makes the editor drawing follow the current inspector settings and
        // writes the same fields the runtime uses.
        UpdateSpawnBounds();

        Gizmos.color = Color.cyan;

        // Draw spawn boundaries
        Gizmos.DrawLine(
            new Vector3(_spawnLeft, _spawnBottom, 0f),
            new Vector3(_spawnRight, _spawnBottom, 0f)
        );
        Gizmos.DrawLine(
            new Vector3(_spawnRight, _spawnBottom, 0f),
            new Vector3(_spawnRight, _spawnTop, 0f)
        );
        Gizmos.DrawLine(
            new Vector3(_spawnRight, _spawnTop, 0f),
            new Vector3(_spawnLeft, _spawnTop, 0f)
        );
        Gizmos.DrawLine(
            new Vector3(_spawnLeft, _spawnTop, 0f),
            new Vector3(_spawnLeft, _spawnBottom, 0f)
        );

        // Draw center line
        Gizmos.color = Color.green;
        // Both segments below share the right edge's x, so together they draw a one-unit vertical
        // tick centred on this line.
        float centerY = (_spawnBottom + _spawnTop) * 0.5f;
        Gizmos.DrawLine(
            new Vector3(_spawnLeft, centerY, 0f),
            new Vector3(_spawnRight, centerY, 0f)
        );

        // Draw arrow
        Gizmos.DrawLine(
            new Vector3(_spawnRight, centerY - 0.5f, 0f),
            new Vector3(_spawnRight, centerY, 0f)
        );
        Gizmos.DrawLine(
            new Vector3(_spawnRight, centerY + 0.5f, 0f),
            new Vector3(_spawnRight, centerY, 0f)
        );
    }
}
