using UnityEngine;

/// <summary>
/// Интерфейс для поведенческих модулей AI (Chase, Wander, Flee, Strafe и т.д.)
/// </summary>
public interface IAIBehaviour
{
    /// <summary>
    /// Execute yields a direction paired with how much it should weigh.
    /// </summary>
    int Priority { get; }
    bool CanExecute(AIContext context);
    (Vector2 desiredDirection, float wantedInfluence) Execute(AIContext context);
}
