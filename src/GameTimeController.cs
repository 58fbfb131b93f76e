using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Менеджер остановки игрового времени с причинами
/// 
/// АРХИТЕКТУРА:
/// ✅ API-only: метод Pause() автоматически останавливает игру
/// ✅ Множественные причины: паузы не конфликтуют
/// </summary>
public static class GameTimeController
{
    // Множество причин паузы (для множественных пауз одновременно)
    private static readonly HashSet<string> _pauseReasons = new();

    /// <summary>
    /// Игра в состоянии паузы? (есть хотя бы одна активная причина)
    /// </summary>
    public static bool IsPaused => _pauseReasons.Count > 0;

    /// <summary>
    /// Целевой timeScale в зависимости от состояния
    /// </summary>
    public static float TargetTimeScale => IsPaused ? 0f : 1f;

    /// <summary>
    /// ✅ API: Поставить игру на паузу с причиной
    /// </summary>
    /// <param name="reason">Причина паузы (например: "HitPause", "MenuOpen", "BossFight")</param>
    public static void Pause(string reason)
    {
        // An empty or null reason is rejected, so it can never hold time stopped.
        if (string.IsNullOrEmpty(reason))
        {
            Debug.LogWarning("[GameTimeController] Pause вызван с пустой причиной");
            return;
        }

        // A HashSet keeps each reason once, so pausing twice with the same reason needs only one
        // Resume to clear it.
        _pauseReasons.Add(reason);
        Time.timeScale = TargetTimeScale;
    }

    /// <summary>
    /// ✅ API: Возобновить игру (убрать причину паузы)
    /// </summary>
    /// <param name="reason">Причина, которую нужно убрать из списка</param>
    public static void Resume(string reason)
    {
        if (string.IsNullOrEmpty(reason)) return;

        _pauseReasons.Remove(reason);
        // Time resumes only when the last reason is gone; removing an unknown reason just
        // reapplies the current scale.
        Time.timeScale = TargetTimeScale;
    }

    /// <summary>
    /// ✅ Проверить, стоит ли игра из-за конкретной причины
    /// </summary>
    public static bool IsPausedBy(string reason)
    {
        return _pauseReasons.Contains(reason);
    }

    /// <summary>
    /// ✅ Сбросить ВСЕ паузы
    /// </summary>
    public static void ResetAll()
    {
        // Drops every reason, including ones other callers still hold, so their later Resume calls
        // do nothing.
        _pauseReasons.Clear();
        Time.timeScale = 1f;
    }
}
