using UnityEngine;

/// <summary>
/// Интерфейс для поведенческих модулей AI (Chase, Wander, Flee, Strafe и т.д.)
/// </summary>
public interface IAIBehaviour
{
    int Priority { get; }
    bool CanExecute(AIContext context);
    /// <summary>
    /// Execute yields a direction paired with the speed to move at along it.
    /// </summary>
    (Vector2 direction, float speed) Execute(AIContext context);
}
