using UnityEngine;

/// <summary>
/// Интерфейс для действий AI (атака, смерть, обновление состояния)
/// </summary>
public interface IAIAction
{
    /// <summary>
    /// OnDeath gets no context, so keep what it needs from earlier calls.
    /// </summary>
    void Initialize(AIContext context);
    void Update(AIContext context);
    void OnDeath();
}
