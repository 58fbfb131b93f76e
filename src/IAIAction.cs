using UnityEngine;

/// <summary>
/// Интерфейс для действий AI (атака, смерть, обновление состояния)
/// </summary>
public interface IAIAction
{
    void Initialize(AIContext context);
    void Update(AIContext context);
    /// <summary>
    /// OnDeath gets no context, so keep what it needs from earlier calls.
    /// </summary>
    void OnDeath();
}
