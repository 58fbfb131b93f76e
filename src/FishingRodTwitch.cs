using DG.Tweening;
using UnityEngine;

/// <summary>
/// Делает плавный рывок транформу на заданную точку с "дёрганием" (инерцией) у цели.
/// </summary>
public class FishingRodTwitch : MonoBehaviour
{
    [Header("Цель (используется при вызове без параметров)")]
    [Tooltip("Режим: Absolute — точка в мире, Relative — смещение от текущей позиции")]
    [SerializeField] private TargetMode targetMode = TargetMode.Relative;
    
    [Tooltip("Целевая точка или смещение (зависит от режима)")]
    [SerializeField] private Vector3 inspectorTarget = new Vector3(0, 0, 2);

    [Header("Параметры рывка")]
    [Tooltip("Общее время анимации")]
    public float defaultDuration = 0.35f;
    
    [Tooltip("Сила инерции/перелёта (как далеко объект проскочит цель)")]
    public float defaultOvershoot = 0.15f;

    public enum TargetMode { Absolute, Relative }

    /// <summary>
    /// Запустить анимацию рывка на цель, заданную в Inspector.
    /// </summary>
    public void FishingTwitch()
    {
        // Relative mode adds the inspector vector to the current position at call time.
        Vector3 target = targetMode == TargetMode.Absolute 
            ? inspectorTarget 
            : transform.position + inspectorTarget;

        FishingTwitch(target, defaultDuration, defaultOvershoot);
    }

    /// <summary>
    /// Запустить анимацию рывка на указанные координаты.
    /// </summary>
    /// <param name="targetPosition">Координаты цели</param>
    /// <param name="duration">Длительность анимации (null = использовать значение из Inspector)</param>
    /// <param name="overshootAmount">Сила инерции (null = использовать значение из Inspector)</param>
    public void FishingTwitch(Vector3 targetPosition, float? duration = null, float? overshootAmount = null)
    {
        float actualDuration = duration ?? defaultDuration;
        float actualOvershoot = overshootAmount ?? defaultOvershoot;

        // Останавливаем текущую анимацию, если есть
        transform.DOKill();

        // Вычисляем направление и точку перелёта для инерции
        Vector3 direction = (targetPosition - transform.position).normalized;
        // A zero vector stays zero after normalising, so this catches a target equal to the
        // current position.
        if (direction.sqrMagnitude < 0.0001f)
        {
            Debug.LogWarning("FishingRodTwitch: цель совпадает с текущей позицией, рывок невозможен.");
            return;
        }

        // The overshoot lies past the target along the approach direction, e.g. overshoot 0.15
        // lands 0.15 units beyond it.
        Vector3 overshootPos = targetPosition + direction * actualOvershoot;

        // Собираем последовательность: рывок → перелёт → возврат на цель
        // Target is the transform, so the DOKill above also stops a twitch still playing
        var sequence = DOTween.Sequence().SetTarget(transform);
        
        // 1. Рывок на цель
        sequence.Append(transform.DOMove(targetPosition, actualDuration * 0.5f)
            .SetEase(Ease.InQuart));
        
        // 2. Инерция — пролёт дальше цели
        sequence.Append(transform.DOMove(overshootPos, actualDuration * 0.2f)
            .SetEase(Ease.OutQuart));
        
        // 3. Возврат точно на цель с лёгким отскоком
        sequence.Append(transform.DOMove(targetPosition, actualDuration * 0.3f)
            .SetEase(Ease.OutBack));
    }

    // Тестовый метод для быстрой проверки в Play Mode
    [ContextMenu("Test Twitch (из Inspector)")]
    void TestFromInspector()
    {
        FishingTwitch();
    }
    
    [ContextMenu("Test Twitch (вперёд на 2 метра)")]
    void TestForward()
    {
        FishingTwitch(transform.position + transform.forward * 2f);
    }
}
