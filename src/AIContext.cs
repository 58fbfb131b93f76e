/*
 * Per-tick inputs for behaviours: enemy state, both transforms and frame time.
 */
using UnityEngine;

public class AIContext
{
    public EnemyState State { get; set; }
    public Transform Player { get; set; }
    public Transform Self { get; set; }
    public float DeltaTime { get; set; }
}
